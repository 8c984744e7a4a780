/*
 * Marks a map slot that holds at most one prop. Awake adds a point marker child loaded from
 * Resources. Placing a prop destroys the previous one and moves the new one onto the slot, and
 * ResetProp rebuilds a fresh prop of the same id.
 */
using UnityEngine;

public class Obstacle : MonoBehaviour {

	public Prop CurrentPlaceProp;


    private void Awake()
    {
        GameObject point = Instantiate(Resources.Load("point") as GameObject, transform);
        point.transform.localScale = Vector3.one;
    }

    public void SetActive(bool value)
	{
		gameObject.SetActive (value);
	}

	public void PlaceProp(Prop prop)
	{
		
		RemoveCurrentProp ();
		if(prop != null)
		{
			prop.transform.position = transform.position;
			prop.transform.localScale = Vector3.one;
		}
		CurrentPlaceProp = prop;

	}

	public void RemoveCurrentProp()
	{
		if (CurrentPlaceProp != null && CurrentPlaceProp.gameObject != null) {
			Destroy (CurrentPlaceProp.gameObject);
			CurrentPlaceProp = null;
		}
	}

	public void ResetProp()
	{
		if (CurrentPlaceProp != null) {
			int prop_id = CurrentPlaceProp.PropID;
			RemoveCurrentProp ();
			PlaceProp (GameplayController.instance.GetProp (prop_id,transform));
		}
	}

	void OnDestroy()
	{
		RemoveCurrentProp ();
	}
	
 
}
