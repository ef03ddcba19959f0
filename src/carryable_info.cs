using UnityEngine;

/// <summary>
/// Scene data for an object that can be carried and possibly thrown.
/// </summary>
public class carryable_info : MonoBehaviour {

	public bool launchable;
 	public bool gravity_check;
	
	public _group group;
	public Transform prefab_destroy_efx;
	public AudioClip destroy_snd;
	public ItemType default_contains = ItemType.None;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
