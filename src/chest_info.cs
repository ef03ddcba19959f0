using UnityEngine;

/// <summary>
/// Scene data for a chest: its group and default content.
/// </summary>
public class chest_info : MonoBehaviour 
{
 	public _group group;
  	public ItemType default_contains = ItemType.None;
   
	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
 	}    
}
