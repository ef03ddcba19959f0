using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the current dungeon key count, refreshed every frame.
/// </summary>
public class hud_keys : MonoBehaviour 
{
 	private float frame = 0.0f;
	
	private Text text;
	  
	private game_data _gamedata;
  
	// Use this for initialization
	void Start () 
	{
		// Expects a child named "text" with a Text component.
		text = this.transform.FindChild("text").gameObject.GetComponent<Text>();
		  
		_gamedata = game_data.Instance();
	}
	
	// Update is called once per frame
	void Update () 
	{
		text.text = _gamedata._game.get_dungeon_keys().ToString();
	}
}
