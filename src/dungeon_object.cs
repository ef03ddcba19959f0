using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Proximity, arc, path and key-driven dungeon object. Behaviour is picked by the object_info found
/// on the instance, so every update path assumes obj_info is set.
/// </summary>
public class dungeon_object : super_class {

	[Header("Dungeong Object parameters")]
	[Space(32)]

	public _keys activate_key;			// Activates
	public _keys interaction_key;		// Key to use this object
	public string on_interact_fail_dialog; // When interaction key doesn't unlocks.

	public _path_mode path_mode;
	/// <summary>
	/// A negative speed flips the travel direction in path_ai. Only its magnitude sets the pace.
	/// </summary>
	public float speed = 1f;	// If speed is lower than 0, object follows path in verse.

	/// <summary>
	/// Copied into warming on initialize. While warming is above zero, the update is stepped in
	/// fixed 0.1 chunks until it runs out or the state changes. For example, warm 0.35 gives four
	/// catch-up steps.
	/// </summary>
	public float warm; 		// If this is >0, does not activates. 
							// I mean, it acts as an state, falling while cooling.

	// Dungeon object specific methods. Path stuff, warm stuff
	public string get_dialogs()
	{
		return _gamedata.get_dialog(on_interact_fail_dialog);
	}

	// This private vars ain't need to be exported.
	private naps_path path = null;
	private int current_path_point = 0;
	private int current_path_pos = 0;
	private float current_segment_pos = 0f;
	
	private bool current_path_verse = false;
	private float path_pause_timer = 0f;
	
	private bool next_path_point = false;
	private bool advance_path_point = false;

	private float warming = 0f;


	// State Stuff

	private Vector3 attack_dir;


	// AI Methods

	private float distance_to_player;
	private float y_distance_to_player;
	private float angle_to_player;
	private float rot_dmp = 0f;
	private float fire_time;
	
	private float ai_timer;


	// Type Methods

	// Needed for easy config, just attach object_info to it and it shall work.

	private object_info obj_info; 	// Looked up here for fast access on Update.
	private BoxCollider box;		// For hiting the player.

	public object_info.ObjectType get_type() 
	{
		return obj_info.type;
	}

	public int get_state()
	{
		return _state_machine.get_state();
	}


	// Other Methods

	// Allows object to be bombed, but object_info needed.
	public bool get_bombable()
	{
		if (obj_info != null)
			return obj_info.bombable;
		
		return false;
	}

	// Object information config.
	public object_info get_obj_info()
	{
		return obj_info;
	}

	private bool check_transform_over(Transform t)
	{
		bool pl_over_swc = false;
	
		// Casts down from 2 units above t over 4 units, so hits between 2 above and 2 below t
		// count. Hitting the instance or any direct child counts as standing on it.
		Ray ray = new Ray(t.position + new Vector3(0,2,0), new Vector3(0,-1,0));
		RaycastHit[] hits = Physics.RaycastAll(ray,4f);
		pl_over_swc = false;
		foreach( RaycastHit h in hits)
		{
			if(h.collider.transform == _instance || h.collider.transform.parent == _instance)
				pl_over_swc = true;
		}

		return pl_over_swc;
	}

	// INTERACTION DEFINITION HERE YEAH.
	public bool interact()
	{
		// Signed difference in degrees, from -180 to 180, between the facing and the bearing to
		// the player. It is compared against half the activation cone.
		float ang_delta	= Mathf.DeltaAngle(angle_to_player, _instance.transform.rotation.eulerAngles.y);
		
		// Interactable but key door style. Basic check of allowed activation angles and ranges.
		// DEFINITELY IF YOU HAVE ANY PROBLEM, SEARCH HERE FOR MORE SPEC INTERACTION TYPES.
		if(obj_info.type != object_info.ObjectType.onkey && _explorer.get_key(interaction_key))
		{
			// A zero or negative angle or range disables that check, so 0 means any angle or any
			// distance.
			if (obj_info.activation_angle <= 0f || Mathf.Abs(ang_delta) < obj_info.activation_angle/2f)
			{
				if (obj_info.activation_range <= 0f || distance_to_player < obj_info.activation_range)
				{
					// Only memorized objects use up the key item and store the done state.
					// Non-memorized ones activate every time the key check passes.
					if(memorize)
					{
						// One key, one use only.
						item item_key = _gamedata._game.get_item_by_key(interaction_key);
						if(item_key)
							_gamedata._game.consume_item((int)(item_key.type), 1);

						// And then set everything after that.
						set_done(true);
						save();
					}

					// Here, activate = break.
					activate();
					return true;
				}
			}
		}

		return false;
	}

