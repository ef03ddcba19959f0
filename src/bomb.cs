/*
 * Drives a bomb that can be grabbed, released or thrown. A fuse counts down on the shared game
 * clock. Once launched, the bomb flies along a velocity that gravity bends each frame until a
 * sphere test touches something other than the bomb or the player. Either the hit or the end of
 * the fuse goes through destroy, which spawns the explosion, kills bombable dungeon objects and
 * operates levers nearby, tells the player, and removes the bomb. Before launch, grab and release
 * ease it toward a point; each zeroes the other's timer, so the last call decides the target.
 */
using UnityEngine;

public class bomb : MonoBehaviour
{
    public Transform prefab_explode;
    public float time_to_explode = 3.0f;
    public float explosion_radius = 1.0f;

    private bool launched = false;

    private float grab_time = 0.0f;
    private float release_time = 0.0f;

    private game_data _gamedata;

    private Vector3 release_pos;
    private Vector3 grab_pos;

    /// <summary>
    /// SmoothDamp velocities for the release and grab moves, kept between frames so the easing
    /// stays continuous.
    /// </summary>
    private Vector3 dmp;
    private Vector3 gdmp;

    /// <summary>
    /// Flight velocity in world units per second; launch sets it and Update pulls its y down for
    /// gravity.
    /// </summary>
    private Vector3 delta;

    private float exploding_time;

    /// <summary>
    /// Takes x, y and z of launch_bomb_force as a local velocity and turns it into world space by
    /// the bomb's current orientation, so the throw follows its facing. It reads _gamedata, which
    /// Start fills in, so it needs Start to have run.
    /// </summary>
    public void launch()
    {
        launched = true;

        delta = new Vector3(
            _gamedata.game_params.launch_bomb_force.x,
            _gamedata.game_params.launch_bomb_force.y,
            _gamedata.game_params.launch_bomb_force.z);

        delta = transform.localToWorldMatrix.MultiplyVector(delta);
    }

    /// <summary>
    /// A bomb can be grabbed only when neither timer is running, that is after a grab or release
    /// move has ended.
    /// </summary>
    public bool grabbable()
    {
        if (release_time > 0.0f || grab_time > 0.0f)
            return false;

        return true;
    }

    public void release(Vector3 p)
    {
        grab_time = 0.0f;
        release_pos = p;
        release_time = 1.0f;
    }

    public void grab(Vector3 p)
    {
        grab_pos = p;
        grab_time = 0.5f;
        release_time = 0.0f;
    }

    public void destroy()
    {
        Transform i = Instantiate(prefab_explode, new Vector3(0, 0, 0), Quaternion.identity) as Transform;
        i.SetParent(transform.parent);
        i.position = transform.position;
        i.localScale = new Vector3(1.0f, 1.0f, 1.0f);

        // The search radius is twice explosion_radius, so with the default 1.0 any collider within
        // 2 units is considered.
        Collider[] colliderArray = Physics.OverlapSphere(transform.position, explosion_radius * 2.0f);
        for (int c = 0; c < colliderArray.Length; c++)
        {
            dungeon_object d = colliderArray[c].gameObject.GetComponent<dungeon_object>();

            // The component may sit on the collider's object or on its parent; the parent is tried
            // only when the object has none.
            if (d == null && colliderArray[c].transform.parent != null)
            {
                d = colliderArray[c].transform.parent.gameObject.GetComponent<dungeon_object>();
            }

            if (d != null && d.get_bombable())
            {
                d.kill();
            }

            // Levers are looked up in the same two steps and operated whether or not a dungeon
            // object was found.
            lever l = colliderArray[c].GetComponent<Collider>().gameObject.GetComponent<lever>();

            if (l == null && colliderArray[c].GetComponent<Collider>().transform.parent != null)
            {
                l = colliderArray[c].GetComponent<Collider>().transform.parent.gameObject.GetComponent<lever>();
            }

            if (l != null)
            {
                l.operate();
            }
        }

        _gamedata._explorer.get_player().bomb_exploded();
            
        Debug.Log("bomb destroyed");
        launched = false;
        Destroy(gameObject);
    }

    void Start()
    {
        _gamedata = game_data.Instance();

        exploding_time = time_to_explode;
    }

    void Update()
    {
        // The fuse counts on life_time_delta, not Time.deltaTime, so it follows the game's own
        // clock; when it reaches zero the bomb explodes and the rest of this frame is skipped.
        if (exploding_time > 0.0f)
        {
            exploding_time -= _gamedata.life_time_delta;
            if (exploding_time <= 0.0f)
            {
                destroy();
                return;
            }
        }

        Vector3 p;

        if (launched)
        {
            p = transform.position;

            p += delta * Time.deltaTime;

            // The w of launch_bomb_force is the gravity in units per second squared, and the fall
            // speed is capped at 50. With w = 10, the vertical speed drops by 10 for each second
            // of flight.
            delta.y -= _gamedata.game_params.launch_bomb_force.w * Time.deltaTime;
            if (delta.y < -50.0f)
                delta.y = -50.0f;

            transform.position = p;

            Vector3 wp = transform.position;
            Ray ray = new Ray(wp, delta.normalized);
            // With zero distance the cast only tests the sphere where the bomb now is. A hit on
            // the bomb, one of its children or the player's collider is ignored; any other hit
            // explodes it.
            RaycastHit[] hitArray = Physics.SphereCastAll(ray, explosion_radius, 0.0f);

            Transform player_collider = _gamedata._explorer.get_room().get_player().transform;

            for (int h = 0; h < hitArray.Length; h++)
            {
                RaycastHit hit = hitArray[h];
                if (hit.collider.transform.parent != transform && hit.collider.transform != transform && hit.collider != player_collider.GetComponent<Collider>())
                {
                    Debug.Log("bomb collider " + hit.collider.gameObject.name);
                    destroy();
                    break;
                }
            }
        }
        else if (release_time > 0.0f)
        {
            release_time -= Time.deltaTime;

            p = transform.position;

            // Release eases in world space over about 0.125 s. Grab below eases localPosition over
            // about 0.075 s, so grab_pos is read relative to the parent.
            p = Vector3.SmoothDamp(p, release_pos, ref dmp, 0.125f, 500.0f);

            transform.position = p;
        }
        else if (grab_time > 0.0f)
        {
            grab_time -= Time.deltaTime;
            
            p = transform.localPosition;
            
            p = Vector3.SmoothDamp(p, grab_pos, ref gdmp, 0.075f, 500.0f);
            
            transform.localPosition = p;
        }
    }
}
