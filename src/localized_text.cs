using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Swaps a Text's content, used as a lookup key, for its translation once at start.
/// </summary>
public class localized_text : MonoBehaviour {

 	private game_data _gamedata;
	// Use this for initialization
	void Start () 
	{
		_gamedata = game_data.Instance();
		Text tt = this.gameObject.GetComponent<Text>();
		
		if(tt)
		{
			tt.text = _gamedata.get_string(tt.text);
  		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
