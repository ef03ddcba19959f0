/*
 * Destroys its own GameObject on Start unless the android flag is set; the other flags are not
 * read here.
 */
using UnityEngine;

public class platform_specific : MonoBehaviour {

	public bool pc = false;
	public bool ios = false;
	public bool android = false;
	public bool amazon = false;
	public bool wp8 = false;
	game_data _gamedata;

	void Start () {
		_gamedata = game_data.Instance();

		if (!android) Destroy(gameObject);
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
