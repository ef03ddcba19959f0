/*
 * An NPC actor that talks with the player, trades a requested item or key for a released
 * collectible and key, and moves either along a child naps_path or by wandering near its origin.
 * Each frame Update measures the distance and heading to the player, runs the shared state
 * machine, then applies the accumulated move vector through the CharacterController or straight to
 * the transform. For a trade, try_transaction registers this transform as
 * _gamedata.dialog_item_giver, start_dialog enters the dialog state, get_dialogs picks the text
 * and end_dialog hands out the reward. With memorize set, done marks the reward as given and doneb
 * marks the one-off trigger dialog as seen.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Xml.Serialization;
using UnityEngine.UI;

public class npc : super_class
{
	[Header("Npc parameters")]
    [Space(32)]
    public string dialog;
    public string dialog_noitem;
    /// <summary>
    /// Dialog key shown while the player holds give_me_key and nothing has been released yet.
    /// </summary>
    public string dialog_yesitem;
    /// <summary>
    /// Dialog key shown once the release key is owned, the released item is held, or the trade is
    /// persisted as done.
    /// </summary>
    public string dialog_given;
    /// <summary>
    /// Key of a one-off dialog shown by start_dialog(true) until doneb is persisted.
    /// </summary>
    public string trigger_dialog;
    /// <summary>
    /// A value of zero or less defers to npc_info, see get_talk_range.
    /// </summary>
    public float talk_range;

    player plr;
    /// <summary>
    /// The price: give_me_item with quantity is checked first, and give_me_key is consulted only
    /// when give_me_item is None.
    /// </summary>
    public ItemType give_me_item;
    public _keys give_me_key;
    public int quantity;
    /// <summary>
    /// The reward dropped at the instance position and the key set when a trade or a free dialog
    /// completes.
    /// </summary>
    public ItemType release_item;
    public _keys release_key;
    public _path_mode path_mode;
    CharacterController controller;
    Vector3 move;
    Animator animator;
	/// <summary>
	/// Shared SmoothDampAngle velocity for idle facing, path_ai and ai, so turns stay continuous
	/// across states.
	/// </summary>
	float dmp_angle;
	int ht_idle;
	int ht_talk;
    int ht_appear;
    naps_path path;
    /// <summary>
    /// Index into path points, and direction for PingPong (0 forward, 1 backward).
    /// </summary>
    int current_path_point;
    int current_path_verse;
    /// <summary>
    /// Seconds left to wait at the current path point; while it is positive the walk state does not
    /// move.
    /// </summary>
    float path_pause_timer;
    /// <summary>
    /// Set when the current point's pause is over, so the walk update advances current_path_point.
    /// </summary>
    bool next_path_point;
    Vector3 axis_with_player;
    float distance_to_player;
    float angle_to_player;
    Vector3 target_point;
    /// <summary>
    /// Time spent blocked while wandering; a new target is chosen after 0.25 s.
    /// </summary>
    float wall_time;
    float _speed;
    float _range;
    bool trigger_dialog_done;
    bool is_trigger_dialog;
	/// <summary>
	/// Set by the idle and appear updates; cleared on initialize and when a memorized trigger NPC
	/// is already done.
	/// </summary>
	bool ready_to_dlg;
    
    npc_info _npc_info;

    public npc()
    {
    }
    /// <summary>
    /// Clears both persisted flags and saves, so a memorized NPC offers its trade and trigger
    /// dialog again; does nothing when no instance exists.
    /// </summary>
    public void instance_reset()
    {
        if (_instance == null)
            return;
        if (memorize)
        {
            set_done(false);
            set_doneb(false);
            save();
        }
        killed_locally = false;
    }

    /// <summary>
    /// Only the released key counts as referenced; give_me_key does not.
    /// </summary>
    public override bool _references_key(_keys k)
    {
        if (release_key == k) return true;
        return false;
    }


    /////////////////////////////////////
    // Dialogs
    /////////////////////////////////////
    public float get_talk_range()
    {
        // Example: talk_range 0 with npc_info.talk_range 2.5 gives 2.5; with no npc_info it gives
        // 1.
        return talk_range > 0f ? talk_range : _npc_info != null ? _npc_info.talk_range : 1f;
    }
    public void npc_release_item()
    {
        // The player's item is consumed before anything is released; quantity is taken even when
        // give_me_item is None, so the cast index must stay valid.
        _gamedata._game.consume_item((int)give_me_item, quantity);
        if (release_item != ItemType.None)
            _explorer.release_collectible(release_item, _instance.transform.position, null, true);
        _explorer.set_key(release_key, true, true);
        if (memorize) done();
    }
    /// <summary>
    /// Returns 0 when the player can pay and the trade is not done (this NPC is registered as the
    /// giver), 1 when it can pay but the trade is already done, 2 when the player cannot pay or
    /// nothing is asked. Example: give_me_item set, quantity 3, player holds 2 gives 2.
    /// </summary>
    public int try_transaction()
    {
        if (give_me_item != ItemType.None && _gamedata.plr_data.collectibles_count[(int)give_me_item] < quantity)
        {
            return 2;
        }
        else
        if (give_me_item != ItemType.None && _gamedata.plr_data.collectibles_count[(int)give_me_item] >= quantity)
        {
            if (!get_done())
            {
                _gamedata.dialog_item_giver = transform;
                return 0;
            }
            return 1;
        }
        else
        if (give_me_key != _keys.none && _gamedata._explorer.get_key(give_me_key))
        {
            if (!get_done())
            {
                _gamedata.dialog_item_giver = transform;
                return 0;
            }
            return 1;
        }

        return 2;
    }
    public void end_dialog()
    {
        // Only the NPC registered by try_transaction pays out; clearing the giver stops a second
        // payout on the next dialog.
        if (_gamedata.dialog_item_giver == transform)
        {
            npc_release_item();
            _gamedata.dialog_item_giver = null;
        }

        // NPCs that ask for nothing give their reward at the end of a dialog: every time without
        // memorize, only the first time with it.
        if (give_me_item == ItemType.None && give_me_key == _keys.none)
        {
            if (!memorize || !get_done())
            {
                if (release_item != ItemType.None)
                    _explorer.release_collectible(release_item, _instance.transform.position, null, true);
                _explorer.set_key(release_key, true, true);
                if (memorize) done();
            }
        }

        _state_machine.change_state((int)state.idle);
    }
    public bool get_is_trigger_dialog()
    {
        return is_trigger_dialog;
    }
    public bool get_trigger_dialog_done()
    {
        // Prefers the persisted doneb flag when memorize is on and it is set, otherwise the
        // in-memory flag.
        return memorize && get_doneb() ? get_doneb() : trigger_dialog_done;
    }
    public void start_dialog(bool istrg = false)
    {
        // The trigger dialog is used only when its text exists, memorize is on and it has not been
        // seen; a normal start in that case leaves trigger_dialog_done unchanged.
        if (trigger_dialog != null && trigger_dialog.Length > 0 && memorize && !get_doneb())
        {
            if (istrg)
                trigger_dialog_done = true;
            is_trigger_dialog = istrg;
        }
        else
        {
            trigger_dialog_done = true;
            is_trigger_dialog = false;
        }
        _state_machine.change_state((int)state.dialog);

    }

    public string get_dialogs()
    {
        // Priority: unseen trigger dialog, then the given text (release key owned, released item
        // held, or done), then yesitem, then the default dialog.
        if (is_trigger_dialog && (!memorize || !get_doneb()))
        {
            return _gamedata.get_dialog(trigger_dialog);
        }

        if (release_key != _keys.none)
            if (_explorer.get_key(release_key) || get_done())
                return _gamedata.get_dialog(dialog_given);
        if (release_item != ItemType.None)
            if (_gamedata.plr_data.collectibles_count[(int)release_item] > 0 || get_done())
                return _gamedata.get_dialog(dialog_given);
        if (give_me_key != _keys.none && _explorer.get_key(give_me_key))
            return _gamedata.get_dialog(dialog_yesitem);

        return _gamedata.get_dialog(dialog);
    }

    public override void initialize(bool soft = false)
	{
		ready_to_dlg = false;
		// Instantiation and component lookup happen once; later calls only repeat post_initialize
		// and the resets below.
		if (!initialized) {
			initialized = true;
			instantiate ();
			_npc_info = _instance.gameObject.GetComponent<npc_info> ();
			controller = _instance.gameObject.GetComponent<CharacterController> ();
			_instance.transform.localScale = get_prefab ().transform.localScale;
		}
		post_initialize (soft);
		trigger_dialog_done = false;
		if (_instance != null) {
			animator = _instance.gameObject.GetComponent<Animator> ();
			ht_idle = Animator.StringToHash ("Base Layer.Idle");
			ht_talk = Animator.StringToHash ("Base Layer.Talk");
			ht_appear = Animator.StringToHash ("Base Layer.Appear");
		}
		// The first direct child carrying a naps_path becomes the route; without one the NPC
		// wanders.
		foreach (Transform t in transform)
		{
			naps_path p = t.gameObject.GetComponent<naps_path>();
			if (p != null)
			{
				path = p;
				break;
			}
		}

		plr = _room.get_player();
	}

	public bool ready_to_dialog()
    {
		return ready_to_dlg;
	}

	void Update()
    {
		player p = _room.get_player ();
        if (_instance == null)
            return;
        plr = _room.get_player();
        axis_with_player = _instance.transform.position - plr.transform.position;
        distance_to_player = Vector3.Distance(plr.transform.position, _instance.transform.position);
        // Yaw that faces the player. Example: player 1 unit south of the NPC gives axis (0,0,1),
        // atan2 = 90, so -90+90+180 = 180, which faces -z.
        angle_to_player = -Mathf.Atan2(axis_with_player.z, axis_with_player.x) * Mathf.Rad2Deg + 90f + 180f;

        // Behaviours on the animator get the actor and the action callback every frame.
        anim_extra_state_machine[] beh = animator.GetBehaviours<anim_extra_state_machine>();
        foreach (anim_extra_state_machine b in beh)
        {
            b.actor = _instance.gameObject;
            b.ActionCommand = action;
        }

        if (hint_debug != null)
            hint_debug.transform.GetChild(0).gameObject.GetComponent<Text>().text = trigger_dialog_done.ToString()  + " " + ((state)_state_machine.get_state()).ToString();
        // While game time is stopped the animator freezes and no state logic or movement runs.
        if (_gamedata.life_time_delta <= 0)
        {
            if (animator != null)
                animator.speed = 0f;
            return;
        }
       

        _state_machine.update(_gamedata.life_time_delta);
        _update();

        if (animator != null)
            animator.speed = 1f;
        animator.SetFloat("walk", walk_factor);
        animator.SetFloat("talk", talk_factor);

        // A constant downward push keeps the controller grounded; the transform path zeroes it
        // instead.
        move.y = -5f * _gamedata.life_time_delta; 
        if (controller != null)
        {
            controller.Move(move);
        }
        else
        {
            Vector3 v = _instance.transform.position;
            move.y = 0f;
            v += move;
            _instance.transform.position = v;
        }
        // Cleared so only path_ai or ai can set movement for the next frame.
        move = new Vector3(0, 0, 0);
    }

	public void action(int act)
	{
		switch ((action_command_mode)act) {
			default:
				break;
		}
	}

    float walk_factor;
    float walk_factor_target;
    float walk_dmp;
    float talk_factor;
    float talk_dmp;
    internal override void state_dialog_enter()
    {
        talk_factor = 0f;
        talk_dmp = 0f;
        // An Appear animation in progress is not cut off by the Talk clip.
        if (animator.GetCurrentAnimatorStateInfo(0).fullPathHash != ht_appear)
            animator.Play("Talk");
        if (_npc_info.voices != null && _npc_info.voices.Length > 0 && _instance.gameObject.GetComponent<AudioSource>() != null)
            _instance.gameObject.GetComponent<AudioSource>().PlayOneShot(_npc_info.voices[Mathf.FloorToInt(UnityEngine.Random.value * _npc_info.voices.Length) % _npc_info.voices.Length]);
    }

    internal override void state_dialog_update()
    {
        AnimatorStateInfo state = animator.GetCurrentAnimatorStateInfo(0);

        // talk_factor eases toward 1 over about 0.125 s and feeds the animator's "talk" parameter.
        talk_factor = Mathf.SmoothDamp(talk_factor, 1f, ref talk_dmp, 0.125f, 500f);
    }
    internal override void state_dialog_exit()
    {
        animator.Play("Idle");
        walk_factor = 0f;
        // Leaving a trigger dialog persists it as seen, so it will not be offered again.
        if (is_trigger_dialog)
        {
            is_trigger_dialog = false;
            if (memorize && !get_doneb())
                doneb();
        }
    }

    internal override void state_appear_enter()
    {
        if (ht_appear != -1)
            animator.Play(ht_appear);
    }
    internal override void state_appear_update()
    {
		ready_to_dlg = true;

		// A memorized NPC with a trigger dialog refuses further dialog once its trade is done.
		if (trigger_dialog != null && trigger_dialog.Length > 0 &&  memorize && get_done())
		{
			ready_to_dlg = false;
		}


	}

    internal override void state_idle_enter()
    {
        // NPCs that can move wait 1.5 to 4 s before walking; stationary ones get 0 so the timer
        // never sends them to walk.
        if (_npc_info.walk_range > 0f || (path != null && path.get_n_points() > 2))
            timer = 1.5f + (UnityEngine.Random.value * 2.5f);
        else
            timer = 0f;
    }
    internal override void state_idle_update()
    {
		ready_to_dlg = true;

		if (trigger_dialog != null && trigger_dialog.Length > 0 &&  memorize && get_done())
		{
			ready_to_dlg = false;
		}

		AnimatorStateInfo anim_state = animator.GetCurrentAnimatorStateInfo(0);
        walk_factor = Mathf.SmoothDamp(walk_factor, 0f, ref walk_dmp, 0.125f, 500f);

        // Walk timing and facing run only once the Idle animation state is actually playing.
        if (anim_state.fullPathHash != ht_idle)
            return;

        if (timer > 0)
        {
            timer -= _gamedata.life_time_delta;
            if (timer <= 0)
            {
                if (_npc_info.walk_range > 0f || (path != null && path.get_n_points() > 2))
                    _state_machine.change_state((int)state.walk);
            }
        }

        // On a path the NPC faces the player only at points flagged look_at_player; otherwise it
        // does so when follow_player is set and the player is within look_range.
        if (path != null && path.get_n_points() > 2)
        {
            if (path.get_point_info(current_path_point).look_at_player)
            {
                Vector3 angles = _instance.transform.rotation.eulerAngles;
                angles.y = Mathf.SmoothDampAngle(angles.y, angle_to_player, ref dmp_angle, _npc_info.rot_damping, 500f);
                _instance.transform.rotation = Quaternion.Euler(angles);
            }
        }
        else
        {
            Vector3 angles = _instance.transform.rotation.eulerAngles;

            if (_npc_info.follow_player && distance_to_player <= _npc_info.look_range)
            {
                angles.y = Mathf.SmoothDampAngle(angles.y, angle_to_player, ref dmp_angle, _npc_info.rot_damping, 500f);
                _instance.transform.rotation = Quaternion.Euler(angles);
            }
        }
    }

    internal override void state_idle_exit()
    {

    }

    internal override void state_walk_enter()
    {
        wall_time = 0f;
        // Wandering lasts 3.5 to 7 s at 1 to 2 times walk_speed; path walking sets no time limit.
        timer = 3.5f + (UnityEngine.Random.value * 3.5f);
        _speed = (1f + UnityEngine.Random.value * 1f) * _npc_info.walk_speed;
        _range = _npc_info.walk_range;
        if (path != null && path.get_n_points() > 2)
            timer = 0f;

        // The wander target lies 6 units ahead along the current yaw, jittered by up to 5 degrees.
        float angle = _instance.transform.rotation.eulerAngles.y+((-1f + 2 * UnityEngine.Random.value) * 5f);
        Vector3 p = new Vector3(Mathf.Sin(angle * Mathf.Deg2Rad)*6f, 0f, Mathf.Cos(angle * Mathf.Deg2Rad)*6f);
        target_point = _instance.position + p;
  
        animator.Play(ht_idle);
    }
    internal override void state_walk_update()
    {
        AnimatorStateInfo state = animator.GetCurrentAnimatorStateInfo(0);
        if (_gamedata.life_time_delta <= 0)
            return;

        // walk_factor eases to 1 while moving and back to 0 during a point pause.
        if (path_pause_timer<=0f)
            walk_factor = Mathf.SmoothDamp(walk_factor, 1f, ref walk_dmp, 0.125f, 500f);
        else
            walk_factor = Mathf.SmoothDamp(walk_factor, 0f, ref walk_dmp, 0.125f, 500f);

        if (path != null && path.get_n_points() > 2)
        {
            path_ai();
            // State machine
            if (path_pause_timer > 0f)
            {
                path_pause_timer -= _gamedata.life_time_delta;
                if (path_pause_timer <= 0f)
                    next_path_point = true;
            }
            if (next_path_point)
            {
                // Loop wraps, e.g. with 4 points index 3 goes to 0. Once leaves the index and the
                // flag unchanged. PingPong stepping past an end flips direction and stays on the
                // end point for one more step, e.g. 3 becomes 4, then back to 3, then 2.
                switch (path_mode)
                {
                    case _path_mode.Loop:
                        current_path_point++;
                        current_path_point %= path.get_n_points();
                        next_path_point = false;
                        break;
                    case _path_mode.Once:
                        break;
                    case _path_mode.PingPong:
                        if (current_path_verse == 0)
                        {
                            current_path_point++;
                            if (current_path_point >= path.get_n_points())
                            {
                                current_path_verse ^= 1;
                                current_path_point--;
                            }
                        }
                        else
                        {
                            current_path_point--;
                            if (current_path_point < 0)
                            {
                                current_path_verse ^= 1;
                                current_path_point++;
                            }
                        }
                        next_path_point = false;
                        break;
                }
            }
        }
        else
        {
            // Free wandering ends when its timer runs out.
            timer -= _gamedata.life_time_delta;
            if (timer <= 0f)
                _state_machine.change_state((int)super_class.state.idle);
            ai();
        }
    }
    internal override void state_walk_exit() { animator.Play("Idle"); }

    void path_ai()
    {
        Vector3 angles = _instance.transform.rotation.eulerAngles;

        if (path_pause_timer <= 0f)
        {
            Vector3 axis = _instance.transform.position - path.get_point(current_path_point);
            // Heading from the NPC to the point; the rotation damps toward it and move steps along
            // it at _speed per second.
            float angle = -Mathf.Atan2(axis.z, axis.x) * Mathf.Rad2Deg + 90f;
            angles.y = Mathf.SmoothDampAngle(angles.y, angle+180f, ref dmp_angle, _npc_info.rot_damping, 500f);
            _instance.transform.rotation = Quaternion.Euler(angles);
            move = new Vector3(Mathf.Sin(-angle * 0.017444445f), 0f, -Mathf.Cos(-angle * 0.017444445f));
            move.y = 0f;
            move *= _speed * _gamedata.life_time_delta;

            // A point counts as reached within 0.5 units (squared distance 0.25); its pause is
            // loaded and the NPC goes idle, then walks again when the idle timer fires.
            if (Mathf.Abs(axis.x * axis.x + axis.z * axis.z) <= 0.25f)
            {
                path_pause_timer = path.get_point_info(current_path_point).pause;
                if (path_pause_timer <= 0f)
                    next_path_point = true;
                _state_machine.change_state((int)state.idle);
            }
        }
        else
        {

        }
    }

    void ai()
    {
        Vector3 angles = _instance.transform.rotation.eulerAngles;

        Vector3 axis = _instance.transform.position - target_point;
        float angle = -Mathf.Atan2(axis.z, axis.x) * Mathf.Rad2Deg + 90f;
        angles.y = Mathf.SmoothDampAngle(angles.y, angle + 180f, ref dmp_angle, _npc_info.rot_damping, 500f);
        _instance.transform.rotation = Quaternion.Euler(angles);
        move = new Vector3(Mathf.Sin(-angle * 0.017444445f), 0f, -Mathf.Cos(-angle * 0.017444445f));
        // walk_factor scales the step so the NPC accelerates from rest instead of jumping to full
        // speed.
        move *= _speed * _gamedata.life_time_delta * walk_factor;

        if (Mathf.Abs(axis.x * axis.x + axis.z * axis.z) <= 0.25f)
        {
            _state_machine.change_state((int)state.idle);
        }

        // && binds tighter than ||, so the range check applies with or without a controller;
        // hitting a side or leaving _range of origin counts as blocked.
        if (controller != null && (controller.collisionFlags & CollisionFlags.Sides)!=0 || Vector3.Distance(origin, _instance.transform.position + move) >= _range)
        {
            if (_state_machine.get_state() == (int)state.walk) {
                wall_time += Time.deltaTime;
                // After 0.25 s blocked, a new target 3 units away is chosen, turned 45 to 80
                // degrees left or right, e.g. a random -20 becomes -65.
                if (wall_time > 0.25f) {
                    wall_time = 0f;
                    float a = (-1f + 2 * UnityEngine.Random.value) * 35f;
                    a += a > 0 ? 45f : -45f;
                    a += _instance.transform.rotation.eulerAngles.y;
                    Vector3 p = new Vector3(Mathf.Sin(a * Mathf.Deg2Rad) * 3f, 0f, Mathf.Cos(a * Mathf.Deg2Rad) * 3f);
                    target_point = _instance.position + p;
                }
            }
        }
    }
}
