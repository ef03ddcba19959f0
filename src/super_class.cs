/*
 * Base behaviour for interactive room objects. It swaps its placeholder mesh for a prefab
 * instance, runs the instance through a state machine, and changes its visible state when game
 * keys change. instantiate builds the state machine and spawns the prefab that prefab_idx selects
 * from the game parameter list matching the attached component type. room_on then runs
 * post_initialize, which shows or hides the instance. check_activators tests the activator keys
 * and, according to Activation.behaviour, moves the object between active and idle, appear and
 * disappear, or open and closed. With memorize set, the done flags (and optionally the local
 * position) persist through the save wrapper under keys built from name_id.
 */
using UnityEngine;
using UnityEngine.UI;

public class super_class : MonoBehaviour
{
	/// <summary>
	/// One activator condition: it is met when the game data reports the key as on and key_status
	/// is On, or reports it as off and key_status is Off.
	/// </summary>
	[System.Serializable]
	public class key_behaviour
	{
		public _keys key;
		public _key_status key_status;
		/// <summary>
		/// Runtime flag set by check_activators when this condition is met while exact_order is in
		/// force; act_behaviour.reset clears it.
		/// </summary>
		[HideInInspector] public bool done;
	}

	/// <summary>
	/// Rules for when and how the object changes state in response to keys: the activator list, the
	/// behaviour to apply, a key that removes the object, and order and delay options.
	/// </summary>
	[System.Serializable]
	public class act_behaviour
	{
		public ActivationType behaviour;
		public key_behaviour[] key_activators;
		public _keys disappear_on_key;
		public _key_status disappear_on_key_status;
		public bool look_at_me;
		public float look_at_me_time = 1.5f;
		public bool dont_freeze_me;
		public bool special_event_sound;
		/// <summary>
		/// When set, is_activable refuses to activate until order_pos reaches the number of
		/// activators, so matching all keys is not enough; they must be met in list order.
		/// </summary>
		public bool exact_order;
		/// <summary>
		/// When set, matching every key in the wrong order clears those keys through the explorer
		/// and restarts the sequence; an Open object also restarts it when it is closed.
		/// </summary>
		public bool reset_order;
		/// <summary>
		/// Seconds passed to the delayed state change for appear, open and close; appear also hides
		/// the instance for this long.
		/// </summary>
		public float delay;
		/// <summary>
		/// Count of activators met in sequence; check_activators advances it and
		/// act_behaviour.reset zeroes it.
		/// </summary>
		[HideInInspector] public int order_pos;


		/// <summary>
		/// Restarts exact-order tracking by zeroing the position and clearing every activator's
		/// done flag; with a null activator array only the position is cleared.
		/// </summary>
		public void reset()
		{
			order_pos = 0;
			if (key_activators != null)
				for (int i = 0; i < key_activators.Length; i++)
					key_activators[i].done = false;
		}
	}

	public enum ActivationType
	{
		None,
		Activate,
		Deactivate,
		Appear,
		Disappear,
		Open,
		Close
	}

	public enum _key_status { On, Off }

	/// <summary>
	/// State ids registered with the state machine; each value except max has enter, update and
	/// exit handlers in instantiate.
	/// </summary>
	public enum state
	{
		idle,
		active,
		appear,
		disappear,
		open,
		closed,
		attack,
		walk,
		killed,
		stop,
		hide,
		dialog,
        respawning,
		/// <summary>
		/// Not a real state: instantiate passes it as the state count when initializing the state
		/// machine.
		/// </summary>
		max
	}

	[HeaderAttribute("General parameters")]
	[HideInInspector] public bool locked = false;
	public int prefab_idx = 0;
	public ItemType contains = ItemType.None;
	/// <summary>
	/// Persists the done and doneb flags under "mem_" + name_id: they are read in _initialize and
	/// written by done, undone, doneb and undoneb.
	/// </summary>
	public bool memorize = false;
	/// <summary>
	/// Restores the instance's local position from "mem_" + name_id + "_p" during instantiate;
	/// save_position writes that entry.
	/// </summary>
	public bool memorize_position = false;
	public act_behaviour Activation;

	public state initial_state = state.idle;

	public _hint_type show_hint = _hint_type.none;
	public Vector2 hint_offset_2d = new Vector2(0.0f, 0.0f);
	public Vector3 hint_offset_3d = new Vector3(0.0f, 0.0f, 0.0f);
	public bool show_debug_hint = false;
	internal Transform debug_key;

	internal Transform _prefab;
	internal Transform _instance;
	internal Vector3 origin;
	internal Vector3 local_origin;
	internal bool initialized = false;
	internal bool killed_locally = false;
	internal room _room;
	internal explorer _explorer;
	internal game_data _gamedata;
	internal anims_bank animsbank;
	internal Animation animation;
	internal state_machine _state_machine;
	internal float timer = 0.0f;
	internal float delay = 0.0f;
	/// <summary>
	/// Taken from the spawned instance; when present, its hint type and offsets override this
	/// object's show_hint and hint offsets in hint_on.
	/// </summary>
	internal default_parameters df_parms = null;


	private int _id;
	/// <summary>
	/// Save-key stem and log label, set through set_id(string).
	/// </summary>
	private string name_id;
	private bool _done = false;
	/// <summary>
	/// Makes the special event sound play at most once; nothing in this class clears it.
	/// </summary>
	private bool _snd_done = false;
	private bool _doneb = false;
	/// <summary>
	/// Set by check_activators before open when the change comes from entering the room;
	/// _state_open_enter reads it and then clears it.
	/// </summary>
	internal bool entering_room = false;

