/*
 * Debug helper: releasing Space logs the referenced doll's current pose as JSON, with the push
 * arrow, the chest position and each part's angles, in the same colon-separated invariant form
 * that DollAnima reads back.
 */
using UnityEngine;
using SimpleJSON;
using System.Globalization;

public class PoseGenerator : MonoBehaviour
{
    public Doll Doll;

    // Update is called once per frame
    private void Update()
    {
        // GetKeyUp fires once on release, so holding the key down logs only once.
        if (Input.GetKeyUp(KeyCode.Space))
        {
            ShowDollPoseData();
        }
    }

    private void ShowDollPoseData()
    {
        JSONClass dollData = new JSONClass();

        string pushdata = Doll.PushEnd.transform.localPosition.x.ToString(CultureInfo.InvariantCulture) + ":" + Doll.PushEnd.transform.localPosition.y.ToString(CultureInfo.InvariantCulture) + ":" + Doll.PushEnd.transform.localPosition.z.ToString(CultureInfo.InvariantCulture);
        dollData.Add("Arrow", pushdata);

        string positionData = Doll.ListPart[0].transform.localPosition.x.ToString(CultureInfo.InvariantCulture) + ":" + Doll.ListPart[0].transform.localPosition.y.ToString(CultureInfo.InvariantCulture) + ":" +
          Doll.ListPart[0].transform.localPosition.z.ToString(CultureInfo.InvariantCulture);

        dollData.Add("Position", positionData);

        foreach (DollPart p in Doll.ListPart)
        {
            dollData.Add(p.partName, p.ToString());
        }

        Debug.Log(dollData.ToString());
    }
}
