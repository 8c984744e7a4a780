/// <summary>
/// Holds static settings shared across the program: ad unit identifiers, a busy flag, a mediation
/// switch with its interstitial identifier, and an interstitial delay value of 120.
/// </summary>
public class GlobalVariable
{
	public static bool Isbusy;

	public static string ADMOB_APPOPEN = "YOUR_ADMOB_APPOPEN_UNIT_ID";

	public static string ADMOB_BANNER = "YOUR_ADMOB_BANNER_UNIT_ID";

	public static string UNITYADS_REWARDVIDEO = "YOUR_UNITYADS_GAME_ID";

	public static string ADMOB_INTERSTIAL = "YOUR_ADMOB_INTERSTITIAL_UNIT_ID";

	public static string ADMOB_REWARD = "YOUR_ADMOB_REWARD_UNIT_ID";

	public static string AdmobInterstitialMediationId = string.Empty;

	public static bool UseMediation;

	public static float INTERSTIAL_TIMEDELAY = 120f;
}
