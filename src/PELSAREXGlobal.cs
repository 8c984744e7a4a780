/*
 * Downloads a list of promoted games and ad network settings as JSON, applies Firebase Remote
 * Config values to the gameplay UI, and rotates a promo icon on screen. After the JSON loads,
 * callsetupmyad picks a random ad and GetTextureLogoMyAd downloads its image, which sets
 * isAdReady. Once callshowmyad shows the icon, Update hides it after ten unscaled seconds and
 * callrefreshmyad picks another ad, either reusing its cached sprite or downloading one.
 * currentAdIndex, isShowing, isHidden and lastShowTime are shared across these paths.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Firebase.Analytics;
using Firebase.RemoteConfig;
using SimpleJSON;
using UnityEngine;

public class PELSAREXGlobal : MonoBehaviour
{
	public static PELSAREXGlobal Instance
	{
		get
		{
			if (PELSAREXGlobal.instance == null)
			{
				PELSAREXGlobal.instance = UnityEngine.Object.FindObjectOfType<PELSAREXGlobal>();
			}
			return PELSAREXGlobal.instance;
		}
	}

	/// <summary>
	/// A copy that finds the static field already set destroys itself. The copy that survives
	/// resets the display state, starts the ad download and the Remote Config fetch, and persists
	/// across scene loads.
	/// </summary>
	private void Start()
	{
		if (PELSAREXGlobal.instance)
		{
			UnityEngine.Object.Destroy(base.gameObject);
			return;
		}
		PELSAREXGlobal.instance = this;
		this.currentAdIndex = 0;
		this.lastShowTime = -1f;
		this.isAdReady = false;
		this.isShowing = false;
		this.isHidden = false;
		base.StartCoroutine(this.initializedads(this.url_ads));
		this.FetchData();
		UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
	}

	/// <summary>
	/// These defaults apply until fetched values are activated. TimeSpan.Zero requests a fetch with
	/// no cache expiration, and FetchComplete runs as the task's continuation.
	/// </summary>
	public void FetchData()
	{
		Dictionary<string, object> defaults = new Dictionary<string, object>();
		defaults.Add("packspecial", 0);
		defaults.Add("inapppurchase", string.Empty);
		FirebaseRemoteConfig.SetDefaults(defaults);
		Debug.Log("Fetching data...");
		var fetchTask = FirebaseRemoteConfig.FetchAsync(TimeSpan.Zero);
		fetchTask.ContinueWith(FetchComplete);
	}

	void FetchComplete(System.Threading.Tasks.Task fetchTask)
	{
		if (fetchTask.IsCanceled)
		{
			Debug.Log("Fetch canceled.");
		}
		else if (fetchTask.IsFaulted)
		{
			Debug.Log("Fetch encountered an error.");
		}
		else if (fetchTask.IsCompleted)
		{
			Debug.Log("Fetch completed successfully!");
		}

		var info = FirebaseRemoteConfig.Info;
		int saleMap = 0;
		int saleCharacter = 0;
		int saleVehicle = 0;
		switch (info.LastFetchStatus)
		{
			// Each known key is routed: packspecial and inapppurchase go straight to their
			// handlers, while the three sale values are gathered and passed together. A sale key
			// that is absent stays 0, so a fetch with only sale_map = 20 passes (20, 0, 0).
			case LastFetchStatus.Success:
				FirebaseRemoteConfig.ActivateFetched();
				IEnumerable<string> keys = FirebaseRemoteConfig.Keys;
				foreach (var key in keys)
				{
					if (key.Equals("packspecial"))
					{
						ConfigValue value = FirebaseRemoteConfig.GetValue(key);
						GameplayController.Instance.PreGameUI.OnDoneLoadPackAPI(int.Parse(value.StringValue));
					}
					else if (key.Equals("inapppurchase"))
					{
						ConfigValue value = FirebaseRemoteConfig.GetValue(key);
						// An empty purchase string is not passed to GData.
						if (value.StringValue != null && !value.StringValue.Equals(string.Empty))
						{
							GameplayController.Instance.GData.OnDoneShopCoinDataFromAPI(value.StringValue);
						}
					}
					else if (key.Equals("sale_vehicle"))
					{
						ConfigValue value = FirebaseRemoteConfig.GetValue(key);
						saleVehicle = int.Parse(value.StringValue);
					}
					else if (key.Equals("sale_character"))
					{
						ConfigValue value = FirebaseRemoteConfig.GetValue(key);
						saleCharacter = int.Parse(value.StringValue);
					}
					else if (key.Equals("sale_map"))
					{
						ConfigValue value = FirebaseRemoteConfig.GetValue(key);
						saleMap = int.Parse(value.StringValue);
					}
				}
				GameplayController.Instance.PreGameUI.OnDoneDiscountFromAPI(saleMap, saleCharacter, saleVehicle);
				break;
			case LastFetchStatus.Failure:
				switch (info.LastFetchFailureReason)
				{
					case FetchFailureReason.Error:
						Debug.Log("Fetch failed for unknown reason");
						break;
					case FetchFailureReason.Throttled:
						Debug.Log("Fetch throttled until " + info.ThrottledEndTime);
						break;
				}
				break;
			case LastFetchStatus.Pending:
				Debug.Log("Latest Fetch call still pending.");
				break;
			default:
				Debug.Log("default roi");
				break;
		}
	}

	/// <summary>
	/// On a response without error, the ad list is rebuilt from the jdiad array, and the admob ids,
	/// Unity Ads id and interstitial delay are copied into GlobalVariable.
	/// </summary>
	private IEnumerator initializedads(string url)
	{
		WWW www = new WWW(url);
		yield return www;
		if (www.error == null || www.error.Equals(string.Empty))
		{
			this.ads.Clear();
			this.isAdReady = false;
			JSONNode jsonnode = JSON.Parse(www.text);
			this.adId = int.Parse(jsonnode["idad"].Value);
			for (int i = 0; i < jsonnode["jdiad"].Count; i++)
			{
				this.ads.Add(new PromoAd(jsonnode["jdiad"][i]["linkimage"].Value, jsonnode["jdiad"][i]["linkdownload"].Value, jsonnode["jdiad"][i]["namegame"].Value, jsonnode["jdiad"][i]["promotext"].Value));
			}
			GlobalVariable.ADMOB_BANNER = jsonnode["admob"]["banner"].Value;
			GlobalVariable.ADMOB_INTERSTIAL = jsonnode["admob"]["interads"].Value;
			GlobalVariable.AdmobInterstitialMediationId = jsonnode["admob"]["intermediation"].Value;
			GlobalVariable.ADMOB_REWARD = jsonnode["admob"]["rewardedmediation"].Value;
			GlobalVariable.UseMediation = jsonnode["admob"]["mediation"].Value.Equals("true");
			GlobalVariable.UNITYADS_REWARDVIDEO = jsonnode["unityads"]["rewardvideo"].Value;
			GlobalVariable.INTERSTIAL_TIMEDELAY = long.Parse(jsonnode["timer"].Value);
			// Setting index 0 first means that, when there are two or more ads, the first random
			// pick avoids ad 0.
			if (this.ads.Count > 0)
			{
				this.currentAdIndex = 0;
				this.callsetupmyad();
			}
		}
		else
		{
			Debug.Log(www.error);
		}
		yield break;
	}

	/// <summary>
	/// The game name is read before callrefreshmyad changes currentAdIndex, so the analytics event
	/// names the ad that was clicked.
	/// </summary>
	public void calldownlinkgamemyad()
	{
		string clickedGame = this.ads[this.currentAdIndex].nameGame;
		Application.OpenURL(this.ads[this.currentAdIndex].linkDownload);
		this.isShowing = false;
		this.iconlogoqagame.GetComponent<Animator>().Play("iconlogoqagameide");
		this.lastShowTime = Time.unscaledTime;
		this.callrefreshmyad();
		FirebaseAnalytics.LogEvent("click down game " + clickedGame);
	}

	/// <summary>
	/// Setting isHidden lets later refreshes swap the ad without playing the show animation. A
	/// fresh ad is then picked and downloaded.
	/// </summary>
	public void callhidemyad()
	{
		if (this.isAdReady)
		{
			this.isShowing = false;
			this.isHidden = true;
			// A refresh download still running would cache its image under the ad picked below.
			if (this.refreshLogoRoutine != null)
				base.StopCoroutine(this.refreshLogoRoutine);
			this.iconlogoqagame.GetComponent<Animator>().Play("iconlogoqagameide");
			this.callsetupmyad();
		}
	}

	/// <summary>
	/// Resetting lastShowTime gives the icon a full ten seconds before Update rotates it.
	/// </summary>
	public void callshowmyad()
	{
		if (this.isAdReady)
		{
			this.isShowing = true;
			this.isHidden = false;
			this.lastShowTime = Time.unscaledTime;
			this.iconlogoqagame.GetComponent<Animator>().Play("iconlogogamebottomcenter");
		}
	}

	/// <summary>
	/// The pick is rerolled until it differs from currentAdIndex. For example, with three ads and a
	/// current index of 1, rolls of 1 repeat until 0 or 2 comes up. With one ad the loop is skipped
	/// and index 0 is reused.
	/// </summary>
	public void callsetupmyad()
	{
		if (this.ads.Count > 0)
		{
			Debug.Log("callsetupmyad");
			int num = UnityEngine.Random.Range(0, this.ads.Count);
			while (this.currentAdIndex == num && this.ads.Count > 1)
			{
				num = UnityEngine.Random.Range(0, this.ads.Count);
			}
			this.currentAdIndex = num;
			base.StartCoroutine(this.GetTextureLogoMyAd(this.ads[this.currentAdIndex].linkImage, this.iconlogoqagame.GetComponent<UI2DSprite>()));
		}
	}

	/// <summary>
	/// The pick works as in callsetupmyad, but an ad with a cached sprite is shown through
	/// RefreshMyAd without downloading. Only the download path stores its handle for callhidemyad
	/// to stop.
	/// </summary>
	public void callrefreshmyad()
	{
		if (this.ads.Count > 0)
		{
			int num = UnityEngine.Random.Range(0, this.ads.Count);
			while (this.currentAdIndex == num && this.ads.Count > 1)
			{
				num = UnityEngine.Random.Range(0, this.ads.Count);
			}
			this.currentAdIndex = num;
			if (this.ads[this.currentAdIndex].sprite == null)
			{
				this.refreshLogoRoutine = base.StartCoroutine(this.RefreshTextureLogoMyAd(this.ads[this.currentAdIndex].linkImage, this.iconlogoqagame.GetComponent<UI2DSprite>()));
				return;
			}
			base.StartCoroutine(this.RefreshMyAd());
		}
	}

	private IEnumerator RefreshMyAd()
	{
		// The new ad is swapped in 1.5 seconds after the idle animation, which each caller of
		// callrefreshmyad plays first.
		yield return new WaitForSeconds(1.5f);
		this.isShowing = true;
		this.lastShowTime = Time.unscaledTime;
		this.iconlogoqagame.GetComponent<UI2DSprite>().sprite2D = this.ads[this.currentAdIndex].sprite;
		this.iconlogoqagame.GetComponent<UIButton>().normalSprite2D = this.ads[this.currentAdIndex].sprite;
		this.iconlogoqagame.transform.GetChild(0).GetComponent<UILabel>().text = this.ads[this.currentAdIndex].nameGame;
		this.iconlogoqagame.transform.GetChild(1).GetComponent<UILabel>().text = this.ads[this.currentAdIndex].promoText;
		// When the icon is hidden, the sprite and labels still update, but isShowing is cleared so
		// Update does not rotate it.
		if (!this.isHidden)
		{
			this.iconlogoqagame.GetComponent<Animator>().Play("iconlogogamebottomcenter");
		}
		else
		{
			this.isShowing = false;
		}
		yield break;
	}

	/// <summary>
	/// Loads the image into a 230 by 70 RGB texture and builds a sprite using the rect of the
	/// sprite currently on uiSprite. It then fills the button and the two child labels. Only this
	/// method sets isAdReady, which callshowmyad and callhidemyad check.
	/// </summary>
	private IEnumerator GetTextureLogoMyAd(string url, UI2DSprite uiSprite)
	{
		WWW www = new WWW(url);
		yield return www;
		Texture2D texture2D = new Texture2D(230, 70, TextureFormat.RGB24, false);
		www.LoadImageIntoTexture(texture2D);
		if (texture2D != null && (www.error == null || www.error.Equals(string.Empty)))
		{
			Sprite sprite = Sprite.Create(texture2D, uiSprite.sprite2D.rect, new Vector2(0.5f, 0.5f));
			// The image this ad cached on an earlier pick is replaced, so it is released.
			if (this.ads[this.currentAdIndex].sprite != null)
			{
				UnityEngine.Object.Destroy(this.ads[this.currentAdIndex].sprite.texture);
				UnityEngine.Object.Destroy(this.ads[this.currentAdIndex].sprite);
			}
			this.ads[this.currentAdIndex].sprite = sprite;
			uiSprite.sprite2D = sprite;
			this.iconlogoqagame.GetComponent<UIButton>().normalSprite2D = sprite;
			this.iconlogoqagame.transform.GetChild(0).GetComponent<UILabel>().text = this.ads[this.currentAdIndex].nameGame;
			this.iconlogoqagame.transform.GetChild(1).GetComponent<UILabel>().text = this.ads[this.currentAdIndex].promoText;
			this.isAdReady = true;
		}
		yield break;
	}

	/// <summary>
	/// Used only for ads with no cached sprite, so nothing needs releasing. It restarts the
	/// ten-second display. If the download fails, nothing changes and isShowing stays false as the
	/// caller left it, so Update stops rotating until something shows the icon again.
	/// </summary>
	private IEnumerator RefreshTextureLogoMyAd(string url, UI2DSprite uiSprite)
	{
		WWW www = new WWW(url);
		yield return www;
		Texture2D texture2D = new Texture2D(230, 70, TextureFormat.RGB24, false);
		www.LoadImageIntoTexture(texture2D);
		if (texture2D != null && (www.error == null || www.error.Equals(string.Empty)))
		{
			this.isShowing = true;
			this.lastShowTime = Time.unscaledTime;
			Sprite sprite = Sprite.Create(texture2D, uiSprite.sprite2D.rect, new Vector2(0.5f, 0.5f));
			this.ads[this.currentAdIndex].sprite = sprite;
			uiSprite.sprite2D = sprite;
			this.iconlogoqagame.GetComponent<UIButton>().normalSprite2D = sprite;
			this.iconlogoqagame.transform.GetChild(0).GetComponent<UILabel>().text = this.ads[this.currentAdIndex].nameGame;
			this.iconlogoqagame.transform.GetChild(1).GetComponent<UILabel>().text = this.ads[this.currentAdIndex].promoText;
			if (!this.isHidden)
			{
				this.iconlogoqagame.GetComponent<Animator>().Play("iconlogogamebottomcenter");
			}
			else
			{
				this.isShowing = false;
			}
		}
		yield break;
	}

	/// <summary>
	/// Unscaled time keeps Time.timeScale from affecting the display. For example, an icon shown at
	/// 30.0 seconds is rotated on the first frame after 40.0.
	/// </summary>
	private void Update()
	{
		if (this.isShowing && Time.unscaledTime - this.lastShowTime > 10f)
		{
			this.isShowing = false;
			this.iconlogoqagame.GetComponent<Animator>().Play("iconlogoqagameide");
			this.lastShowTime = Time.unscaledTime;
			this.callrefreshmyad();
		}
	}

	/// <summary>
	/// Needs Animator, UI2DSprite and UIButton components, plus two children with UILabel: the name
	/// first and the promo text second.
	/// </summary>
	public GameObject iconlogoqagame;

	public string url_ads;

	private List<PromoAd> ads = new List<PromoAd>();

	private int adId;

	/// <summary>
	/// Index into ads of the ad on the icon.
	/// </summary>
	private int currentAdIndex;

	/// <summary>
	/// Holds -1 until the first show and is compared against Time.unscaledTime in Update.
	/// </summary>
	private float lastShowTime;

	private bool isAdReady;

	private bool isShowing;

	private bool isHidden;

	/// <summary>
	/// Handle of the latest download started by callrefreshmyad.
	/// </summary>
	private Coroutine refreshLogoRoutine;

	private static PELSAREXGlobal instance;
}