	internal Transform hint;
	internal Transform hint_debug;
	internal Vector3 loaded_pos = new Vector3(0.0f, 0.0f, 0.0f);
	/// <summary>
	/// Seconds left before _update turns the instance back on after appear hid it to honour
	/// Activation.delay.
	/// </summary>
	private float time_instance_off = 0.0f;

	private int[] keys_order;
	private int keys_order_pos;

	public virtual void initialize (bool soft = false)
	{
	}
	/// <summary>
	/// load runs before the virtual initialize, so subclasses see the saved done flags during their
	/// own setup. The order-tracking state is zeroed after the subclass hook.
	/// </summary>
	public void _initialize(bool soft = false)
	{
		if (memorize)
			load();
		initialize(soft);
		keys_order_pos = 0;
		keys_order = new int[8];
		Activation.order_pos = 0;
	}
	public void set_done (bool b)
	{
		_done = b;
	}
	public void set_doneb(bool b)
	{
		_doneb = b;
	}
	public bool get_done ()
	{
		return _done;
	}
	public bool get_doneb()
	{
		return _doneb;
	}


	/// <summary>
	/// Stores the position as the text of Vector3.ToString, so load_position has to strip the
	/// brackets and split on commas.
	/// </summary>
	public void save_position()
	{
		Debug.Log("saving pos for "+name_id+" "+_instance.transform.localPosition.ToString());
		_gamedata.get_save_wrapper().SetString("mem_"+name_id+"_p", _instance.transform.localPosition.ToString());
	}


	/// <summary>
	/// Reverses save_position: "(1.0, 2.0, 3.0)" loses its brackets, splits on ',' into three
	/// parts, and each part is parsed with float.Parse.
	/// </summary>
	public void load_position()
	{
		// Starting from zero means the instance stays at its parent's origin when the entry holds
		// fewer than three parts.
		_instance.transform.localPosition = loaded_pos = new Vector3(0.0f, 0.0f, 0.0f);

		Debug.Log("loading pos for " + name_id);
		string pos = _gamedata.get_save_wrapper().GetString("mem_" + name_id + "_p", -1);
		pos = pos.Replace("(", string.Empty);
		pos = pos.Replace(")", string.Empty);
		string[] pos_str = pos.Split(","[0]);
		if (pos_str != null && pos_str.Length >= 3) {
			Debug.Log(pos_str[0]+"-"+pos_str[1]+"-"+pos_str[2]);
			Vector3 V = new Vector3(float.Parse(pos_str[0]), float.Parse(pos_str[1]), float.Parse(pos_str[2]));
			_instance.transform.localPosition = loaded_pos = V;
		}
	}

	public void action_done ()
	{
	}
	public void action_undone()
	{
	}
	public void undoneb()
	{
		action_undone();
		set_doneb(false);
		if (memorize)
			save();
	}
	public void doneb()
	{
		action_done();
		hint_off();
		set_doneb(true);
		if (memorize)
			save();
	}
	public void undone()
	{
		action_undone();
		set_done(false);
		if (memorize)
			save();
	}
	/// <summary>
	/// Marks the object done: it runs the action hook, removes any hint, sets the flag, and
	/// persists both flags when memorize is on. doneb does the same for the second flag; undone and
	/// undoneb clear a flag but do not bring the hint back.
	/// </summary>
	public void done ()
	{
		action_done();
		hint_off();
		set_done(true);
		if (memorize)
			save();
	}

	public virtual void _on()
	{
	}
	public virtual void _off()
	{
	}

	public void instance_on()
	{
		if (_instance != null)
			_instance.gameObject.SetActive(true);
	}
	public void instance_off()
	{
		if (_instance != null)
			_instance.gameObject.SetActive(false);
	}
	/// <summary>
	/// The order is activate the GameObject, run the subclass _on hook, then activate the instance
	/// child.
	/// </summary>
	public void on()
	{
		gameObject.SetActive(true);
		_on();
		instance_on();
	}
	/// <summary>
	/// The hint is removed first because it sits under the HUD, not under this object, so
	/// deactivating this object would leave it visible. The instance child's own active flag is
	/// left as it is.
	/// </summary>
	public void off()
	{
		hint_off();
		gameObject.SetActive(false);
		_off();
	}

	/// <summary>
	/// Answers whether every activator condition holds right now. It can also reset keys and order
	/// tracking as a side effect. The disappear key vetoes activation whenever its explorer state
	/// matches disappear_on_key_status.
	/// </summary>
	public bool is_activable()
	{
		if (Activation.disappear_on_key != _keys.none) {
			if (_explorer.get_key(Activation.disappear_on_key) && Activation.disappear_on_key_status == _key_status.On)
				return false;
			if (!_explorer.get_key(Activation.disappear_on_key) && Activation.disappear_on_key_status == _key_status.Off)
				return false;
		}

		// done counts the met conditions and total counts the non-null entries. For example, with
		// three activators of which two are met, done is 2, total is 3, and the method returns
		// false.
		int total = 0;
		int done = 0;
		for (int i = 0; i < Activation.key_activators.Length; i++) {
			if (Activation.key_activators[i] != null) {
				if ((_gamedata.key_is_on((int)Activation.key_activators[i].key) && Activation.key_activators[i].key_status == _key_status.On)
					|| (!_gamedata.key_is_on((int)Activation.key_activators[i].key) && Activation.key_activators[i].key_status == _key_status.Off))
					done++;
				total++;
			}
		}
		// Since done never exceeds total, this rejects only an object whose activators are all
		// null or whose list is empty.
		if (total <= 0 && done <= 0)
			return false;

		bool request_order = true;
		// Exact order still in progress: even a full match is refused until order_pos reaches the
		// list length.
		if (Activation.exact_order && Activation.order_pos < Activation.key_activators.Length) {
			request_order = false;

			// Every key matched but not in order. The keys are cleared through the explorer and
			// tracking restarts, so the player has to redo the sequence.
			if (total == done && total == Activation.key_activators.Length && Activation.reset_order) {
				Debug.Log("resetting order");
				for (int i = 0; i < Activation.key_activators.Length; i++)
					_explorer.reset_key(Activation.key_activators[i].key);
				Activation.reset();
			}
		}
		if (total == done && request_order)
			return true;
		
		return false;
	}

