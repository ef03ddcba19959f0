/*
 * Fills one save-slot button from saved data for slot id. It first shows the empty "new game" look
 * with img[0] and hides the delete and ar buttons. If the saved play time is above zero, it shows
 * the song title and the play time with img[1] and reveals both buttons instead. img needs at
 * least two entries.
 */
using UnityEngine;
using UnityEngine.UI;

public class ui_save_slot : MonoBehaviour {

	public int id;
	public Texture2D[] img;
	public Transform del_btn;
	public Transform ar_btn;
	public Text text;

	game_data _gamedata;
	
	public void enter() {

		_gamedata = game_data.Instance();

		text.text = _gamedata.get_string("str_newgame");
		this.gameObject.GetComponent<RawImage>().texture = img[0];
		del_btn.gameObject.SetActive(false);
		ar_btn.gameObject.SetActive(false);

		float time = _gamedata.get_save_wrapper().GetFloat(game_data.ST_TIME, id);
		string title = _gamedata.get_save_wrapper().GetString(game_data.ST_SLOT_CURSONG, id);

		if (time > 0) {
			// Fractional seconds are floored before formatting; 3725.6 seconds prints as 01:02:05.
			System.TimeSpan t = new System.TimeSpan(0, 0, Mathf.FloorToInt(time));
			text.text = title + "\n" + _gamedata.get_string("str_playtime") + " " + t.ToString();
			this.gameObject.GetComponent<RawImage>().texture = img[1];
			del_btn.gameObject.SetActive(true);
			ar_btn.gameObject.SetActive(true);
		} 

	}
	
	// Use this for initialization
	void Start () {
		enter ();
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
