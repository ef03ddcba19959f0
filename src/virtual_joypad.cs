/*
 * Turns keyboard, mouse or touch input into button states and a 2D axis that other code reads
 * through get_button_pressed, get_button_single_touch and get_axis. Each frame it gathers screen
 * points, updates the first five buttons, anchors an on-screen stick where a touch lands on the
 * left half of the screen, and derives the axis from how far that touch has dragged. It also fades
 * the stick graphics and scales pressed buttons. The first use of the stick or of each button sets
 * a bit in the player's tutorial mask and saves it.
 */
using UnityEngine;
using UnityEngine.UI;

public class virtual_joypad : MonoBehaviour {
	
	public Transform [] button;
	public Camera cam;
	public Canvas canvas;
	public joypad hud_joypad;
	
	bool analogic_on;
	Vector2 axis;
	bool pressed_a, pressed_b, pressed_c;
	Vector2 start_analogic;
	Vector2 start_anchor;
	Vector2 origin_anchor;
	Vector2 [] touches;
	int num_touches;
	bool [] button_pressed;
	/// <summary>
	/// True only in the frame a button goes from released to pressed; Update clears slots 0 to 4
	/// first.
	/// </summary>
	bool [] button_single_touch;
	/// <summary>
	/// Alpha of the compass and ball images. It eases toward 0.5 while the stick is held and toward
	/// 1 while it is idle.
	/// </summary>
	float analogic_idle = 1;
	float an_dmp;
	
	game_data _gamedata;

	// Use this for initialization
	void Start () {
		
		_gamedata = game_data.Instance();
		
		num_touches = 0;
		touches = new Vector2 [32];
		for (int n = 0; n < 32; n++) {
			touches[n] = new Vector2(0, 0);
		}
		
		button_pressed = new bool[8];
		button_single_touch = new bool[8];

		RectTransform t = hud_joypad.btn_lever.gameObject.GetComponent<RectTransform>();
		origin_anchor = t.anchoredPosition;
		
	}
	
	public bool get_button_pressed(int n) {
		return button_pressed[n];
	}
	
	public bool get_button_single_touch(int n) {
		return button_single_touch[n];
	}

	public Vector2 get_axis() {
		return axis;
	}
	
