/*
 * A timed switch built on super_class's state machine. initialize spawns the prefab instance and
 * looks up its BoxCollider and object_info. The idle state clears activate_key through the
 * explorer and the active state sets it. A positive time makes the active state count down in game
 * time and then call idle(). With memorize set, entering active marks the brazier done, and an
 * idle brazier that is already done calls activate(false). Update drives the state machine and
 * freezes animations while the game delta is not positive.
 */
using UnityEngine;

public class brazier : super_class
{

    [Space(32)]
    [Header("Brazier parameters")]
    public _keys activate_key;
    /// <summary>
    /// Only a positive value arms the countdown when the active state is entered.
    /// </summary>
    public float time;

    // external
    private object_info obj_info;
    private BoxCollider box;
    // public functions

    public object_info get_obj_info()
    {
        return obj_info;
    }

    public override bool _references_key(_keys k)
    {
        if (activate_key == k)
            return true;
        return false;
    }

    public int get_state()
    {
        return _state_machine.get_state();
    }

    public bool get_bombable()
    {
        if (obj_info != null)
            return obj_info.bombable;
        return false;
    }

    public override void initialize(bool soft = false)
    {
        // The guard lets instantiation run only on the first call; later calls, soft or not, go
        // straight to post_initialize.
        if (initialized == false)
        {
            initialized = true;

            instantiate();

            _instance.transform.localRotation = _prefab.localRotation;

            // The collider is taken from the instance root, or else from the first direct child
            // that has one; grandchildren are not searched.
            box = _instance.gameObject.GetComponent<BoxCollider>();
            if (box == null)
            {
                foreach (Transform child in _instance.transform)
                {
                    box = child.gameObject.GetComponent<BoxCollider>();
                    if (box != null)
                        break;
                }
            }

            obj_info = _instance.gameObject.GetComponent<object_info>();
        }

        post_initialize(soft);
    }

    // state logic

    internal override void state_appear_update()
    {
        // The appear state lasts a single update and then moves straight to idle.
        _state_machine.change_state((int)state.idle);
    }

    internal override void state_idle_enter()
    {
        _explorer.set_key(activate_key, false, true);
    }

    internal override void state_idle_update()
    {
        // A memorized brazier that is already done is pushed back to active, so it stays lit.
        if (memorize == true && get_done() == true)
            activate(false);
    }

    internal override void state_idle_exit()
    {
    }

    internal override void state_active_enter()
    {
		_explorer.set_key (activate_key, true, true);

        if (memorize == true && get_done() == false)
            done();

        // For example, time = 3 arms a three-second countdown measured in
        // _gamedata.life_time_delta.
        if (time > 0.0f)
            timer = time;
    }

    internal override void state_active_update()
    {
        if (timer > 0.0f)
        {
            // With time 3 and a delta of 0.5 per update, the timer reaches 0 on the sixth update
            // and idle() is called.
            timer -= _gamedata.life_time_delta;
            if (timer <= 0.0f)
                idle();
        }
    }

    // base functions

    void Update()
    {
        // state machine
        if (hint_debug != null)
        {
            // Shows the current state's name in the first child's UI Text as a debug hint.
            hint_debug.transform.GetChild(0).gameObject.GetComponent<UnityEngine.UI.Text>().text = ((super_class.state)_state_machine.get_state()).ToString();
        }

        // A delta of zero or less means paused: animations are frozen, and the state machine and
        // _update are skipped for this frame.
        if (_gamedata.life_time_delta <= 0.0f)
        {
            // paused
            if (animation != null)
                foreach (AnimationState state in animation)
                    state.speed = 0.0f;
            return;
        }

        // animations
        if (animsbank != null)
            animsbank.update();
        // Animation speed is set back to 1 on every unpaused frame, which undoes the pause freeze.
        if (animation != null)
            foreach (AnimationState state in animation)
                state.speed = 1.0f;

        _state_machine.update(_gamedata.life_time_delta);

        _update();
    }
}