	// BASIC DUNGEON OBJECT METHODS, MADE OF THREE

	// 		Init called at prepare.
	public override void initialize(bool soft = false)
	{
		if (!initialized)
		{
			initialized = true;

			// The instance, collider, info and path lookups happen only on the first call. Later
			// calls only reset timers and the path position.
			instantiate();	// THIS BLOCK RUNS ONLY ONCE.

			// Inherit transform
			_instance.localRotation = _prefab.localRotation;

			// Box look up for performance
			box = _instance.gameObject.GetComponent<BoxCollider>();
			// Falls back to the first direct child carrying a BoxCollider. It stays null if none
			// has one, and hit checks are then skipped.
			if (box == null) foreach (Transform t in _instance.transform) { 
				box = t.gameObject.GetComponent<BoxCollider>(); 
				if (box != null) break; 
			}

			obj_info = _instance.gameObject.GetComponent<object_info>();

			// Get path if there is one.
			foreach (Transform t in base.transform)
			{
				naps_path p = t.gameObject.GetComponent<naps_path>();
				if (p != null)
				{
					path = p;
					break;
				}
			}
		}

		// STATE STUFF

		ai_timer = 0f;
		timer = 0f;
		warming = warm;

		// Path stuff
		current_segment_pos = 0f;
		current_path_point = 0;
		current_path_verse = false;
		path_pause_timer = 0f;

		// AND ANY OTHER THAT THE CHILD HAVE.
		post_initialize(soft);

		// Set home path.
		if (path != null)
		{
			// Needs at least two points, because path_ai reads point and point+1. With fewer
			// points the object keeps its placed position.
			if (path.get_n_points() >= 2)
			{
				path_pause_timer = path.get_point_info(current_path_point).pause;
				_instance.transform.position = path.get_point(current_path_point);
			}
		}
	}

	public override void room_on(bool soft = false)
	{
		// AND ANY OTHER THAT THE CHILD HAVE.
		post_initialize(soft);

		// Set initial state.
		idle();
	}

	public void instance_reset()
	{
		if (_instance == null)
			return;

		// Re-set Object states
		if(memorize)
		{
			set_done(false);
			save();
			idle();
		}
	}

	internal override void state_idle_enter()
	{
		// IDLE TIMER SETUP.
		timer = 0f;
		if (obj_info != null)
			timer = obj_info.time_passive;
	}


