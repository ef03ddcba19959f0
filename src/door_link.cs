using UnityEngine;

/// <summary>
/// Placeholder marker: turns off its collider and deactivates itself when play starts.
/// </summary>
public class door_link : MonoBehaviour {

	// Use this for initialization
	void Start () {
		this.gameObject.GetComponent<BoxCollider>().enabled = false;  
		this.gameObject.SetActive(false);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
