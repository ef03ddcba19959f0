/*
 * Pulses the image's alpha between 0.375 and 0.625, scaled by game_data's ar_alpha, once about
 * every 1.26 seconds of real time.
 */
using UnityEngine;
using UnityEngine.UI;

public class card_hilight : MonoBehaviour {
	
	public int id;
	private UnityEngine.UI.Image img;
	private game_data _gamedata;
	
	void Start () 
	{
		img = gameObject.GetComponent<Image>();
		_gamedata = game_data.Instance();
	}
	
	void Update ()
	{
		float level = 0.5f + Mathf.Sin(Time.realtimeSinceStartup * 5.0f) * 0.125f;
		img.color = new Color(1.0f,1.0f,1.0f,level * _gamedata.ar_alpha);
	}
}
