using UnityEngine;

/// <summary>
/// Scene data for a destroyable brush: its group, destroy effect and sound, and the item it holds.
/// </summary>
public class brush_info : MonoBehaviour {
	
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