	/// <summary>
	/// Called when key k changes. It first records exact-order progress for k, then applies the
	/// behaviour for an activable or non-activable result, then handles the disappear key. It
	/// returns true when the call requested a visible change. None, Deactivate, Disappear and Close
	/// behaviours change nothing in either switch.
	/// </summary>
	public bool check_activators(_keys k, bool entering = false)
	{
		_state_machine.initialize();

		// Marks the first not-yet-done activator for k whose condition holds. With activators
		// A,B,C met in order, order_pos goes 0,1,2,3. With B met first (index 1 > 0 leaves it at
		// 0), then A (moves it to 1), then C (index 2 > 1), it stops at 1, so is_activable keeps
		// refusing.
		if (Activation.exact_order) {
			for (int i = 0; i < Activation.key_activators.Length; i++) {
				if (Activation.key_activators[i] != null && Activation.key_activators[i].key == k && !Activation.key_activators[i].done) {
					if ((_gamedata.key_is_on((int)Activation.key_activators[i].key) && Activation.key_activators[i].key_status == _key_status.On)
						|| (!_gamedata.key_is_on((int)Activation.key_activators[i].key) && Activation.key_activators[i].key_status == _key_status.Off)) {
						Activation.key_activators[i].done = true;
						if (i <= Activation.order_pos)
							Activation.order_pos++;
						break;
					}
				}
			}
		}

		bool changed = false;
		// Appear and Activate report a change whenever activation is allowed, even if the object
		// was already in that state. Open reports a change only when it is not already open.
		if (is_activable()) {
			switch (Activation.behaviour) {
			case ActivationType.Activate:
				activate(entering);
				changed = true;
			break;
			case ActivationType.Appear:
				appear(entering);
				changed = true;
			break;
			case ActivationType.Open:
				if (_state_machine.get_state() != (int)state.open) {
					entering_room = entering;
					open(entering);
					changed = true;
				}
				break;
			}
		} else {
			// The inverse actions run here. For Activate, idle is requested even when already
			// idle, and the change is reported only when the state differs. For Appear, disappear
			// is a no-op when already hidden.
			switch (Activation.behaviour) {
				case ActivationType.Activate:
					if (_state_machine.get_state() != (int)state.idle)
						changed = true;
					idle();
					break;
				case ActivationType.Appear:
					if (gameObject.activeSelf)
						changed = true;
					disappear();
					break;
				case ActivationType.Open:
					if (_state_machine.get_state() != (int)state.closed) {
						close();
						changed = true;
						if (Activation.reset_order)
							Activation.reset();
					}
					break;
			}
		}

		// Runs after the switches, so a disappear key set to On hides the object whatever its
		// behaviour. The Off status has no action at this point; it only blocks activation in
		// is_activable.
		if (Activation.disappear_on_key != _keys.none) {
			if (_explorer.get_key(Activation.disappear_on_key)) {
				switch (Activation.disappear_on_key_status) {
					case _key_status.On:
						disappear();
						changed = true;
						break;
					case _key_status.Off:
						break;
				}
			}
		}
		return changed;
	}

	public void respawn()
	{
        _state_machine.change_state((int)state.respawning);
    }

	/// <summary>
	/// Every state follows one pattern: a private handler registered in instantiate plays the
	/// matching anims_bank animation where there is one, then calls an internal virtual hook that
	/// subclasses override.
	/// </summary>
	void _state_respawning_enter()
	{
		state_respawning_enter();
	}

	internal virtual void state_respawning_enter()
	{
	}

	void _state_respawning_update()
	{
		state_respawning_update();
	}

	internal virtual void state_respawning_update()
	{
	}

	void _state_respawning_exit()
	{
		state_respawning_exit();
	}

	internal virtual void state_respawning_exit()
	{
	}
	public void kill()
	{
		_state_machine.change_state((int)state.killed);
	}
	void _state_killed_enter()
	{
		if (animsbank != null)
			animsbank.Play(anims_bank.AnimType.Killed, anims_bank.AnimState.enter);

		state_killed_enter();
	}

	internal virtual void state_killed_enter()
	{
	}

	void _state_killed_update()
	{
		state_killed_update();
	}

	internal virtual void state_killed_update()
	{
	}

	void _state_killed_exit()
	{
		state_killed_exit();
	}

	internal virtual void state_killed_exit()
	{
	}

	public virtual void modified_key(_keys k, bool t)
	{
	}






