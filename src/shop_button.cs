/*
 * Caches the game data instance and the child named dot at start.
 */
using UnityEngine;

public class shop_button:MonoBehaviour {
	game_data _gamedata;
	Transform dot;

	void Start() {
		_gamedata = game_data.Instance();
		dot = transform.FindChild("dot");
	}
	
	void Update() {
	
	}

}
