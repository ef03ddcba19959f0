/*
 * Holds per-object settings, editable in the Unity Inspector: a behaviour type, ranges, speeds,
 * timings, a bullet prefab and hit flags; Start and Update are empty, so the class itself acts on
 * none of them.
 */
using UnityEngine;

public class object_info : MonoBehaviour
{
	public enum ObjectType
	{
		none = 0,
		pole_spinning = 1,
		falling_ground = 2,
		proximity = 3,
		proximity_path = 4,
		suicide = 5,
		automatic_arc = 6,
		interact = 7,
		onkey = 8,
		platform = 9
	}

	/// <summary>
	/// Defaults to none, the enum's zero value, unless assigned.
	/// </summary>
	public ObjectType type;
	public float activation_range;
	public float attack_speed 		= 1.0f;
	public float rotation_speed 	= 15.0f;
	public float follow_damp 		= 0.25f;
	public float activation_angle 	= 30.0f;
	public float shoot_time			= 2.0f;
	public float time_active;
	public float time_passive;
	public Transform bullet_prefab;
	public bool hit_player 					= true;
	public bool hit_player_bottom_platform 	= true;
	public bool bombable;
	public bool brazier_ignore_for_lighting;

	public object_info()
	{}
	
	void Start ()
	{
	}

	void Update ()
	{
	}
}
