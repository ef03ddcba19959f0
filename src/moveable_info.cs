using UnityEngine;

/// <summary>
/// Scene data for a pushable object and its push and stop sounds.
/// </summary>
public class moveable_info : MonoBehaviour 
{
 	public _group group;
	public AudioClip push_sound = null;
	public AudioClip stop_sound= null;

	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
	}
}
