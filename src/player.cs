/*
 * Runs the player character: Update advances a state machine with the game's life_time_delta, and
 * each registered state (play, dialog, doors, stairs, falling, death) moves the
 * CharacterController and drives the Animator. In the play state, controls reads the virtual
 * joypad to walk, push blocks, carry and throw objects, use the current item, swing the sword,
 * open doors and chests and start dialogs, then collisions tests crushing platforms and the
 * sword's hit sphere. The trigger callbacks record the zone, stair, door and dialog NPC under the
 * player in fields that controls reads on its next pass. Animation behaviours call back into
 * hit_enable, step, action and the other handlers that Update wires each frame. initialize has to
 * run first, because it builds the model, the hit list and the state machine that Update and the
 * state callbacks use.
 */
using UnityEngine;

/// <summary>
/// Component expected under an explorer object, since initialize reads the explorer from
/// transform.parent; the visible model is spawned as a child named "_man_" and is looked up by that
/// name every frame.
/// </summary>
public class player : MonoBehaviour {

    /// <summary>
    /// Used to refocus on the player or a dialog target, and its offset angle makes stick input
    /// camera-relative.
    /// </summary>
    public camera _camera;
    /// <summary>
    /// Spawned by action(0) when the player stands in a shovel zone; the sparkles prefab below is
    /// spawned when not.
    /// </summary>
    public Transform prefab_shovel_particle;
    public Transform prefab_shovel_sparkles;
    /// <summary>
    /// Moved to the sword's hit-sphere centre on every pass in which sword hits are enabled.
    /// </summary>
    public Transform dummy;
    /// <summary>
    /// Shown and hidden through show_shield and hide_shield; action(0) also places its dig effects
    /// 0.7 local units along this transform's x axis.
    /// </summary>
    public Transform attached_shield;
    /// <summary>
    /// show_sword and hide_sword switch this object and attached_sword_rest opposite ways, so one
    /// of the two is visible at a time.
    /// </summary>
    public Transform attached_sword;
    public Transform attached_sword_rest;

    /// <summary>
    /// Instantiated skin of the current character and armour; generate_character destroys and
    /// replaces it.
    /// </summary>
    Transform chr;
    bool initialized = false;
    /// <summary>
    /// Set when the item button starts an item use from an idle animation; the first pass with the
    /// button released then fires the bow or ends the shield pose and clears it.
    /// </summary>
    bool item_action = false;
    material_type ground_material = 0;
    /// <summary>
    /// Countdown in seconds, set to 3 by a sword swing or shield use; when it drops to zero
    /// controls hides both the sword and the shield.
    /// </summary>
    float hide_weapons = 0;
    /// <summary>
    /// Carried velocity used only on ice terrain; each pass adds part of the new move to it and
    /// decays it.
    /// </summary>
    Vector3 inertia = new Vector3(0, 0, 0);
    /// <summary>
    /// In controls this holds a velocity per second that is scaled by life_time_delta when passed
    /// to controller.Move; the door states build an already scaled step instead.
    /// </summary>
    Vector3 move = new Vector3(0, 0, 0);
    /// <summary>
    /// Set from the animation behaviour's BreakCommand; while true, a sword swing, a bomb throw and
    /// walking may start outside the idle animations. Each sword swing clears it.
    /// </summary>
    bool break_anim_enabled = false;
    /// <summary>
    /// Set from the animation behaviour's HitCommand; collisions only tests the sword sphere while
    /// it is true.
    /// </summary>
    bool hit_enabled = false;
    /// <summary>
    /// Counts down with Time.deltaTime in Update; while it is above zero the animator is frozen and
    /// no push-back movement is applied, giving a short hit stop after each sword hit.
    /// </summary>
    float impact_time = 0; // inmediate stop in movement after hit
    /// <summary>
    /// Update counts it down with Time.deltaTime, and controls only looks for nearby NPCs to talk
    /// to once it is at or below zero, so the press that ends a dialog cannot reopen it.
    /// </summary>
    float delay_dialog = 0; // waiting time for next dialog start
    bool invulnerable_enabled = false;
    Vector3 last_move = new Vector3(0, 0, 0);
    /// <summary>
    /// Push-back strength from 0 to 1, decayed by 2 per second in Update once hit_time is zero; the
    /// push speed is sin(push_back * 1.57) * push_back_force, so 1 gives full force and 0.5 gives
    /// about 0.71 of it.
    /// </summary>
    float push_back = 0;
    float push_back_force = 0;
    /// <summary>
    /// Yaw in degrees along which the push-back moves the player.
    /// </summary>
    float push_back_angle = 0;
    float dmp_angle = 0;
    /// <summary>
    /// Value fed to the animator's "run" float; it eases toward run_factor_target through
    /// SmoothDamp, with run_factor_dmp holding SmoothDamp's velocity between calls.
    /// </summary>
    float run_factor = 0;
    float run_factor_dmp = 0;
    float run_factor_target = 0;
    Animator animator;
    CharacterController controller;
    Bounds bounds;
    /// <summary>
    /// False after moving or changing item; on the next pass without stick input controls picks the
    /// matching idle animation once and then sets it true.
    /// </summary>
    bool idle = false;
    explorer _explorer;
    /// <summary>
    /// These flags are set on every physics step the player stays in a matching active or idle zone
    /// and cleared when it leaves; zone_weight holds the weight of the last Slow or Ice zone
    /// touched.
    /// </summary>
    bool slow_terrain;  // zone sensitive
    bool fall_terrain;  // zone sensitive
    float zone_weight;  // zone sensitive
    bool ice_terrain;   // zone sensitive
    bool shovel_terrain;   // zone sensitive
    /// <summary>
    /// When non-null, action(0) digs in this zone; otherwise the shovel only spawns sparkles.
    /// </summary>
    zone shovel_zone; // zone for shovel action
    zone camera_zone; // zone for camera action

    bool pressed = false;
    Vector2 start_analogic;

    input _input;

    virtual_joypad joypad;

    /// <summary>
    /// Hashes of "Base Layer.&lt;state&gt;" paths, compared with fullPathHash of animator layer 0;
    /// they are computed once, on the first non-respawning initialize.
    /// </summary>
    int ht_idle;
    int ht_idle_lamp;
    int ht_idle_carry;
    int ht_push_idle;
    int ht_push;
    int ht_punch;
    int ht_shield;
    int ht_bow;
    int ht_shovel;

    /// <summary>
    /// Set to the stair's yaw plus 180 when leaving through a stair; state_stairout_update holds
    /// the player's yaw at it every frame.
    /// </summary>
    float entering_rotation = 0; // entering angle cache
    Vector3 safe_position;
    /// <summary>
    /// Set to 1 second by hitme; while above zero hitme ignores damage and Update blinks the model.
    /// </summary>
    float invulnerable_time = 0;
    /// <summary>
    /// Delay in seconds before explorer.die, used by the dead (1.5) and fall (3) states.
    /// </summary>
    float timer = 0;

    /// <summary>
    /// While either carry field is set, the action button first drops or throws the carried thing
    /// and the item, stair, door, push and sword actions are not started.
    /// </summary>
    carryable carry_object;
    bomb carry_bomb;
    /// <summary>
    /// While set and still reporting get_pushing, controls skips all input and drags the player
    /// along with the block, from pushing_origins plus the block's offset.
    /// </summary>
    moveable_block pushing_block;
    ground_switch touching_switch;
    Vector3 pushing_origins;
    /// <summary>
    /// Stair the player is standing on and may leave by; set in OnTriggerStay, cleared on trigger
    /// exit and in LateUpdate once the stair is inactive.
    /// </summary>
    stair over_stair;
    stair over_npc;
    /// <summary>
    /// Door that needs a button press and that the player stands in; set in OnTriggerStay and
    /// cleared on any trigger exit.
    /// </summary>
    door over_door;
    /// <summary>
    /// Door passed to door_enter; the doorout states read it, so it is set before the state change,
    /// and state_play_enter clears it.
    /// </summary>
    door entering_door;
    /// <summary>
    /// Created once in initialize; change_state may take a duration that the door and stair states
    /// read back through get_timer.
    /// </summary>
    state_machine _state_machine;
    game_data _gamedata;
    /// <summary>
    /// The "_man_" child model, looked up again in every Update so a model rebuilt by
    /// generate_character is picked up.
    /// </summary>
    Transform man;
    anim_extra _anim_extra;

	/// <summary>
	/// Makes sure an AudioSource exists on this object and keeps it in audio_source for play_sound.
	/// </summary>
	void Start () {

        audio_source = null;

        if (gameObject.GetComponent<AudioSource>() == null)
        {
            audio_source = gameObject.AddComponent<AudioSource>();
        }
		// Read back after the optional AddComponent, so an AudioSource that was already on the
		// object is used as well as a newly added one.
		audio_source = gameObject.GetComponent<AudioSource> ();

    }

    public int get_state()
    {
        return _state_machine.get_state();
    }

