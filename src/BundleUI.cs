/*
 * Offers a discounted bundle of up to three items (map, costume, vehicle) and grants them after
 * purchase. Show fills the item slots and converts the summed price into dollars. It applies the
 * discount, snaps the result to a price ending in .99, then recomputes the percent shown. Show
 * also stores the item ids that callinitpurchase later reads. Buy passes the final price to the
 * purchase handler with callinitpurchase as the event listener; that method appends the items to
 * saved data and hides the offer.
 */
using UnityEngine;
using System.Collections.Generic;
using Dollheadsmasher;


public class BundleUI : MonoBehaviour {
    public GameObject panel;
    public UIGrid gridItems;
    public GameObject[] listGameobjects;
    public UISprite[] listSprites;
    public UILabel lbPercent;
    public UILabel lbPreDiscount;
    public UILabel lbPostDiscount;
    private int priceTotal;
    private float ssbasePrice;
    private float ssfinalPrice;
    private int mymap;
    private int mycostume;
    private int myvehicle;
    private int timeout = 300;
    public GameObject Buttonsale;
    private float lastShow=-1;

    
    public void Show(int percent,int map,int costume,int vehicle,bool force)
    {
        // Unless forced, an offer with no items is skipped. A repeat offer is also skipped within
        // timeout (300 seconds of game time) of the last one shown.
        if(force == false)
        {
            if(map==-1&&costume==-1&&vehicle==-1)
            {
                return;
            }
            if(lastShow>-1)
            {
                float diff = Time.time-lastShow;
                if(diff<timeout)
                {
                    return;
                }
            }
        }
        
        Buttonsale.SetActive(true);
        lastShow = Time.time;
        mymap = map;
        mycostume = costume;
        myvehicle = vehicle;
        // -1 marks an empty slot. Its row is hidden, and the grid is repositioned afterwards.
        if (map!=-1)
        {
            listGameobjects[0].SetActive(true);
            listSprites[0].spriteName = "level" + map;
        }
        else
        {
            listGameobjects[0].SetActive(false);
        }

        if (costume != -1)
        {
            listGameobjects[1].SetActive(true);
            listSprites[1].spriteName = "char" + costume;
        }
        else
        {
            listGameobjects[1].SetActive(false);
        }
        if (vehicle != -1)
        {
            listGameobjects[2].SetActive(true);
            listSprites[2].spriteName = "v" + vehicle;
        }
        else
        {
            listGameobjects[2].SetActive(false);
        }
        priceTotal = GameData.instance.GetTotalPrice(map, costume, vehicle);
        // The integer total is divided by 10000 to get a dollar base; e.g. 250000 becomes 25.00.
        ssbasePrice = priceTotal / 10000f;
        ssfinalPrice = (ssbasePrice) * (100 - percent) * 0.01f;
        // Snapping works in four cases. Below 0.99 it clamps up, and above 99.99 it clamps down.
        // Below 50 it drops to the whole dollar minus a cent (18.75 becomes 17.99). Otherwise it
        // drops to a multiple of 5 minus a cent (63.0 becomes 59.99).
        if (ssfinalPrice < 0.99)
        {
            ssfinalPrice = 0.99f;
        }
        else if(ssfinalPrice > 99.99)
        {
            ssfinalPrice = 99.99f;
        }
        else if(ssfinalPrice < 50)
        {
            int whole=  (int)ssfinalPrice;
            ssfinalPrice = whole - 0.01f;    
        }
        else
        {
            int steps = (int)(ssfinalPrice / 5);
            ssfinalPrice = steps * 5 - 0.01f;
        }
        // The displayed percent comes from the snapped price; e.g. base 25 and final 17.99 show
        // 28%.
        percent = Mathf.RoundToInt(100 - 100 * ssfinalPrice / ssbasePrice);
        lbPercent.text = percent + "%";
        // The base price is shown with at least two integer digits, e.g. 05.00$.
        lbPreDiscount.text = ssbasePrice.ToString("00.00") + "$";
        lbPostDiscount.text = ssfinalPrice.ToString("0.00") + "$";
        gridItems.Reposition();
        panel.gameObject.SetActive(true);
    }

    public void Hide()
    {
        panel.gameObject.SetActive(false);
    }
    public void Buy()
    {
        UnityEngine.Events.UnityEvent unityEvents = new UnityEngine.Events.UnityEvent();
        unityEvents.AddListener(callinitpurchase);
        // callinitpurchase is registered on the event handed to the purchase handler along with
        // the final price.
        PurchaseInappHandler.instance.PurchasePackSpecial(unityEvents,ssfinalPrice);
    }
    public void callinitpurchase()
    {
        // Only positive ids are added. Each list is read, appended to, and assigned back through
        // the GameData property.
        if (mymap > 0)
        {
            List<string> tempMap = GameData.instance.mapPrefData;
            // Maps are stored as the id followed by :0.
            string newMap = mymap + ":0";
            tempMap.Add(newMap);
            GameData.instance.mapPrefData = tempMap;
        }
        if (mycostume > 0)
        {
            List<int> tempCos = GameData.instance.dollPrefData;
            tempCos.Add(mycostume);
            GameData.instance.dollPrefData = tempCos;
        }
        if (myvehicle > 0)
        {
            List<int> tempVehi = GameData.instance.vehiclePrefData;
            tempVehi.Add(myvehicle);
            GameData.instance.vehiclePrefData   = tempVehi;
        }
        GameData.bundleItems = "0:0:0:1";
        Buttonsale.SetActive(false);
        Hide();
        
    }
}
