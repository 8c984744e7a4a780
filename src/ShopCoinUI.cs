using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// The coin shop: one ShopCoinItem row per pack, each pack {"coin", "price"} as in ShopIAPData.
/// </summary>
public class ShopCoinUI : MonoBehaviour {
    public ShopCoinItem itemPrefab;
    public UIGrid grid;
    private List<ShopCoinItem> rows = new List<ShopCoinItem>();

    void Start()
    {
        BindPackFromAPI(GameData.instance.shopCoinData);
    }

    public void BindPackFromAPI(JSONArray packs)
    {
        foreach (ShopCoinItem old in rows)
        {
            // Detached first, so Reposition below no longer counts it.
            old.transform.parent = null;
            Destroy(old.gameObject);
        }
        rows.Clear();

        foreach (JSONNode pack in packs)
        {
            ShopCoinItem row = Instantiate(itemPrefab, grid.transform);
            row.gameObject.SetActive(true);
            row.SetItem(pack["coin"].AsInt, pack["price"].AsInt);
            rows.Add(row);
        }
        grid.Reposition();
    }
}
