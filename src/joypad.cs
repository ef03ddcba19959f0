/*
 * Sets which on-screen buttons are visible each frame from the dialog state in game_data. Each
 * Update first hides yes and no and shows action and item, then narrows this down. The lever hides
 * during any dialog, the item button hides while an NPC talks, and for a question yes and no
 * replace action and item once the last sentence has finished.
 */
using UnityEngine;
using UnityEngine.UI;

public class joypad : MonoBehaviour 
{
 	private game_data _gamedata;	 
  	public Transform btn_yes;
	public Transform btn_no;
 	public Transform btn_item;
  	public Transform btn_action;
	 public Transform btn_menu;
  	public Transform btn_lever;
   	public Transform btn_compass;
 	public Transform btn_ball;

 	
 
 
	// Use this for initialization
	void Start () 
	{
		_gamedata = game_data.Instance();
 	}
	
	// Update is called once per frame
	void Update () 
	{
		if(_gamedata._explorer.get_dialog_on())
		{
 			btn_lever.gameObject.SetActive(false);
 		}
		else
		{
			btn_lever.gameObject.SetActive(true);
		}
		
 		btn_yes.gameObject.SetActive(false);
		btn_no.gameObject.SetActive(false);
 		btn_action.gameObject.SetActive(true);
		btn_item.gameObject.SetActive(true);
		
		
		if(_gamedata.dialog_npc!=null && _gamedata.dialog_is_question)
		{
			btn_item.gameObject.SetActive(false);
			
			// With three sentences, current_sentence must reach 2 and sentence_over must be true
			// before yes and no appear.
			if(_gamedata.sentence_over && _gamedata.current_sentence>=_gamedata.dialog_sentences.Length-1)
			{
 				btn_action.gameObject.SetActive(false);
				btn_item.gameObject.SetActive(false);
 				btn_yes.gameObject.SetActive(true);
				btn_no.gameObject.SetActive(true);
			}
		}
		else
		if(_gamedata.dialog_npc!=null)
		{
			btn_item.gameObject.SetActive(false);
  
		}
		else
		{
			// Outside NPC dialogs, the item button shows only when an item is equipped.
			if(_gamedata.plr_data.current_item!=(int)ItemType.None)
			{
					btn_item.gameObject.SetActive(true);
			}
			else
			{
				btn_item.gameObject.SetActive(false);
			}
			
			btn_item.transform.FindChild("btn_item").gameObject.SetActive(true);
		}
	}
}
