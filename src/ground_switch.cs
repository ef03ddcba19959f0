/*
 * Holds a key on the explorer for as long as something stands on a floor switch. Each Update,
 * unless a dialog is open, check_touched raycasts down from the player and from each active enemy,
 * carryable and moveable block in the room. It keeps the ones standing over the switch in a fixed
 * list and calls touch or untouch when that count crosses zero. touch sets the key at once, and
 * untouch clears it at once or after a delay. The state machine follows touched between idle and
 * active. initialize must run before Update, because it builds the list and reads switch_info.
 */
using UnityEngine;
using UnityEngine.UI;

public class ground_switch : super_class {

	[Header("Switch parameters")]
	[Space(32)]

	public _keys operates_on_key;	// Activates key
	public float timeon;			// Overrides time of each switch

	// Touch private parameters
	private bool touched = false;
	/// <summary>
	/// Holds the seconds left before a timed release clears the key; while it is above zero,
	/// check_touched is skipped, so nothing can press the switch again until it runs out.
	/// </summary>
	private float time_out;
	/// <summary>
	/// Four slots, with null meaning a free slot; when all four are taken, add_to_touchers drops
	/// any further toucher without notice.
	/// </summary>
	private Transform[] touchers_list = null;
	private switch_info swc_info;

	public ground_switch() {}

	// Override this if needed.
	public override bool _references_key(_keys k)
	{
		if (operates_on_key == k) return true;
		return false;
	}

	public void instance_reset()
	{
		if (_instance == null)
			return;

		force_untouch();

		// Re-set Object states
		if(memorize)
		{
			set_done(false);
			save();
		}
	}
		
	public override void initialize(bool soft = false)
	{
		if (!initialized)
		{
			initialized = true;

			instantiate();
			_instance.localScale 	= _prefab.localScale;
			touchers_list = new Transform[4];

			swc_info	= _instance.GetComponent<switch_info>();
		}

		post_initialize(soft);

		time_out = 0f;
		touched = false;

		// Force initial close, for getting back the opened stuff.
		if (swc_info.touch_once == false)
			force_untouch();
		// For switches that are not touch_once, the line above has just cleared the key, so only a
		// touch_once switch can start pressed here.
		if (_explorer.get_key(operates_on_key))
			touch();
	}

	// Force untouch.
	public void force_untouch()
	{
		touched = false;
		_explorer.set_key(operates_on_key, false);
	}

	// Invokes from pressing duh
	public void untouch() {
		// A touch_once switch never releases. For other switches, release is instant when both
		// delays are zero or below; otherwise time_out takes timeon if it is positive, else
		// swc_info.timeon. For example, timeon 0 and swc_info.timeon 2 keep the key set for two
		// more seconds.
		if (swc_info.touch_once == false && touched) // First cond is a test.
		{
			if (swc_info.timeon <= 0f && timeon <= 0f)
			{
				// INSTANT CLOSE
				
				force_untouch();
			}
			else
			{
				// TIME CLOSE
				time_out = (timeon > 0f) ? timeon : swc_info.timeon;
			}
		}
	}

	// Opens the shit.
	public void touch() {
		// Only the first call has effect, and it also cancels any pending timed release.
		if (touched == false)
		{
			time_out = 0f;
			touched = true;
			_explorer.set_key(operates_on_key, true);
		}
	}

	void Update()
	{
		if(_gamedata.life_time_delta <= 0f)
			return;

		if (_explorer.get_dialog_on() == false)
		{
			if (time_out > 0f)
			{
				time_out -= _gamedata.life_time_delta;

				if (time_out <= 0f)
				{
					force_untouch();
				}
			}
			else
			{
				check_touched();
			}
		}

		if (hint_debug != null)
		{
			hint_debug.transform.GetChild(0).gameObject.GetComponent<Text>().text = ((state)_state_machine.get_state()).ToString();
		}

		if (animsbank != null)
			animsbank.update();
		_state_machine.update(Time.deltaTime);
		_update();
	}

