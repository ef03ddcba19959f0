using UnityEngine;

/// <summary>
/// Looks up the "dot" child once at start; Update does nothing.
/// </summary>
public class weapons_button : MonoBehaviour {

	game_data _gamedata;
	Transform dot;	

	// Use this for initialization
	void Start () {
		_gamedata = game_data.Instance();
		dot = transform.FindChild("dot");
	}

	// Update is called once per frame
	void Update () {
	}
}
