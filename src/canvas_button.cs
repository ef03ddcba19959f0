/*
 * Turns a UI rect into a click button that fires on release, not on press. Each frame it first
 * animates a shrink-and-recover pulse, then, while working, not locked and not selected, it polls
 * the input component for hover and for press state. A click counts only when the press began
 * inside the rect, the release is also inside, and the game's drag time is under 0.25.
 * call_function then forwards the click to the receiver and marks the button selected until reset
 * clears it.
 */
using UnityEngine;

public class canvas_button : MonoBehaviour {

	private RectTransform rectTransform;

	public Camera camera;
	public Canvas canvas;

	public bool locked;
	public bool signal_button_over;
	public bool working;
	public bool wrong;
	public bool self_destroy;
	public bool inside_only;
	public int function_id;
	public int data;
	public int priority;
	public Transform receiver;
	public Transform []receivers;
	public bool btn_feedback = true;
	public bool autoreset = true;
	public float inactivity_time = 0.25f;

	private bool selected;
	private bool pressed;
	private input input_class;
	private float inactive_time;
	private float frame_internal;
	private bool start_inside;
	private game_data _gamedata;
	private Vector3 scale;
	private float feedback;
	private bool clicked;

	void Start()
	{
		// Starting as pressed means the first frame of a held input is not seen as a new press, so
		// start_inside is not worked out from it.
		pressed = true;
		_gamedata = game_data.Instance();
		input_class = GetComponent<input>();
		reset ();
		scale = transform.localScale;
	}
	
	public void reset()
	{
		feedback = 0.0f;
		clicked = false;
		selected = false;
		pressed = true;
		// Unlike call_function, reset sets only a short wait. Update counts it down, but
		// nothing reads it, so it holds nothing back.
		inactive_time = 0.025f;
		rectTransform = GetComponent<RectTransform>();
	}
	
	void Update ()
	{
		if (btn_feedback)
		{
			// The scale dips along half a sine as feedback falls from 1 to 0 over an eighth of a
			// second; at feedback 0.5, size is about 1 - 0.2 = 0.8.
			float size = 1.0f - Mathf.Sin(feedback * 3.14f) * 0.2f;
			transform.localScale = new Vector3(scale.x * size, scale.y * size, scale.z);
			if (feedback > 0)
			{
				feedback -= Time.deltaTime * 8.0f;
				if (feedback <= 0.0f)
				{
					feedback = 0.0f;
				}
			}
		}
		if (working)
		{
			
			if (!locked)
			{
				// Once call_function sets selected, hover and clicks are ignored until reset runs;
				// with autoreset this happens inside the same call.
				if (!selected)
				{
					
					// Hover only sends button_over to the receivers list and the single receiver;
					// clicks go to receiver alone.
					if (signal_button_over && input_class != null)
					{
						bool inside = false;
						Vector2 localMousePosition = input_class.get_click_pos();
            			RectTransform rect = GetComponent<RectTransform>();
            			if (RectTransformUtility.RectangleContainsScreenPoint(rect, localMousePosition, camera))
            			{
							inside = true;
						}
						if (inside)
						{
							if (receivers !=null)
							{
								for (int i=0;i<receivers.Length;i++)
								{
									receivers[i].gameObject.SendMessage("button_over");
								}
							}
							if (receiver != null)
							{
								receiver.gameObject.SendMessage("button_over");
							}
						}
					}
					
					if (input_class == null)
					{
						Debug.Log(gameObject.name + " no input ");
					}
					else
					{
						if (input_class.get_click(0)==true)
						{
							// start_inside is only taken on the frame the press begins, so later
							// pointer movement while held does not change it.
							if (!pressed)
							{
								start_inside = false;
								Vector2 localMousePosition = input_class.get_click_pos();
								RectTransform rect = GetComponent<RectTransform>();
								if (RectTransformUtility.RectangleContainsScreenPoint(rect,localMousePosition,camera))
								{
									start_inside = true;
								}
							}
							pressed = true;
						}
						else
						{
							inactive_time-=Time.deltaTime;
							// Releasing after a drag of 0.25 or more does not click, even inside
							// the rect.
							if (pressed == true && _gamedata.drag_time < 0.25f)
							{
								Vector2 localMousePosition = input_class.get_click_pos();
            					RectTransform rect = GetComponent<RectTransform>();
            					if (RectTransformUtility.RectangleContainsScreenPoint(rect, localMousePosition, camera) && start_inside)
								{
									call_function();
								}
							}
							pressed = false;
						}
            		}
					
				} 
			} 
		} 
	} 
	
	void call_function()
	{
		// Only slots 0 and 1 are filled; receivers see slots 2 and 3 as zero.
		int[] parameters = new int[4];
		selected = true;
		parameters[0] = function_id;
		parameters[1] = data;
		if (receiver != null)
		{
			// A shop_item on the receiver takes the button itself instead, and no message is sent,
			// whatever wrong is set to.
			shop_item shopper = receiver.gameObject.GetComponent<shop_item>();
			if (shopper != null)
			{
				shopper.add_button_clicked(this);
			}
			else 
			if (wrong)
			{
				receiver.gameObject.SendMessage("button_click_wrong", parameters);
			} 
			else 
			{
				receiver.gameObject.SendMessage("button_click", parameters);
			}
		}
		if (autoreset)
		{
			reset ();
		}
		if (self_destroy)
		{
			Destroy (gameObject);
		}
		// These run after reset so the pulse and the click flag set here are not cleared by it.
		inactive_time = inactivity_time;
		clicked = true;
		feedback = 1.0f;
	}
	
	void check_button()
	{
		Vector2 localMousePosition = input_class.get_click_pos();
		RectTransform rect = GetComponent<RectTransform>();
		if (RectTransformUtility.RectangleContainsScreenPoint(rect,localMousePosition,camera))
		{
			call_function();
		}
	}
}