	private void actv_upd(float dt)
	{
		// IF YOU DON'T ENTERED NOTHIN UP TO HERE,
		// THIS IS A GENERIC ENDLAG FOR UPDATING ACTIVE STATE.

		if (warming <= 0f)
		{
			switch (obj_info.type)
			{
				case object_info.ObjectType.automatic_arc:
					// Lock at player main logic.
					Vector3 inst_rot = _instance.transform.rotation.eulerAngles;
					// Turns toward the player with damping. Degrees wrap through SmoothDampAngle,
					// and the turn is capped at 500 degrees per second.
					inst_rot.y = Mathf.SmoothDampAngle(inst_rot.y, angle_to_player, ref rot_dmp, obj_info.follow_damp, 500f);
					_instance.transform.rotation = Quaternion.Euler(inst_rot);

					// Shooting arc logic.
					if (fire_time > 0f)
					{
						fire_time	-= _gamedata.life_time_delta;

						if (fire_time <= 0f)
						{
							// Create bullet!
							if (obj_info.bullet_prefab != null)
							{
								Transform b	= Object.Instantiate(obj_info.bullet_prefab, new Vector3(0f, 0f, 0f), new Quaternion(0f, 0f, 0f, 0f)) as Transform;
								b.SetParent(_room.transform);
								b.position	= _instance.transform.position;
								b.rotation	= _instance.transform.rotation;
								b.localScale	= obj_info.bullet_prefab.localScale;
								b.gameObject.GetComponent<bullet>().set_launcher(_instance.transform);
							}

							// The next shot is shoot_time plus up to 12.5% random jitter. For
							// example, 2s gives 2.0 to 2.25s.
							fire_time	= obj_info.shoot_time + (Random.value)*obj_info.shoot_time*0.125f;
						}
					}
				break;

				case object_info.ObjectType.proximity:
				case object_info.ObjectType.proximity_path:
					// Do nothing.
				break;
			}
		}

		// PATH LOGIC. 
		path_ai(dt);

		// HIT LOGIC. Sends player to respawn.
		if (warming <= 0f && obj_info.hit_player && box != null)
			if(box.bounds.Intersects(_explorer.get_player().get_bounds()))
			{
				_explorer.get_player().hitme(1);
				// Respawn is requested only once lives reach zero. A hit with lives left just
				// calls hitme.
				if (_gamedata.plr_data.lives <= 0)
					_state_machine.change_state((int)state.respawning);
			}
		
		// TIMER LOGIC. WHEN INACTIVE IS SHUT OFF OR DIE.
		if(path == null && timer >= 0f)
		{
			timer -= dt;
			if (timer <= 0f)
			{
				// DIFERENT ATTACK TYPES CAN NEED DIFERENT LIFES, AND MAY FIRE
				// SOMETHING ALSO WHEN TIMER ACABS
				switch (obj_info.type)
				{
					case object_info.ObjectType.interact:
					break;

					case object_info.ObjectType.automatic_arc:
					break;

					case object_info.ObjectType.suicide:
						_state_machine.change_state((int)state.attack);
					break;

					case object_info.ObjectType.proximity:
						// If ended, return to IDLE mode to give another chance to the player.
						idle();
					break;

					case object_info.ObjectType.falling_ground:
						if (animsbank != null)
							animsbank.Play(anims_bank.AnimType.Killed, anims_bank.AnimState.enter);
					break;

					default:
						idle();
					break;
				}
			}
		}
	}