	/// <summary>
	/// The entering flag is not used here: activation always switches the state at once, with no
	/// delay.
	/// </summary>
	public void activate(bool entering = false)
	{
		_state_machine.change_state((int)state.active);
	}
	void _state_active_enter()
	{
		// A dedicated Activate clip takes priority; without one the Active animation plays
		// instead.
		if (animsbank != null)
			if (animsbank.activate.clip != null) {
				animsbank.Play(anims_bank.AnimType.Activate, anims_bank.AnimState.enter);
			} else {
				animsbank.Play(anims_bank.AnimType.Active, anims_bank.AnimState.enter);
			}
		
		state_active_enter();
	}

	internal virtual void state_active_enter()
	{
	}

	void _state_active_update()
	{
		state_active_update();
	}

	internal virtual void state_active_update()
	{
	}

	void _state_active_exit()
	{
		state_active_exit();
	}

	internal virtual void state_active_exit()
	{
	}


	public void stop()
	{
		_state_machine.change_state((int)state.stop);
	}

	internal virtual void state_stop_enter()
	{
	}

	void _state_stop_enter()
	{
		if (animsbank != null)
			animsbank.Play(anims_bank.AnimType.Stop, anims_bank.AnimState.enter);

		state_stop_enter();
	}

	void _state_stop_update()
	{
		state_stop_update();
	}

	internal virtual void state_stop_update()
	{
	}

	void _state_stop_exit()
	{
		state_stop_exit();
	}

	internal virtual void state_stop_exit()
	{
	}


	public void idle()
	{
		_state_machine.change_state((int)state.idle);
	}

	internal virtual void state_idle_enter ()
	{
	}
	/// <summary>
	/// Coming from active with a Deactivate clip plays that clip. Otherwise the Idle animation
	/// plays, unless the previous state was already idle, so a repeated idle request does not
	/// restart it.
	/// </summary>
	void _state_idle_enter()
	{
		if (animsbank != null)
			if (_state_machine.get_prev_state() == (int)state.active && animsbank.deactivate.clip != null)
				animsbank.Play(anims_bank.AnimType.Deactivate, anims_bank.AnimState.enter);
			else if (_state_machine.get_prev_state() != (int)state.idle )
				animsbank.Play(anims_bank.AnimType.Idle, anims_bank.AnimState.enter);
		
		state_idle_enter();
	}

	void _state_idle_update()
	{
		state_idle_update();
	}

	internal virtual void state_idle_update()
	{
	}

	void _state_idle_exit()
	{
		state_idle_exit();
	}

	internal virtual void state_idle_exit()
	{
	}

	/// <summary>
	/// Works only on a hidden instance. on() reveals it, and a positive delay hides it again while
	/// _update counts the delay down.
	/// </summary>
	public void appear(bool entering = false)
	{
		_state_machine.initialize();
		if (_instance != null && !_instance.gameObject.activeSelf) {
			on();
			// Entering the room removes only the delay before the state change. For example, with
			// delay 2 and entering true, the appear state is requested at once, but the instance
			// still stays hidden for 2 seconds.
			if (Activation.delay > 0.0f && _state_machine.get_state() != (int)state.appear) {
				time_instance_off = Activation.delay;
				instance_off();
			}
			_state_machine.change_state_delayed((int)state.appear, entering ? 0.0f : Activation.delay);
		}
	}
	void _state_appear_enter()
	{
		// The sound plays only for memorized objects that are not yet done, and only on the first
		// appearance.
		if (Activation.special_event_sound && memorize && !get_done() && !_snd_done) {
			_gamedata._game.play_sound(_gamedata.game_params.snd_special_event);
			_snd_done = true;
		}
		
		hint_on();
		if (animsbank != null)
			animsbank.Play(anims_bank.AnimType.Appear, anims_bank.AnimState.enter);

		state_appear_enter();
	}

	internal virtual void state_appear_enter()
	{
	}

	void _state_appear_update()
	{
		state_appear_update();
	}

	internal virtual void state_appear_update()
	{
	}

	void _state_appear_exit()
	{
		state_appear_exit();
	}

	internal virtual void state_appear_exit()
	{
	}

	/// <summary>
	/// Hides both the object and the instance without changing the state. instance_off is needed
	/// because appear tests the instance's own active flag, which off() alone leaves true.
	/// </summary>
	public void disappear()
	{
		_state_machine.initialize();
		if (gameObject.activeSelf) {
			off();
			instance_off();
		}
	}
	/// <summary>
	/// The disappear state repeats the hiding that disappear() does, so entering it directly also
	/// hides the object.
	/// </summary>
	void _state_disappear_enter()
	{
		off();
		instance_off();
		if (animsbank != null)
			animsbank.Play(anims_bank.AnimType.Disappear, anims_bank.AnimState.enter);

		state_disappear_enter();
	}

	internal virtual void state_disappear_enter()
	{
	}

	void _state_disappear_update()
	{
		state_disappear_update();
	}

	internal virtual void state_disappear_update()
	{
	}

	void _state_disappear_exit()
	{
		state_disappear_exit();
	}

	internal virtual void state_disappear_exit()
	{
	}
	void _state_walk_enter()
	{
		if (animsbank != null)
			animsbank.Play(anims_bank.AnimType.Walk, anims_bank.AnimState.enter);

		state_walk_enter();
	}

	internal virtual void state_walk_enter()
	{
	}

	void _state_walk_update()
	{
		state_walk_update();
	}

	internal virtual void state_walk_update()
	{
	}

	void _state_walk_exit()
	{
		state_walk_exit();
	}

