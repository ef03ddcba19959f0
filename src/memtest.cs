/*
 * Shows id on a child named text and tints its own Image green while owner.get_done() is true,
 * grey otherwise. A button call with fn[0] of 1 calls owner._reset, and other codes are ignored.
 */
using UnityEngine;

public class memtest : MonoBehaviour {

	public string id;
	UnityEngine.UI.Text txt;
	[HideInInspector] public super_class owner;
	game_data _gamedata;

	void Start () {
		_gamedata = game_data.Instance();


		txt = transform.FindChild("text").gameObject.GetComponent<UnityEngine.UI.Text>();
		txt.text = id;
	}
	
	// Update is called once per frame
	void Update () {

		if (owner.get_done()) {
			gameObject.GetComponent<UnityEngine.UI.Image>().color = new Color(.5f,1,.5f,.75f);
		} else {
			gameObject.GetComponent<UnityEngine.UI.Image>().color = new Color(.5f,.5f,.5f,.5f);
		}
	}

	public void button_click (int[] fn) {
		switch (fn[0]) {
			case 1:
				owner._reset();
				break;
			default:
				break;
		}
	}




}
