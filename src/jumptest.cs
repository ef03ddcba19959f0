/*
 * A button that shows its jump value's name. When clicked with function code 1, it moves the
 * explorer to island fn[1] and enters it.
 */
using UnityEngine;
using UnityEngine.UI;

public class jumptest : MonoBehaviour {

	public _jumps jump;
	Text txt;
	 
	private game_data _gamedata;
 	
	// Use this for initialization
	void Start () 
	{
		_gamedata = game_data.Instance();
  		txt = this.transform.FindChild("text").gameObject.GetComponent<Text>();
  			txt.text = jump.ToString();	
	}
	
	// Update is called once per frame
	void Update () {
	
	} 
	
	/// <summary>
	/// For code 1, fn must hold at least two entries. Any other code does nothing.
	/// </summary>
	public void button_click(int [] fn)
	{
 		switch(fn[0])
		{
 			case 1:
				_gamedata._explorer.island_jump(fn[1]);
 				_gamedata._explorer.enter();
 				
			break;
 		}
		
	}

}
