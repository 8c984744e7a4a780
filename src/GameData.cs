/*
 * Holds one persistent game-data object. At startup it loads static tables from JSON text assets
 * in Resources: pose data, shop catalogs, daily bonus and daily goal definitions, and language
 * packs. It also wraps player progress stored in PlayerPrefs. Awake settles the singleton before
 * loading anything, and other scripts reach tables and progress through GameData.instance.
 * Ownership lists are stored as dash-joined strings and converted on every property read or write,
 * so a returned list must be assigned back to persist. Coin changes and daily goal stage changes
 * are announced through events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;
using UnityEngine;

public class GameData : MonoBehaviour
{
	/// <summary>
	/// Set by the first Awake to run. Later copies destroy themselves, so this keeps pointing at
	/// the surviving object across scene loads.
	/// </summary>
	public static GameData instance;

	public float VOLUME_3D_MULTIPLIER = 12.01539f;

	/// <summary>
	/// Filled in Awake from Resources. usingLangPack falls back to this same object when no pack
	/// exists for the system language.
	/// </summary>
	public JSONNode defaultLangPack;
	/// <summary>
	/// All the name getters below index this pack, so it must be set before they are called.
	/// </summary>
	public JSONNode usingLangPack;

	public const long DEFAULT_COIN = 50000;
	public const long REWARD_VIDEO = 250;
	public const long REWARD_VIDEO_SPECIAL = 1000;
	public const int UPGRADE_SPEED_LEVEL = 1;
	public const long UPGRADE_SPEED_PRICE = 1;
	public const int UPGRADE_SPEED_MAX_LEVEL = 12;
	public const int UPGRADE_FUEL_LEVEL = 1;
	public const long UPGRADE_FUEL_PRICE = 1;
	public const int UPGRADE_FUEL_MAX_LEVEL = 10;
	public const int UPGRADE_GRIP_LEVEL = 2;
	public const long UPGRADE_GRIP_PRICE = 1;
	public const int UPGRADE_GRIP_MAX_LEVEL = 15;
	public const int UPGRADE_HP_LEVEL = 1;
	public const long UPGRADE_HP_PRICE = 1;
	public const int UPGRADE_HP_MAX_LEVEL = 5;
	public const int GOAL_STARS_LEVEL_1 = 500;
	public const long GOAL_STARS_COIN_LEVEL_1 = 150;
	public const int GOAL_STARS_LEVEL_2 = 10000;
	public const long GOAL_STARS_COIN_LEVEL_2 = 5;
	public const int GOAL_LEVEL = 20;
	public const int GOAL_MAX_LEVEL = 100;
	public const int GEOMETRIC_SURVIVOR_LEVEL = 1;
	public const long GEOMETRIC_SURVIVOR_PRIZE = 1;
	public const int GEOMETRIC_SURVIVOR_MAX_LEVEL = 10;
	public const int FRUIT_MADNESS_LEVEL = 1;
	public const long FRUIT_MADNESS_PRIZE = 1;
	public const int FRUIT_MADNESS_MAX_LEVEL = 10;
	public const int BALLOON_JOURNEY_LEVEL = 20;
	public const long BALLOON_JOURNEY_PRIZE = 10;
	public const int BALLOON_JOURNEY_MAX_LEVEL = 200;
	public const int APPETIZER_TIME = 200;
	public const long APPETIZER_TIME_PRIZE = 200;
	public const int APPETIZER_TIME_MAX_LEVEL = 25000;
	public const int BIRTHDAY_TIME = 30;
	public const long BIRTHDAY_TIME_PRIZE = 20;
	public const int BIRTHDAY_TIME_MAX_LEVEL = 250;
	[Serializable]
	public class Level
	{
		public int vehicle;
	}

	/// <summary>
	/// Loaded once by LoadPoseData. The two GetPoseData overloads read it in different shapes: one
	/// filters items by a "Vehicle" field, the other indexes it by vehicle as an array of arrays.
	/// </summary>
	private JSONArray _poseData;

	public JSONArray poseData {
		get {
			return _poseData;
		}
		private set {
			_poseData = value;
		}
	}

	private JSONArray _dailyBonusData;

	public JSONArray dailyBonusData {
		get {
			return _dailyBonusData;
		}
		private set {
			_dailyBonusData = value;
		}
	}

	/// <summary>
	/// Set by LoadGameData from the GameData resource, and replaced whenever
	/// OnDoneShopCoinDataFromAPI receives a result.
	/// </summary>
	private JSONArray _shopCoinData;

	public JSONArray shopCoinData {
		get {
			return _shopCoinData;
		}
		private set {
			_shopCoinData = value;
		}
	}

	private JSONArray _shopMapData;

	public JSONArray shopMapData {
		get {
			return _shopMapData;
		}
		private set {
			_shopMapData = value;
		}
	}

	private JSONArray _shopCharacterData;

	public JSONArray shopCharacterData {
		get {
			return _shopCharacterData;
		}
		private set {
			_shopCharacterData = value;
		}
	}

	private JSONArray _shopVehicleData;

	public JSONArray shopVehicleData {
		get {
			return _shopVehicleData;
		}
		private set {
			_shopVehicleData = value;
		}
	}

	private JSONArray _shopPropData;

	public JSONArray shopPropData {
		get {
			return _shopPropData;
		}
		private set {
			_shopPropData = value;
		}
	}

	/// <summary>
	/// Built by LoadDailyGoalData. The lookup and reset methods below iterate it directly, so it
	/// must be loaded before they run.
	/// </summary>
	private List<DailyGoalItemData> _dailyGoalData;

	public List<DailyGoalItemData> dailyGoalData {
		get {
			return _dailyGoalData;
		}
		set {
			_dailyGoalData = value;
		}
	}

	/// <summary>
	/// Persisted as an int under "Coin", with DEFAULT_COIN cast to int as the first-run value. The
	/// setter writes to PlayerPrefs first and only then raises OnChangeCoin with the new total.
	/// </summary>
	public int coin {
		get {
			return PlayerPrefs.GetInt("Coin", (int)DEFAULT_COIN);
		}
		set {
			PlayerPrefs.SetInt("Coin", value);
			if (OnChangeCoin != null) {
				OnChangeCoin(value);
			}
		}
	}

	public event Action<int> OnChangeCoin;

	public int dailyGoalLevel {
		get {
			return PlayerPrefs.GetInt("GoalLevel", 0);
		}
		set {
			PlayerPrefs.SetInt("GoalLevel", value);
		}
	}

	/// <summary>
	/// Backed by an int key but exposed as a byte. The default stage when nothing is saved is 1.
	/// </summary>
	public byte dailyGoalStageLevel {
		get {
			return (byte)PlayerPrefs.GetInt("GoalStage", 1);
		}
		set {
			PlayerPrefs.SetInt("GoalStage", value);
		}
	}

	public byte currentLevelIsOnce {
		get {
			return (byte)PlayerPrefs.GetInt("CurrentLevelIsOnce", 0);
		}
		set {
			PlayerPrefs.SetInt("CurrentLevelIsOnce", value);
		}
	}

	public float currentLevelPlayedAmount {
		get {
			return PlayerPrefs.GetFloat("CurrentLevelPlayedAmount", 0.0f);
		}
		set {
			PlayerPrefs.SetFloat("CurrentLevelPlayedAmount", value);
		}
	}

	public float temporaryPlayedAmount {
		get {
			return PlayerPrefs.GetFloat("TemporaryPlayedAmount", 0.0f);
		}
		set {
			PlayerPrefs.SetFloat("TemporaryPlayedAmount", value);
		}
	}

	/// <summary>
	/// Each read splits the stored string on '-' into "id:score" entries, so a fresh list is
	/// returned every time. The default is a single entry for map 0 with score 0.
	/// </summary>
	public List<string> mapPrefData {
		get {
			return this.stringToList(PlayerPrefs.GetString("MapPrefData", "0:0"));
		}
		set {
			PlayerPrefs.SetString("MapPrefData", this.listToString(value));
		}
	}

	/// <summary>
	/// The default "0" means id 0 counts as owned on first run.
	/// </summary>
	public List<int> dollPrefData {
		get {
			return this.stringToIntList(PlayerPrefs.GetString("DollPrefData", "0"));
		}
		set {
			PlayerPrefs.SetString("DollPrefData", this.listIntToString(value));
		}
	}

	public List<int> vehiclePrefData {
		get {
			return this.stringToIntList(PlayerPrefs.GetString("VehiclePrefData", "0"));
		}
		set {
			PlayerPrefs.SetString("VehiclePrefData", this.listIntToString(value));
		}
	}

	/// <summary>
	/// The empty default parses to an empty list, because stringToIntList skips parsing empty
	/// input.
	/// </summary>
	public List<int> propPrefData {
		get {
			return this.stringToIntList(PlayerPrefs.GetString("PropPrefData", string.Empty));
		}
		set {
			PlayerPrefs.SetString("PropPrefData", this.listIntToString(value));
		}
	}

	public List<int> IAPx2Prefdata {
		get {
			return this.stringToIntList(PlayerPrefs.GetString("x2IAP", string.Empty));
		}
		set {
			PlayerPrefs.SetString("x2IAP", this.listIntToString(value));
		}
	}

	public float lastTimeFreeSpin {
		get {
			return PlayerPrefs.GetFloat("LastTimeFreeSpin", 0.0f);
		}
		set {
			PlayerPrefs.SetFloat("LastTimeFreeSpin", value);
		}
	}

	/// <summary>
	/// Parses each stored entry through LevelPrefData and returns true on the first matching id.
	/// Every entry must hold two integers separated by ':'.
	/// </summary>
	public bool checkHasMap(int id)
	{
		foreach (string data in this.mapPrefData) {
			LevelPrefData levelData = new LevelPrefData(data);
			if (levelData.id == id) {
				return true;
			}
		}
		return false;
	}

	public bool checkHasDoll(int id)
	{
		return this.dollPrefData.Contains(id);
	}

	public bool checkHasVehicle(int id)
	{
		return this.vehiclePrefData.Contains(id);
	}

	public bool checkHasProp(int id)
	{
		return this.propPrefData.Contains(id);
	}

	/// <summary>
	/// The singleton check runs before any loading, so a duplicate object returns without reloading
	/// data. Pose data and game tables load before the language packs.
	/// </summary>
	void Awake()
	{
		if (instance == null) {
			DontDestroyOnLoad(gameObject);
			instance = this;
		} else if (instance != this) {
			Destroy(gameObject);
			return;
		}
		this.LoadPoseData();
		this.LoadGameData();
		// The English pack is loaded first so it can serve as the fallback below.
		if (defaultLangPack == null) {
			TextAsset textAsset = Resources.Load("langEnglish") as TextAsset;
			if (textAsset != null) {
				defaultLangPack = JSON.Parse(textAsset.text);
			}
		}

		if (usingLangPack == null) {
			// The resource name is "lang" plus the SystemLanguage enum name, for example
			// "langFrench". A missing resource makes usingLangPack share the English pack.
			string langResource = "lang" + Application.systemLanguage.ToString();
			TextAsset textAsset = Resources.Load(langResource) as TextAsset;
			if (textAsset != null) {
				usingLangPack = JSON.Parse(textAsset.text);
			} else {
				usingLangPack = defaultLangPack;
			}
		}


		this.LoadFromShopCoinAPI();
	}

	private void LoadFromShopCoinAPI()
	{
	}

	/// <summary>
	/// Replaces the catalog loaded from the GameData resource with the parsed result. A second
	/// parse of the same text is handed to the first ShopCoinUI found in the scene.
	/// </summary>
	public void OnDoneShopCoinDataFromAPI(string result)
	{
		this.shopCoinData = JSON.Parse(result).AsArray;
		FindObjectOfType<ShopCoinUI>().BindPackFromAPI(JSON.Parse(result).AsArray);
	}

	/// <summary>
	/// Splits on '-' and parses each piece, so "0-3-7" gives [0, 3, 7]. Empty input yields an empty
	/// list instead of parsing an empty string. Because '-' is the separator, stored ids must be
	/// non-negative.
	/// </summary>
	public List<int> stringToIntList(string data)
	{
		List<int> result = new List<int>();
		string[] array = data.Split('-');
		if (!string.IsNullOrEmpty(data)) {
			foreach (string item in array) {
				result.Add(int.Parse(item));
			}

		}
		return result;
	}

	/// <summary>
	/// Inverse of stringToIntList: [0, 3, 7] becomes "0-3-7", and an empty list becomes the empty
	/// string, which reads back as an empty list.
	/// </summary>
	public string listIntToString(List<int> data)
	{
		string[] array = new string[data.Count];
		for (int i = 0; i < array.Length; i++) {
			array[i] = data[i] + string.Empty;
		}

		return string.Join("-", array);
	}

	/// <summary>
	/// Unlike stringToIntList, empty input here gives a one-element list holding an empty string.
	/// </summary>
	public List<string> stringToList(string data)
	{
		List<string> result = new List<string>();
		foreach (string item in data.Split('-')) {
			result.Add(item);
		}

		return result;
	}

	/// <summary>
	/// Joins entries with '-' in list order, matching what stringToList splits.
	/// </summary>
	public string listToString(List<string> data)
	{
		string[] array = new string[data.Count];
		data.CopyTo(array);
		return string.Join("-", array);
	}

	/// <summary>
	/// Returns true only when the stored data changed. An existing entry is replaced only by a
	/// strictly higher score, and an unseen map gets a new "id:score" entry appended. Example:
	/// stored "0:0-2:40", SaveMapBest(2, 55) stores "0:0-2:55" and returns true, while
	/// SaveMapBest(2, 40) returns false. Scores must be non-negative, since '-' separates entries.
	/// </summary>
	public bool SaveMapBest(int id, int score)
	{
		List<string> mapData = this.mapPrefData;
		for (int i = 0; i < mapData.Count; i++) {
			LevelPrefData data = new LevelPrefData(mapData[i]);
			if (data.id == id) {
				if (data.score < score) {
					mapData[i] = id + ":" + score;
					this.mapPrefData = mapData;
					return true;
				}
				return false;
			}
		}
		mapData.Add(id + ":" + score);
		this.mapPrefData = mapData;
		return true;
	}

	void Start()
	{
	}

	void Update()
	{
	}

	/// <summary>
	/// Sums the three catalog lookups. An id missing from its catalog adds 0.
	/// </summary>
	public int GetTotalPrice(int mapId, int characterId, int vehicleId)
	{
		return this.GetMapPrice(mapId) + this.GetCharacterPrice(characterId) + this.GetVehiclePrice(vehicleId);
	}

	/// <summary>
	/// Linear scan by "id" where the first match wins, and an unlisted id prices at 0. The catalog
	/// must already be loaded by LoadGameData, because iterating a null array throws.
	/// </summary>
	public int GetMapPrice(int mapId)
	{
		foreach (JSONNode data in shopMapData) {
			if (data ["id"].AsInt == mapId)
				return data ["price"].AsInt;
		}
		return 0;
	}

	public int GetCharacterPrice(int characterId)
	{
		foreach (JSONNode data in shopCharacterData) {
			if (data ["id"].AsInt == characterId)
				return data ["price"].AsInt;
		}
		return 0;
	}

	public int GetVehiclePrice(int vehicleId)
	{
		foreach (JSONNode data in shopVehicleData) {
			if (data ["id"].AsInt == vehicleId)
				return data ["price"].AsInt;
		}
		return 0;
	}

	public int GetPropPrice(int propId)
	{
		foreach (JSONNode data in shopPropData) {
			if (data ["id"].AsInt == propId)
				return data ["price"].AsInt;
		}
		return 0;
	}

	/// <summary>
	/// Skips reloading when data is already present. The cast leaves poseData null if the
	/// resource's root is not a JSON array.
	/// </summary>
	private void LoadPoseData()
	{
		if (this.poseData != null)
			return;
		TextAsset textAsset = Resources.Load("DollPoseData") as TextAsset;
		if (textAsset != null) {
			this.poseData = JSON.Parse(textAsset.text) as JSONArray;
		}
	}

	/// <summary>
	/// dailyBonusData serves as the loaded flag for every table. All catalogs come from one parse
	/// of the "GameData" resource and are loaded or skipped together.
	/// </summary>
	private void LoadGameData()
	{
		if (this.dailyBonusData != null)
			return;
		TextAsset textAsset = Resources.Load("GameData") as TextAsset;
		if (textAsset != null) {
			JSONNode data = JSON.Parse(textAsset.text);

			this.dailyBonusData = data["DailyBonusData"].AsArray;

			this.shopCoinData = data ["ShopIAPData"].AsArray;
			this.shopMapData = data ["ShopMapData"].AsArray;

			this.shopCharacterData = data ["ShopCharactersData"].AsArray;

			this.shopVehicleData = data ["ShopVehiclesData"].AsArray;

			this.shopPropData = data ["ShopPropsData"].AsArray;

			this.LoadDailyGoalData(data ["DailyGoalData"].AsArray);
		}
	}

	/// <summary>
	/// Always replaces the list with a new one. Each goal is built from its integer id and the raw
	/// "stages" and "rewards" strings.
	/// </summary>
	private void LoadDailyGoalData(JSONArray jsonArr)
	{
		this.dailyGoalData = new List<DailyGoalItemData>();
		foreach (JSONNode item in jsonArr) {
			this.dailyGoalData.Add(new DailyGoalItemData(item ["id"].AsInt, item ["stages"].Value, item ["rewards"].Value));
		}
	}

	/// <summary>
	/// A negative type returns the whole shared array itself. Otherwise it builds a new array
	/// holding only entries whose "Vehicle" equals the type.
	/// </summary>
	public JSONArray GetPoseData(int vehicleType)
	{
		if (vehicleType < 0) {
			return this.poseData;
		}
		JSONArray jsonArr = new JSONArray();
		foreach (JSONNode item in this.poseData) {
			if (item ["Vehicle"].AsInt == vehicleType) {
				jsonArr.Add(item);
			}
		}
		return jsonArr;
	}

	/// <summary>
	/// Treats poseData[vehicle] as that vehicle's pose list and wraps the index, so stepping past
	/// either end cycles. With 4 poses, id -1 becomes 3 and id 4 becomes 0; any negative id gives
	/// the last pose, and any id at or past the count gives the first. The chosen index is recorded
	/// in GameConfig.Instance.LastSelectPose before the pose is returned.
	/// </summary>
	public JSONNode GetPoseData(int vehicle, int id)
	{
		JSONArray thisV = this.poseData [vehicle] as JSONArray;
		if (thisV.Count == 0) {
			return null;
		}
		if (id < 0) {
			id = thisV.Count - 1;
		} else if (id >= thisV.Count) {
			id = 0;
		}

		GameConfig.Instance.LastSelectPose = id;
		return thisV [id];
	}

	/// <summary>
	/// Stored as "day:month:year" with no zero padding and no time of day. The getter rebuilds a
	/// midnight DateTime, and the default string is parsed the same way.
	/// </summary>
	public static DateTime dailyBonusDay {
		get {
			string[] arr = PlayerPrefs.GetString("DailyBonusDay", "18:12:1995").Split(':');
			int day = int.Parse(arr [0]);
			int month = int.Parse(arr [1]);
			int year = int.Parse(arr [2]);
			return new DateTime(year, month, day);
		}
		set {
			string str = value.Day + ":" + value.Month + ":" + value.Year;
			PlayerPrefs.SetString("DailyBonusDay", str);
		}
	}

	public static int dailyBonusStage {
		get {
			return PlayerPrefs.GetInt("DailyBonusStage", 4);
		}
		set {
			PlayerPrefs.SetInt("DailyBonusStage", value);
		}
	}

	/// <summary>
	/// Same "day:month:year" format and parsing as dailyBonusDay.
	/// </summary>
	public static DateTime discountDay {
		get {
			string[] arr = PlayerPrefs.GetString("DiscountDay", "18:12:1995").Split(':');
			int day = int.Parse(arr [0]);
			int month = int.Parse(arr [1]);
			int year = int.Parse(arr [2]);
			return new DateTime(year, month, day);
		}
		set {
			string str = value.Day + ":" + value.Month + ":" + value.Year;
			PlayerPrefs.SetString("DiscountDay", str);
		}
	}

	/// <summary>
	/// Kept as a raw string; this class does not split or parse it.
	/// </summary>
	public static string discountMap {
		get {
			return PlayerPrefs.GetString("DiscountMap", "-1:0");
		}
		set {
			PlayerPrefs.SetString("DiscountMap", value);
		}
	}

	public static string discountCharacter {
		get {
			return PlayerPrefs.GetString("DiscountCharacter", "-1:0");
		}
		set {
			PlayerPrefs.SetString("DiscountCharacter", value);
		}
	}

	public static string discountVehicle {
		get {
			return PlayerPrefs.GetString("DiscountVehicle", "-1:0");
		}
		set {
			PlayerPrefs.SetString("DiscountVehicle", value);
		}
	}

	/// <summary>
	/// Same date format as dailyBonusDay.
	/// </summary>
	public static DateTime bundleDay {
		get {
			string[] arr = PlayerPrefs.GetString("BundleDay", "18:12:1995").Split(':');
			int day = int.Parse(arr [0]);
			int month = int.Parse(arr [1]);
			int year = int.Parse(arr [2]);
			return new DateTime(year, month, day);
		}
		set {
			string str = value.Day + ":" + value.Month + ":" + value.Year;
			PlayerPrefs.SetString("BundleDay", str);
		}
	}

	/// <summary>
	/// Raw colon-separated string, returned and stored unchanged.
	/// </summary>
	public static string bundleItems {
		get {
			return PlayerPrefs.GetString("BundleItems", "-1:-1:-1:0");
		}
		set {
			PlayerPrefs.SetString("BundleItems", value);
		}
	}

	/// <summary>
	/// Same date format as dailyBonusDay.
	/// </summary>
	public static DateTime dailyGoalDay {
		get {
			string[] arr = PlayerPrefs.GetString("DailyGoalDay", "18:12:1995").Split(':');
			int day = int.Parse(arr [0]);
			int month = int.Parse(arr [1]);
			int year = int.Parse(arr [2]);
			return new DateTime(year, month, day);
		}
		set {
			string str = value.Day + ":" + value.Month + ":" + value.Year;
			PlayerPrefs.SetString("DailyGoalDay", str);
		}
	}

	/// <summary>
	/// Maps fixed ids to language-pack keys, and the JSONNode converts implicitly to string. Ids
	/// outside the cases get the literal "N/A", which is not localized.
	/// </summary>
	public string getStickName(int id)
	{
		switch (id) {
		case 0:
			return usingLangPack ["malestick"];	
		case 1:
			return usingLangPack ["fatstick"];
		case 2:
			return usingLangPack ["femalestick"];
		case 3:
			return usingLangPack ["santastick"];
		default:
			return "N/A";
		}
	}

	/// <summary>
	/// Same lookup scheme as getStickName, over vehicle keys.
	/// </summary>
	public string getVehicleName(int id)
	{
		switch (id) {
		case 0:
			return usingLangPack ["novehicle"];
			
		case 1:
			return usingLangPack ["shopcart"];
		case 2:
			return usingLangPack ["wheelchair"];
		case 3:
			return usingLangPack ["motobike"];
		case 4:
			return usingLangPack ["scooter"];
		case 5:
			return usingLangPack ["simplecar"];
		case 6:
			return usingLangPack ["vespa"];
		case 7:
			return usingLangPack ["truck"];
		case 8:
			return usingLangPack ["bed"];
		case 9:
			return usingLangPack ["sportcar"];
			
		default:
			return "N/A";
		}
	}

	/// <summary>
	/// Same lookup scheme as getStickName, over prop keys.
	/// </summary>
	public string getPropName(int id)
	{
		switch (id) {
		case 0:
			return usingLangPack ["noprop"];
		case 1:
			return usingLangPack ["smallramp"];
		case 2:
			return usingLangPack ["mediumramp"];
		case 3:
			return usingLangPack ["tnt"];
		case 4:
			return usingLangPack ["tnt5"];
		case 5:
			return usingLangPack ["arrowl"];
		case 6:
			return usingLangPack ["brickwall"];
		case 7:
			return usingLangPack ["cinderbrickwall"];
		case 8:
			return usingLangPack ["bigramp"];
		case 9:
			return usingLangPack ["steam"];
		case 10:
			return usingLangPack ["saw"];
		default:
			return "N/A";
		}
	}

	/// <summary>
	/// Id n from 0 to 19 maps to key "m" followed by n + 1, so id 0 reads "m1" and id 19 reads
	/// "m20".
	/// </summary>
	public string getLevelName(int id)
	{
		switch (id) {
		case 0:
			return usingLangPack ["m1"];
		case 1:
			return usingLangPack ["m2"];
		case 2:
			return usingLangPack ["m3"];
		case 3:
			return usingLangPack ["m4"];
		case 4:
			return usingLangPack ["m5"];
		case 5:
			return usingLangPack ["m6"];
		case 6:
			return usingLangPack ["m7"];
		case 7:
			return usingLangPack ["m8"];
		case 8:
			return usingLangPack ["m9"];
		case 9:
			return usingLangPack ["m10"];
		case 10:
			return usingLangPack ["m11"];
		case 11:
			return usingLangPack ["m12"];
		case 12:
			return usingLangPack ["m13"];
		case 13:
			return usingLangPack ["m14"];
		case 14:
			return usingLangPack ["m15"];
		case 15:
			return usingLangPack ["m16"];
		case 16:
			return usingLangPack ["m17"];
		case 17:
			return usingLangPack ["m18"];
		case 18:
			return usingLangPack ["m19"];
		case 19:
			return usingLangPack ["m20"];
		default:
			return "N/A";
		}
	}

	/// <summary>
	/// Returns 0 for a map with no entry, which is indistinguishable from a stored score of 0.
	/// </summary>
	public int getMapBest(int id)
	{
		foreach (string data in this.mapPrefData) {
			LevelPrefData levelData = new LevelPrefData(data);
			if (levelData.id == id) {
				return levelData.score;
			}
		}
		return 0;
	}

	/// <summary>
	/// Asks the first goal with this id whether it can be collected. Returns false when no goal
	/// matches.
	/// </summary>
	public bool CheckDailyGoalPrize(int id)
	{
		foreach (DailyGoalItemData goal in this.dailyGoalData) {
			if (goal.id == id) {
				return goal.CanCollect();
			}
		}
		return false;
	}

	/// <summary>
	/// Calls ResetData on every loaded goal.
	/// </summary>
	public void ResetDailyGoals()
	{
		foreach (DailyGoalItemData goal in this.dailyGoalData) {
			goal.ResetData();
		}
	}

	public DailyGoalItemData GetDailyGoalData(int goalId)
	{
		foreach (DailyGoalItemData goal in this.dailyGoalData) {
			if (goal.id == goalId)
				return goal;
		}
		return null;
	}

	/// <summary>
	/// Adds value to a PlayerPrefs counter keyed by the enum member's name. It matches the goal
	/// whose id equals the enum's integer value and compares goal.getStage() before and after the
	/// write. OnDailyGoalDone fires and the scan stops only when the stage differs.
	/// </summary>
	public void AddDailyGoal(DAILYGOAL pKey, int value)
	{
		foreach (DailyGoalItemData goal in this.dailyGoalData) {
			if (goal.id == (int)pKey) {
				int oldStage = goal.getStage();
				PlayerPrefs.SetInt(pKey.ToString(), PlayerPrefs.GetInt(pKey.ToString(), 0) + value);
				int newStage = goal.getStage();
				if (oldStage != newStage) {
					if (OnDailyGoalDone != null) {
						OnDailyGoalDone(goal);
					}
					break;
				}
			}
		}
	}

	public event Action<DailyGoalItemData> OnDailyGoalDone;

	/// <summary>
	/// True as soon as any loaded goal reports it can be collected.
	/// </summary>
	public bool CheckHasGoalDone()
	{
		foreach (DailyGoalItemData goal in this.dailyGoalData) {
			if (goal.CanCollect())
				return true;
		}
		return false;
	}

	/// <summary>
	/// One saved map record. The string constructor parses "3:120" into id 3 and score 120, and
	/// ToString writes the same format that SaveMapBest builds by hand.
	/// </summary>
	[Serializable]
	public class LevelPrefData
	{
		public int id;
		public int score;

		public LevelPrefData(int id, int score)
		{
			this.id = id;
			this.score = score;
		}

		public LevelPrefData(string data)
		{
			this.id = int.Parse(data.Split(':') [0]);
			this.score = int.Parse(data.Split(':') [1]);
		}

		public override string ToString()
		{
			return id + ":" + score;
		}
	}
}
