using UnityEngine;

/// <summary>
/// Stair object driven by the super_class state machine. Like a door it leads to its linked stair
/// or door, or through external_link to another island, but it has nothing to open.
/// </summary>
public class stair : super_class
{
	[Space(32)]
	[Header ("Stair parameters")]

	public Transform linked_stair;

	public _links external_link;

	public _jumps jump;

	public _keys release_key_on_entering;

	// A real stair sounds as a climb, otherwise as a door.
	public bool real_stair = true;
	// Used only when the player faces it.
	public bool must_look = false;

	/// <summary>
	/// Point one unit in front of the stair along its local forward axis and slightly above the
	/// floor, in world space.
	/// </summary>
	public Vector3 get_spawn_point() {

		Vector3 v = new Vector3(0.0f, 0.03f, 1.0f);

		Matrix4x4 MI;
		MI = new Matrix4x4();
		MI.SetTRS (transform.position, transform.rotation, new Vector3(1.0f, 1.0f, 1.0f));
		v = MI.MultiplyPoint (v);

		return v;
	}

	public override void initialize(bool soft = false) {

		if (!initialized) {
			initialized = true;
			instantiate ();
		}

		post_initialize(soft);
	}

	void Update () {

		if (animsbank != null) {
			animsbank.update();
		}
		_state_machine.update(Time.deltaTime);

		_update();
	}

}
