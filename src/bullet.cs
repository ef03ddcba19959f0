/*
 * Moves a projectile along its forward axis on the game clock and counts down its life. Each frame
 * it sphere-casts around itself, and the first collider that is not itself, its launcher or the
 * launcher's parent ends the scan. Against a player it calls hitme; if that returns true, this
 * script neither explodes nor destroys it. Otherwise it spawns the explosion prefab and destroys
 * itself. revert turns it around and stops it from hitting players.
 */
using UnityEngine;

public class bullet : MonoBehaviour
{
    public Transform prefab_explode;
    public float life = 1.0f;

    public float speed = 1.0f;

    private float _life;
    private Transform launcher;

    private game_data _gamedata;

    private float _radius = 0.125f;

    private bool reverted = false;

    /// <summary>
    /// Turns the bullet 180 degrees about Y; a reverted bullet skips the player check and simply
    /// explodes on what it meets.
    /// </summary>
    public void revert()
    {
        Debug.Log("reverted");

        reverted = true;

        Vector3 e = transform.localEulerAngles;
        e.y += 180.0f;
        transform.localRotation = Quaternion.Euler(e);
    }

    public void set_launcher(Transform t)
    { 
        launcher = t;
    }

    // Use this for initialization
    void Start ()
    {
        _life = life;
        _radius = gameObject.GetComponent<SphereCollider>().radius;

        _gamedata = game_data.Instance();
    }
    
    // Update is called once per frame
    void Update ()
    {
        // No movement or collision while the game clock does not advance.
        if (_gamedata.life_time_delta <= 0.0f)
            return;

        Vector3 p = new Vector3(0, 0, 1) ;

        // Multiplying by a w = 0 vector gives the world forward axis, scaled by the object's
        // scale, so each frame moves speed times life_time_delta along it. With speed 10, a step
        // of 0.02 and scale 1, it moves 0.2 units.
        p = transform.localToWorldMatrix * new Vector4(0,0,1f,0) * speed * _gamedata.life_time_delta;

        Vector3 t = transform.position;
        t += p;
        transform.position = t;

        _life -= _gamedata.life_time_delta;

        if (_life <= 0.0f)
            Destroy(gameObject);

        Vector3 pos = transform.position;
        // The cast points backwards one radius along the path just travelled, so colliders the
        // bullet passed within that span are still found.
        Vector3 dir = new Vector3(0,0,-_radius); 
        dir = transform.localToWorldMatrix * new Vector4 (dir.x, dir.y, dir.z, 0);
        Ray ray = new Ray(pos, dir);

        RaycastHit[] hitArray = Physics.SphereCastAll(ray, _radius, _radius);
        foreach (RaycastHit hit in hitArray)
        {
            if (hit.collider.transform != transform && hit.collider.transform != launcher && (launcher == null || hit.collider.transform != launcher.transform.parent))
            {
                bool destroy = false;

                if (!reverted)
                {
                    player pl = hit.collider.gameObject.GetComponent<player>();

                    if (pl != null)
                    {
                        Vector3 diff = transform.position - pl.transform.position;
                        // Turns the offset from the player into a yaw in degrees and then reverses
                        // it, giving the incoming direction. A bullet straight ahead of an
                        // unrotated player, diff (0, 0, 1), gives -90 + 90 + 180 = 180. hitme
                        // receives this value relative to the player's own yaw.
                        float angle = -Mathf.Atan2(diff.z, diff.x) * Mathf.Rad2Deg + 90.0f + 180.0f;

                        destroy = pl.hitme(1.0f, transform, angle - pl.transform.localRotation.eulerAngles.y);
                    }
                }

                if (destroy)
                    break;

                if (destroy == false)
                { 
                    if (prefab_explode != null)
                    {
                        Transform i = Instantiate(prefab_explode, new Vector3(0, 0, 0), Quaternion.identity) as Transform;
                        i.SetParent(transform.parent);
                        i.position = transform.position;
                        i.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                    }
                }

                if (destroy == false)
                    Destroy(gameObject);
                // One explosion: the bullet is spent on its first hit.
                break;
            }
        }
    }
}
