using UnityEngine;

public class run_main : MonoBehaviour {

	// Use this for initialization
	void Start () {
		// Immediately hands over to the "game" scene.
		Application.LoadLevel("game");
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
