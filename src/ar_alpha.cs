using UnityEngine;
using UnityEngine.UI;

public class ar_alpha : MonoBehaviour {

	Image img;
	game_data _gamedata;


	// Use this for initialization
	void Start () {
		img = gameObject.GetComponent<Image>();
		_gamedata = game_data.Instance();
	}
	
	// Update is called once per frame
	void Update () {
		// The overlay is always white with alpha at half of the shared ar_alpha value.
		img.color = new Color(1,1,1,0.5f*_gamedata.ar_alpha);
	}
}