	internal virtual void state_walk_exit()
	{
	}
	void _state_attack_enter()
	{
		if (animsbank != null) {
			if (animsbank.attack.clip !=null)
				Debug.Log(animsbank.attack.ToString());
			// Attack falls back to AttackEnter when there is no single Attack clip; the hide state
			// follows the same pattern with Hide and HideEnter.
			if (animsbank.attack.clip != null) {
				animsbank.Play(anims_bank.AnimType.Attack, anims_bank.AnimState.enter);
			} else {
				animsbank.Play(anims_bank.AnimType.AttackEnter, anims_bank.AnimState.enter);
			}
		}
		
		state_attack_enter();
	}

	internal virtual void state_attack_enter()
	{
	}

	void _state_attack_update()
	{
		state_attack_update();
	}

	internal virtual void state_attack_update()
	{
	}

	void _state_attack_exit()
	{
		state_attack_exit();
	}

	internal virtual void state_attack_exit()
	{
	}

	void _state_hide_enter()
	{
		if (animsbank != null)
			if (animsbank.hide.clip != null) {
				animsbank.Play(anims_bank.AnimType.Hide, anims_bank.AnimState.enter);
			} else {
				animsbank.Play(anims_bank.AnimType.HideEnter, anims_bank.AnimState.enter);
			}
		
		state_hide_enter();
	}

	internal virtual void state_hide_enter()
	{
	}

	void _state_hide_update()
	{
		state_hide_update();
	}

	internal virtual void state_hide_update()
	{
	}

	void _state_hide_exit()
	{
		state_hide_exit();
	}

	internal virtual void state_hide_exit()
	{
	}

	void _state_dialog_enter()
	{
		state_dialog_enter();
	}

	internal virtual void state_dialog_enter()
	{
	}

	void _state_dialog_update()
	{
		state_dialog_update();
	}

	internal virtual void state_dialog_update()
	{
	}

	void _state_dialog_exit()
	{
		state_dialog_exit();
	}

	internal virtual void state_dialog_exit()
	{
	}


	/// <summary>
	/// A request while already open is ignored. Otherwise, when entering the room, the open state
	/// is applied without the activation delay.
	/// </summary>
	public void open(bool entering = false)
	{
		if (_state_machine.get_state() != (int)state.open) {
			_state_machine.change_state_delayed((int)state.open, entering ? 0.0f : Activation.delay);
		}
	}

	void _state_open_enter()
	{
		if (animsbank != null) {
			// A done object plays Opened instead of Open, for example a door restored from a save
			// as already open.
			if (!get_done()) {
				animsbank.Play(anims_bank.AnimType.Open, anims_bank.AnimState.enter);
			} else {
				animsbank.Play(anims_bank.AnimType.Opened, anims_bank.AnimState.enter);
			}
			// On room entry the Animation component is fetched again from the instance before the
			// subclass hook runs.
			if (entering_room) {
				animation = _instance.gameObject.GetComponent<Animation>();
			}
		}

		state_open_enter();
		// Cleared after the hook so state_open_enter can still read whether the opening came from
		// entering the room.
		entering_room = false;
	}

	internal virtual void state_open_enter()
	{
	}

	void _state_open_update()
	{
		state_open_update();
	}

	internal virtual void state_open_update()
	{
	}

	void _state_open_exit()
	{
		state_open_exit();
	}

	internal virtual void state_open_exit()
	{
	}

	/// <summary>
	/// Unlike open, this does not check the current state; check_activators makes that check before
	/// calling it.
	/// </summary>
	public void close()
	{
		_state_machine.change_state_delayed((int)state.closed, Activation.delay);
	}

	void _state_closed_enter()
	{
		if (animsbank != null)
			animsbank.Play(anims_bank.AnimType.Close, anims_bank.AnimState.enter);

		state_closed_enter();
	}

	internal virtual void state_closed_enter()
	{
	}

	void _state_closed_update()
	{
		state_closed_update();
	}

	internal virtual void state_closed_update()
	{
	}

	void _state_closed_exit()
	{
		state_closed_exit();
	}

	internal virtual void state_closed_exit()
	{
	}

	public room get_room()
	{
		return _room;
	}
	public int get_id()
	{
		return _id;
	}
	public void set_id (int id)
	{
		_id = id;
	}
	public string get_name_id()
	{
		return name_id;
	}
	/// <summary>
	/// Overloads set_id(int): the int form sets the numeric id, and this string form sets name_id,
	/// which is used for save keys and logs.
	/// </summary>
	public void set_id(string id)
	{
		name_id = id;
	}
	public void load()
	{
		if (_gamedata == null)
			_gamedata = game_data.Instance();
		// Bit 1 holds _done and bit 2 holds _doneb. For example, 3 means both are set. The -1 asks
		// for the current slot; a missing entry reads 0, so both flags load as false.
		int data_b = _gamedata.get_save_wrapper().GetInt("mem_" + name_id, -1);
		_done = (data_b & 1) != 0 ? true : false;
		_doneb = (data_b & 2) != 0 ? true : false;
	}
	/// <summary>
	/// Packs _done into bit 1 and _doneb into bit 2, the layout that load reads back.
	/// </summary>
	public void save()
	{
		int data_b = 0;
		data_b |= _done ? 1 : 0;
		data_b |= _doneb ? 2 : 0;
		_gamedata.get_save_wrapper().SetInt("mem_" + name_id, data_b);
		Debug.Log("saving mem_" + name_id + " " + data_b.ToString());
	}
	public virtual bool _post_initialize(bool soft = false)
	{
		return true;
	}
	public virtual void room_on(bool soft = false)
	{
		post_initialize(soft);
	}
	/// <summary>
	/// _post_initialize can veto the rest by returning false. Objects that are not memorized run
	/// _reset.
	/// </summary>
	public void post_initialize (bool soft = false)
	{
		if (!_post_initialize(soft))
			return;
		if (!memorize)
			_reset();
		if (_instance != null) {
			// A soft call skips the hint. Appear objects then have any hint removed and are hidden
			// with their instance until check_activators makes them appear.
			if (!soft)
				hint_on();
			switch (Activation.behaviour) {
				case ActivationType.Appear:
				hint_off();
				off();
				instance_off();
				break;
				default:
				on();
				break;
			}
		} else {
			on();
		}
		if (animsbank != null)
			animsbank.reset();
	}