	private void idl_upd(float dt)
	{
		// HIT LOGIC
		if (warming <= 0f && obj_info.hit_player && box != null)
			if(box.bounds.Intersects(_explorer.get_player().get_bounds()))
			{
				_explorer.get_player().hitme(1);
				if (_gamedata.plr_data.lives <= 0)
					_state_machine.change_state((int)state.respawning);
			}

		// SPECIFIC MANUAL DETECTION AI LOGIC
		if (warming <= 0f)
		{
			switch (obj_info.type)
			{
				// AUTOMATIC MUST CHECK SHOULD TURN OR NOT.
				case object_info.ObjectType.automatic_arc:
					Vector3 inst_rot	= _instance.transform.rotation.eulerAngles;
					inst_rot.y		+= _gamedata.life_time_delta * obj_info.rotation_speed;
					_instance.transform.rotation = Quaternion.Euler(inst_rot);

					float ang_delta	= Mathf.DeltaAngle(angle_to_player, _instance.transform.rotation.eulerAngles.y);

					// IS ACTIVABLE? and ACTIVATES IF TRUE.
					if (obj_info.activation_angle <= 0f || Mathf.Abs(ang_delta) < obj_info.activation_angle/2f)
					{
						if (obj_info.activation_range <= 0f || distance_to_player < obj_info.activation_range)
						{
							activate();
						}
					}
				break;

				// NOT RECOMMENDED TO USE POINTS WITH PROXIMITY. EEEEH YES THEY WOULD ACTUALLY SUCCESSFULLY AI REACT
				// TO PLAYER, BUT THOSE ONES MUST BE ALSO LIKE PATROL NPCS WITH PROXIMITY SO YOU CAN AEASILY CREATE
				// A DESIGN STYLE FOR ENEMIES
				case object_info.ObjectType.proximity:
				case object_info.ObjectType.proximity_path:
				case object_info.ObjectType.suicide:
					// A positive idle timer acts as a cooldown before proximity can trigger again.
					if (timer <= 0f)	// If not on gphost mode.
					{
						if (Vector3.Distance(_explorer.get_player().transform.position, _instance.position) < obj_info.activation_range)
							activate();
					}
				break;
				
				// MEMORIZED INTERATCABLE SHOULD DISAPEAR WHEN GOTTEN.
				case object_info.ObjectType.interact:
					if(memorize)
					{
						// Memoryze case.
						if (get_done())
							activate();
					}
				break;
			}
		}

		// THROTTLE IDLE DOWN

		if(timer >= 0f)
		{
			timer -= dt;
			if (timer <= 0f)
			{
				// RESET SPECIFIC ATTACK TYPES NEEDS!
				switch (obj_info.type)
				{
					// Do not reset this types on timer.
					case object_info.ObjectType.falling_ground:
					case object_info.ObjectType.proximity:
					case object_info.ObjectType.proximity_path:
					case object_info.ObjectType.suicide:
					case object_info.ObjectType.automatic_arc:
					case object_info.ObjectType.interact:
					break;

					default:
						// Types not listed above reactivate on their own when the idle timer ends,
						// unless gated by activation rules.
						if (is_activable() || Activation.behaviour == ActivationType.None)
							activate();
					break;
				}
			}
		}
	}

	// Hacked for interactables

	public override void modified_key(_keys k, bool v)
	{
		// Holding the key means going forward, releasing it means going backward.

		// Room couldn't be assigned here yet
		if (	obj_info != null	&& 
				_explorer != null 	&& 
				obj_info.type == object_info.ObjectType.onkey && 
				interaction_key == k)
			current_path_verse = !_explorer.get_key(interaction_key);
	}

	// MAIN FUNCTIONS FOR EVERY STATE

	// IDLE
	internal override void state_idle_update()
	{
		// THIS IS A DUMMY OBJECT
		if (obj_info.type == object_info.ObjectType.none)
			return;

		// Warming check.
		if (warming <= 0f)
			idl_upd(_gamedata.life_time_delta);
		
		// Burns the warm-up off in fixed 0.1 steps within a single frame. It stops early if a step
		// leaves idle, so the new state keeps any remaining warming.
		while (warming > 0f)
		{
			// Also needs to be before to get the correct state.
			idl_upd(0.1f);	// Fixed Sim, variable visibility.
			
			if (_state_machine.get_state() != (int)state.idle)
				break;

			warming -= 0.1f;
		}
		
	  	// One possible case, the player on top. Track it also on idle and send it flying.
		if(obj_info.type == object_info.ObjectType.falling_ground)
			if (check_transform_over(_explorer.get_player().transform))
				activate();
	}

	internal override void state_idle_exit()
	{
		
	}

	internal override void state_attack_enter()
	{
		// The direction is fixed when the attack starts. The suicide object then flies straight
		// and does not home in.
		attack_dir = (_explorer.get_player().transform.position - _instance.transform.position).normalized;
	}
	internal override void state_attack_update()
	{
		Vector3 this_pos = _instance.position;
		
		// Direction must be previously calculated on enter state.
		_instance.position += attack_dir * obj_info.attack_speed * _gamedata.life_time_delta;

		Vector3 end_pos = _instance.transform.position;
		end_pos.y += 0.5f;

		// Recast to check for hits
		Ray ray = new Ray(end_pos, attack_dir);
		// Sweeps back from the new position along the attack direction over this frame's travel,
		// with a 0.3 radius. Any hit other than itself disables the object.
		RaycastHit[] hits = Physics.SphereCastAll(ray, 0.3f, (this_pos - end_pos).magnitude);
		for (int i = 0; i < hits.Length; i++)
		{
			if (hits[i].collider.gameObject == this.gameObject)
				continue;
			if (hits[i].collider.gameObject == _instance.gameObject)
				continue;

			this.gameObject.SetActive(false);
			break;
		}
	}
	internal override void state_attack_exit()
	{

	}