	public void check_touched() {

		int n_touchers = 0;

		// Detectar si el jugador esta
		if (check_transform_over(_explorer.get_player().transform))
		{
			// A switch of no group accepts every kind of toucher. Other groups accept only
			// matching enemies, carryables or blocks, and never the player.
			if (swc_info.group == _group.none)
				add_to_touchers(_explorer.get_player().transform);
		}
		else
		{
			remove_from_touchers(_explorer.get_player().transform);
		}

		// Detectar Enemics
		chasing_enemy[] enemics_map = _explorer.get_room().get_enemies();
		if(enemics_map != null)
			for (int i = 0; i < enemics_map.Length; i++)
			{
				// The test uses the enemy's _instance, but the list stores the enemy's own
				// transform, so adding and removing use the same entry.
				if (enemics_map[i].gameObject.activeSelf && check_transform_over(enemics_map[i]._instance.transform))
				{
					if (swc_info.group == _group.none || enemics_map[i].get_group() == swc_info.group)
						add_to_touchers(enemics_map[i].transform);
				}
				else
				{
					remove_from_touchers(enemics_map[i].transform);
				}
			}

		// Detectar objectes
		carryable[] carriables_map = _explorer.get_room().get_carriables();
		if(carriables_map != null)
			for (int i = 0; i < carriables_map.Length; i++)
			{
				if (carriables_map[i].gameObject.activeSelf && check_transform_over(carriables_map[i].transform))
				{
					if (swc_info.group == _group.none || carriables_map[i].get_group() == swc_info.group)
						add_to_touchers(carriables_map[i].transform);
				}
				else
				{
					remove_from_touchers(carriables_map[i].transform);
				}
			}

		// Detectar Obstacles
		moveable_block[] obstacles_map = _explorer.get_room().get_moveables();
		if(obstacles_map != null)
			for (int i = 0; i < obstacles_map.Length; i++)
			{
				if (obstacles_map[i].gameObject.activeSelf && check_transform_over(obstacles_map[i].get_real_transform()))
				{
					if (swc_info.group == _group.none || obstacles_map != null && obstacles_map[i].get_group() == swc_info.group)
						add_to_touchers(obstacles_map[i].transform );
				}
				else
				{
					remove_from_touchers(obstacles_map[i].transform);
				}
			}
		

		//	LOGIC AREA CORNER CASES
		n_touchers = count_touchers();

		// Close or open, escaleta
		if (n_touchers > 0 && touched == false)
		{
			// Only changes of state call touch or untouch, so one toucher leaving has no effect
			// while another remains.
			touch();
		}
		else if (n_touchers <= 0 && touched == true)
			untouch();
	}

	private bool check_transform_over(Transform t)
	{
		bool pl_over_swc = false;
	
		// Casts 4 units down from 2 units above the target, reaching the switch if it lies within
		// 2 units above or below the target; only a hit on the instance root collider counts.
		Ray ray = new Ray(t.position + new Vector3(0,2,0), new Vector3(0,-1,0));
		RaycastHit[] hits = Physics.RaycastAll(ray,4f);
		pl_over_swc = false;
		foreach( RaycastHit h in hits)
		{
			if(h.collider.transform == _instance)
				pl_over_swc = true;
		}

		return pl_over_swc;
	}

	private void remove_from_touchers(Transform t)
	{
		// Clearing the first match is enough, because add_to_touchers never stores a duplicate.
		for (int i = 0; i < touchers_list.Length; i++)
		{
			if (touchers_list[i] == t)
			{
				touchers_list[i] = null;
				break;
			}
		}
	}

	private int count_touchers()
	{
		int n_touchers = 0;

		for (int i = 0; i < touchers_list.Length; i++)
			if (touchers_list[i] != null)
				n_touchers++;
		return n_touchers;
	}

	private void add_to_touchers(Transform t)
	{
		bool t_exist = false;

		for (int i = 0; i < touchers_list.Length; i++)
			if (touchers_list[i] == t)
			{
				t_exist = true;
				break;
			}

		// Add if it not exist.
		if (t_exist == false)
			for (int i = 0; i < touchers_list.Length; i++)
			{
				if (touchers_list[i] == null)
				{
					touchers_list[i] = t;
					break;
				}
			}
	}

	internal override void state_disappear_enter()
	{
		if (swc_info.touch_once == false)
			force_untouch();
	}

	/// <summary>
	/// Idle turns active while the switch is pressed, and active drops back to idle once it is
	/// released.
	/// </summary>
	internal override void state_idle_update()
	{
		if(touched)
			activate();
	}

	internal override void state_appear_update()
	{
		_state_machine.change_state((int)state.active);
	}

	internal override void state_active_update()
	{
		if(!touched)
			idle();
	}
}
