/*
 * Each frame, draws up to ten hearts from the player's data, showing lives_max hearts and tinting
 * those beyond the current lives black.
 */
using UnityEngine;
using UnityEngine.UI;

public class hud_lifebar : MonoBehaviour {

 	public Sprite[] heart_states;
 
 	private Image[] hearts;
 	
	private game_data _gamedata;
	
	// Use this for initialization
	void Start () 
	{
		_gamedata = game_data.Instance();
		
		// Children named h0 to h9 must exist under this object, because each FindChild result is
		// used without a check.
		hearts = new Image[10];
		
		for (int i = 0; i < 10; i++) 
		{
 			string name = "h" + i.ToString();
 			hearts[i] = this.transform.FindChild(name).gameObject.GetComponent<Image>();
		}
	}
	
	// Update is called once per frame
	void Update () {
	
		for (int i = 0; i < 10; i++) 
		{
			if (i < _gamedata.plr_data.lives_max) 
			{
				hearts [i].gameObject.SetActive (true);
				// Both branches use heart_states[0], so only the colour tells a full heart from an
				// empty one. With lives_max 5 and lives 3, h0 to h2 are white, h3 and h4 are
				// black, and h5 to h9 are hidden.
				if (i < _gamedata.plr_data.lives)
				{
					hearts [i].sprite = heart_states [0];
					hearts[i].color = new Color(1,1,1,1);
				}
				else
				{
					hearts [i].sprite = heart_states [0];
					hearts[i].color = new Color(0,0,0,1);
				}

			} 
			else 
				hearts [i].gameObject.SetActive (false);
 		}
	}
}
