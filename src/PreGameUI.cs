using System;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// Receives the remote special-pack percent and the day's sale percents.
/// </summary>
public class PreGameUI : MonoBehaviour {
    public BundleUI bundleUI;

    /// <summary>
    /// A percent above 0 shows the day's bundle: the first unowned map, character and vehicle,
    /// picked once a day and kept in GameData.bundleItems as "map:character:vehicle:bought".
    /// </summary>
    public void OnDoneLoadPackAPI(int percent)
    {
        if (percent <= 0)
            return;
        GameData data = GameData.instance;
        if (GameData.bundleDay.Date != DateTime.Today)
        {
            int map = FirstUnowned(data.shopMapData, data.checkHasMap);
            int character = FirstUnowned(data.shopCharacterData, data.checkHasDoll);
            int vehicle = FirstUnowned(data.shopVehicleData, data.checkHasVehicle);
            GameData.bundleItems = map + ":" + character + ":" + vehicle + ":0";
            GameData.bundleDay = DateTime.Today;
        }
        string[] items = GameData.bundleItems.Split(':');
        // A bundle bought today is not offered again until tomorrow.
        if (items[3] == "1")
            return;
        bundleUI.Show(percent, int.Parse(items[0]), int.Parse(items[1]), int.Parse(items[2]), false);
    }

    /// <summary>
    /// Each percent above 0 puts the first unowned item of that catalogue on sale today, stored
    /// as "id:percent" (id -1 when everything is owned).
    /// </summary>
    public void OnDoneDiscountFromAPI(int map, int character, int vehicle)
    {
        GameData data = GameData.instance;
        if (map > 0)
            GameData.discountMap = FirstUnowned(data.shopMapData, data.checkHasMap) + ":" + map;
        if (character > 0)
            GameData.discountCharacter = FirstUnowned(data.shopCharacterData, data.checkHasDoll) + ":" + character;
        if (vehicle > 0)
            GameData.discountVehicle = FirstUnowned(data.shopVehicleData, data.checkHasVehicle) + ":" + vehicle;
        GameData.discountDay = DateTime.Today;
    }

    // The first catalogue id not owned, -1 when all are owned.
    private static int FirstUnowned(JSONArray catalogue, Func<int, bool> owned)
    {
        foreach (JSONNode item in catalogue)
        {
            int id = item["id"].AsInt;
            if (!owned(id))
                return id;
        }
        return -1;
    }
}