    /// <summary>
    /// Leaves the shield object showing while the lantern is the current item, since changed_item
    /// shows it for that item; otherwise disables attached_shield.
    /// </summary>
    public void hide_shield()
    {

        if (_gamedata.plr_data.current_item == (int)ItemType.Itm_Lantern) return;

        item itm = _explorer.get_game().get_item(_gamedata.plr_data.current_item);

        if (attached_shield != null)
            attached_shield.gameObject.SetActive(false);
    }
    public void show_shield()
    {
        if (attached_shield != null)
            attached_shield.gameObject.SetActive(true);
    }
    /// <summary>
    /// Puts the sword away: disables the held sword if it is active and enables the resting copy.
    /// </summary>
    public void hide_sword()
    {
        if (attached_sword != null)
        {
            if (attached_sword.gameObject.activeSelf)
            {
                attached_sword.gameObject.SetActive(false);
            }
        }
        if (attached_sword_rest != null)
        {
            attached_sword_rest.gameObject.SetActive(true);
        }
    }
    /// <summary>
    /// Draws the sword by enabling the held copy and disabling the resting one.
    /// </summary>
    public void show_sword()
    {
        if (attached_sword != null)
        {
            attached_sword.gameObject.SetActive(true);
        }
        if (attached_sword_rest != null)
        {
            attached_sword_rest.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Gives the model's actor the weapon index and has it wear it, then calls hide_sword so the
    /// resting copy shows until the next swing calls show_sword.
    /// </summary>
    public void wear_weapon(int wp) // change on the fly
    {
        if (chr != null)
        {
            chr.gameObject.GetComponent<actor>().set_weapon(wp);
            chr.gameObject.GetComponent<actor>().wear_weapon();

            hide_sword();
        }
    }
    
    /// <summary>
    /// Rebuilds the player model: the character prefab comes from actor_shop_items.characters at
    /// current_character, and its skin at current_armour is spawned as a child named "_man_", given
    /// a shield and weapon only when their keys are owned, and scanned for renderers whose
    /// materials Update tints on hit.
    /// </summary>
    public void generate_character()
    {
        game _game = _explorer.get_game();
        parameters _param = _game.get_parms();
        Transform[] chrs = _param.gameObject.GetComponent<actor_shop_items>().characters;
        actor_character pref = chrs[_gamedata.plr_data.current_character].gameObject.GetComponent<actor_character>();

        // Any previous model is destroyed before the new one is spawned, so only one skin is
        // attached to this player.
        if (chr != null)
        {
            Destroy(chr.gameObject);
            chr = null;
        }
        // The spawn rotation is replaced by the local position, scale and rotation set below once
        // the model is parented.
        chr = Instantiate(pref.skins[_gamedata.plr_data.current_armour], new Vector3(0, 0, 0), Quaternion.Euler(0, 180, 0)) as Transform;

        int wp; int sh = _gamedata.plr_data.current_shield; wp = _gamedata.plr_data.current_weapon;

        chr.gameObject.GetComponent<actor>().set_dress(true);

        chr.transform.parent = this.transform;
        chr.transform.localPosition = new Vector3(0, 0, 0);
        chr.transform.localScale = new Vector3(1, 1, 1);
        chr.transform.localRotation = Quaternion.Euler(0, 0, 0);
        chr.name = "_man_";

        // Without the shield key the actor gets -1, and without the sword key likewise, so unowned
        // equipment is not shown.
        if (_explorer.get_key(_keys.item_shield))
        {
            chr.gameObject.GetComponent<actor>().set_shield(sh);
        }
        else
        {
            chr.gameObject.GetComponent<actor>().set_shield(-1);
        }

        if (_explorer.get_key(_keys.item_sword))
        {
            chr.gameObject.GetComponent<actor>().set_weapon(wp);
        }
        else
        {
            chr.gameObject.GetComponent<actor>().set_weapon(-1);
        }

        chr.gameObject.GetComponent<actor>().set_shop(false); // always dress

        // Room for 8 renderers of each kind and 8 materials. Renderers are taken from the model's
        // root if it has one, otherwise from its direct children only; deeper descendants are not
        // searched.
        _mr = new MeshRenderer[8]; num_mr = 0;
        _smr = new SkinnedMeshRenderer[8]; num_smr = 0;

        MeshRenderer _m = chr.gameObject.GetComponent<MeshRenderer>();
        if (_m != null)
        {
            _mr[num_mr++] = _m;
        }
        else
        {
            for (int a = 0; a < chr.transform.childCount; a++)
            {
                _m = chr.transform.GetChild(a).gameObject.GetComponent<MeshRenderer>();
                if (_m != null)
                {
                    _mr[num_mr++] = _m;
                }
            }
        }

        SkinnedMeshRenderer _s = chr.gameObject.GetComponent<SkinnedMeshRenderer>();
        if (_s != null)
        {
            _smr[num_smr++] = _s;
        }
        else
        {
            for (int a = 0; a < chr.transform.childCount; a++)
            {
                _s = chr.transform.GetChild(a).gameObject.GetComponent<SkinnedMeshRenderer>();
                if (_s != null)
                {
                    _smr[num_smr++] = _s;
                }
            }
        }

        // Reading Renderer.material gives each renderer its own material instance, so the
        // _HitColor tint that Update sets affects only this model.
        num_mtl = 0;
        material = new Material[8];
        for (int a = 0; a < num_mr; a++)
        {
            material[num_mtl++] = _mr[a].material;
        }
        for (int a = 0; a < num_smr; a++)
        {
            material[num_mtl++] = _smr[a].material;
        }

    }

    /// <summary>
    /// Returns the controller's current bounds rather than the copy cached in the bounds field at
    /// first initialize.
    /// </summary>
    public Bounds get_bounds()
    {
        return controller.bounds;
    }

    /// <summary>
    /// Sets the player up for a room; later calls with respawning true reset the hit list, model,
    /// zone and door references and push-back, but the component lookups, animator hashes and state
    /// machine are built only on the first call. That first call must pass false, since controller
    /// is fetched only then and the respawn branch calls controller.Move.
    /// </summary>
    public void initialize(bool respawning)
    {
        _gamedata = game_data.Instance();
        _explorer = transform.parent.gameObject.GetComponent<explorer>();

        // Fresh 32-slot hit list; add_to_hit_list drops new entries once every slot is filled.
        hit_list = new Transform[32];
        hit_count = 0;
        generate_character();
        man = transform.FindChild("_man_");

        // With no "_man_" child nothing else is reset or initialised.
        if (man == null)
        {
            return;
        }

        // Clears zone, door and stair references so nothing from the previous room is carried into
        // the new one.
        slow_terrain = false;
        ice_terrain = false;
        shovel_zone = null;
        camera_zone = null;
        over_door = null;
        over_stair = null;
        over_npc = null;

        meters_down = 0;

        // Re-enabled here because state_dead_enter disables the controller.
        if (controller != null) controller.enabled = true;

        if (respawning)
        {
            Debug.Log("respawning");

            controller.Move(new Vector3(0, 0, 0));

            push_back = 0;
            push_back_angle = 0;
            pushing_block = null;

            invulnerable_time = 0;

            hide_shield();
        }

        hide_sword();

        _anim_extra = gameObject.GetComponent<anim_extra>();

        // Dresses the new model for the current item and clears idle so the next still pass
        // reselects the idle animation.
        changed_item((ItemType)_gamedata.plr_data.current_item);

        // Everything below runs only on the first call.
        if (initialized)
        {
            return;
        }

        initialized = true;

        _input = GetComponent<input>();
        animator = man.gameObject.GetComponent<Animator>();

        joypad = gameObject.GetComponent<virtual_joypad>();

        if (!respawning)
        {
            controller = GetComponent<CharacterController>();
            bounds = controller.bounds;

            ht_shovel = Animator.StringToHash("Base Layer.Shovel");
            ht_bow = Animator.StringToHash("Base Layer.Bow");
            ht_shield = Animator.StringToHash("Base Layer.Shield");
            ht_idle = Animator.StringToHash("Base Layer.Idle");
            ht_idle_lamp = Animator.StringToHash("Base Layer.IdleLamp");
            ht_idle_carry = Animator.StringToHash("Base Layer.IdleCarry");
            ht_push_idle = Animator.StringToHash("Base Layer.Push_Idle");
            ht_push = Animator.StringToHash("Base Layer.Push");
            ht_punch = Animator.StringToHash("Base Layer.Punch");

            _state_machine = new state_machine();

            // Every state but freeze is set here.
            _state_machine.init((int)player_state.play, (int)player_state.max);
            _state_machine.set_state((int)player_state.play, new state_machine.state_enter(this.state_play_enter), new state_machine.state_update(this.state_play_update), new state_machine.state_exit(this.state_play_exit));
            _state_machine.set_state((int)player_state.fall, new state_machine.state_enter(this.state_fall_enter), new state_machine.state_update(this.state_fall_update), new state_machine.state_exit(this.state_fall_exit));
            _state_machine.set_state((int)player_state.falling, new state_machine.state_enter(this.state_falling_enter), new state_machine.state_update(this.state_falling_update), new state_machine.state_exit(this.state_falling_exit));
            _state_machine.set_state((int)player_state.dead, new state_machine.state_enter(this.state_dead_enter), new state_machine.state_update(this.state_dead_update), new state_machine.state_exit(this.state_dead_exit));
            _state_machine.set_state((int)player_state.dialog, new state_machine.state_enter(this.state_dialog_enter), new state_machine.state_update(this.state_dialog_update), new state_machine.state_exit(this.state_dialog_exit));
            _state_machine.set_state((int)player_state.dialog_info, new state_machine.state_enter(this.state_dialog_info_enter), new state_machine.state_update(this.state_dialog_info_update), new state_machine.state_exit(this.state_dialog_info_exit));
            _state_machine.set_state((int)player_state.doorin, new state_machine.state_enter(this.state_doorin_enter), new state_machine.state_update(this.state_doorin_update), new state_machine.state_exit(this.state_doorin_exit));
            _state_machine.set_state((int)player_state.doorout, new state_machine.state_enter(this.state_doorout_enter), new state_machine.state_update(this.state_doorout_update), new state_machine.state_exit(this.state_doorout_exit));
            _state_machine.set_state((int)player_state.stairin, new state_machine.state_enter(this.state_stairin_enter), new state_machine.state_update(this.state_stairin_update), new state_machine.state_exit(this.state_stairin_exit));
            _state_machine.set_state((int)player_state.stairout, new state_machine.state_enter(this.state_stairout_enter), new state_machine.state_update(this.state_stairout_update), new state_machine.state_exit(this.state_stairout_exit));
        }

        // These two steps also run only on the first call, because later calls return at the
        // initialized check.
        controller.Move(new Vector3(0, 0, 0));
        _camera.focus_on_target(transform, 0.001f, true);

    }

    /// <summary>
    /// True only while lives remain and the state machine is in play; collisions uses it so a
    /// crushing platform can only kill a living player.
    /// </summary>
    public bool is_alive()
    {
        if (_gamedata.plr_data.lives > 0)
        {
            if (_state_machine.get_state() == (int)player_state.play) return true;
        }
        return false;
    }

    /// <summary>
    /// The 0.5 passed here is the timer that state_doorin_update waits on before returning to play.
    /// </summary>
    public void enter_room_from_door()
    {
        _state_machine.change_state((int)player_state.doorin, 0.5f);
    }

    public void enter_room_from_stair()
    {
        _state_machine.change_state((int)player_state.stairin, 0.5f);
    }

    /// <summary>
    /// Plays the closing sound only when the explorer's current door needs a press, and starts the
    /// walk animation at full run.
    /// </summary>
    void state_doorin_enter()
    {

        if (_explorer.get_door() != null)
        {
            if (_explorer.get_door().need_click)
            {
                _gamedata._game.play_sound(_gamedata.game_params.snd_close_door, 1, false, 1f);
            }
        }

        run_factor = 1;
        run_factor_target = 1;
        animator.SetFloat("run", run_factor);

        AnimatorStateInfo _ast = animator.GetCurrentAnimatorStateInfo(0);

        controller.Move(new Vector3(0, 0, 0));

    }

    /// <summary>
    /// Walks the player forward at half speed while the entry timer runs. The local forward is
    /// multiplied by localToWorldMatrix as a Vector4 with w of 0, so it becomes a world direction
    /// without the position; the step is already scaled by life_time_delta, for example 4 units/s
    /// times 0.02 s times 0.5 gives 0.04, and gravity replaces the vertical part.
    /// </summary>
    void state_doorin_update()
    {
        animator.speed = 1;

        move = new Vector3(0, 0, 0.5f);
        move = transform.localToWorldMatrix * move;
        move *= _gamedata.game_params.player_speed * _gamedata.life_time_delta;
        move.y = -_gamedata.game_params.player_gravity * _gamedata.life_time_delta;
        controller.Move(move);

        animator.SetFloat("run", run_factor);

        // Once the timer set by enter_room_from_door runs out the player returns to play.
        if (_state_machine.get_timer() <= 0)
        {
            _state_machine.change_state((int)player_state.play); // regresa a play
        }
    }

    void state_doorin_exit()
    {
        run_factor = 0;
        run_factor_target = 0;
    }

    /// <summary>
    /// Doors that need a press are left standing still; others walk the player forward out of the
    /// room. It reads entering_door, so door_enter sets that first.
    /// </summary>
    void state_doorout_enter()
    {
        if (entering_door.need_click)
        {
            run_factor = 0;
            run_factor_target = 0;
        }
        else
        {
            run_factor = 1;
            run_factor_target = 1;
        }
        animator.SetFloat("run", run_factor);
    }

    /// <summary>
    /// For doors without a press, moves forward at full player_speed each frame with gravity, the
    /// same way as state_doorin_update; this state has no exit of its own here.
    /// </summary>
    void state_doorout_update()
    {
        animator.speed = 1;

        if (entering_door.need_click == false)
        {
            move = new Vector3(0, 0, 1f);
            move = transform.localToWorldMatrix * move;
            move *= _gamedata.game_params.player_speed * _gamedata.life_time_delta;
            move.y = -_gamedata.game_params.player_gravity * _gamedata.life_time_delta;
            controller.Move(move);
        }

        animator.SetFloat("run", run_factor);
    }

    void state_doorout_exit()
    {
        run_factor = 0;
        run_factor_target = 0;
    }

    /// <summary>
    /// Plays the closing sound when arriving through a door, or through a stair that is not a real
    /// stair.
    /// </summary>
    void state_stairin_enter()
    {

        if (_explorer.get_door() != null)
        {
            _gamedata._game.play_sound(_gamedata.game_params.snd_close_door, 1, false, 1f);
        }
        else if (_explorer.get_stair() != null)
        {
            if (_explorer.get_stair().real_stair==false)
            _gamedata._game.play_sound(_gamedata.game_params.snd_close_door, 1, false, 1f);
        }

    }

    /// <summary>
    /// Returns to play once the 0.5 second timer from enter_room_from_stair has run out.
    /// </summary>
    void state_stairin_update()
    {
        if (_state_machine.get_timer() <= 0)
        {
            _state_machine.change_state((int)player_state.play); // regresa a play
        }
    }

    void state_stairin_exit()
    {
    }

    /// <summary>
    /// Stops the run animation while leaving by a stair.
    /// </summary>
    void state_stairout_enter()
    {
        run_factor = 0;
        run_factor_target = 0;
        animator.SetFloat("run", run_factor);
    }

    /// <summary>
    /// Holds the player's yaw at entering_rotation every frame while leaving by a stair, keeping
    /// pitch and roll.
    /// </summary>
    void state_stairout_update()
    {
        Vector3 eul = transform.rotation.eulerAngles;
        eul.y = entering_rotation;
        transform.rotation = Quaternion.Euler(eul);
    }

    /// <summary>
    /// Cleans the room being left when the stair exit ends.
    /// </summary>
    void state_stairout_exit()
    {
        _explorer.get_room().clean();
    }

    /// <summary>
    /// Turns rendering back on in case an invulnerability blink left the model hidden, and puts the
    /// sword and shield away.
    /// </summary>
    void state_play_enter()
    {
        entering_door = null;

        set_rendering(true);

        hide_shield();
        hide_sword();
    }

    /// <summary>
    /// Input handling runs before the collision checks in each play frame.
    /// </summary>
    void state_play_update()
    {
        if (man == null)
        {
            return;
        }

        controls();

        collisions();

    }

    void state_play_exit()
    {

    }

	/// <summary>
	/// Shows or hides every direct child of the model, skipping any whose name contains "SWIPE", so
	/// the invulnerability blink never toggles those objects.
	/// </summary>
	void set_rendering(bool a)
	{
		if (a)
		{
            foreach (Transform child in chr.transform)
            {
                if (child.gameObject.name.Contains("SWIPE") == true)
                {
                    continue;
                }
                child.gameObject.SetActive(true);
            }
        }
		else
		{
            foreach (Transform child in chr.transform)
            {
                if (child.gameObject.name.Contains("SWIPE") == true)
                {
                    continue;
                }
                child.gameObject.SetActive(false);
            }
        }
	}

    /// <summary>
    /// Starts the explorer's dialog for an info object and clears the run factor.
    /// </summary>
    void state_dialog_info_enter()
    {
        _gamedata._explorer.start_dialog();
        run_factor = 0;
    }

    /// <summary>
    /// The confirm button completes the current sentence if it is still being revealed, by setting
    /// current_letter to its last index (11 for a 12-letter sentence); if it is complete it moves
    /// to the next sentence, and after the last one, for example index 2 of 3, ends the dialog.
    /// </summary>
    void state_dialog_info_update()
    {
        if (joypad.get_button_single_touch((int)joypad_codes.K_BTN0))
        {
            if (_gamedata.sentence_over)
            {
                if (_gamedata.current_sentence < _gamedata.dialog_sentences.Length - 1)
                {
                    _gamedata.current_sentence++;
                    _gamedata.current_letter = 0;
                    _gamedata.sentence_over = false;

                }
                else
                {
                    end_dialog();
                }
            }
            else
            {
                _gamedata.current_letter = _gamedata.dialog_sentences[_gamedata.current_sentence].Length - 1;
            }
        }
    }

    /// <summary>
    /// Starts an NPC, item, object or door dialog. For an NPC the player turns to face it: the yaw
    /// is 90 minus atan2(dz, dx) in degrees, so an NPC straight along +z gives 0 and one along +x
    /// gives 90.
    /// </summary>
    void state_dialog_enter()
    {
        _gamedata._explorer.start_dialog();
        run_factor = 0;

        if (_gamedata.dialog_npc != null)
        {

            Vector3 diff = _gamedata.dialog_npc._instance.transform.position - transform.position;
            float angle = -(Mathf.Atan2(diff.z, diff.x) * Mathf.Rad2Deg) + 90;

            Vector3 _eul = transform.rotation.eulerAngles;
            _eul.y = angle;
            transform.rotation = Quaternion.Euler(_eul);

        }

        // Any earlier dummy target is destroyed first, so at most one exists at a time.
        if (_gamedata.dummy_dialog_target != null)
        {
            Destroy(_gamedata.dummy_dialog_target.gameObject);
            _gamedata.dummy_dialog_target = null;
        }

        // Trigger dialogs get an empty object at the NPC's position for the camera to focus on.
        if (_gamedata.dialog_npc != null)
        {
            if (_gamedata.dialog_npc.get_is_trigger_dialog())
            {
                _gamedata.dummy_dialog_target = new GameObject();
                _gamedata.dummy_dialog_target.transform.position = _gamedata.dialog_npc._instance.transform.position;
                _camera.focus_on_target(_gamedata.dummy_dialog_target.transform, 0.125f, false);
            }
        }
    }

    /// <summary>
    /// Returns the camera to the player after an info dialog.
    /// </summary>
    void state_dialog_info_exit()
    {
        _camera.focus_on_target(transform, 0.125f, false);
    }

    /// <summary>
    /// Holding the confirm button speeds up the text. A question answered with button 3 or 1 on its
    /// last finished sentence runs the NPC's transaction, and the returned code chooses which NPC
    /// dialog is split into new sentences; button 4 or 0 completes, advances or ends the dialog the
    /// same way as state_dialog_info_update, with question and auto-question endings handled first.
    /// </summary>
    void state_dialog_update()
    {
        if (joypad.get_button_pressed((int)joypad_codes.K_BTN0))
        {
            _gamedata.dialog_fast = true;
        }
        else
        {
            _gamedata.dialog_fast = false;
        }

        if (_gamedata.dialog_is_question)
        {
            if (joypad.get_button_single_touch((int)joypad_codes.K_BTN3) || joypad.get_button_single_touch((int)joypad_codes.K_BTN1))
            {
                if (_gamedata.sentence_over)
                {
                    if (_gamedata.current_sentence >= _gamedata.dialog_sentences.Length - 1)
                    {
                        Debug.Log("YES");
                        if (_gamedata.dialog_npc != null)
                        {
                            int answer = _gamedata.dialog_npc.try_transaction();
                            Debug.Log("answer " + answer);
                            // The question flag is cleared before the answer dialog is split in,
                            // so the skip/advance block below no longer treats this dialog as a
                            // question.
                            _gamedata.dialog_is_question = false;

                            switch (answer)
                            {
                                case 0: // given
                                    _explorer.split_dialog(_gamedata.get_dialog(_gamedata.dialog_npc.dialog_yesitem));
                                    break;
                                case 1: // no have
                                    _explorer.split_dialog(_gamedata.get_dialog(_gamedata.dialog_npc.dialog_given));
                                    break;
                                case 2: // post given
                                    _explorer.split_dialog(_gamedata.get_dialog(_gamedata.dialog_npc.dialog_noitem));
                                    break;
                            }
                        }
                    }
                }
            }
        }

        if (joypad.get_button_single_touch((int)joypad_codes.K_BTN4) || joypad.get_button_single_touch((int)joypad_codes.K_BTN0))
        {
            if (_gamedata.sentence_over)
            {
                if (_gamedata.current_sentence < _gamedata.dialog_sentences.Length - 1)
                {
                    _gamedata.current_sentence++;
                    _gamedata.current_letter = 0;
                    _gamedata.sentence_over = false;

                }
                else
                {
                    // Reaching the end of a question without answering it yes gives the NPC's
                    // dialog_noitem text.
                    if (_gamedata.dialog_is_question)
                    {
                        Debug.Log("NO");
                        _gamedata.dialog_is_question = false;
                        _explorer.split_dialog(_gamedata.get_dialog(_gamedata.dialog_npc.dialog_noitem));
                    }
                    else if (_gamedata.dialog_is_autoquestion)
                    {

                        int answer = _gamedata.dialog_npc.try_transaction();
                        Debug.Log("answer " + answer);
                        _gamedata.dialog_is_autoquestion = false;

                        switch (answer)
                        {
                            case 0: // given
                                end_dialog();
                                break;
                            case 1: // no have
                                _explorer.split_dialog(_gamedata.get_dialog(_gamedata.dialog_npc.dialog_given));
                                break;
                            case 2: // post given
                                end_dialog();
                                break;
                        }

                    }
                    else
                    {
                        end_dialog();
                    }
                }
            }
            else
            {
                _gamedata.current_letter = _gamedata.dialog_sentences[_gamedata.current_sentence].Length - 1;
            }
        }
    }

    /// <summary>
    /// Ends the dialog in the explorer and returns to play; the 0.5 second delay_dialog stops
    /// controls from reopening an NPC dialog straight away.
    /// </summary>
    public void end_dialog()
    {
        _gamedata._explorer.end_dialog();
        delay_dialog = 0.5f;
        _state_machine.change_state((int)player_state.play);
    }

    /// <summary>
    /// Resets the animation to Idle and refocuses the camera on the player.
    /// </summary>
    void state_dialog_exit()
    {
        animator.Play("Idle");
        _camera.focus_on_target(transform, 0.125f, false);
    }

    /// <summary>
    /// Disables the controller, sets lives to 0, plays Die, and calls the "dead" method on every
    /// component of the explorer and its children through BroadcastMessage; explorer.die follows
    /// 1.5 seconds later.
    /// </summary>
    void state_dead_enter()
    {
        controller.enabled = false;
        _gamedata.plr_data.lives = 0;
        animator.Play("Die");
        timer = 1.5f;
        _explorer.BroadcastMessage("dead");
    }

    /// <summary>
    /// die is called once, on the frame the timer crosses zero, because the timer is no longer
    /// above zero afterwards.
    /// </summary>
    void state_dead_update()
    {
        if (timer > 0)
        {
            timer -= _gamedata.life_time_delta;
            if (timer <= 0)
            {
                _explorer.die();
            }
        }
    }

    /// <summary>
    /// Re-enables the controller that state_dead_enter turned off.
    /// </summary>
    void state_dead_exit()
    {
        controller.enabled = true;
    }

    /// <summary>
    /// Entered from controls once the drop reaches player_start_fall_meters.
    /// </summary>
    void state_falling_enter()
    {
        animator.Play("Falling");
    }

    /// <summary>
    /// Applies gravity only, adding each frame's drop to meters_down while airborne. Past
    /// player_diefade_fall_meters in the air the player dies at once; the lives check keeps that
    /// from firing twice. On landing, a drop below player_die_fall_meters returns to play and
    /// resets the counter, and a longer one goes to dead; with a limit of 4, a 3.5 meter drop
    /// survives and a 5 meter drop kills.
    /// </summary>
    void state_falling_update()
    {
        Vector3 ss = new Vector3(0, 0, 0);
        ss.y = -_gamedata.game_params.player_gravity;
        Vector3 last = transform.position;
        controller.Move(ss * _gamedata.life_time_delta);
        if (controller.isGrounded == false)
        {
            meters_down += Mathf.Abs(transform.position.y - last.y);
            if (_gamedata.plr_data.lives > 0)
            {
                if (meters_down >= _gamedata.game_params.player_diefade_fall_meters)
                {
                    _gamedata.plr_data.lives = 0;
                    _explorer.die();
                }
            }
        }
        else
        {
            if (meters_down < _gamedata.game_params.player_die_fall_meters)
            {
                _state_machine.change_state((int)player_state.play);
                meters_down = 0;
            }
            else
            {
                _state_machine.change_state((int)player_state.dead);
                _gamedata.plr_data.lives = 0;
            }
        }
    }

    /// <summary>
    /// Restores the Idle animation when the fall ends.
    /// </summary>
    void state_falling_exit()
    {
        animator.Play("Idle");
    }

    /// <summary>
    /// Fatal fall into a Fall zone or active falling ground: plays Die, notifies the explorer's
    /// hierarchy and waits 3 seconds before explorer.die.
    /// </summary>
    void state_fall_enter()
    {
        animator.Play("Die");
        timer = 3;
        _explorer.BroadcastMessage("dead");
    }

    /// <summary>
    /// Keeps gravity applied while the death timer runs so the body keeps dropping.
    /// </summary>
    void state_fall_update()
    {
        Vector3 ss = new Vector3(0, 0, 0);
        ss.y = -_gamedata.game_params.player_gravity;
        controller.Move(ss * _gamedata.life_time_delta);

        if (timer > 0)
        {
            timer -= _gamedata.life_time_delta;
            if (timer <= 0)
            {
                _explorer.die();
            }
        }
    }

    void state_fall_exit()
    {
    }

    /// <summary>
    /// Called from an animation behaviour through ActionCommand, wired in Update; code 0 is the
    /// shovel hit. Both outcomes place the effect 0.7 local x units from attached_shield and play a
    /// sound; only inside a shovel zone does the zone dig at the player's position.
    /// </summary>
    public void action(int act)
    {
        switch (act)
        {
            case 0: // SHOVEL ACTION
                {
                    if (attached_shield == null)
                    {
                        Debug.LogError("no attached shield transform");
                        return;
                    }

                    if (shovel_zone != null)
                    {
                        Transform _puf = Instantiate(prefab_shovel_particle, new Vector3(0, 0, 0), Quaternion.Euler(0, 180, 0)) as Transform;
                        _puf.transform.position = attached_shield.transform.TransformPoint(0.7f, 0, 0);
                        _puf.transform.localRotation = prefab_shovel_particle.transform.localRotation;
                        shovel_zone.dig(transform.position);
                        play_sound(_gamedata._game.snd_shovel_dig);
                    }
                    else
                    {
                        Transform _puf = Instantiate(prefab_shovel_sparkles, new Vector3(0, 0, 0), Quaternion.Euler(0, 180, 0)) as Transform;
                        _puf.transform.position = attached_shield.transform.TransformPoint(0.7f, 0, 0);
                        _puf.transform.localRotation = prefab_shovel_particle.transform.localRotation;
                        play_sound(_gamedata._game.snd_shovel_fail);
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Footstep callback from the animation behaviour's StepCommand. Nothing plays while
    /// run_factor_target is 0 or below, so a standing player makes no steps. Volume is run_factor;
    /// grass, stone and unknown surfaces get a pitch between 0.75 and 1.0, the others between 0.925
    /// and 1.0.
    /// </summary>
    public void step(int ft)
    {
        if (run_factor_target <= 0)
            return;
        switch (ground_material)
        {
            case material_type.peat:
                play_sound(_gamedata.game_params.step_peat, run_factor, false, 1 - Random.value * 0.075f);
                break;
            case material_type.grass:
                play_sound(_gamedata.game_params.step_grass, run_factor, false, 0.75f + Random.value * 0.25f);
                break;
            case material_type.water:
                play_sound(_gamedata.game_params.step_water, run_factor, false, 1 - Random.value * 0.075f);
                break;
            case material_type.wood:
                play_sound(_gamedata.game_params.step_wood, run_factor, false, 1 - Random.value * 0.075f);
                break;
            case material_type.metal:
                play_sound(_gamedata.game_params.step_metal, run_factor, false, 1 - Random.value * 0.075f);
                break;
            case material_type.ice:
                play_sound(_gamedata.game_params.step_ice, run_factor, false, 1 - Random.value * 0.075f);
                break;
            case material_type.stone:
                play_sound(_gamedata.game_params.step_stone, run_factor, false, 0.75f + Random.value * 0.25f);
                break;
            case material_type.sand:
                play_sound(_gamedata.game_params.step_sand, run_factor, false, 1 - Random.value * 0.075f);
                break;
            // Unknown surfaces, which is what ground_material holds after each LateUpdate until a
            // controller hit sets it, use the stone sound.
            default:
                play_sound(_gamedata.game_params.step_stone, run_factor, false, 0.75f + Random.value * 0.25f);
                break;
        }
    }

    AudioSource audio_source;

    /// <summary>
    /// A volume of 0 or less becomes 0.01. Nothing plays when clip or the AudioSource is null;
    /// volume, loop and pitch are written to the single AudioSource every player sound shares.
    /// </summary>
    public void play_sound(AudioClip clip, float v = 1, bool loop = false, float pitch = 1.0f)
    {
		if (v <= 0) v = 0.01f;
		
		if (clip != null)
		{
			if (audio_source != null)
			{
				audio_source.PlayOneShot (clip);
				audio_source.volume = v;
				audio_source.loop = loop;
				audio_source.pitch = pitch;
			}
		}
    }
	

    /// <summary>
    /// Called when an animator state exits; leaving the Shovel state puts the shield away again.
    /// </summary>
    public void exit_anim_state(AnimatorStateInfo st)
    {
        if (st.fullPathHash == ht_shovel)
        {
            hide_shield();
        }
    }

    /// <summary>
    /// Stores the break flag from the animation behaviour; the time argument is not used here.
    /// </summary>
    public void break_anim_enable(bool _b, float t)
    {
        break_anim_enabled = _b;
    }
    public void invulnerable_enable(bool _b)
    {
        invulnerable_enabled = _b;
    }
    /// <summary>
    /// Enabling hits empties the hit list first, so each swing window can hit each target once.
    /// </summary>
    public void hit_enable(bool _b)
    {
        if (_b == true)
        {
            clear_hit_list();
        }
        hit_enabled = _b;
    }

    /// <summary>
    /// Two checks per play frame. A 0.125 radius sphere two units above the player's origin kills a
    /// living player touching a platform flagged hit_player_bottom_platform. While sword hits are
    /// enabled, the sword's SphereCollider, in world space, hits enemies, levers and room brushes.
    /// </summary>
    void collisions()
    {
        if (is_alive() == true)
        {
            Vector3 pp = transform.position; pp.y += 2;
            Collider[] cols = Physics.OverlapSphere(pp, 0.125f);
            for (int a = 0; a < cols.Length; a++)
            {
                // The dungeon_object is looked for on the collider and then on its parent, the
                // same lookup used for the other components in this class.
                dungeon_object _do = cols[a].gameObject.GetComponent<dungeon_object>();
                if (_do == null)
                {
                    if (cols[a].transform.parent != null)
                    {
                        _do = cols[a].transform.parent.gameObject.GetComponent<dungeon_object>();
                    }
                }
                if (_do != null)
                {
                    if (_do.get_type() == object_info.ObjectType.platform)
                    {
                        if (_do.get_obj_info().hit_player_bottom_platform == true)
                        {
                            _state_machine.change_state((int)player_state.dead);
                        }
                    }
                }
            }
        }

        if (hit_enabled == true && attached_sword != null)
        {
            SphereCollider _sc = attached_sword.gameObject.GetComponent<SphereCollider>();
            Vector3 center = attached_sword.transform.TransformPoint(_sc.center);

            dummy.transform.position = center;
            // Colliders whose physics material name contains "NOSWORD" are skipped, and targets
            // already in the hit list are ignored so one swing hits each transform once.
            Collider[] _cols = Physics.OverlapSphere(center, _sc.radius);

            for (int a = 0; a < _cols.Length; a++)
            {
                if (_cols[a].gameObject == attached_sword) continue;
                if (_cols[a].gameObject == gameObject) continue;
                if (_cols[a].material != null)
                {
                    if (_cols[a].material.name.Contains("NOSWORD") == true) continue;
                }

                if (find_hit_list(_cols[a].GetComponent<Collider>().transform) == false)
                {
                    add_to_hit_list(_cols[a].GetComponent<Collider>().transform);

                    chasing_enemy _r = _cols[a].GetComponent<Collider>().gameObject.GetComponent<chasing_enemy>();
                    if (_r == null)
                    {
                        if (_cols[a].GetComponent<Collider>().transform.parent != null)
                        {
                            _r = _cols[a].GetComponent<Collider>().transform.parent.gameObject.GetComponent<chasing_enemy>();
                        }
                    }
                    // Each enemy hit starts the hit stop and deals 1 damage; the result picks the
                    // success or failure effect and sound at the sphere centre.
                    if (_r != null)
                    {
                        impact_time = _gamedata.game_params.player_impact_time;
                        bool killed = _r.hit(1, true);
                        Transform _hit = Instantiate(killed == true ? _gamedata.game_params.hit_prefab : _gamedata.game_params.hit_fail_prefab, new Vector3(0, 0, 0), Quaternion.Euler(0, 180, 0)) as Transform;
                        _hit.transform.position = center;
                        _hit.transform.rotation = killed == true ? _gamedata.game_params.hit_prefab.rotation : _gamedata.game_params.hit_fail_prefab.rotation;
                        play_sound(killed == true ? _gamedata.game_params.snd_hit : _gamedata.game_params.snd_hit_fail);
                    }

                    lever _l = _cols[a].GetComponent<Collider>().gameObject.GetComponent<lever>();
                    if (_l == null)
                    {
                        if (_cols[a].GetComponent<Collider>().transform.parent != null)
                        {
                            _l = _cols[a].GetComponent<Collider>().transform.parent.gameObject.GetComponent<lever>();
                        }
                    }
                    // The lever's own transform is also recorded, so another collider on the same
                    // lever cannot operate it again in this swing.
                    if (_l != null)
                    {
                        impact_time = _gamedata.game_params.player_impact_time;
                        _l.operate();
                        add_to_hit_list(_l.gameObject.transform);
                    }
                }

            }

            // Brushes are searched from the player's position out to the far edge of the sword
            // sphere: with the centre 1.0 away and a radius of 0.4 the reach is 1.4.
            Vector3 rp = transform.position;
            brush _br = _explorer.get_room().hit_brush(rp, Vector3.Distance(rp, center) + _sc.radius);
            if (_br != null)
            {
                _br.destroy();
                impact_time = _gamedata.game_params.player_impact_time;
            }
        }
    }

    /// <summary>
    /// Clears the carried bomb reference when it explodes, freeing the player's hands.
    /// </summary>
    public void bomb_exploded()
    {
        carry_bomb = null;
    }

    public float get_meters_down() {
		return meters_down;
	}

    /// <summary>
    /// One play-state pass. It checks for a long drop, counts down weapon hiding and keeps any
    /// block push going; otherwise it handles item use, the action button and stick movement. It
    /// then moves the controller, tracks meters_down and syncs the animator's lamp and carry flags.
    /// Several action branches return early and skip the move and animator sync for that pass.
    /// </summary>
    void controls()
    {

        // meters_down is added up at the end of earlier passes while airborne, so a long enough
        // drop hands control to the falling state.
        if (meters_down >= _gamedata.game_params.player_start_fall_meters)
        {
            _state_machine.change_state((int)player_state.falling);
            return;
        }

        AnimatorStateInfo _ast = animator.GetCurrentAnimatorStateInfo(0);

        // Reset each pass; if no branch below sets it, the controller only gets a zero move, with
        // no gravity.
        move = new Vector3(0, 0, 0);

        if (hide_weapons > 0)
        {
            hide_weapons -= _gamedata.life_time_delta;
            if (hide_weapons <= 0)
            {
                hide_sword();
                hide_shield();
            }
        }

        // A finished push releases the block; during a push the player is placed at the origin
        // saved when the push started plus the block's 2D offset, whose x and y map to x and z.
        if (pushing_block != null)
        {
            if (pushing_block.get_pushing() == false)
            {
                pushing_block = null;
            }
            else
            {
                if (_ast.fullPathHash != ht_push)
                {
                    animator.Play("Push");
                }
                Vector3 new_pos = new Vector3(pushing_block.get_offset().x, 0, pushing_block.get_offset().y) + pushing_origins;
                Vector3 diff = new_pos - transform.localPosition;
                controller.Move(diff);
            }
        }
        else
        {

            Vector3 rle = transform.localEulerAngles;

            Vector2 inp = joypad.get_axis();

            item _it = _explorer.get_game().get_item(_gamedata.plr_data.current_item);

            // Items are used only from the Idle or IdleLamp animation, with nothing carried, on a
            // fresh press of button 1.
            if (_ast.fullPathHash == ht_idle || _ast.fullPathHash == ht_idle_lamp)
            {

                if (carry_object == null && carry_bomb == null && joypad.get_button_single_touch((int)joypad_codes.K_BTN1))
                {
                    Debug.Log("use plr item " + _gamedata.plr_data.current_item.ToString());
                    
                    item_action = true;

                    switch (_gamedata.plr_data.current_item)
                    {
                        // XOR with true flips lantern_out; the actor and the idle animation follow
                        // the new value.
                        case (int)ItemType.Itm_Lantern:
                            lantern_out ^= true;
                            if (lantern_out == true)
                            {
                                chr.gameObject.GetComponent<actor>().wear_lamp();
                            }
                            else
                            {
                                chr.gameObject.GetComponent<actor>().wear_nothing();
                            }

                            if (lantern_out == true)
                            {

                                if (!(_ast.fullPathHash == ht_idle_lamp))
                                {
                                    animator.Play("IdleLamp");
                                }

                            }
                            else
                            {

                                if (!(_ast.fullPathHash == ht_idle))
                                {
                                    animator.Play("Idle");
                                }

                            }

                            break;
                        // The Shovel animation shows the shield object; the dig itself comes from
                        // action(0), and exit_anim_state hides the shield when the animation ends.
                        case (int)ItemType.Itm_Shovel:
                            if ((_ast.fullPathHash != ht_shovel))
                            {
                                animator.Play("Shovel");
                                item_action = false;
                                chr.gameObject.GetComponent<actor>().wear_shovel();
                                show_shield();
                            }
                            break;
                        case (int)ItemType.Itm_Bow:
                            if ((_ast.fullPathHash != ht_bow))
                            {
                                animator.Play("Bow");
                            }
                            break;
                        // Draws the sword and shield and gives them 3 seconds before they are put
                        // away.
                        case (int)ItemType.Itm_Shield:
                            show_sword();
                            show_shield();
                            hide_weapons = 3;
                            if ((_ast.fullPathHash != ht_shield))
                            {
                                animator.Play("Shield");
                            }
                            break;
                        // A bomb is spawned from the bomb item's ammo prefab only when none is
                        // carried and the count for the current item's type is above zero; it is
                        // parented to the model's "Bip001" child 0.3 units up.
                        case (int)ItemType.Itm_Bomb:
                            if (carry_bomb == null && _gamedata.plr_data.collectibles_count[(int)_it.type] > 0)
                            {
                                Transform _pref = _gamedata._game.get_item((int)ItemType.Itm_Bomb).ammo_prefab;
                                if (_pref != null)
                                {
                                    hide_sword();
                                    hide_shield();

                                    Debug.Log(_pref.gameObject.name);
                                    Transform _bomb = Instantiate(_pref, new Vector3(0, 0, 0), new Quaternion(0, 0, 0, 0)) as Transform;

                                    Debug.Log(_bomb.gameObject.name);

                                    carry_bomb = _bomb.gameObject.GetComponent<bomb>();

                                    carry_bomb.transform.SetParent(chr.transform.FindChild("Bip001"));
                                    carry_bomb.transform.localPosition = new Vector3(0, 0.3f, 0);

                                    carry_bomb.grab(new Vector3(0, 0, 1.2f));
                                    animator.SetBool("carry", true);
                                    animator.Play("IdleCarry");

                                }
                            }
                            break;
                    }
                }
            }

            // Holding button 1 during a shield use keeps refreshing the 3 second hide timer, so
            // the weapons stay out for as long as it is held.
            if (joypad.get_button_pressed((int)joypad_codes.K_BTN1) && item_action == true)
            {
                switch (_gamedata.plr_data.current_item)
                {
                    case (int)ItemType.Itm_Bow:
                        break;
                    case (int)ItemType.Itm_Shield:
                        hide_weapons = 3;
                        break;
                    default:
                        break;
                }
            }


            // On the first pass with button 1 released after an item use, the bow spends one arrow
            // if any are left and fires it 0.75 units above the player along its facing; bow and
            // shield return to idle, and item_action is cleared so the release is handled once.
            if (joypad.get_button_pressed((int)joypad_codes.K_BTN1) == false && item_action == true)
            {
                switch (_gamedata.plr_data.current_item)
                {
                    case (int)ItemType.Itm_Bow:
                        if (item_action && _gamedata.plr_data.collectibles_count[_gamedata.plr_data.current_item] > 0)
                        {
                            _explorer.get_game().consume_item(_gamedata.plr_data.current_item, 1);
                            Transform _pref = _explorer.get_game().get_item((int)ItemType.Itm_Bow).ammo_prefab;
                            Transform _clone = Instantiate(_pref, new Vector3(0, 0, 0), new Quaternion(0, 0, 0, 0)) as Transform;
                            Vector3 arrow_pos = transform.position;
                            arrow_pos.y += 0.75f;
                            _clone.position = arrow_pos;
                            _clone.rotation = transform.rotation;
                            _clone.localScale = _pref.localScale;
                            _clone.gameObject.GetComponent<arrow>().set_launcher(transform);
                        }
                        animator.Play(ht_idle);
                        break;
                    case (int)ItemType.Itm_Shield:
                        animator.Play(ht_idle);
                        break;
                    default:
                        break;
                }

                run_factor_target = run_factor = 0;
                item_action = false;
            }

            bool used_sword = false;

            // The action button works down a priority list: a carried bomb, then a carried object,
            // then a stair, then a press-to-enter door, then the forward sphere cast for NPCs,
            // info, chests, objects, locked doors, grabbing, block pushing and finally a sword
            // swing.
            if (joypad.get_button_single_touch((int)joypad_codes.K_BTN0))
            {

                if (carry_bomb != null)
                {
                    carry_bomb.transform.SetParent(_explorer.get_room().transform);
                    carry_bomb.transform.localRotation = transform.localRotation;
                    Vector3 fw = transform.position;
                    // A stick deflection longer than 0.5 (squared magnitude above 0.25) in an idle
                    // animation, or while breaking is allowed, throws the bomb; otherwise it is
                    // dropped 0.3 units above the player's feet.
                    if (inp.sqrMagnitude > 0.25f)
                    {
                        if (_ast.fullPathHash == ht_idle || _ast.fullPathHash == ht_idle_carry || _ast.fullPathHash == ht_idle_lamp || break_anim_enabled)
                        {
                            carry_bomb.gameObject.GetComponent<bomb>().launch();
                            push_back = 0.5f;
                            push_back_angle = transform.localRotation.eulerAngles.y;
                            carry_bomb = null;
                            Debug.Log("bomb launched");
                            animator.Play("Launch");
                            return;
                        }
                    }
                    fw.y += 0.3f;
                    carry_bomb.gameObject.GetComponent<bomb>().release(fw);
                    push_back = 0.5f;
                    push_back_angle = transform.localRotation.eulerAngles.y;
                    carry_bomb = null;
                    Debug.Log("bomb dropped");
                    animator.SetBool("carry", false);
                    animator.Play("Idle");
                    return;
                }
                else if (carry_object != null)
                {
                    // Objects are only handled while grabbable; launchable defaults to true when
                    // the instance has no carryable_info.
                    if (carry_object.gameObject.GetComponent<carryable>().grabbable())
                    {
                        carry_object.transform.SetParent(_explorer.get_room().transform);
                        carry_object.transform.localRotation = transform.localRotation;
                        Vector3 fw = transform.position;

                        bool launchable = true;
                        if (carry_object._instance.gameObject.GetComponent<carryable_info>() != null)
                            launchable = carry_object._instance.gameObject.GetComponent<carryable_info>().launchable;

                        if (inp.sqrMagnitude > 0.25f)
                        {
                            if (_ast.fullPathHash == ht_idle || _ast.fullPathHash == ht_idle_carry || _ast.fullPathHash == ht_idle_lamp)
                            {
                                if (launchable == true)
                                {
                                    carry_object.GetComponent<carryable>().launch();
                                    push_back = 0.5f;
                                    // Throwing or dropping an object pushes the player back, along
                                    // the yaw opposite the facing.
                                    push_back_angle = transform.localRotation.eulerAngles.y + 180;
                                    carry_object = null;
                                    animator.Play("Launch");
                                    return;
                                }
                            }
                        }
                        carry_object.GetComponent<carryable>().release(fw);
                        push_back = 0.5f;
                        push_back_angle = transform.localRotation.eulerAngles.y + 180;
                        carry_object = null;
                        animator.SetBool("carry", false);
                        animator.Play("Idle");
                        return;

                    }
                }
                else if (carry_object == null && carry_bomb == null && over_stair != null && over_stair.gameObject.activeSelf )
                {
                    _state_machine.change_state((int)player_state.stairout, 0.5f); // exit animation
                    entering_rotation = over_stair.transform.rotation.eulerAngles.y + 180;
                    if (over_stair.linked_stair != null)
                    {
                        _gamedata._game.play_sound(over_stair.real_stair == true ? _gamedata.game_params.snd_climb_stair : _gamedata.game_params.snd_open_door, 1, false, 1f);
						if (over_stair.linked_stair.gameObject.GetComponent<stair>() != null) {
							_gamedata._explorer.stair_enter (over_stair.linked_stair.gameObject.GetComponent<stair> ());
						}
						else if (over_stair.linked_stair.gameObject.GetComponent<door>() != null) {
							_gamedata._explorer.door_enter (over_stair.linked_stair.gameObject.GetComponent<door>());
						}
                    }
                    else
                    {
                        _gamedata._explorer.island_enter(over_stair.gameObject.GetComponent<stair>());
                    }
                }

                // A press-to-enter door from OnTriggerStay is entered at once and ends the pass.
                if (carry_object == null && carry_bomb == null && over_door != null && over_door.gameObject.activeSelf)
                {

                    _gamedata._game.play_sound(_gamedata.game_params.snd_open_door, 1, false, 1f);

                    door_enter(over_door);
                    return;
                }

                // The sphere cast starts half a unit above the player's origin and sweeps a 0.5
                // radius sphere 0.5 units along the player's forward; fo is converted with a w of
                // 0, so it is a direction only.
                Vector3 pp = transform.position;
                Vector3 fo = new Vector3(0, 0, 1);
                fo = transform.localToWorldMatrix * fo;

                pp.y += 0.5f;

                Ray _r = new Ray(pp, fo);
                RaycastHit[] hits = Physics.SphereCastAll(_r, 0.5f, 0.5f);

                bool avoid_grab = false;
                bool avoid_interaction = false;
                bool avoid_swdaction = false;
                bool avoid_dialog = false;
                {
                    // NPCs are only checked once delay_dialog has run out; the first active one
                    // within its talk range whose forward points against the player's (negative
                    // dot product) starts a dialog.
                    if (delay_dialog <= 0)
                    {
                        npc[] r = _explorer.get_room().get_npcs();

                        if (r != null)
                        {
                            for (int a = 0; a < r.Length; a++)
                            {
                                if (r[a].gameObject.activeSelf == true)
                                {

                                    if (r[a]._instance.gameObject.activeSelf == true)
                                    {

                                        if (Vector3.Distance(transform.position, r[a]._instance.transform.position) < r[a].get_talk_range())
                                        {

                                            float d = Vector3.Dot(r[a]._instance.transform.forward, transform.forward);
                                            if (d < 0)
                                            {
                                                _gamedata.dialog_npc = r[a];
                                                r[a].start_dialog(false);
                                                _state_machine.change_state((int)player_state.dialog);
                                                avoid_dialog = true;
                                                break;
                                            }

                                        }
                                    }
                                }
                            }
                        }
                    }

                    for (int d = 0; d < hits.Length; d++)
                    {
                        RaycastHit hit = hits[d];

                        if (hit.collider.transform != transform)
                        {

                            info _i = hit.collider.gameObject.GetComponent<info>();
                            if (_i == null)
                            {
                                if (hit.collider.transform.parent != null)
                                {
                                    _i = hit.collider.transform.parent.gameObject.GetComponent<info>();
                                }
                            }
                            // Hitting an info object starts an info dialog and sets camera setup
                            // 1's offset angle. The % 180 folds opposite directions together: an
                            // object along +z or -z of the player both give 90. When several hits
                            // carry info, the last one processed is kept.
                            if (_i != null)
                            {
                                _gamedata.dialog_info = _i;
                                float angle = -(Mathf.Atan2(_i.transform.localPosition.z - transform.localPosition.z, _i.transform.localPosition.x - transform.localPosition.x) * Mathf.Rad2Deg) + 180;
                                angle = angle % 180;
                                _camera.setups[1].offset_angle = angle;
                                _state_machine.change_state((int)player_state.dialog_info);
                                avoid_dialog = true;
                            }
                        }
                    }
                }

                {
                    // An unopened chest within 1.25 units opens only when the player faces it: the
                    // two forwards must be more than about 107 degrees apart (dot product below
                    // -0.3).
                    chest _ch = _explorer.get_room().hit_chest(transform.position, 1.25f);
                    if (_ch != null)
                    {
                        if (_ch.get_done() == false)
                        {

                            float dt = Vector3.Dot(_ch._instance.transform.forward, transform.forward);
                            if (dt < -0.3f)
                            {
                                _ch.open(false);
                                avoid_grab = true;
                            }
                        }
                    }
                }

                {
                    // If the object's interact returns false, its failure dialog is started when
                    // it has one.
                    dungeon_object _dobj = _explorer.get_room().interact_dungeon_object(transform.position);
                    if (_dobj != null)
                    {
                        if (_dobj.get_done() == false)
                        {
                            avoid_interaction = _dobj.interact();
                            if (avoid_interaction == false)
                            {
                                start_object_dialog(_dobj);
                            }
                        }
                    }
                }

                for (int d = 0; d < hits.Length; d++)
                {
                    RaycastHit hit = hits[d];

                    if (hit.collider.transform != transform)
                    {

                        // Walks up the hierarchy to the topmost parent or to the object directly
                        // under the room, which is where the door component is looked for.
                        Transform t = hit.collider.transform;
                        while (true == true)
                        {
                            if (t.transform.parent == null)
                                break;
                            if (t.transform.parent == _explorer.get_room().transform)
                                break;
                            t = t.transform.parent;
                        }

                        door _do = t.gameObject.GetComponent<door>();

                        if (_do != null)
                        {
                            if (_do.get_done() == false)
                            {

                                // A locked door opens with a dungeon key when it needs one and one
                                // is held, or when it needs a boss key the player owns; the camera
                                // focuses on it and the explorer freezes for 1.5 seconds.
                                if ((_do.need_key == true && _gamedata._game.get_dungeon_keys() > 0) || (_do.need_boss_key != _keys.none && _gamedata._explorer.get_key(_do.need_boss_key) == true))
                                {
                                    avoid_swdaction = true;
                                    if (_explorer.get_camera() != null)
                                    {
                                        _explorer.get_camera().focus_on_target(_do.transform, 0.125f, false);
                                    }
                                    _explorer.freeze(1.5f, false);
                                    _do.open(false);

                                    if (_do.release_key_on_opening != _keys.none)
                                    {
                                        if (_do.need_key == true || _do.need_boss_key != _keys.none)
                                        {
                                            _explorer.set_key(_do.release_key_on_opening, true, true);
                                        }
                                    }

                                    // Memorized doors are marked done and saved so they stay open.
                                    if (_do.memorize == true)
                                    {
                                        _do.set_done(true);
                                        _do.save();
                                    }
                                    // A plain key door consumes a dungeon key; a boss key door
                                    // consumes the item mapped to that key instead.
                                    if (_do.need_key == true && _do.need_boss_key == _keys.none)
                                    {
                                        _gamedata._game.consume_dungeon_key();
                                    }
                                    else if (_do.need_boss_key != _keys.none)
                                    {
                                        item key_item = _gamedata._game.get_item_by_key(_do.need_boss_key);
                                        if (key_item != null)
                                        {
                                            _gamedata._game.consume_item((int)key_item.type, 1);
                                        }
                                    }
                                    _explorer.book_check(_keys.none, 0);
                                }
                                else
                                {
                                    // A door that cannot be opened shows its closed dialog if it
                                    // has one, and a shown dialog blocks the sword swing for this
                                    // press.
                                    avoid_swdaction = start_door_dialog(_do);
                                }
                            }
                        }

                    }
                }



                // Grabs the first grabbable carryable hit, parenting it to the model's "Bip001"
                // child; only done when not on a stair and not already carrying an object.
                if (over_stair == null && carry_object == null)
                {
                    for (int d = 0; d < hits.Length; d++)
                    {
                        RaycastHit hit = hits[d];

                        if (hit.collider.transform != transform)
                        {

                            carryable _co = hit.collider.gameObject.GetComponent<carryable>();
                            if (_co == null)
                            {
                                if (hit.collider.transform.parent != null)
                                {
                                    _co = hit.collider.transform.parent.gameObject.GetComponent<carryable>();
                                }
                            }

                            if (_co != null)
                            {
                                if (_co.grabbable() == true)
                                {
                                    // cojo la maceta
                                    hide_sword();
                                    hide_shield();
                                    avoid_grab = true;

                                    _co.transform.SetParent(chr.transform.FindChild("Bip001"));
                                    carry_object = _co;
                                    _co.grab(new Vector3(0, 0, 1));
                                    animator.SetBool("carry", true);
                                    animator.Play("IdleCarry");
                                    break;
                                }
                            }
                        }
                    }
                }
                {
                    // Block pushing is skipped while the lantern is out, while carrying anything
                    // or on a stair. A block counts only if its real collider is within 0.6 units
                    // of the player.
                    fo.Normalize();
                    bool pushing_moveable = false;
                    moveable_block[] blocks = _explorer.get_room().get_moveables();

                    Collider[] _cls = Physics.OverlapSphere(transform.position, 0.6f);

                    if (!(_gamedata.plr_data.current_item == (int)ItemType.Itm_Lantern && lantern_out == true))
                    {
                        if (carry_object == null && carry_bomb == null)
                        {
                            if (over_stair == null)
                            {
                                if (blocks != null)
                                {
                                    for (int d = 0; d < blocks.Length; d++)
                                    {
                                        Transform real_transform = blocks[d].get_real_transform().transform;

                                        bool block_to_the_side = false;
                                        for (int e = 0; e < _cls.Length; e++)
                                        {
                                            if (_cls[e].gameObject == real_transform.gameObject)
                                            {
                                                block_to_the_side = true;
                                                break;
                                            }
                                        }

                                        if (block_to_the_side == false)
                                        {
                                            continue;
                                        }

                                        Vector3 pblk = real_transform.position - transform.position;
                                        pblk.Normalize();

                                        Vector3 push_rle = transform.localRotation.eulerAngles;
                                        push_rle.y = -(Mathf.Atan2(pblk.z, pblk.x) * Mathf.Rad2Deg) + 90;
                                        push_rle.y = push_rle.y % 360;

                                        float angle_offset = 35;
                                        int select = -1;
                                        float nearest_angle = 360;
                                        float diffa;

                                        Vector3 fwd = transform.forward;

                                        // The block must lie roughly ahead: a dot product of at
                                        // least 0.75 means within about 41 degrees of the facing.
                                        if (Vector3.Dot(pblk, fwd) < 0.75f) // <1=parallel 0 for any
                                        {
                                            continue;
                                        }

                                        // The yaw toward the block snaps to the nearest of 0, 90,
                                        // 180 or 270 within 35 degrees. A block at yaw 80 is 10
                                        // from 90, so select is 1 and the push is along +x; a
                                        // block at 45 is 45 from both neighbours, so nothing is
                                        // pushed.
                                        diffa = Mathf.Abs(Mathf.DeltaAngle(push_rle.y, 0));
                                        if (diffa <= angle_offset && diffa < nearest_angle)
                                        {
                                            nearest_angle = diffa;
                                            select = 0;
                                        }
                                        diffa = Mathf.Abs(Mathf.DeltaAngle(push_rle.y, 90));
                                        if (diffa <= angle_offset && diffa < nearest_angle)
                                        {
                                            nearest_angle = diffa;
                                            select = 1;
                                        }
                                        diffa = Mathf.Abs(Mathf.DeltaAngle(push_rle.y, 180));
                                        if (diffa <= angle_offset && diffa < nearest_angle)
                                        {
                                            nearest_angle = diffa;
                                            select = 2;
                                        }
                                        diffa = Mathf.Abs(Mathf.DeltaAngle(push_rle.y, 270));
                                        if (diffa <= angle_offset && diffa < nearest_angle)
                                        {
                                            nearest_angle = diffa;
                                            select = 3;
                                        }

                                        // Push directions by select are +z, +x, -z and -x. The
                                        // player turns to the snapped yaw and is bound to the
                                        // block, even if push reported no movement, and the pass
                                        // ends.
                                        if (select != -1)
                                        {
                                            push_rle.y = select * 90;
                                            pushing_moveable = true;

                                            bool push_done = false;

                                            switch (select)
                                            {
                                                case 0:
                                                    push_done = blocks[d].push(new Vector3(0, 0, 1));
                                                    break;
                                                case 1:
                                                    push_done = blocks[d].push(new Vector3(1, 0, 0));
                                                    break;
                                                case 2:
                                                    push_done = blocks[d].push(new Vector3(0, 0, -1));
                                                    break;
                                                case 3:
                                                    push_done = blocks[d].push(new Vector3(-1, 0, 0));
                                                    break;
                                            }

                                            pushing_block = blocks[d];
                                            pushing_origins = transform.localPosition;

                                            animator.Play("Push");
                                            Debug.Log ("push " + select);  

                                            hide_sword();
                                            hide_shield();

                                            transform.localRotation = Quaternion.Euler(push_rle);

                                            return;
                                        }

                                    }
                                }
                            }
                        }
                    }

                    // A sword swing needs no dialog, interaction or grab this press, the sword
                    // key, no stair or push, an idle animation or the break window, empty hands
                    // and no door action. Sword1 and Sword2 alternate through swd_anim, and the
                    // shield shows only when it is the current item.
                    if (avoid_dialog == false && avoid_interaction == false && avoid_grab == false)
                    {
                        if (_explorer.get_key(_keys.item_sword) == true && over_stair == null && pushing_moveable == false)
                        {
                            if (_ast.fullPathHash == ht_idle || _ast.fullPathHash == ht_idle_lamp || break_anim_enabled)
                            {
                                if (carry_object == null && carry_bomb == null && pushing_block == null)
                                {
                                    if (avoid_dialog == false && avoid_swdaction == false)
                                    {

                                        show_sword();

                                        if (_gamedata.plr_data.current_item == (int)ItemType.Itm_Shield)
                                        {
                                            show_shield();
                                        }
                                        else
                                        {
                                            hide_shield();
                                        }

                                        hide_weapons = 3;

                                        switch (swd_anim)
                                        {
                                            case 0:
                                                animator.Play("Sword1");
                                                break_anim_enabled = false;
                                                break;
                                            case 1:
                                                animator.Play("Sword2");
                                                break_anim_enabled = false;
                                                break;
                                        }
                                        used_sword = true;

                                        swd_anim++;
                                        swd_anim %= 2;

                                        // look directly to the foe
                                        chasing_enemy[] enemies = _explorer.get_room().get_enemies();
                                        float prev_dist = 1000;
                                        float prev_angle = -1000;
                                        if (enemies != null)
                                        {
                                            for (int a = 0; a < enemies.Length; a++)
                                            {
                                                Vector3 dist = transform.position - enemies[a]._instance.transform.position;
                                                float angle = -(Mathf.Atan2(dist.z, dist.x) * Mathf.Rad2Deg) + 90 + 180;

                                                if (dist.magnitude < 3 && dist.magnitude < prev_dist)
                                                {
                                                    float diffr = Mathf.Abs(Mathf.DeltaAngle(transform.rotation.eulerAngles.y, angle));
                                                    if (diffr < 45)
                                                    {
                                                        prev_dist = dist.magnitude;
                                                        prev_angle = angle;
                                                    }
                                                }
                                            }
                                        }
                                        if (prev_angle != -1000)
                                        {
                                            transform.rotation = Quaternion.Euler(0, prev_angle, 0);
                                        }
                                        // Returning here skips the move and animator sync for this
                                        // pass.
                                        return;
                                    }
                                }
                            }
                        }
                    }
                }

            }

            // In the Shield or Bow animation the stick only turns the player. The two added 180s
            // make the yaw 90 plus the camera offset minus atan2(y, x): stick up faces the offset
            // direction and stick right faces 90 degrees past it.
            if (inp.sqrMagnitude > 0.25f)
            {
                if (_ast.fullPathHash == ht_shield || _ast.fullPathHash == ht_bow)
                {
                    float off = _camera.get_offset_angle();
                    float angle = -(Mathf.Atan2(inp.y, inp.x) * Mathf.Rad2Deg) + 90 + off + 180;
                    if (Mathf.DeltaAngle(rle.y, angle) < 30)
                    {
                        rle.y = angle;
                    }
                    else
                    {
                        rle.y = angle;
                        dmp_angle = 0;
                    }
                    rle.y += 180;
                    transform.localEulerAngles = rle;
                }
            }

            // Walking and idling are handled only when not pushing and in an idle, push-idle or
            // carry-idle animation, or in the break window.
            if (pushing_block == null)
            {
                if (_ast.fullPathHash == ht_push_idle || _ast.fullPathHash == ht_idle_lamp || _ast.fullPathHash == ht_idle_carry || _ast.fullPathHash == ht_idle || break_anim_enabled == true)
                {
                    // With the lantern out, any idle brazier within 0.5 units, whether on the
                    // collider, its parent or its grandparent, is lit.
                    if (_gamedata.plr_data.current_item == (int)ItemType.Itm_Lantern && lantern_out == true)
                    {


                        Collider[] _cols = Physics.OverlapSphere(transform.position, 0.5f);
                        for (int a = 0; a < _cols.Length; a++)
                        {
                            brazier _br = _cols[a].gameObject.GetComponent<brazier>();
                            if (_br == null)
                            {
                                if (_cols[a].transform.parent != null)
                                {
                                    _br = _cols[a].transform.parent.gameObject.GetComponent<brazier>();
                                }
                            }
                            if (_br == null)
                            {
                                if (_cols[a].transform.parent != null && _cols[a].transform.parent.transform.parent != null)
                                {
                                    _br = _cols[a].transform.parent.transform.parent.gameObject.GetComponent<brazier>();
                                }
                            }
                            if (_br != null)
                            {
                                if (_br._state_machine.get_state() == (int)super_class.state.idle)
                                {
                                    _br.activate(false);
                                }
                            }
                        }


                    }


                    // Once after moving or an item change, the idle animation that fits the carry
                    // and lantern state is chosen.
                    if (idle == false)
                    {
                        run_factor_target = 0;
                        if (_ast.fullPathHash != ht_idle_carry || _ast.fullPathHash != ht_idle || _ast.fullPathHash != ht_idle_lamp || break_anim_enabled == true)
                        {
                            if (carry_object != null || carry_bomb != null)
                            {
                                if (!(_ast.fullPathHash == ht_idle_carry))
                                {
                                    animator.Play("IdleCarry");
                                }
                            }
                            else
                            {
                                item itm = _explorer.get_game().get_item(_gamedata.plr_data.current_item);
                                if (itm != null)
                                {
                                    if (itm.type == ItemType.Itm_Lantern && lantern_out == true)
                                    {
                                        if (!(_ast.fullPathHash == ht_idle_lamp))
                                        {
                                            animator.Play("IdleLamp");
                                        }

                                    }
                                    else
                                    {
                                        if (!(_ast.fullPathHash == ht_idle))
                                        {
                                            animator.Play("Idle");
                                        }
                                    }
                                }
                                else
                                {
                                    if (!(_ast.fullPathHash == ht_idle))
                                    {
                                        animator.Play("Idle");
                                    }
                                }
                            }
                        }

                    }
                    // Stick input above 0.5 in length moves the player. The run animation follows
                    // the squared magnitude, so a stick at 0.8 gives 0.64, and is zero while
                    // airborne.
                    if (inp.sqrMagnitude > 0.25f)
                    {
                        run_factor_target = inp.sqrMagnitude;

                        if (controller.isGrounded == false)
                        {
                            run_factor_target = 0;
                        }

                        float off = _camera.get_offset_angle();
                        float angle = -(Mathf.Atan2(inp.y, inp.x) * Mathf.Rad2Deg) + 90 + off + 180;
                        if (Mathf.DeltaAngle(rle.y, angle) < 30)
                        {
                            rle.y = angle;
                        }
                        else
                        {
                            rle.y = angle;
                            dmp_angle = 0;
                        }
                        rle.y += 180;
                        transform.localEulerAngles = rle;

                        // Movement points along the same camera-relative yaw the player was turned
                        // to; stick up with a zero camera offset gives angle 180 and a move along
                        // +z.
                        move = new Vector3(Mathf.Sin(-angle * (3.14f / 180)),
                                           0,
                                            -Mathf.Cos(-angle * (3.14f / 180)));

                        // Speed is player_speed times the squared stick length times ss, which is
                        // multiplied by the zone weight on slow terrain and halved each for
                        // carrying an object and for a lit lantern. With speed 5, a full stick, an
                        // object carried and weight 0.6: 5 x 1 x 0.5 x 0.6 = 1.5 units per second.
                        float ss = 1;

                        if (slow_terrain == true)
                        {
                            ss *= zone_weight;
                        }

                        if (carry_object != null)
                        {
                            ss *= 0.5f;
                        }

                        if (_gamedata.plr_data.current_item == (int)ItemType.Itm_Lantern && lantern_out == true)
                        {
                            ss *= 0.5f;
                        }

                        move *= _gamedata.game_params.player_speed * inp.sqrMagnitude * ss;
                        last_move = move;
                        move.y = -_gamedata.game_params.player_gravity;
                        idle = false;


                    }
                    else
                    {
                        idle = true;

                        // Without stick input, push-back moves the player along push_back_angle,
                        // but only after the hit and impact stops end, so a knockback starts once
                        // the freeze is over.
                        if (hit_time <= 0 && impact_time <= 0)
                        {

                            float ff = Mathf.Sin(push_back * 1.57f) * push_back_force;
                            if (push_back <= 0)
                            {
                                ff = 0;
                            }
                            move = new Vector3(Mathf.Cos((-push_back_angle + 90) * (3.14f / 180)) * ff, 0, Mathf.Sin((-push_back_angle + 90) * (3.14f / 180)) * ff);
                            move.y = -_gamedata.game_params.player_gravity;
                        }
                    }
                }
            }

            // On ice, inertia gains move divided by (1 - zone_weight) x 100, so a weight of 0.5
            // adds move / 50; it decays by 0.997 each pass, has no vertical part and is clamped to
            // 1.25 on x and z.
            if (ice_terrain == true)
            {
                inertia += (move) / ((1 - zone_weight) * 100);

                move += inertia;
                inertia *= 0.997f;
                inertia.y = 0;
                inertia.x = Mathf.Clamp(inertia.x, -1.25f, 1.25f);
                inertia.z = Mathf.Clamp(inertia.z, -1.25f, 1.25f);

            }


            safe_position = transform.position;

            // SmoothDamp with a 0.125 second smoothing time and a 500 speed cap, using
            // Time.deltaTime by default.
            run_factor = Mathf.SmoothDamp(run_factor, run_factor_target, ref run_factor_dmp, 0.125f, 500);
        }
        chasing_enemy[] slst = _explorer.get_room().get_enemies();

        // In the air only the vertical part of the move is kept.
        if (controller.isGrounded == false)
        {
            move.x = move.z = 0;
        }

        Vector3 pos = transform.position;

        // move is per second, so it is scaled by the game's life_time_delta here.
        controller.Move(move * _gamedata.life_time_delta);

        // While airborne the player is reparented to the explorer, detaching it from any platform
        // set in OnTriggerStay, and the frame's vertical change is added to meters_down; touching
        // ground resets it.
        if (controller.isGrounded == false)
        {
            transform.SetParent(_gamedata._explorer.transform);
            meters_down += Mathf.Abs(transform.position.y - pos.y);
        }
        else
        {
            // pisa en el suelo
            meters_down = 0;
        }

        // The animator's lamp and carry flags are brought in line with the lantern and carried
        // items each pass.
        item cur_item = _explorer.get_game().get_item(_gamedata.plr_data.current_item);
        if (cur_item != null)
        {
            if (cur_item.type == ItemType.Itm_Lantern && lantern_out == true)
            {
                animator.SetBool("lamp", true);
            }
            else
            {
                animator.SetBool("lamp", false);
            }
        }
        else
        {
            animator.SetBool("lamp", false);
        }

        if (carry_bomb != null || carry_object != null)
        {
            animator.SetBool("carry", true);
        }
        else
        {
            animator.SetBool("carry", false);
        }
    }

	/// <summary>
	/// Dresses the model for a newly selected item: nothing for an empty slot, the lamp or nothing
	/// for the lantern with the shield object shown, the shovel for the shovel, and wear_shield for
	/// every other item. Clearing idle makes the next still pass reselect the idle animation.
	/// </summary>
	public void changed_item(ItemType wp)
	{
        idle = false;

        switch (wp)
        {
            case ItemType.Itm_Empty:
                chr.gameObject.GetComponent<actor>().wear_nothing();
                hide_shield();
                break;
            case ItemType.Itm_Lantern:
                if (lantern_out == true)
                {
                    chr.gameObject.GetComponent<actor>().wear_lamp();
                }
                else
                {
                    chr.gameObject.GetComponent<actor>().wear_nothing();
                }

                    show_shield();

                break;
            case ItemType.Itm_Shovel:
                chr.gameObject.GetComponent<actor>().wear_shovel();
                hide_shield();
                break;
            default:
                chr.gameObject.GetComponent<actor>().wear_shield();
                break;
        }
    }

    private void FixedUpdate()
    {

    }

    /// <summary>
    /// Returns the array itself, so changes made by the caller affect this player's list.
    /// </summary>
    public Transform[] get_hit_list()
    {
        return hit_list;
    }

    /// <summary>
    /// Empties all slots; hit_count is left unchanged.
    /// </summary>
    public void clear_hit_list()
    {
        for (int a = 0; a < hit_list.Length; a++)
        {
            hit_list[a] = null;
        }
    }

    /// <summary>
    /// Linear search of all slots for the transform.
    /// </summary>
    public bool find_hit_list(Transform t)
    {
        bool res = false;
        for (int a = 0; a < hit_list.Length; a++)
        {
            if (hit_list[a] == t)
            {
                res = true;
                break;
            }
        }
        return res;
    }

    /// <summary>
    /// Clears only the first slot holding the transform.
    /// </summary>
    public void remove_from_hit_list(Transform t)
    {
        for (int a = 0; a < hit_list.Length; a++)
        {
            if (hit_list[a] == t)
            {
                hit_list[a] = null;
                break;
            }
        }
    }

    public int count_hit_list()
    {
        int q = 0;
        for (int a = 0; a < hit_list.Length; a++)
        {
            if (hit_list[a] != null)
            {
                q++;
            }
        }
        return q;
    }

    /// <summary>
    /// Adds the transform to the first empty slot unless it is already listed; when all 32 slots
    /// are full it is not added.
    /// </summary>
    public void add_to_hit_list(Transform t)
    {
        bool res = false;
        for (int a = 0; a < hit_list.Length; a++)
        {
            if (hit_list[a] == t)
            {
                res = true;
                break;
            }
        }

        if (res == false)
        {
            for (int a = 0; a < hit_list.Length; a++)
            {
                if (hit_list[a] == null)
                {
                    hit_list[a] = t;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// ground_material is reset at the end of each frame, so it only holds a surface between a Move
    /// that touched it and the end of that frame. Stair and NPC references whose objects have
    /// become inactive are dropped.
    /// </summary>
    void LateUpdate()
    {

        ground_material = material_type.unknown;

        if (over_stair != null)
        {
            if (over_stair.gameObject.activeSelf == false)
            {
                over_stair = null;
            }
        }

        if (over_npc != null)
        {
            if (over_npc.gameObject.activeSelf == false)
            {
                over_npc = null;
            }
        }
    }

    Transform[] hit_list;
    int hit_count;
    /// <summary>
    /// Alternates between 0 and 1 to choose Sword1 or Sword2.
    /// </summary>
    int swd_anim = 0;

    /// <summary>
    /// Up to 8 renderers of each kind, filled by generate_character.
    /// </summary>
    MeshRenderer[] _mr; int num_mr;
    SkinnedMeshRenderer[] _smr; int num_smr;

    int num_mtl;
    Material[] material;

    /// <summary>
    /// Set to 1 on a hit and reduced to 0 over enemy_impact_time seconds; while above zero the
    /// animator is frozen, push-back is held and the hit tint shows.
    /// </summary>
    float hit_time = 0;
    bool lantern_out = false;
    float meters_down = 0;
    item collect;

    /// <summary>
    /// Per frame: tints the model by hit_time, finds the model and rewires its animation
    /// behaviours, freezes everything while life_time_delta is 0 or less, opens the inventory,
    /// advances the state machine, and counts down the dialog delay, impact, invulnerability, hit
    /// and push-back timers.
    /// </summary>
    void Update()
    {

        // The tint alpha scales with hit_time, so a hit starts at plr_hit_color's full alpha and
        // fades out; at hit_time 0.5 it is half.
        for (int a = 0; a < num_mtl; a++)
        {
            if (material[a] != null)
            {
                Color col = _gamedata.game_params.plr_hit_color;
                col.a *= hit_time;
                material[a].SetColor("_HitColor", col);
            }
        }


        man = transform.FindChild("_man_");
        if (man == null)
        {
            return;
        }

        animator = man.GetComponent<Animator>();

        {
            // The callbacks are reassigned every frame, so behaviours on a model rebuilt by
            // generate_character are wired without further calls.
            anim_extra_state_machine[] _a = animator.GetBehaviours<anim_extra_state_machine>();
            for (int a = 0; a < _a.Length; a++)
            {
                _a[a].actor = gameObject;
                _a[a].HitCommand = new anim_extra_state_machine.HitCommandDelegate(this.hit_enable);
                _a[a].InvulnerableCommand = new anim_extra_state_machine.InvulnerableCommandDelegate(this.invulnerable_enable);
                _a[a].BreakCommand = new anim_extra_state_machine.BreakCommandDelegate(this.break_anim_enable);
                _a[a].StepCommand = new anim_extra_state_machine.StepCommandDelegate(this.step);
                _a[a].ActionCommand = new anim_extra_state_machine.ActionCommandDelegate(this.action);
                _a[a].ExitDelegate = new anim_extra_state_machine.OnExitDelegate(this.exit_anim_state);
            }
        }

        // A life_time_delta of zero or below pauses the animator and skips every timer and state
        // update for the frame.
        if (_gamedata.life_time_delta <= 0)
        {
            animator.speed = 0;
            return;
        }
        else
        {
            // The animator stops while either the hit stop after a sword hit or the player's own
            // hit freeze is running.
            animator.speed = impact_time > 0 || hit_time > 0 ? 0 : 1;
        }

        AnimatorStateInfo ast = animator.GetCurrentAnimatorStateInfo(0);

        if (_explorer.get_dialog_on() == false)
        {
            if (joypad.get_button_single_touch((int)joypad_codes.K_BTN2))
            {
                // The first inventory opening sets tutorial bit 2 (value 4) and saves, so this
                // save happens only once.
                if ((_gamedata.plr_data.tutorial_mask & (1 << 2)) == 0)
                {
                    _gamedata.plr_data.tutorial_mask |= (1 << 2);
                    _gamedata.plr_data.save_basic(_gamedata.get_save_wrapper());
                }
                _explorer.enter_inventory();
            }
        }

        _state_machine.update(_gamedata.life_time_delta);

        animator.SetFloat("run", run_factor);

        // The dialog delay and impact timers count with Time.deltaTime, while the invulnerability
        // timer and push-back use life_time_delta.
        if (delay_dialog > 0)
        {
            delay_dialog -= Time.deltaTime;
        }

        if (impact_time > 0)
        {
            impact_time -= Time.deltaTime;
            if (impact_time < 0)
            {
                impact_time = 0;
            }
        }

        if (invulnerable_time > 0)
        {
            // The invulnerability timer runs at 60 steps per second. Bit 2 (value 4) hides the model
            // for 4 steps in every 8, a blink 7.5 times a second. Rendering is turned back on when the
            // timer runs out.
            int er = Mathf.FloorToInt(invulnerable_time * 60);

            if ((er & 4) > 0)
            {
                set_rendering(false);
            }
            else
            {
                set_rendering(true);
            }

            // hitme sets this to 1, so the blinking lasts one second of game time.
            invulnerable_time -= _gamedata.life_time_delta;
            if (invulnerable_time <= 0)
            {
                set_rendering(true);
            }
        }

        if (hit_time > 0)
        {
            // Draining at 1 / enemy_impact_time per second, an enemy_impact_time of 0.25 empties
            // hit_time from 1 in 0.25 seconds.
            hit_time -= (Time.deltaTime * (1 / _gamedata.game_params.enemy_impact_time));
            if (hit_time < 0) hit_time = 0;
        }

        if (hit_time <= 0)
        {
            if (push_back > 0)
            {
                // Push-back decays at 2 per second, so a full knockback of 1 lasts half a second
                // once the hit freeze has ended.
                push_back -= _gamedata.life_time_delta * 2;
            }
        }

    }

    /// <summary>
    /// Records the surface under the player from the touched renderer's shared material; once water
    /// is recorded it is kept until the LateUpdate reset, so water wins over other surfaces touched
    /// in the same frame.
    /// </summary>
    void OnControllerColliderHit(ControllerColliderHit hit)
    {
        if (hit.gameObject.GetComponent<Renderer>() != null)
        {
            Material mtl = hit.gameObject.GetComponent<Renderer>().sharedMaterial;
            if (mtl != null)
            {
                if (ground_material != material_type.water)
                {
                    ground_material = _gamedata.game_params.get_material_type(mtl);
                }
            }


        }
    }

    /// <summary>
    /// Leaving a trigger clears an enemy's contact flag and, for an active or idle zone, its
    /// terrain flag or zone reference. Stair, NPC and door references are cleared on leaving any
    /// trigger; OnTriggerStay sets them again on the next step while the player is still inside.
    /// </summary>
    void OnTriggerExit(Collider _hit)
    {
        chasing_enemy ms = _hit.gameObject.GetComponent<chasing_enemy>();
        if (ms == null)
        {
            if (_hit.transform.parent != null)
            {
                ms = _hit.transform.parent.gameObject.GetComponent<chasing_enemy>();
            }
        }
        if (ms != null)
        {
            ms.colliding_with_player = false;
        }

        zone lt = _hit.gameObject.GetComponent<zone>();
        if (lt == null)
        {
            if (_hit.transform.parent != null)
            {
                lt = _hit.transform.parent.gameObject.GetComponent<zone>();
            }
        }
        if (lt != null)
        {
            if (lt._state_machine.get_state() == (int)super_class.state.active || lt._state_machine.get_state() == (int)super_class.state.idle)
            {
                switch (lt.type)
                {
                    case ZoneType.Slow:
                        slow_terrain = false;
                        break;
                    case ZoneType.Ice:
                        ice_terrain = false;
                        break;
                    case ZoneType.Shovel:
                        shovel_zone = null;
                        break;
                    case ZoneType.Camera:
                        camera_zone = null;
                        break;
                }
            }
        }

        over_stair = null;
        over_npc = null;
        over_door = null;
    }
    
    /// <summary>
    /// Camera zone the player is currently inside, or null.
    /// </summary>
    public zone get_camera_zone()
    {
        return camera_zone;
    }

    /// <summary>
    /// Runs only in play. Standing on a platform parents the player to it so the player rides
    /// along; controls reparents to the explorer once airborne.
    /// </summary>
    void OnTriggerStay(Collider _hit)
    {
        if (_state_machine.get_state() != (int)player_state.play) return;

        dungeon_object _do = _hit.gameObject.GetComponent<dungeon_object>();
        if (_do == null)
        {
            if (_hit.transform.parent != null)
            {
                _do = _hit.transform.parent.gameObject.GetComponent<dungeon_object>();
            }
        }
        if (_do != null)
        {
            if (_do.get_obj_info().type == object_info.ObjectType.platform)
            {
                transform.SetParent(_do._instance.transform);
            }
        }

        chasing_enemy ms = _hit.gameObject.GetComponent<chasing_enemy>();
        if (ms == null)
        {
            if (_hit.transform.parent != null)
            {
                ms = _hit.transform.parent.gameObject.GetComponent<chasing_enemy>();
            }
        }
        if (ms != null)
        {
            ms.colliding_with_player = true;
        }


        stair _st = _hit.gameObject.GetComponent<stair>();
        if (_st == null)
        {
            if (_hit.GetComponent<Collider>().transform.parent != null)
            {
                _st = _hit.GetComponent<Collider>().transform.parent.gameObject.GetComponent<stair>();
            }
        }

        // Only linked stairs or ones with an external link count; stairs marked must_look also
        // need the player to face against the stair's forward, more than about 127 degrees apart
        // (dot product below -0.6).
        if (_st != null)
        {

            if (_st.external_link != _links.none || _st.linked_stair != null)
            {

                float d = Vector3.Dot(_hit.transform.forward, transform.forward);

                if (_st.must_look == false || d < -0.6f)
                {

                    over_stair = _st;

                }
                else
                {

                    over_stair = null;

                }
            }
        }

        // A trigger NPC starts its dialog only when no NPC, item, info or door dialog is set, the
        // NPC is ready and its trigger dialog has not yet played.
        if (_gamedata.dialog_npc == null && _gamedata.dialog_item == null && _gamedata.dialog_info == null && _gamedata.dialog_door == null)
        {
            npc _np = _hit.gameObject.GetComponent<npc>();
            if (_np == null)
            {
                if (_hit.GetComponent<Collider>().transform.parent != null)
                {
                    _np = _hit.GetComponent<Collider>().transform.parent.gameObject.GetComponent<npc>();
                }
            }

            if (_np != null)
            {
                if (_np != null)
                {
                    if (_np.ready_to_dialog() == true && _np.get_trigger_dialog_done() == false)
                    {
                        _gamedata.dialog_npc = _np;
                        _np.start_dialog(true);
                        _state_machine.change_state((int)player_state.dialog);
                    }
                }
            }
        }

        door _dr = _hit.gameObject.GetComponent<door>();
        if (_dr == null)
        {
            if (_hit.GetComponent<Collider>().transform.parent != null)
            {
                _dr = _hit.GetComponent<Collider>().transform.parent.gameObject.GetComponent<door>();
            }
        }
        // A linked press-to-enter door is remembered only when it needs no key or has already been
        // opened; the action button in controls then enters it.
        if (_dr != null)
        {
            if (_dr.external_link != _links.none || _dr.linked_door != null)
            {

                if (_dr.need_click == true)
                {

                    if (_dr.need_key == false || _dr.get_done() == true) over_door = _dr;

                }
            }
        }

        // Active falling ground is looked for on the collider's own object only, not on its
        // parent.
        dungeon_object _falling = _hit.gameObject.GetComponent<dungeon_object>();
        if (_falling != null)
        {
            if (_falling.get_type() == object_info.ObjectType.falling_ground && _falling._state_machine.get_state() == (int)super_class.state.active)
            {
                _state_machine.change_state((int)player_state.fall);
            }
        }

        zone _z = _hit.gameObject.GetComponent<zone>();
        if (_z == null)
        {
            if (_hit.transform.parent != null)
            {
                _z = _hit.transform.parent.gameObject.GetComponent<zone>();
            }
        }
        // Only active or idle zones apply: Fall starts the fatal fall, Hit calls hitme with its
        // defaults of 1 damage and no push force, and the others set terrain flags or zone
        // references.
        if (_z != null)
        {
            if (_z._state_machine.get_state() == (int)super_class.state.active || _z._state_machine.get_state() == (int)super_class.state.idle)
            {
                switch (_z.type)
                {
                    case ZoneType.Fall:
                        _state_machine.change_state((int)player_state.fall);
                        break;
                    case ZoneType.Hit:
                        hitme();
                        break;
                    case ZoneType.Slow:
                        slow_terrain = true;
                        zone_weight = _z.weight;
                        break;
                    case ZoneType.Ice:
                        ice_terrain = true;
                        zone_weight = _z.weight;
                        break;
                    case ZoneType.Shovel:
                        shovel_zone = _z;
                        break;
                    case ZoneType.Camera:
                        camera_zone = _z;
                        break;
                }
            }
        }

    }

    /// <summary>
    /// Runs only in play and while the game is not paused. A door that needs no press is entered as
    /// soon as it is touched, provided it needs neither key nor boss key or has already been
    /// opened.
    /// </summary>
    void OnTriggerEnter(Collider hit)
    {

        if (_state_machine.get_state() != (int)player_state.play) return;
        if (_gamedata.life_time_delta <= 0) return;

        {
            door _dr = hit.gameObject.GetComponent<door>();
            if (_dr == null)
            {
                if (hit.transform.parent != null)
                {
                    _dr = hit.transform.parent.gameObject.GetComponent<door>();
                }
            }
            if (_dr != null)
            {
                if (_dr.need_key == false && _dr.need_boss_key == _keys.none || _dr.get_done())
                {
                    if (_dr.need_click == false)
                        door_enter(_dr);
                }
            }
        }
    }

    /// <summary>
    /// Sets entering_door before changing state, because the doorout states read it, and destroys
    /// any carried object. Externally linked doors enter an island, and linked doors enter the door
    /// or stair they link to; either way the 2.5 second exit runs and the current room is cleaned.
    /// A door with neither link only records entering_door and drops the carried object.
    /// </summary>
    public void door_enter(door dor)
    {

        entering_door = dor;

        if (carry_object != null)
        {
            carry_object.destroy();
            carry_object = null;
        }

        if (dor.external_link != _links.none)
        {
            _state_machine.change_state((int)player_state.doorout, 2.5f); // exit animation
            _explorer.get_room().clean();

            _gamedata._explorer.island_enter(dor.gameObject.GetComponent<door>());
        }
        else if (dor.linked_door != null)
        {

            _state_machine.change_state((int)player_state.doorout, 2.5f); // exit animation
            _explorer.get_room().clean();

            if (dor.linked_door.gameObject.GetComponent<door>() != null)
            {
                _gamedata._explorer.door_enter(dor.linked_door.gameObject.GetComponent<door>()); 
            }
            else if (dor.linked_door.gameObject.GetComponent<stair>() != null)
            {
                _gamedata._explorer.stair_enter(dor.linked_door.gameObject.GetComponent<stair>());
            }

        }
    }

    /// <summary>
    /// A collectible still showing is told to speed up before the new one replaces it.
    /// </summary>
    public void push_current_collectible(item col)
    {
        if (collect != null && collect.gameObject.activeSelf)
        {
            collect.speedup();
        }
        collect = col;
    }

    /// <summary>
    /// Turns the player by atan2 of the direction to the camera plus 180, so a camera straight
    /// along +x gives yaw 180, then makes the item the only dialog source and enters the dialog
    /// state with the Collect animation and the tada sound.
    /// </summary>
    public void start_collect_dialog(item it)
    {

        Vector3 diff = _explorer.get_camera().transform.position - transform.position;
        float angle = Mathf.Atan2(diff.z, diff.x) * (180 / 3.14f) + 180;
        Vector3 _eul = transform.rotation.eulerAngles;
        _eul.y = angle;
        transform.rotation = Quaternion.Euler(_eul);

        _gamedata.dialog_item = it;
        _gamedata.dialog_npc = null;
        _gamedata.dialog_info = null;
        _gamedata.dialog_door = null;
        _gamedata.dialog_dobj = null;
        play_sound (_gamedata.game_params.snd_tada);
        animator.Play("Collect");
        _state_machine.change_state((int)player_state.dialog);
    }

    /// <summary>
    /// Starts the object's failure dialog only if it has at least one line, making it the only
    /// dialog source; the return value tells controls whether a dialog started.
    /// </summary>
    public bool start_object_dialog(dungeon_object dob)
    {
        if (dob.on_interact_fail_dialog != null && dob.on_interact_fail_dialog.Length > 0)
        {
            _gamedata.dialog_dobj = dob;
            _gamedata.dialog_door = null;
            _gamedata.dialog_npc = null;
            _gamedata.dialog_info = null;
            _gamedata.dialog_item = null;
            _state_machine.change_state((int)player_state.dialog);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Starts the door's closed dialog only if it has at least one line; returning true stops the
    /// sword swing on the same press.
    /// </summary>
    public bool start_door_dialog(door dr)
    {
        if (dr.on_closed_dialog != null && dr.on_closed_dialog.Length > 0)
        {
            _gamedata.dialog_door = dr;
            _gamedata.dialog_dobj = null;
            _gamedata.dialog_npc = null;
            _gamedata.dialog_info = null;
            _gamedata.dialog_item = null;
            _state_machine.change_state((int)player_state.dialog);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Applies a hit to the player. In the Shield animation a bullet is reflected back with a short
    /// knockback and true is returned. Otherwise, unless invulnerable or already out of lives, the
    /// carried object is destroyed, floor(dmg) hearts are removed (1.9 removes 1, 0.5 removes none
    /// but still knocks back), a knockback along facing plus pb_angle starts, one second of
    /// invulnerability begins, and the player dies if no lives remain. Every path other than the
    /// reflection returns false.
    /// </summary>
    public bool hitme(float dmg = 1f, Transform hitter = null, float pb_angle = 0, float pb_force = 0f)
    {
        AnimatorStateInfo ast = animator.GetCurrentAnimatorStateInfo(0);
        if (ast.fullPathHash == ht_shield && hitter != null)
        {
            bullet _bullet = hitter.gameObject.GetComponent<bullet>();
            if (_bullet != null)
            {
                _bullet.set_launcher(transform);
                _bullet.revert();

                push_back = 1;
                push_back_force = 1;
                hit_time = 1;
                push_back_angle = transform.localRotation.eulerAngles.y + pb_angle;

                return true;
            }

        }

        if (invulnerable_time > 0)
        {
            return false;
        }

        if (_gamedata.plr_data.lives <= 0)
        {
            return false;
        }

        if (carry_object != null)
        {
            carry_object.destroy();
            carry_object = null;
        }

        hit_time = 1;

        _explorer.get_game().heart_decrease(Mathf.FloorToInt(dmg));

        push_back = 1;
        push_back_force = pb_force;
        push_back_angle = transform.localRotation.eulerAngles.y + pb_angle;

        invulnerable_time = 1;

        if (_gamedata.plr_data.lives <= 0)
        {
            _state_machine.change_state((int)player_state.dead);
        }
        return false; // no dead
    }
}