	// Update is called once per frame
	void Update () {
		
		button_single_touch[0] = false;
		button_single_touch[1] = false;
		button_single_touch[2] = false;
		button_single_touch[3] = false;
		button_single_touch[4] = false;
		// The axis starts from the Horizontal and Vertical input axes and is overwritten below
		// while the stick is active.
		axis = new Vector3(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical"));

		if (analogic_on) {
			analogic_idle = Mathf.SmoothDamp(analogic_idle, 0.5f, ref an_dmp, 0.5f, 500);
		}
		else {
			RectTransform t = hud_joypad.btn_lever.gameObject.GetComponent<RectTransform>();
			t.anchoredPosition = origin_anchor;
			analogic_idle = Mathf.SmoothDamp(analogic_idle, 1.0f, ref an_dmp, 1.0f, 500);
		}

		Color c = hud_joypad.btn_compass.gameObject.GetComponent<Image>().color;
		c.a = analogic_idle;
		hud_joypad.btn_compass.gameObject.GetComponent<Image>().color = c;

		c = hud_joypad.btn_ball.gameObject.GetComponent<Image>().color;
		c.a = analogic_idle;
		hud_joypad.btn_ball.gameObject.GetComponent<Image>().color = c;

		num_touches = 0;
		// On desktop a held left mouse button counts as one touch, so the stick can also be
		// dragged with the mouse.
		if (Application.platform !=  RuntimePlatform.IPhonePlayer
		    && Application.platform !=  RuntimePlatform.Android) {
			if (Input.GetMouseButton (0)) {
				touches [num_touches].x = Input.mousePosition.x;
				touches [num_touches].y = Input.mousePosition.y;
				num_touches++;
			}
		} 
		else {
			if (Input.touchCount > 0) {
				for (int n = 0; n < Input.touchCount; n++) {
					touches [num_touches].x = Input.touches [n].position.x;
					touches [num_touches].y = Input.touches [n].position.y;
					num_touches++;
					// At most 31 touch points are stored each frame.
					if (num_touches >= 31) {
						break;
					}
				}
			}
		}

		if (Application.platform !=  RuntimePlatform.IPhonePlayer
			    && Application.platform !=  RuntimePlatform.Android) {
			// Fire1 drives slots 0 and 4 and Fire2 drives slots 1 and 3; slot 2 is never set on
			// desktop.
			if (Input.GetButton("Fire1")) {
				if (!button_pressed [0]) {
					button_single_touch [0] = true;
				}
				button_pressed[0] = true;
			}
			else {
				button_pressed[0] = false;
			}

			if (Input.GetButton("Fire2")) {
				if (!button_pressed [1]) {
					button_single_touch [1] = true;
				}
				button_pressed [1] = true;
			} 
			else {
				button_pressed [1] = false;
			}
			if (Input.GetButton("Fire2")) {
				if (!button_pressed [3]) {
					button_single_touch [3] = true;
				}
				button_pressed [3] = true;
			}
			else {
				button_pressed [3] = false;
			}
			if (Input.GetButton("Fire1")) {
				if (!button_pressed [4]) {
					button_single_touch [4] = true;
				}
				button_pressed[4] = true;
			}
			else {
				button_pressed[4] = false;
			}
		}
		else {
			// On mobile a button is pressed when any touch falls inside its rectangle while it is
			// active; button needs at least five entries.
			for (int n = 0; n < 5; n++) {
				RectTransform t = button[n].gameObject.GetComponent<RectTransform>();
				bool touching = false;
				for(int num = 0 ; num < num_touches ; num ++) {
					if(button[n].gameObject.activeSelf && RectTransformUtility.RectangleContainsScreenPoint(t, touches[num], cam)) {
						if (!button_pressed [n]) {
							button_single_touch [n] = true;
						}
						button_pressed[n] = true;
						touching = true;
						break;
					}
				}
				if (!touching) {
					button_pressed [n] = false;
				}
			}
			
			
			
		}
		
		for (int num = 0 ; num < num_touches ; num ++) {
			// The first left-half touch while the stick is off sets its centre. The screen point
			// is turned into a canvas position relative to the centre: with a 1920x1080 screen and
			// a 1280x720 canvas, a touch at (480, 270) gives (-320, -180).
			if (touches[num].x < Screen.width/2 && !analogic_on) {
				analogic_on = true;
				start_analogic = touches[num];
				
				RectTransform t = 	hud_joypad.btn_lever.gameObject.GetComponent<RectTransform>();
				
				Vector3 v = new Vector3(canvas.GetComponent<RectTransform>().sizeDelta.x, 
				                        canvas.GetComponent<RectTransform>().sizeDelta.y, 
				                        0);
				
				Vector3 v3 = new Vector3(start_analogic.x, start_analogic.y, 0.03f);
				float xf = v3.x / Screen.width;
				float yf = v3.y / Screen.height;
				
				Vector3 v2 = new Vector3(v.x * xf - v.x/2, 
				                         v.y * yf - v.y/2);
				
				t.anchoredPosition = new Vector2(v2.x, v2.y);
				
				start_anchor = t.anchoredPosition;
				
				break;
			} 
		}
		
		// With no touches the stick turns off; resetting the alpha to 0 makes the graphics fade
		// back in from transparent.
		if (num_touches <= 0) {
			if (analogic_on) {
				analogic_idle = 0;
			}
			analogic_on = false;
		} 
		
		if (analogic_on) {

			for (int t = 0; t < num_touches; t++) {
				
				if (touches[t].x < Screen.width/2) {
				
					// The drag is taken as a fraction of the screen size. When dpi is known it
					// becomes centimetres by multiplying by the screen's physical size: at 320 dpi
					// a 1920-pixel screen is 15.24 cm, so a 160-pixel drag gives 1.27.
					axis.x = touches[t].x - start_analogic.x;
					axis.y = touches[t].y - start_analogic.y;
					
					axis.x /= Screen.width;
					axis.y /= Screen.height;
					if (Screen.dpi != 0) {
						float real_scr_x = Screen.width/Screen.dpi * 2.54f;
						float real_scr_y = Screen.height/Screen.dpi * 2.54f;
						axis.x *= real_scr_x;
						axis.y *= real_scr_y;
						
						axis.x /= 1.0f;
						axis.y /= 1.0f;
					}
					
					RectTransform t1 = hud_joypad.btn_ball.gameObject.GetComponent<RectTransform>();
	
					Vector3 v = new Vector3(canvas.GetComponent<RectTransform>().sizeDelta.x, 
					                        canvas.GetComponent<RectTransform>().sizeDelta.y, 
					                        0);
					
					Vector3 v3 = new Vector3(touches[t].x, touches[t].y, 0.03f);
					float xf = v3.x / Screen.width;
					float yf = v3.y / Screen.height;
					
					Vector3 v2 = new Vector3(v.x * xf - v.x/2, 
					                         v.y * yf - v.y/2);
					
					// The ball sits at the touch relative to the stick's centre, limited to 70
					// canvas units on each axis.
					Vector2 v2r = new Vector2(v2.x - start_anchor.x, v2.y - start_anchor.y);
					
					v2r.x = Mathf.Clamp(v2r.x, -70.0f, 70.0f);
					v2r.y = Mathf.Clamp(v2r.y, -70.0f, 70.0f);
					
					t1.anchoredPosition = v2r;
					
					break;
				}
				
			}
			
			
			
		} else {
			
			RectTransform t = hud_joypad.btn_ball.gameObject.GetComponent<RectTransform>();
			t.anchoredPosition = new Vector2(0, 0);
			
		}
		
		// After clamping to [-1, 1], Normalize stretches any non-negligible input to unit length,
		// so the axis carries direction only.
		axis.x = Mathf.Clamp(axis.x, -1.0f, 1.0f);
		axis.y = Mathf.Clamp(axis.y, -1.0f, 1.0f);
		axis.Normalize();
		// Bit 256 marks that the stick has been used; it is written and saved only the first time.
		if (axis.magnitude >= 0.5f && (_gamedata.plr_data.tutorial_mask & 256) == 0) {
			_gamedata.plr_data.tutorial_mask = (short)(_gamedata.plr_data.tutorial_mask | 256);
			_gamedata.plr_data.save_basic(_gamedata.get_save_wrapper());
		}
		
		for (int n = 0; n < 5; n++) {
			if (button[n] != null) {
				if (button_pressed[n]) {
					// Pressed buttons shrink to 85%. Bit 1 << n marks the first press of button n,
					// saved once.
					button[n].transform.localScale = new Vector3(0.85f, 0.85f, 0.85f);
					if ((_gamedata.plr_data.tutorial_mask & (1 << n)) == 0) {
						_gamedata.plr_data.tutorial_mask = (short)(_gamedata.plr_data.tutorial_mask | (1 << n));
						_gamedata.plr_data.save_basic(_gamedata.get_save_wrapper());
					}
				}
				else {
					button[n].transform.localScale = new Vector3(1, 1, 1);
				}
			}
		}
		
	}
}
