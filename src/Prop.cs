/*
 * Tags a placeable object with the id used to rebuild the same prop on reset.
 */
using UnityEngine;

public class Prop : MonoBehaviour {

	public int PropID;
	
}