	/// <summary>
	/// Creates the HUD hint once. The this.hint null check stops repeated calls from stacking
	/// copies, and the local hint variable shadows the field.
	/// </summary>
	public void hint_on ()
	{
		_hint_type hint = show_hint;
		if (df_parms != null)
			hint = df_parms.show_hint;

		if (hint != _hint_type.none && this.hint == null) {
			this.hint = Instantiate(_explorer.hint_prefab, new Vector3(0.0f, 0.0f, 0.0f), new Quaternion(0.0f, 0.0f, 0.0f, 1.0f)) as Transform;
			this.hint.SetParent(_explorer.get_hud_hint());
			// The hint type value minus one indexes both hint_icons and hint_texts, so the two
			// arrays must stay aligned with the hint enum.
			this.hint.gameObject.GetComponent<hint>().hint_img.sprite = _gamedata._game.get_game_parms().hint_icons[(int)hint - 1];
			this.hint.gameObject.GetComponent<hint>().hint_txt.text = _gamedata._game.get_game_parms().hint_texts[(int)hint - 1];

			if (df_parms != null) {
				this.hint.gameObject.GetComponent<link_to_node>().offset2d = df_parms.hint_offset_2d;
				this.hint.gameObject.GetComponent<link_to_node>().offset3d = df_parms.hint_offset_3d;
			} else {
				this.hint.gameObject.GetComponent<link_to_node>().offset2d = hint_offset_2d;
				this.hint.gameObject.GetComponent<link_to_node>().offset3d = hint_offset_3d;
			}

			// Links the hint to the instance transform through the explorer camera and the HUD
			// canvas, so this needs an instance and explorer set through set_explorer.
			this.hint.gameObject.GetComponent<link_to_node>().pop(_instance.transform, _explorer.get_camera().gameObject.GetComponent<Camera>(), _explorer.get_hud_hint().gameObject.GetComponent<Canvas>(), _instance.transform);
			this.hint.gameObject.GetComponent<link_to_node>().calc_pos();
			this.hint.transform.localScale = _explorer.hint_prefab.transform.localScale;
		}
	}
	
	/// <summary>
	/// Destroys both the hint and the debug hint and nulls the fields, so hint_on can create a
	/// fresh hint later.
	/// </summary>
	public void hint_off ()
	{
		if (this.hint != null) {
			Destroy(this.hint.gameObject);
			this.hint = null;
		}
		if (hint_debug != null) {
			Destroy(hint_debug.gameObject);
			hint_debug = null;
		}
	}

