/*
 * Shows the action, item, menu and lever hints until the matching bit of the player's
 * tutorial_mask is set (1, 2, 4 and 256). Start applies the mask once. Update also hides every
 * hint while a dialog is open, and turns the whole panel off once all four bits are set.
 */
using UnityEngine;
using UnityEngine.UI;

public class hud_tutorial : MonoBehaviour {

	public Transform item;
	public Transform action;
	public Transform menu;
	public Transform lever;
	
	private game_data _gamedata;
	
	// Use this for initialization
	void Start () 
	{
		_gamedata = game_data.Instance();
		
 		action.gameObject.SetActive( (_gamedata.plr_data.tutorial_mask&1)==0?true:false);
		item.gameObject.SetActive( (_gamedata.plr_data.tutorial_mask&2)==0?true:false); 
		menu.gameObject.SetActive( (_gamedata.plr_data.tutorial_mask&4)==0?true:false);
		lever.gameObject.SetActive( (_gamedata.plr_data.tutorial_mask&256)==0?true:false);
	}
	
	// Update is called once per frame
	void Update () 
	{
		// 263 is 1+2+4+256, so this holds only when all four hints have been seen. Deactivating
		// the object stops any further Update calls.
		if( (_gamedata.plr_data.tutorial_mask&263) == 263 )
		{
			this.gameObject.SetActive(false);
			return;
		}
		
  		action.gameObject.SetActive( (_gamedata.plr_data.tutorial_mask&1)==0 && (!_gamedata._explorer.get_dialog_on())?true:false);
		item.gameObject.SetActive( (_gamedata.plr_data.tutorial_mask&2)==0  && (!_gamedata._explorer.get_dialog_on())?true:false); 
		menu.gameObject.SetActive( (_gamedata.plr_data.tutorial_mask&4)==0 && (!_gamedata._explorer.get_dialog_on())?true:false);
		lever.gameObject.SetActive( (_gamedata.plr_data.tutorial_mask&256)==0 && (!_gamedata._explorer.get_dialog_on())?true:false);

	}
}
