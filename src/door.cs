/*
 * Places a door in the level and tracks whether it is open through the shared state machine of
 * super_class. initialize builds the instance once, picks the starting state and finds the door's
 * solid collider. The open and closed states then turn that collider off and on, so a closed door
 * blocks movement. Doors that need a normal or boss key and are memorized take their state from
 * the saved done flag, which instance_reset clears. Update refreshes the debug hint, then advances
 * animations and the state machine each frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class door : super_class
{
	[Space(32)]
	[Header ("Door parameters")]

	public Transform linked_door;
	
	public bool need_key = false;
	public bool need_click = false;
	
	public _links external_link;
	
	public _jumps jump;
	
	public _keys need_boss_key;
	public _keys release_key_on_entering;
	public _keys release_key_on_opening;
	
	public string on_closed_dialog;

	bool iam_clone;
	bool is_open;
	BoxCollider collider;

	public string get_dialogs() {
		return 	_gamedata.get_dialog(on_closed_dialog);
	}

	/// <summary>
	/// True when k is either key this door releases, on entering or on opening; need_boss_key is
	/// not checked here.
	/// </summary>
	public override bool _references_key(_keys k) {
		
		if (release_key_on_entering == k || release_key_on_opening == k) {
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// The local point (0, 0.03, 1) is moved by the door's position and rotation only, with scale
	/// fixed at 1, so it lies one unit along the door's local forward axis whatever its scale; a
	/// door at (5,0,0) with no rotation gives (5, 0.03, 1).
	/// </summary>
	public Vector3 get_spawn_point() {
		
		Vector3 v = new Vector3(0.0f, 0.03f, 1.0f);
		
		Matrix4x4 MI;
		MI = new Matrix4x4();
		MI.SetTRS (transform.position, transform.rotation, new Vector3(1.0f, 1.0f, 1.0f));
		v = MI.MultiplyPoint (v);
		
		return v;
	}

	public override void initialize(bool soft = false) {
		
		if (!initialized) {
			initialized = true;
			instantiate ();
		}

		origin = new Vector3(0.0f, 0.0f, 0.0f);
		post_initialize(soft);

		// A key-gated door that is memorized opens at start only when its saved done flag is set;
		// every other door starts open or closed from is_open.
		if ((need_key || need_boss_key != _keys.none) && memorize) {
			if (get_done()) {
				_state_machine.set_initial_state( (int)super_class.state.open);
			}
		} else {
			if (is_open) {
				_state_machine.set_initial_state ( (int)super_class.state.open);
			} else {
				_state_machine.set_initial_state ( (int)super_class.state.closed);
			}
		}

		// The first non-trigger BoxCollider under the instance is taken as the door's blocking
		// collider; if none is found it stays null and the state handlers skip it.
		foreach (BoxCollider c in _instance.gameObject.GetComponentsInChildren<BoxCollider>()) {
			if (!c.isTrigger) {
				collider = c;
				break;
			}
		}
	}

	public BoxCollider get_collider() {
		return collider;
	}

	/// <summary>
	/// Opens a key-gated door that is already done, then applies the current is_open flag.
	/// </summary>
	internal override void state_idle_enter() {
		if (need_key || need_boss_key != _keys.none) {
			if (get_done()) {
				open(true);
			}
		}
	
		if (is_open) {
			open(true);
		} else {
			close ();
		}
	}

	internal override void state_open_enter() {
		is_open = true;
		if (collider != null) {
			collider.enabled = false;
		}
	}

	/// <summary>
	/// Does nothing before the instance exists, and acts only on memorized key-gated doors: it
	/// clears the done flag, saves that, and closes the door.
	/// </summary>
	public void instance_reset(){
		if (_instance == null) {
			return;
		}
		if (need_key || need_boss_key != _keys.none) {
			if (memorize) {
				set_done(false);
				save();
				close ();
			}
		}
	}

	internal override void state_open_update(){
	}
	

	internal override void state_closed_enter() {
		is_open = false;
		if (collider != null) {
			collider.enabled = true;
		}
	}

	internal override void state_closed_update(){
	
	}

	void Update () {

		// Debug label text is the done flag followed by the current state's name.
		if (hint_debug != null) {
			hint_debug.transform.GetChild(0).gameObject.GetComponent<Text>().text = get_done().ToString() + " " + ((state)_state_machine.get_state()).ToString();
		}

		if (animsbank != null) {
			animsbank.update();
		}
		_state_machine.update(Time.deltaTime);

		_update();
	}

}
