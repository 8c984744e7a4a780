using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One daily goal: '-'-separated stage thresholds and their rewards, e.g. "10-30-60" and
/// "500-1000-2000". Progress is the PlayerPrefs int keyed by the DAILYGOAL name (raised by
/// GameData.AddDailyGoal); the count of collected stages is kept under that name + "Collected".
/// </summary>
public class DailyGoalItemData
{
    public int id;
    private List<int> stages;
    private List<int> rewards;

    public DailyGoalItemData(int id, string stages, string rewards)
    {
        this.id = id;
        this.stages = GameData.instance.stringToIntList(stages);
        this.rewards = GameData.instance.stringToIntList(rewards);
    }

    public string goal
    {
        get { return GameData.instance.usingLangPack["goal_" + ((DAILYGOAL)id)].Value; }
    }

    public int target
    {
        get { return PlayerPrefs.GetInt(((DAILYGOAL)id).ToString(), 0); }
    }

    private int collected
    {
        get { return PlayerPrefs.GetInt(((DAILYGOAL)id) + "Collected", 0); }
        set { PlayerPrefs.SetInt(((DAILYGOAL)id) + "Collected", value); }
    }

    /// <summary>
    /// How many stage thresholds the progress has reached.
    /// </summary>
    public int getStage()
    {
        int progress = target;
        int reached = 0;
        foreach (int stage in stages)
        {
            if (progress >= stage)
                reached++;
        }
        return reached;
    }

    /// <summary>
    /// The threshold of the next uncollected stage; the last threshold once all are collected.
    /// </summary>
    public int GetCurrentStage()
    {
        if (stages.Count == 0)
            return 0;
        int c = collected;
        return c < stages.Count ? stages[c] : stages[stages.Count - 1];
    }

    /// <summary>
    /// The reward of the next uncollected stage, 0 once all are collected.
    /// </summary>
    public int GetCurrentReward()
    {
        int c = collected;
        if (c < stages.Count && c < rewards.Count)
            return rewards[c];
        return 0;
    }

    public bool CanCollect()
    {
        int c = collected;
        return c < stages.Count && getStage() > c;
    }

    /// <summary>
    /// Marks the current stage collected, so the next one becomes current.
    /// </summary>
    public void NextStage()
    {
        if (collected < stages.Count)
            collected++;
    }

    public void ResetData()
    {
        PlayerPrefs.SetInt(((DAILYGOAL)id).ToString(), 0);
        collected = 0;
    }
}
