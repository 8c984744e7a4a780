/*
 * Shows one daily goal row and handles collecting its reward. SetItem fills the labels and
 * progress bar from the goal data. It enables the collect button only when GameData reports a
 * prize ready. TakeReward disables the button, asks the panel to collect, and refreshes the row
 * from the updated goal data.
 */
using UnityEngine;

public class DailyGoalItem : MonoBehaviour {
    private int id;
    public UILabel lbDesc;
    public UILabel lbAmount;
    public UILabel lbReward;

    public UILabel lbOrder;
    public UISprite prog;
    private DailyGoalPanel panel;
    public Collider collectCol;
    public GameObject groupreward;
    public void SetItem(DailyGoalItemData data,DailyGoalPanel p,int order)
    {
        panel = p;
        id = data.id;
        lbDesc.text = data.goal;
        // The amount label puts target before the current stage.
        lbAmount.text = data.target+"/"+data.GetCurrentStage();
        lbReward.text = data.GetCurrentReward()+"";
        lbOrder.text = order+"";

        if (data.GetCurrentReward() > 0)
        {
            groupreward.SetActive(true);
            lbReward.text = data.GetCurrentReward() + "";
            
        }
        else
        {
            groupreward.SetActive(false);
        }
        
        // The bar fills with target over stage as floats; e.g. target 3 and stage 5 fill 0.6.
        prog.fillAmount = (float)data.target / (float)data.GetCurrentStage();
        transform.localScale = Vector3.one;

        // A ready prize shows the collect sprite opaque. Otherwise the collider is disabled and
        // alpha drops to 95 of 255.
        if (GameData.instance.CheckDailyGoalPrize(id))
        {
            collectCol.enabled = true;
            collectCol.GetComponent<UISprite>().color = new Color32(255, 255, 255, 255);
        }
        else
        {
            collectCol.enabled = false;
            collectCol.GetComponent<UISprite>().color = new Color32(255, 255, 255, 95);
        }
    }

    public void TakeReward()
    {
        collectCol.enabled = false;
        collectCol.GetComponent<UISprite>().color = new Color32(255, 255, 255, 95);
        // The button is disabled before collecting. A positive returned amount is shown as the
        // reward along with the refreshed goal text; otherwise the reward group hides.
        int amount = panel.CollectPrize(id, gameObject);
        DailyGoalItemData data = GameData.instance.GetDailyGoalData(id);
        if (amount > 0)
        {
            groupreward.SetActive(true);
            lbReward.text = amount + "";
            lbAmount.text = data.target + "/" + data.GetCurrentStage();
            lbDesc.text = data.goal;
        }
        else
        {
            groupreward.SetActive(false);
        }
    }
}
