using UnityEngine;

public class map_info_point : MonoBehaviour {

	public Transform reference;
	// Use this for initialization
	void Start () {
	
	}

	public void ed_draw () {

		// Forwards the redraw to the parent path when there is one.
		if (transform.parent == null) return;

		if (transform.parent.gameObject.GetComponent<naps_path>()!=null)
		transform.parent.gameObject.GetComponent<naps_path>().ed_draw();

	}

	
	// Update is called once per frame
	void Update () {
	
	}
}
