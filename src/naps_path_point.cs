using UnityEngine;

public class naps_path_point : MonoBehaviour {

	public bool look_at_player;
	public float pause = 1.0f;

	// Use this for initialization
	void Start () {
	

	}

	public void ed_draw () {
		// Needs a parent holding a naps_path.
		transform.parent.gameObject.GetComponent<naps_path>().ed_draw();
	}
	
	
	// Update is called once per frame
	void Update () {
	
	}
}
