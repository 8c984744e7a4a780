/*
 * Checks pose loading, wrapping and logging, coins, catalogue, map bests, daily goal rewards and
 * settings in a fresh scene. Several asserts read the raw pref strings, pinning stored formats
 * such as dash-joined lists and day:month:year dates. The base clears prefs before each test and
 * restores the culture after it, so tests may change both.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using SimpleJSON;
using UnityEngine;
using Xunit;

/// <summary>
/// Poses, progress and catalogue, daily goals, settings.
/// </summary>
public class ProgressTests : SceneTest
{
	/// <summary>
	/// Splits "x:y:z" and parses each part with the invariant culture, e.g. "290:0:15" gives (290,
	/// 0, 15); a string with fewer than three parts throws.
	/// </summary>
	static Vector3 V(string xyz)
	{
		string[] a = xyz.Split(':');
		return new Vector3(float.Parse(a[0], CultureInfo.InvariantCulture), float.Parse(a[1], CultureInfo.InvariantCulture),
			float.Parse(a[2], CultureInfo.InvariantCulture));
	}

	[Fact]
	public void LoadPosePlaysTheSavedPoseAndPoseGeneratorLogsItReadableBack()
	{
		// On a locale with a decimal comma, pose data still reads and writes with a point.
		CultureInfo comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
		comma.NumberFormat.NumberDecimalSeparator = ",";
		// With "." as the group separator, a parse by the current culture would read "1.1" as 11.
		// The chest landing at (0, 1.1, -0.3) therefore shows the pose data is read independently
		// of culture.
		comma.NumberFormat.NumberGroupSeparator = ".";
		CultureInfo.CurrentCulture = comma;
		Scene s = Play();
		Doll d = s.Doll;
		s.Config.LastSelectVehicle = 1;
		d.LoadPose();
		Transform arm = d.ListPart[4].transform;
		Assert.True(d._ChestTransform.localPosition == new Vector3(0, 1.1f, -0.3f));
		Assert.True(Vector3.Distance(new Vector3(290, 0, 15), arm.localEulerAngles) < 0.01f);

		new GameObject("PoseGenerator").AddComponent<PoseGenerator>().Doll = d;
		// Releasing space for a frame makes PoseGenerator log the pose. GenerateDollPoseData must
		// then log the same text, which parses back as JSON to the arm's angles and the PushEnd
		// arrow.
		Host.ReleaseKey(KeyCode.Space);
		Host.Frame();
		string printed = Logs.FindLast(l => l.Contains("RightArm"));
		d.GenerateDollPoseData();
		Assert.Equal(printed, Logs[Logs.Count - 1]);
		JSONNode back = JSON.Parse(printed);
		Assert.True(Vector3.Distance(arm.localEulerAngles, V(back["RightArm"].Value)) < 0.01f);
		Assert.True(d.PushEnd.localPosition == new DollPose(back).Arrow);
		DollPose pose = new DollPose(s.GData.GetPoseData(1, 0));
		Assert.Equal(1, pose.Vehicle);
		Assert.True(pose.Arrow == new Vector3(0, 0.3f, 1));
	}

	[Fact]
	public void PoseIndexWrapsToTheFirstPastTheEndAndToTheLastBelowZero()
	{
		Scene s = Play();
		s.Config.LastSelectPose = 2;
		// With three poses, next from index 2 wraps to 0 and -1 wraps to 2; part 4's z angle, 80
		// or 170, shows which pose was applied.
		s.Doll.NextPose();
		Assert.Equal(0, s.Config.LastSelectPose);
		Assert.Equal(80f, s.Doll.ListPart[4].transform.localEulerAngles.z, 2);
		s.Config.LastSelectPose = -1;
		s.Doll.LoadPose();
		Assert.Equal(2, s.Config.LastSelectPose);
		Assert.Equal(170f, s.Doll.ListPart[4].transform.localEulerAngles.z, 2);
	}

	[Fact]
	public void EditPartJointsEveryPartButSpine0AndAddsOneAudioChildOnlyOnce()
	{
		Doll d = Play().Doll;
		d.EditPart();
		foreach (DollPart p in d.ListPart)
		{
			Assert.Equal(p.name, p.partName);
			Assert.Equal(p.name == "Spine0" ? 0 : 1, p.GetComponents<CharacterJoint>().Length);
			Assert.Equal("Audio", p.transform.GetChild(0).name);
			int audios = 0;
			for (int i = 0; i < p.transform.childCount; i++)
			{
				audios += p.transform.GetChild(i).name == "Audio" ? 1 : 0;
			}
			Assert.Equal(1, audios);
		}
	}

	[Fact]
	public void ProgressStartsAt50000CoinsReadsTheCatalogueAndKeepsOneGameDataAndConfig()
	{
		Scene s = Play();
		GameData g = s.GData;
		List<int> told = new List<int>();
		g.OnChangeCoin += told.Add;
		Assert.Equal(50000, g.coin);
		g.coin = 50000;
		g.coin = 70;
		// The coin event fires on every set, also when the value does not change.
		Assert.Equal(new[] { 50000, 70 }, told);
		Assert.Equal(70, g.coin);
		Assert.Equal(new[] { "0:0" }, g.mapPrefData);
		Assert.Equal(new[] { 0 }, g.dollPrefData);
		Assert.Equal(new[] { 0 }, g.vehiclePrefData);
		Assert.Empty(g.propPrefData);

		Assert.Equal(20000 + 50000 + 30000, g.GetTotalPrice(1, 1, 2));
		// Out-of-range catalogue indices give a price of 0 and the name N/A.
		Assert.Equal(0, g.GetTotalPrice(20, 4, 10));
		Assert.Equal(15000, g.GetPropPrice(10));
		Assert.Equal("Stickwoman|Sports Car|Saw|Stairs|Doom Tower",
			string.Join("|", g.getStickName(2), g.getVehicleName(9), g.getPropName(10), g.getLevelName(0), g.getLevelName(19)));
		Assert.Equal("N/A|N/A|N/A|N/A", string.Join("|", g.getStickName(4), g.getVehicleName(10), g.getPropName(11), g.getLevelName(20)));

		GameData.dailyGoalDay = new DateTime(2024, 3, 7);
		// The day is stored as day:month:year without zero padding and reads back as the same
		// date.
		Assert.Equal("7:3:2024", PlayerPrefs.GetString("DailyGoalDay"));
		Assert.Equal(new DateTime(2024, 3, 7), GameData.dailyGoalDay);

		GameData g2 = new GameObject("GameData").AddComponent<GameData>();
		GameConfig c2 = new GameObject("GameConfig").AddComponent<GameConfig>();
		// A second GameData or GameConfig is destroyed, so Unity's overloaded == reports null, and
		// the first objects stay the instances.
		Assert.True(g2 == null && c2 == null);
		Assert.Same(g, GameData.instance);
		Assert.Same(s.Config, GameConfig.Instance);
	}

	[Fact]
	public void PrefListsReadEmptyAsNoneAndJoinEntriesWithDashes()
	{
		GameData g = Play().GData;
		// An empty string yields no entries. Map entries are id:best pairs, so 12:340 gives a best
		// of 340 for map 12.
		Assert.Empty(g.stringToIntList(""));
		g.dollPrefData = new List<int>();
		Assert.Empty(g.dollPrefData);
		g.propPrefData = new List<int> { 3, 10 };
		Assert.Equal("3-10", PlayerPrefs.GetString("PropPrefData"));
		Assert.True(g.checkHasProp(10));
		Assert.False(g.checkHasProp(1));
		g.mapPrefData = new List<string> { "0:0", "12:340" };
		Assert.Equal("0:0-12:340", PlayerPrefs.GetString("MapPrefData"));
		Assert.Equal(340, g.getMapBest(12));
	}

	[Fact]
	public void MapBestIsAddedForANewMapAndReplacedOnlyByAHigherScore()
	{
		GameData g = Play().GData;
		Assert.False(g.checkHasMap(3));
		// SaveMapBest returns true only when it writes: for a new map, appended after 0:0, or for
		// a strictly higher score. An equal score leaves 3:200.
		Assert.True(g.SaveMapBest(3, 200));
		Assert.True(g.checkHasMap(3));
		Assert.False(g.SaveMapBest(3, 200));
		Assert.Equal("0:0-3:200", PlayerPrefs.GetString("MapPrefData"));
		Assert.True(g.SaveMapBest(3, 201));
		Assert.Equal("0:0-3:201", PlayerPrefs.GetString("MapPrefData"));
	}

	[Fact]
	public void DailyGoalRowsShowProgressAndCollectPaysTheStageRewardOnce()
	{
		Scene s = Play();
		DailyGoalItemData done = null;
		s.GData.OnDailyGoalDone += g => done = g;
		s.GData.AddDailyGoal(DAILYGOAL.MAKEFLIP, 4);
		Assert.Null(done);
		// The goal event fires once the flip count reaches the first stage target, 4 + 1 = 5.
		s.GData.AddDailyGoal(DAILYGOAL.MAKEFLIP, 1);
		Assert.Equal(5, PlayerPrefs.GetInt("MAKEFLIP"));
		Assert.Equal((int)DAILYGOAL.MAKEFLIP, done.id);

		s.DailyGoals.gameObject.SetActive(true);
		DailyGoalItem[] rows = s.DailyGoals.grid.GetComponentsInChildren<DailyGoalItem>();
		Assert.Equal(4, rows.Length);
		DailyGoalItem row = rows[1];
		// Row 1 is the flips goal, and its reward of 500 can be collected; row 0's cannot.
		Assert.Equal("Make flips|5/5|500", row.lbDesc.text + "|" + row.lbAmount.text + "|" + row.lbReward.text);
		Assert.True(row.collectCol.enabled);
		Assert.False(rows[0].collectCol.enabled);

		// Collecting pays 500 and moves the row to the next stage, target 15 with reward 1000.
		// Five flips have not reached it, so a second call pays nothing.
		row.TakeReward();
		Assert.Equal(50500, s.GData.coin);
		Assert.Equal("5/15", row.lbAmount.text);
		Assert.Equal("1000", row.lbReward.text);
		Assert.False(row.collectCol.enabled);
		row.TakeReward();
		Assert.Equal(50500, s.GData.coin);
	}

	[Fact]
	public void ANewDayResetsTheGoalsAtStartAndTheirStagesCollectInTurn()
	{
		PlayerPrefs.SetInt("MAKEFLIP", 15);
		Assert.Equal(new DateTime(1995, 12, 18), GameData.dailyGoalDay);
		Scene s = Play();
		// With no stored day a fixed past default is read, so Play sees a new day, zeroes the flip
		// counter and stores today.
		Assert.Equal(0, PlayerPrefs.GetInt("MAKEFLIP"));
		Assert.Equal(DateTime.Today, GameData.dailyGoalDay);
		GameObject panel = s.DailyGoals.gameObject;
		panel.SetActive(true);
		s.GData.AddDailyGoal(DAILYGOAL.MAKEFLIP, 15);
		// Coins rise by 1500, so the two collections paid 500 and 1000, and each return is the
		// following stage's reward. At 15 of 30 the call returns 0.
		Assert.Equal(1000, s.DailyGoals.CollectPrize(1, null));
		Assert.Equal(2000, s.DailyGoals.CollectPrize(1, null));
		Assert.Equal(0, s.DailyGoals.CollectPrize(1, null));
		Assert.Equal(51500, s.GData.coin);

		panel.SetActive(false);
		panel.SetActive(true);
		DailyGoalItem row = s.DailyGoals.grid.GetComponentsInChildren<DailyGoalItem>()[1];
		Assert.Equal("15/30", row.lbAmount.text);
		Assert.False(row.collectCol.enabled);
	}

	[Fact]
	public void SettingsStartOnAndSwitchedOffSilenceMusicVibrationBloodAndSlowMotion()
	{
		Scene s = Play();
		GameConfig c = s.Config;
		Assert.True(c.Slow && c.Vibrate && c.Sound && c.ParticleEffect);
		Assert.Equal(0, c.LastSelectCharacter | c.LastSelectSteer | c.SelectedMap | c.LastSelectVehicle | c.LastSelectPose);
		AudioSource music = s.Controller.bgMusic;
		c.Sound = true;
		// Music starts only when Sound is set while OnLevelMenu is true. Turning Sound off stops
		// it and stores 0, read with a default of 1 to prove the write.
		Assert.False(music.isPlaying);
		s.Controller.OnLevelMenu = true;
		c.Sound = true;
		Assert.True(music.isPlaying);
		c.Sound = false;
		Assert.False(music.isPlaying);
		Assert.Equal(0, PlayerPrefs.GetInt("Sound", 1));

		// With these off, the same breaking head hit that in RunTests vibrates, bleeds and slows
		// time still scores 60 break, but does none of those things.
		c.Vibrate = c.ParticleEffect = c.Slow = false;
		Launch(s, 0.6f);
		Host.Run(0.3f);
		DollPart head = s.Doll.ListPart[3];
		head.gameObject.SendMessage("OnCollisionEnter", Hit(s.Map.Obstacles[0].gameObject, new Vector3(0, 0, 40), head.transform.position, Vector3.up));
		Assert.Equal(60, s.Controller.PlayerScore.BreakScore);
		Assert.False(Logged("Handheld.Vibrate"));
		Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<Transform>(), t => t.name == "Blood(Clone)");
		Assert.Equal(1f, Time.timeScale);
	}
}
