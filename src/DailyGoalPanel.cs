using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lists the daily goals, one DailyGoalItem row each.
/// </summary>
public class DailyGoalPanel : MonoBehaviour {
    public DailyGoalItem itemPrefab;
    public UIGrid grid;
    private List<DailyGoalItem> rows = new List<DailyGoalItem>();

    void OnEnable()
    {
        foreach (DailyGoalItem old in rows)
        {
            // Detached first, so Reposition below no longer counts it.
            old.transform.parent = null;
            Destroy(old.gameObject);
        }
        rows.Clear();

        int order = 1;
        foreach (DailyGoalItemData data in GameData.instance.dailyGoalData)
        {
            DailyGoalItem row = Instantiate(itemPrefab, grid.transform);
            row.gameObject.SetActive(true);
            row.SetItem(data, this, order);
            rows.Add(row);
            order++;
        }
        grid.Reposition();
    }

    /// <summary>
    /// Pays the goal's current reward and moves it to its next stage. Returns the next reward, or
    /// 0 when there is none or nothing could be collected.
    /// </summary>
    public int CollectPrize(int id, GameObject row)
    {
        DailyGoalItemData data = GameData.instance.GetDailyGoalData(id);
        if (data == null || !data.CanCollect())
            return 0;
        GameData.instance.coin += data.GetCurrentReward();
        data.NextStage();
        return data.GetCurrentReward();
    }
}
