using UnityEngine;

public class shields_button : MonoBehaviour {

	game_data _gamedata;
	Transform dot;

	// Use this for initialization
	void Start () {
		_gamedata = game_data.Instance();
		// Looks up the child named "dot"; it is null if no such child exists.
		dot = transform.FindChild("dot");
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
