/*
 * A panel for one ItemType that shows its name and live count, with plus and minus child buttons.
 * Start points both buttons' receiver at this panel, so their clicks arrive as button_click.
 * Function 3 adds one and function 4 removes one; Key goes through the game's dungeon key calls.
 * After each change the explorer's HUD is refreshed with the game's items.
 */
using UnityEngine;
using UnityEngine.UI;

public class coltest : MonoBehaviour {


	public ItemType type;

	private Image panel;
	private Text txt;
	private Text num;
	private game_data _gamedata;

	private Image btn_add;
	private Image btn_sub;

	/// <summary>
	/// The label is only set from type in Start, so a type assigned after Start does not change the
	/// shown name.
	/// </summary>
	public void associate_collectible(ItemType co)
	{
		type = co;

		btn_add = transform.FindChild("btn_add").gameObject.GetComponent<Image>();
		btn_add.gameObject.SetActive(true);

		btn_sub = transform.FindChild("btn_sub").gameObject.GetComponent<Image>();
		btn_sub.gameObject.SetActive(true);
	}
	
	void Start () 
	{
		_gamedata = game_data.Instance();


		panel = gameObject.GetComponent<Image>();
		txt  = transform.FindChild("text").gameObject.GetComponent<Text>();
		num  = transform.FindChild("num").gameObject.GetComponent<Text>();
		btn_add = transform.FindChild("btn_add").gameObject.GetComponent<Image>();
		btn_sub = transform.FindChild("btn_sub").gameObject.GetComponent<Image>();

		btn_add.gameObject.GetComponent<canvas_button>().receiver = transform;
		btn_sub.gameObject.GetComponent<canvas_button>().receiver = transform;

		txt.text = type.ToString();
	}
	

	void Update () {
	

		// The count is indexed by the enum's integer value.
		num.text = _gamedata.plr_data.collectibles_count[(int)type].ToString();
		panel.color = new Color(1.0f,1.0f,0.0f,0.5f);
	}

	public void button_click(int[] fn)
	{
		switch(fn[0])
		{
		case 3 : // GHOST +

			if (type == ItemType.Key)
			{
				_gamedata._game.add_dungeon_key();
			} else
			{
				_gamedata.plr_data.collectibles_count[(int)type] ++;
			}
			_gamedata._explorer.get_hud().update_items(_gamedata._game.get_items());


			break;
		case 4 : // GHOST -
			
			if (type == ItemType.Key)
			{
				_gamedata._game.consume_dungeon_key();
			} else
			if (_gamedata.plr_data.collectibles_count[(int)type] > 0)
			{
				_gamedata.plr_data.collectibles_count[(int)type] --;
			}
			_gamedata._explorer.get_hud().update_items(_gamedata._game.get_items());
			break;

		}		
		
	}
	
	
}
