using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Same setup as weapons_button: caches game data and the "dot" child at start.
/// </summary>
public class wings_button : MonoBehaviour {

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