	/// <summary>
	/// Picks the prefab list by the attached component type. A negative prefab_idx returns null.
	/// Components are checked in a fixed order and a later match overwrites an earlier one, so an
	/// object with both door and lever gets the lever prefab.
	/// </summary>
	public Transform get_prefab ()
	{
		Transform _prefab = null;
		dungeon_object _o = gameObject.GetComponent<dungeon_object>();
		zone _z = gameObject.GetComponent<zone>();
		brazier _br = gameObject.GetComponent<brazier>();
		door _d = gameObject.GetComponent<door>();
		stair _s = gameObject.GetComponent<stair>();
		chest _ch = gameObject.GetComponent<chest>();
		npc _npc = gameObject.GetComponent<npc>();
		info _i = gameObject.GetComponent<info>();
		efx _n = gameObject.GetComponent<efx>();
		moveable_block _mb = gameObject.GetComponent<moveable_block>();
		lever _l = gameObject.gameObject.GetComponent<lever>();
		brush _b = gameObject.GetComponent<brush>();
		container _c = gameObject.GetComponent<container>();
		carryable _dragable = gameObject.GetComponent<carryable>();
		chasing_enemy _chs = gameObject.GetComponent<chasing_enemy>();
		ground_switch _gs = gameObject.GetComponent<ground_switch>();

		if (_gamedata == null)
			_gamedata = game_data.Instance();
		game_parameters game_parms = _gamedata._game.get_game_parms();

		if (prefab_idx >= 0) {
			bool error = false;

			if (_z != null) {
				if (prefab_idx >= game_parms.zones.Length) {
					error = true;
				} else
					_prefab = game_parms.zones[prefab_idx];
			}

			if (_br != null) {
				if (prefab_idx >= game_parms.braziers.Length) {
					error = true;
				} else
					_prefab = game_parms.braziers[prefab_idx];
			}

			if (_o != null) {
				if (prefab_idx >= game_parms.objects.Length) {
					error = true;
				} else
					_prefab = game_parms.objects[prefab_idx];
			}

			if (_d != null) {
				if (prefab_idx >= game_parms.doors.Length) {
					error = true;
				} else
					_prefab = game_parms.doors[prefab_idx];
			}

			if (_s != null) {
				if (prefab_idx >= game_parms.stairs.Length) {
					error = true;
				} else
					_prefab = game_parms.stairs[prefab_idx];
			}

			if (_ch != null) {
				if (prefab_idx >= game_parms.chests.Length) {
					error = true;
				} else
					_prefab = game_parms.chests[prefab_idx];
			}

			if (_npc != null) {
				if (prefab_idx >= game_parms.npcs.Length) {
					error = true;
				} else
					_prefab = game_parms.npcs[prefab_idx];
			}

			if (_i != null) {
				if (prefab_idx >= game_parms.infos.Length) {
					error = true;
				} else
					_prefab = game_parms.infos[prefab_idx];
			}

			if (_n != null) {
				if (prefab_idx >= game_parms.efxs.Length) {
					error = true;
				} else
					_prefab = game_parms.efxs[prefab_idx];
			}

			if (_mb != null) {
				if (prefab_idx >= game_parms.moveables.Length) {
					error = true;
				} else
					_prefab = game_parms.moveables[prefab_idx];
			}

			if (_l != null) {
				if (prefab_idx >= game_parms.levers.Length) {
					error = true;
				} else 
					_prefab = game_parms.levers[prefab_idx];
			}

			if (_b != null) {
				if (prefab_idx >= game_parms.brushes.Length) {
					error = true;
				} else 
					_prefab = game_parms.brushes[prefab_idx];
			}

			if (_c != null) {
				if (prefab_idx >= game_parms.containeds.Length) {
					error = true;
				} else
					_prefab = game_parms.containeds[prefab_idx];
			}

			if (_dragable != null) {
				if (prefab_idx >= game_parms.carryables.Length) {
					error = true;
				} else
					_prefab = game_parms.carryables[prefab_idx];
			}

			if (_chs != null) {
				if (prefab_idx >= game_parms.enemies.Length) {
					error = true;
				} else
					_prefab = game_parms.enemies[prefab_idx];
			}

			if (_gs != null) {
				if (prefab_idx >= game_parms.switches.Length) {
					error = true;
				} else
					_prefab = game_parms.switches[prefab_idx];
			}

			if (error)
				Debug.LogError("Error !! prefab_idx (" + prefab_idx + ") for " + gameObject.name + " out of index");
		}

		return _prefab;
	}
	/// <summary>
	/// Sets the object up at spawn time: it removes the placeholder mesh, builds the state machine,
	/// spawns the prefab as a child, and leaves it hidden for post_initialize or appear to reveal.
	/// </summary>
	public void instantiate()
	{
		Destroy(gameObject.GetComponent<Renderer>());
		Destroy(gameObject.GetComponent<MeshFilter>());

		_state_machine = new state_machine();
		// Starts in idle, with state.max as the number of state slots.
		_state_machine.init((int)state.idle, (int)state.max);

		_state_machine.set_state((int)state.idle,
			new state_machine.state_enter(_state_idle_enter),
			new state_machine.state_update(_state_idle_update),
			new state_machine.state_exit(_state_idle_exit)
			);
		_state_machine.set_state((int)state.stop,
			new state_machine.state_enter(_state_stop_enter),
			new state_machine.state_update(_state_stop_update),
			new state_machine.state_exit(_state_stop_exit)
			);
		_state_machine.set_state((int)state.active,
			new state_machine.state_enter(_state_active_enter),
			new state_machine.state_update(_state_active_update),
			new state_machine.state_exit(_state_active_exit)
			);
		_state_machine.set_state((int)state.open,
			new state_machine.state_enter(_state_open_enter),
			new state_machine.state_update(_state_open_update),
			new state_machine.state_exit(_state_open_exit)
			);
		_state_machine.set_state((int)state.closed,
			new state_machine.state_enter(_state_closed_enter),
			new state_machine.state_update(_state_closed_update),
			new state_machine.state_exit(_state_closed_exit)
			);
		_state_machine.set_state((int)state.appear,
			new state_machine.state_enter(_state_appear_enter),
			new state_machine.state_update(_state_appear_update),
			new state_machine.state_exit(_state_appear_exit)
			);
		_state_machine.set_state((int)state.disappear,
			new state_machine.state_enter(_state_disappear_enter),
			new state_machine.state_update(_state_disappear_update),
			new state_machine.state_exit(_state_disappear_exit)
			);
		_state_machine.set_state((int)state.attack,
			new state_machine.state_enter(_state_attack_enter),
			new state_machine.state_update(_state_attack_update),
			new state_machine.state_exit(_state_attack_exit)
			);
		_state_machine.set_state((int)state.hide,
			new state_machine.state_enter(_state_hide_enter),
			new state_machine.state_update(_state_hide_update),
			new state_machine.state_exit(_state_hide_exit)
			);
		_state_machine.set_state((int)state.dialog,
			new state_machine.state_enter(_state_dialog_enter),
			new state_machine.state_update(_state_dialog_update),
			new state_machine.state_exit(_state_dialog_exit)
			);
		_state_machine.set_state((int)state.walk,
			new state_machine.state_enter(_state_walk_enter),
			new state_machine.state_update(_state_walk_update),
			new state_machine.state_exit(_state_walk_exit)
			);
		_state_machine.set_state((int)state.killed,
			new state_machine.state_enter(_state_killed_enter),
			new state_machine.state_update(_state_killed_update),
			new state_machine.state_exit(_state_killed_exit)
			);
		_state_machine.set_state((int)state.respawning,
			new state_machine.state_enter(_state_respawning_enter),
			new state_machine.state_update(_state_respawning_update),
			new state_machine.state_exit(_state_respawning_exit)
			);

		_gamedata = game_data.Instance();
		// The room comes from the parent, so the object must sit directly under a room object.
		_room = transform.parent.gameObject.GetComponent<room>();
		Transform _prefab = get_prefab();
		this._prefab = _prefab;
		// The rotation passed here is replaced right after, with the prefab's own local rotation
		// and scale.
		if (_prefab != null)
			this._instance = Instantiate(_prefab, new Vector3(0.0f, 0.0f, 0.0f), new Quaternion(0.0f, 0.0f, 0.0f, 0.0f)) as Transform;

		if (_instance != null) {
			_instance.transform.SetParent(transform);
			_instance.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
			_instance.transform.localRotation = _prefab.transform.localRotation;
			_instance.transform.localScale = _prefab.transform.localScale;
			
			origin = transform.position;
			local_origin = new Vector3(0.0f, 0.0f, 0.0f);

			animation = _instance.gameObject.GetComponent<Animation>();
			animsbank = _instance.gameObject.GetComponent<anims_bank>();
			df_parms = _instance.gameObject.GetComponent<default_parameters>();

			if (memorize_position)
				load_position();
			
			if (animsbank != null) {
				animsbank.SetEndAnimFunction(end_anim);
			}
			// The instance starts hidden, whatever its prefab state.
			instance_off();
		} else {
			// Zones may have no prefab; any other type without one is logged as an error.
			if (gameObject.GetComponent<zone>() == null)
				Debug.LogError(name_id + " missing Prefab ");
		}
		if (animsbank != null) {
			animsbank.initialize();
		}
	}

