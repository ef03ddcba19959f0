/*
 * An object the player can pick up, put down and throw. Update runs one of four exclusive modes:
 * flight after launch, settling after release, easing toward grab_pos after grab, or an optional
 * fall. In flight, the first frame with a qualifying overlap hits any chasing_enemy, operates any
 * lever, and calls destroy. destroy releases the contained item, spawns an effect and sound, warns
 * the room's enemies, and returns the object, turned off, to its origin under the room.
 */
using System;
using UnityEngine;

public class carryable : super_class
{

    // internal
    private bool launched;
    /// <summary>
    /// Seconds left in grab or release easing; while either is positive, grabbable() returns false.
    /// </summary>
    private float grab_time;
    private float release_time;
    private Vector3 release_pos;
    private Vector3 grab_pos;
    /// <summary>
    /// Velocity state that Vector3.SmoothDamp carries between frames, one vector for release and
    /// one for grab.
    /// </summary>
    private Vector3 dmp, gdmp;

    // external
    private Vector3 delta;
    private carryable_info cr_info;

    // override functions

    public override bool _references_key(_keys k)
    {
        // _gamedata is refreshed from the singleton on each call, then contains is looked up as an
        // item index.
        _gamedata = game_data.Instance();

        item i = _gamedata._game.get_item((int)contains);
        if (i != null && i.key == k)
            return true;
        return false;
    }

    public override void initialize(bool soft = false)
    {
        if (initialized == false)
        {
            initialized = true;

            instantiate();

            cr_info = _instance.gameObject.GetComponent<carryable_info>();
        }

        post_initialize(soft);

        // The capsule collider is re-enabled on every initialize because grab turns it off; a
        // missing collider is only logged.
        if (_instance.gameObject.GetComponent<CapsuleCollider>() == null)
        {
            Debug.Log(_instance.gameObject.name + " is missing capsuel collider!!!");
        }
        else
            _instance.gameObject.GetComponent<CapsuleCollider>().enabled = true;
    }

    public _group get_group()
    {
        return cr_info.group;
    }

    // public functions

    public void launch()
    {
        launched = true;
        // The x, y and z of launch_force are a local-space starting velocity, turned into world
        // space by this transform's rotation and scale; the w component is used as gravity in
        // Update.
        delta = new Vector3(_gamedata.game_params.launch_force.x, _gamedata.game_params.launch_force.y, _gamedata.game_params.launch_force.z);
        delta = transform.localToWorldMatrix.MultiplyVector(delta);
    }

    public bool grabbable()
    {
        // For example, pickup is blocked for one second after release and for half a second after
        // grab.
        if (release_time > 0.0f || grab_time > 0.0f)
            return false;
        return true;
    }

    public void release(Vector3 p)
    {
        _instance.gameObject.GetComponent<CapsuleCollider>().enabled = true;
        // During the one-second release, Update grows the collider radius from 0 to 0.125 and
        // eases the object toward p.
        release_time = 1.0f;
        release_pos = p;
    }

    public void grab(Vector3 p)
    {
        hint_off();
        // Update eases localPosition toward grab_pos, so p is taken in the parent's local space.
        grab_pos = p;
        grab_time = 0.5f;
        _instance.gameObject.GetComponent<CapsuleCollider>().enabled = false;
    }

    public void destroy()
    {
        // An explicit contains overrides the prefab default.
        ItemType c = cr_info.default_contains;
        if (contains != ItemType.None)
            c = contains;

        if (c != ItemType.Random && c != ItemType.None)
        {
            // A named item is released only while get_done() is false; done() then marks it, so it
            // drops once, while Random drops on every destroy.
            if (get_done() == false)
            {
                _gamedata._explorer.release_collectible(c, _instance.position, null, true);
            }
            done();
        }
        else if (c == ItemType.Random)
        {
            _gamedata._explorer.release_collectible(c, _instance.position, null, true);
        }

        {
            // spawn destroy efx
            if (cr_info != null && cr_info.prefab_destroy_efx != null)
            {
                Transform efx = Instantiate(cr_info.prefab_destroy_efx, new Vector3(0.0f, 0.0f, 0.0f), Quaternion.Euler(0.0f, 0.0f, 0.0f)) as Transform;
                efx.transform.position = _instance.transform.position;
                efx.transform.rotation = cr_info.prefab_destroy_efx.transform.rotation;
                _gamedata._game.play_sound(cr_info.destroy_snd);
            }
        }

        // alert enemies
        chasing_enemy[] enemies = _room.get_enemies();
        // Every enemy the room returns is warned with the position where the carryable was
        // destroyed.
        if (enemies != null)
            for (int i = 0; i < enemies.Length; i++)
                enemies[i].warn(_instance.position);

        // Reparenting, resetting to origin, off() and clearing launched together end the flight,
        // so Update stops moving the object.
        transform.SetParent(_room.transform);
        transform.position = origin;
        off();
        launched = false;
    }

