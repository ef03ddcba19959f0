/*
 * Awake keeps this object alive across scene loads, so start_door_or_stair stays reachable.
 */
using UnityEngine;

public class debug_paramaters : MonoBehaviour {

	public Transform start_door_or_stair;
	
	void Awake ()
	{
		DontDestroyOnLoad(gameObject);
	}
	
	void Start () 
	{
	
	}
	
	void Update () 
	{
	
	}
}
