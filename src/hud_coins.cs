/*
 * Each frame, steps a coin animation through a 4 by 4 grid of cells and writes the player's coin
 * count into the child text.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Security.Cryptography;

/// <summary>
/// Animated coin icon plus the coin count.
/// </summary>
public class hud_coins : MonoBehaviour {
	private float frame;	
    private Text text;
    private game_data _gamedata;

	void Start () {
        text = transform.FindChild("text").gameObject.GetComponent<Text>();
        _gamedata=game_data.Instance();
	}

	void Update () {
		RawImage img = GetComponent<RawImage>();
		frame += _gamedata.life_time_delta*25;
		// Frame 5 gives column 1 and row 1, so uvRect is (0.25, -0.25, 0.25, 0.25).
		float x = Mathf.FloorToInt(frame)%4;
		float y = Mathf.FloorToInt(frame/4)%4;
		float mx = x * 0.25f;
		float my = 0.25f * y;
		my += 0.25f;
		img.uvRect = new Rect(mx,0.25f-my,0.25f,0.25f);
        text.text = _gamedata.plr_data.collectibles_count[(int)ItemType.Coins].ToString();
	}
}
