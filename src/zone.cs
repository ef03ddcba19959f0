/*
 * Defines a zone component with a ZoneType, an optional release key, camera settings and a weight;
 * digging it hands out its contained collectible and sets its key once, until initialize re-arms
 * it.
 */
using UnityEngine;








public class zone : super_class
{
	[Header("Zone parameters"), Space(32)]

	public ZoneType type;

	public _keys release_key;

	public camera_setup camera_settings;

	public float weight = .5f;

	private float no_dig_time;

	private Vector3 last_dig;

    private bool	released;

    /// <summary>
    /// Also returns true when both k and release_key are none.
    /// </summary>
    public override bool _references_key(_keys k)
	{
		if (release_key == k)
			return true;

		return false;
	}

    public override void initialize(bool soft = false)
	{
		if (!initialized)
		{
			initialized = true;

			instantiate ();
        }

        post_initialize (false);

        released = false;
    }

    void Start()
	{
        no_dig_time = 0;
	}

    public void dig(Vector3 p)
	{
		// Acts on the first dig only: released blocks repeats until initialize clears it, and
		// get_done blocks zones already marked done.
		if (!get_done() && !released)
        {
			if (contains != ItemType.None)
            {
                _explorer.release_collectible (contains, p);
            }

            if (release_key != _keys.none)
            {
                _explorer.set_key (release_key, true);
            }

            if (memorize)
                done();

            released = true;
        }
    }

    void Update()
	{
        _state_machine.update(Time.deltaTime);

        _update();

		if (no_dig_time > 0)
			no_dig_time -= Time.deltaTime;
	}


    void OnEnable()
    {
    }

    void OnDisable()
    {
    }

}