	internal override void state_active_enter()
	{
		// SETUP TIMEr FOR TIMER ACTIVE LOGIC
		if (obj_info != null)
		{
			timer = obj_info.time_active;

			// VANISH KEYS WHEN OPERATES
			if (obj_info.type == object_info.ObjectType.interact)
				_explorer.set_key(activate_key, true);
		}

		// PANDORA FIRE INITIAL SEED.
		fire_time	= obj_info.shoot_time + (Random.value)*obj_info.shoot_time*0.125f;
	}
	internal override void state_active_update()
	{
		// Warming Check
		if (warming <= 0f)
			actv_upd(_gamedata.life_time_delta);
		
		while (warming > 0f)
		{
			// Also needs to be before to get the correct state.
			actv_upd(0.1f); // Fixed Sim, variable visibility.
			warming -= 0.1f;
			
			if (_state_machine.get_state() != (int)state.active)
				break;
		}
	}
	internal override void state_active_exit()
	{
		
	}

	internal override void state_killed_enter()
	{
		// Waits half a second before turning off so the kill can play. The key is set immediately.
		timer = 0.5f;

		// Fucking bomb
		_explorer.set_key(activate_key, true);
	}
	internal override void state_killed_update()
	{
		if ( timer > 0 )
		{
			timer -= _gamedata.life_time_delta;
			if (timer <= 0f)
				off();
		}
	}
	internal override void state_killed_exit()
	{

	}

	// LIFETIME EVENTS
	void Update()
	{
		float dt = _gamedata.life_time_delta;

		// Directional vector
		Vector3 target_dir = _instance.transform.position - _explorer.get_player().transform.position;
		distance_to_player = Vector3.Distance(_explorer.get_player().transform.position, _instance.transform.position);
		y_distance_to_player = Mathf.Abs(_explorer.get_player().transform.position.y - _instance.transform.position.y);
		// Converts the bearing from the player to the object into a yaw in Unity's Y-rotation
		// convention, so it can be compared with eulerAngles.y.
		angle_to_player = -Mathf.Atan2(target_dir.z, target_dir.x) * Mathf.Rad2Deg + 90f + 180f;

		if (hint_debug != null)
		{
			hint_debug.transform.GetChild(0).gameObject.GetComponent<Text>().text = path_pause_timer.ToString() + " " + current_path_verse.ToString() + " " + current_path_point.ToString() + " " + ((state)_state_machine.get_state()).ToString() + " ";
		}

		// When the game is paused or a dialog is open, only the object the camera focuses on keeps
		// updating, using real frame time. All others freeze their animations and skip the frame.
		if (dt <= 0f || _explorer.get_dialog_on())
		{
			if (!_explorer.get_dialog_on() && _gamedata._explorer.get_camera().get_focused_target() == this.transform)
				dt = Time.deltaTime;
			else 
			{
				if (animation != null)
				foreach (AnimationState anim_state in animation)
				{
					anim_state.speed = 0f;
				}
				return;
			}
		}

		if (animsbank != null)
			animsbank.update();

		if (animation != null)
		foreach (AnimationState anim_state in animation)
		{
			anim_state.speed = 1f;
		}
			
		// Update own stuff.
		_state_machine.update(dt);
		_update();
	}

