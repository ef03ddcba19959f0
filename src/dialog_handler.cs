/*
 * Types out the current sentence from game_data one letter every 0.075 seconds and rebuilds the
 * rich text each frame. Quoted parts are shown in red. At the sentence end it sets sentence_over,
 * and it blinks the continue marker while more sentences follow. While a dialog NPC is set, it
 * also drives time_speech on the same letter ticks. The yes and no buttons both end the dialog
 * through the player, and are ignored while fade_white is positive.
 */
using UnityEngine;
using UnityEngine.UI;

public class dialog_handler : MonoBehaviour {
	
	public Transform cnt_text;
	public Transform dlg_yes;
	public Transform dlg_no;
	
	private float time_cursor;
	private Text text;
	private game_data _gamedata;
	
	void Start () 
	{
		reset();
	}
	
	public void reset()
	{
		_gamedata = game_data.Instance();
		time_cursor = 0.0f;
		_gamedata.time_speech = 0.0f;
		text = transform.FindChild("text").gameObject.GetComponent<Text>();
		text.text = string.Empty;
		// reset hides both choices, and nothing in this class shows them again.
		dlg_yes.gameObject.SetActive(false);
		dlg_no.gameObject.SetActive(false);
	}
	
	void Update () 
	{
		bool toggle = true;
		// Only the letters typed so far are shown.
		string line = _gamedata.dialog_sentences[_gamedata.current_sentence].Substring(0,_gamedata.current_letter);
		string sentence = "<color=#000000ff>";
		bool inside=false;
		
		foreach(char i in line)
		{
			// A straight quote or either curly quote, 8220 or 8221, toggles the red state. The
			// opening quote itself is drawn red, and the closing quote is added before red is
			// closed. For He said "hi", the part "hi" with both quotes comes out red.
			if ((i== '"')||(i==8220)||(i==8221))
			{
				inside^= toggle;
				if (inside)
				{
					sentence+="</color><color=#ff0000ff>";
				} else {
					sentence+=i;
					sentence+="</color><color=#000000ff>";
					continue;
				}
			}
			sentence+=i;
		}
		sentence+="</color>";
		text.text = sentence;
		
		// The continue marker blinks only when another sentence follows; the 4 bit of a 30 fps frame
		// count flips about every 0.13 s.
		if ((_gamedata.sentence_over)&&(_gamedata.current_sentence < _gamedata.dialog_sentences.Length-1))
		{
			int blink_frame = Mathf.FloorToInt(Time.realtimeSinceStartup * 30.0f);
			if ((blink_frame & 4) !=0) 
			{
				cnt_text.gameObject.SetActive(false);
			}
			else
			{
				cnt_text.gameObject.SetActive(true);
			}
		} 
		else
		{
			cnt_text.gameObject.SetActive(false);
		}
		
		if (time_cursor <= 0.0f)
		{
			// When current_letter reaches the length, letters stop and sentence_over is set on
			// that tick.
			if (_gamedata.current_letter < _gamedata.dialog_sentences[_gamedata.current_sentence].Length)
			{
				_gamedata.current_letter++;	
			} else {
				_gamedata.sentence_over = true;
			}
			time_cursor = 0.075f;
			
			if (_gamedata.dialog_npc != null)
			{
				if (_gamedata.time_speech <= 0.0f)
				{
					if (!_gamedata.sentence_over)
					{
						// Random.value times 2, floored, is mostly 0 or 1, so speech usually lasts
						// 1 or 2 letter ticks before it counts down.
						_gamedata.time_speech = 1 + Mathf.FloorToInt(Random.value*2.0f);
					}
				} else {
					_gamedata.time_speech -- ;
				}
			}
		} else
		{
			time_cursor -= Time.deltaTime;
		}
	}
	
	public void button_click(int[] fn)
	{
		if (_gamedata.fade_white > 0.0f)
		{
			return;
		}
		switch(fn[0])
		{
		case 0 : // YES
			
			Debug.Log("YES");
			_gamedata._explorer.get_player().end_dialog();
			
			break;
		case 1 : // NO
			
			Debug.Log("NO");
			
			_gamedata._explorer.get_player().end_dialog();

			break;
		}
	}
	
}