    private void Update()
    {
        Vector3 pos = transform.position;

        if (launched == true)
        {
            pos = transform.position;
            // For example, with delta.y = 10, w = 20 and 0.1 s per frame, the object rises 1 unit
            // and delta.y drops to 8.
            pos += delta * Time.deltaTime;
            delta.y -= _gamedata.game_params.launch_force.w * Time.deltaTime;
            // Downward speed is clamped at 50 units per second.
            if (delta.y < -50.0f)
                delta.y = -50.0f;
            transform.position = pos;

            // collision check
            Vector3 epos = _instance.transform.position;
            // Overlaps are tested in a radius of 0.5 around the instance position.
            Collider[] hitColliders = Physics.OverlapSphere(epos, 0.5f);
            bool destroy = false;
            Transform players_transform = _room.get_player().transform;
            for (int i = 0; i < hitColliders.Length; i++)
            {
                Collider curr = hitColliders[i];
                // Colliders whose physics material name contains NOSWORD are ignored.
                if (curr.material.name.Contains("NOSWORD"))
                    continue;

                // Hits on this transform, its direct children and the player's transform are
                // skipped; any other collider counts.
                if (curr.GetComponent<Collider>().transform.parent != transform && curr.GetComponent<Collider>().transform != transform && curr.GetComponent<Collider>().transform != players_transform)
                {
                    // The enemy, and the lever below, may sit on the hit collider's own object or
                    // on its direct parent.
                    chasing_enemy enemy = curr.GetComponent<Collider>().gameObject.GetComponent<chasing_enemy>();
                    if (enemy == null && curr.GetComponent<Collider>().transform.parent != null)
                        enemy = curr.GetComponent<Collider>().transform.parent.gameObject.GetComponent<chasing_enemy>();
                    if (enemy != null)
                        enemy.hit(1);

                    lever lev = curr.GetComponent<Collider>().gameObject.GetComponent<lever>();
                    if (lev == null && curr.GetComponent<Collider>().transform.parent != null)
                        lev = curr.GetComponent<Collider>().transform.parent.gameObject.GetComponent<lever>();
                    if (lev != null)
                        lev.operate();

                    // Any counted collider destroys the carryable, even when it is neither an
                    // enemy nor a lever. destroy runs once, after the loop, so every hit in the
                    // frame is applied first.
                    destroy = true;
                }
            }
            if (destroy == true)
                this.destroy();
        }
        else if (release_time > 0.0f)
        {
            // Release and grab easing use Time.deltaTime, not life_time_delta, so they keep
            // running while the game delta is zero.
            release_time -= Time.deltaTime;
            if (release_time <= 0.0f)
            {
                hint_on();
                release_time = 0.0f;
            }

            // The radius grows linearly: at release_time 0.75 it is 0.125 × 0.25 = 0.03125, and it
            // reaches 0.125 when the timer ends.
            _instance.gameObject.GetComponent<CapsuleCollider>().radius = 0.125f * (1.0f - release_time);

            pos = transform.position;
            // SmoothDamp is given a smooth time of 0.125 s and a maximum speed of 500, in world
            // space.
            pos = Vector3.SmoothDamp(pos, release_pos, ref dmp, 0.125f, 500.0f);
            transform.position = pos;
        }
        else if (grab_time > 0.0f)
        {
            // Unlike release, nothing extra happens when grab_time reaches zero; the easing simply
            // stops.
            grab_time -= Time.deltaTime;

            pos = transform.localPosition;
            pos = Vector3.SmoothDamp(pos, grab_pos, ref gdmp, 0.075f, 500.0f);
            transform.localPosition = pos;
        }
        else if (cr_info.gravity_check == true)
        {
            // gravity
            Vector3 p = new Vector3(transform.position.x, transform.position.y + 0.5f, transform.position.z);
            // A sphere of radius 0.5 is cast 0.5 units downward from half a unit above the object;
            // any hit other than this object or its instance counts as ground.
            Ray r = new Ray(p, new Vector3(0.0f, -1.0f, 0.0f));
            RaycastHit[] hits = Physics.SphereCastAll(r, 0.5f, 0.5f);
            bool falling = true;
            for (int i = 0; i < hits.Length; i++)
            {
                if (hits[i].collider.gameObject != gameObject && hits[i].collider.gameObject != _instance.gameObject)
                {
                    falling = false;
                    break;
                }
            }
            if (falling == true)
            {
                Vector3 newpos = transform.position;
                // The object falls at a fixed 5 units per second of game delta, so it stops while
                // the game is paused.
                newpos.y -= 5.0f * _gamedata.life_time_delta;
                transform.position = newpos;
            }
        }
    }
}
