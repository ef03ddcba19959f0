using UnityEngine;

/// <summary>
/// Scene data for a switch; touch_once and timeon set how it reacts.
/// </summary>
public class switch_info : MonoBehaviour 
{
 	public _group group;
  	public bool touch_once = false;
  	public float timeon = 0;
 	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
	}    
}