	/// <summary>
	/// Registered as the anims_bank end-of-animation callback in instantiate; subclasses override
	/// it to react when an animation finishes.
	/// </summary>
	internal virtual void end_anim(anims_bank.AnimType t, Transform caller)
	{
	}

	public void set_explorer(explorer _e)
	{
		_explorer = _e;
	}

	/// <summary>
	/// The hint lives under the HUD, so it has to be destroyed explicitly along with this object.
	/// </summary>
	public void OnDestroy()
	{
		hint_off();
	}

	/// <summary>
	/// Forwards the reset to every listed component present on the object, so an object with
	/// several of them resets each one in turn.
	/// </summary>
	public void _instance_reset()
	{
		moveable_block _m = gameObject.GetComponent<moveable_block>();
		if (_m != null)
			_m.instance_reset();
		door _d = gameObject.GetComponent<door>();
		if (_d != null)
			_d.instance_reset();
		npc _n = gameObject.GetComponent<npc>();
		if (_n != null)
			_n.instance_reset();
		container _c = gameObject.GetComponent<container>();
		if (_c != null)
			_c.instance_reset();
		chest _ch = gameObject.GetComponent<chest>();
		if (_ch != null)
			_ch.instance_reset();
		dungeon_object _o = gameObject.GetComponent<dungeon_object>();
		if (_o != null)
			_o.instance_reset();
		chasing_enemy _chs = gameObject.GetComponent<chasing_enemy>();
		if (_chs != null)
			_chs.instance_reset();
		ground_switch _gs = gameObject.GetComponent<ground_switch>();
		if (_gs != null)
			_gs.instance_reset();
	}

	public void _reset()
	{
	}
	public void _set()
	{
	}
	/// <summary>
	/// Must be called every frame for appear's delay to end: it counts time_instance_off down by
	/// Time.deltaTime and turns the instance on once it reaches zero.
	/// </summary>
	public void _update()
	{
		if (time_instance_off > 0.0f) {
			time_instance_off -= Time.deltaTime;
			if (time_instance_off <= 0.0f) {
				instance_on();
			}
		}
	}

	//_keyz stuff
	public bool references_key (_keys k)
	{
		// A key used by any activator counts as referenced before any component is asked.
		if (Activation.key_activators != null) {
			for (int i = 0; i < Activation.key_activators.Length; i++) {
				if (Activation.key_activators[i].key == k) {
					return true;
				}
			}
		}

		zone _z = gameObject.GetComponent<zone>();
		door _d = gameObject.GetComponent<door>();
		chest _ch = gameObject.GetComponent<chest>();
		npc _npc = gameObject.GetComponent<npc>();
		lever _l = gameObject.gameObject.GetComponent<lever>();
		brush _b = gameObject.GetComponent<brush>();
		brazier _br = gameObject.GetComponent<brazier>();
		container _c = gameObject.GetComponent<container>();
		carryable _dragable = gameObject.GetComponent<carryable>();
		chasing_enemy _chs = gameObject.GetComponent<chasing_enemy>();
		ground_switch _gs = gameObject.GetComponent<ground_switch>();

		// Only the first present component in this order is asked, so for an object with both door
		// and lever only the door's answer counts.
		if (_z != null) {
			return _z._references_key(k);
		}
		if (_d != null) {
			return _d._references_key(k);
		}
		if (_ch != null) {
			return _ch._references_key(k);
		}
		if (_npc != null) {
			return _npc._references_key(k);
		}
		if (_l != null) {
			return _l._references_key(k);
		}
		if (_b != null) {
			return _b._references_key(k);
		}
		if (_br != null) {
			return _br._references_key(k);
		}
		if (_c != null) {
			return _c._references_key(k);
		}
		if (_dragable != null) {
			return _dragable._references_key(k);
		}
		if (_chs != null) {
			return _chs._references_key(k);
		}
		if (_gs != null) {
			return _gs._references_key(k);
		}
		return false;
	}
	/// <summary>
	/// The base answer is false; subclasses override it to report keys their own logic uses.
	/// </summary>
	public virtual bool _references_key (_keys k)
	{
		return false;
	}
	}
