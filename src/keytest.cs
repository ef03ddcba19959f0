/*
 * A panel for one key that shows the key's name, tints green when the key is on and red when it is
 * off, and dims its button when off. Clicks arrive through canvas_button receivers with a function
 * code: 1 toggles the key, and 2 adds one of the associated item to the player's stock.
 * associate_item supplies the item and reveals the add button.
 */
using UnityEngine;
using UnityEngine.UI;

public class keytest : MonoBehaviour {

	
	public _keys operates_on_key ;
 	
 	private Image panel;
	private Image btn;
	private Image btn_add;
	
 	private Text txt;
	 
	private game_data _gamedata;
 	private item _item;
	
	public void associate_item(item it)
	{
		_item = it;
		
		// The button is looked up here as well because this call may come before Start has cached
		// it.
		btn_add = this.transform.FindChild("btn_add").gameObject.GetComponent<Image>();

		btn_add.gameObject.SetActive(true);
	}
	void Start ()
	{
		_gamedata = game_data.Instance();
		
		panel = this.gameObject.GetComponent<Image>();
 		txt = this.transform.FindChild("text").gameObject.GetComponent<Text>();
  		btn = this.transform.FindChild("btn").gameObject.GetComponent<Image>();
		btn_add = this.transform.FindChild("btn_add").gameObject.GetComponent<Image>();
		btn.gameObject.GetComponent<canvas_button>().receiver = this.transform;
		btn_add.gameObject.GetComponent<canvas_button>().receiver = this.transform;
		// The add button stays hidden until associate_item is called, which may have run already.
		btn_add.gameObject.SetActive(_item != null);
		
 		txt.text = operates_on_key.ToString();
		
		bool state = _gamedata.key_is_on((int)operates_on_key);
		
		btn.color = new Color(1,1,1,state?1.0f:0.5f);
 		
	}
	
	// Update is called once per frame
	void Update () 
	{
		bool state = _gamedata.key_is_on((int)operates_on_key);

		// When on, the panel is half-transparent green (0,1,0,0.5). When off, it is
		// half-transparent red (1,0,0,0.5).
		panel.color = new Color(state?0:1.0f,state?1.0f:0.0f,0.0f,0.5f);
 
		btn.color = new Color(1,1,1,state?1.0f:0.5f);
		
	}
	
	public void button_click(int [] fn)
	{
		bool toggle =true;
		bool state = _gamedata.key_is_on((int)operates_on_key);
 		
		switch(fn[0])
		{
			case 2:
 				// This code reads _item, so it is reached through the add button that
 				// associate_item shows. A key raises the dungeon key count, and any other item
 				// raises collectibles_count at its type index.
 				if(_item.type == ItemType.Key)
					_gamedata._game.add_dungeon_key();
				else
 					_gamedata.plr_data.collectibles_count[(int)_item.type]++;
				
				_gamedata._explorer.get_hud().update_items(_gamedata._game.get_items());
			break;
			case 1:
			
				// XOR with true inverts the state just read from game_data, so each click flips
				// the key. book_check and the item HUD refresh then follow.
				state ^= toggle;
  				Debug.Log("operating on key "+operates_on_key.ToString());
 				_gamedata._explorer.set_key(operates_on_key, state, true);
  				
				btn.color = new Color(1,1,1,state?1.0f:0.5f);
				
				_gamedata._explorer.book_check(operates_on_key,0.0f);
				
				_gamedata._explorer.get_hud().update_items(_gamedata._game.get_items());
			break;
 		}
		
	}
}
