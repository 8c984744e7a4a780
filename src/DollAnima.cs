using UnityEngine;
using SimpleJSON;
using System.Globalization;

public class DollAnima : MonoBehaviour
{
    private Doll doll;

    private void Awake()
    {
        doll = GetComponent<Doll>();
    }

    // Use this for initialization
    private void Start()
    {
    }

    // Update is called once per frame
    private void Update()
    {
    }

    /// <summary>
    /// Sets the chest's local position from "Position". Then it sets each part's local Euler angles
    /// from the entry keyed by its partName.
    /// </summary>
    public void PlayAnimation(int vehicle, int pose)
    {
        JSONNode jn = GameData.instance.GetPoseData(vehicle, pose);
        doll.ListPart[0].transform.localPosition = stringtoVector3(jn["Position"].Value);

        for (int i = 0; i < doll.ListPart.Length; i++)
        {
            doll.ListPart[i].transform.localEulerAngles = stringtoVector3(jn[doll.ListPart[i].partName].Value);
        }
    }

    /// <summary>
    /// Expects at least three colon-separated floats with a point decimal, on any locale. float.Parse
    /// throws on anything else.
    /// </summary>
    private Vector3 stringtoVector3(string data)
    {
        float x = float.Parse(data.Split(':')[0], CultureInfo.InvariantCulture);
        float y = float.Parse(data.Split(':')[1], CultureInfo.InvariantCulture);
        float z = float.Parse(data.Split(':')[2], CultureInfo.InvariantCulture);

        return new Vector3(x, y, z);
    }
}