	private void path_ai(float dt)
	{
		// Basic path Logic.
		if (path != null)
			if (path.get_n_points() > 1)
			{
				// Segment calculation
				Vector3 bet_pos;
				Vector3 p1			= path.get_point(current_path_point);
				// Reads point+1. Loop wraps current_path_point modulo the count, so on the last
				// point the read relies on naps_path's handling of that index.
				Vector3 p2			= path.get_point(current_path_point + 1);
				Vector3 seg_dir		= (p2 - p1);
				
				bet_pos 			= p1 + (seg_dir*current_segment_pos);
				_instance.transform.position = bet_pos;

				// If pause point, don't move.
				if (path_pause_timer > 0f)
				{
					path_pause_timer -= dt;
				}
				else
				// Path type for path method (IT COULD BE BIG, SO SPLIT IN A FUNCTION)
				{
					// Fraction of a segment per frame is speed divided by segment length. For
					// example, a 4-unit segment at speed 2 advances 0.5 per second.
					float tim_sq_delta 	= (1f/((seg_dir.magnitude)/Mathf.Abs(speed)))*dt;
					// Positive speed moves forward while current_path_verse is false. Negative
					// speed inverts this.
					bool go_fwds		= (speed > 0f ? current_path_verse : !current_path_verse);

					if (!go_fwds)
					{
						// Advance seg position.
						current_segment_pos += tim_sq_delta;

						if (current_segment_pos >= 1f)
						{
							// Ran to the end
							switch (path_mode)
							{
								case _path_mode.Loop:
									// Carries the overshoot into the next segment so speed stays
									// constant across points.
									current_segment_pos		-= 1f;
									current_path_point		+= 1;
									current_path_point		%= path.get_n_points();
									path_pause_timer		= path.get_point_info(current_path_point).pause;
								break;
								
								case _path_mode.Once:
									// n-2 is the index of the last segment's start point.
									if(current_path_point < path.get_n_points() - 2)
									{
										current_path_point 		+= 1;
										current_segment_pos		-= 1f;
										path_pause_timer		= path.get_point_info(current_path_point).pause;
									}
									else
									{
										// Stay at the same place forever.
										current_segment_pos = 1f;
									}
								break;
								
								case _path_mode.PingPong:
									if(current_path_point < path.get_n_points() - 2)
									{
										current_path_point 		+= 1;
										current_segment_pos		-= 1f;
										path_pause_timer		= path.get_point_info(current_path_point).pause;
									}
									else
									{
										current_segment_pos = 1f;
										current_path_verse ^= true;
										// At the far end, the pause comes from the end point
										// itself, not from the segment start.
										path_pause_timer		= path.get_point_info(current_path_point + 1).pause;
									}
								break;
							}
						}
					}
					else
					{
						// Advance seg position.
						current_segment_pos -= tim_sq_delta;

						if (current_segment_pos <= 0f)
						{
							// Ran to the end
							switch (path_mode)
							{
								case _path_mode.Loop:
									current_segment_pos		+= 1f;
									current_path_point		-= 1;
									if (current_path_point < 0)
										current_path_point		+= path.get_n_points();
										
									path_pause_timer		= path.get_point_info(current_path_point).pause;
								break;
								
								case _path_mode.Once:
									if(current_path_point > 0)
									{
										current_path_point 		-= 1;
										current_segment_pos		+= 1f;
										path_pause_timer		= path.get_point_info(current_path_point).pause;
									}
									else
									{
										// Stay at the same place forever.
										current_segment_pos = 0f;
									}
								break;
								
								case _path_mode.PingPong:
									if(current_path_point > 0)
									{
										path_pause_timer		= path.get_point_info(current_path_point).pause;
										current_path_point 		-= 1;
										current_segment_pos		+= 1;
									}
									else
									{
										current_segment_pos = 0f;
										current_path_verse ^= true;
										path_pause_timer		= path.get_point_info(current_path_point).pause;
									}
								break;
							}
						}
					}
				}
			}
	}

	internal override void end_anim(anims_bank.AnimType t, Transform caller)
	{
		switch (t)
		{
			// When the Activate animation ends, suicide objects launch. Every other type moves on
			// to its Active loop.
			case anims_bank.AnimType.Activate:
				switch (obj_info.type)
				{
					case object_info.ObjectType.suicide:
						_state_machine.change_state((int)state.attack);
					break;

					default:
						animsbank.Play(anims_bank.AnimType.Active, anims_bank.AnimState.enter);
					break;
				}

				
			break;
		}
	}
}
