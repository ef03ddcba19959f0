/*
 * Holds per-enemy tuning values set in the Unity inspector: the kind of enemy, its life and group,
 * respawn and death timing, the prefabs it spawns, walk, chase, attack and fire settings, child
 * spawning, and occlusion and respawn flags. Start and Update are empty, so these fields do
 * nothing unless other code reads them.
 */
using UnityEngine;

public class enemy_info : MonoBehaviour  
{
 	/// <summary>
 	/// none is also the default for type, so an instance left unset in the inspector reports no
 	/// enemy kind.
 	/// </summary>
 	public enum EnemyType {none,
					plant,
					spider,
					croc,
					lizard,
					tentacle,
					ghost,
					cactus_a,
					cactus_b,
					mouse,
					bat,
					armour,
					bobo,
					ghost_walk,
					hide,
					spider_child};
	public EnemyType type = EnemyType.none;
	public float life;
	
	public _group group;

	public float respawn_time = 5.0f;
	public float killed_stay_time = 1.0f;

	public Transform prefab_death;
	public Transform prefab_bullet = null;
	
	public float walk_speed = 1.0f;
	public float rot_damping = 0.125f;
   
	public float walk_range = 10.0f;
	public float chase_speed = 1.5f;
	public float chase_range = 5.0f;
	public float hit_push_back = 1.5f;
	public float plr_push_back_force = 1.5f;
	public float attack_rate = 0.5f;
	public float attack_distance = 4.0f;
 	public float attack_angle_range = 30.0f;
 	public float attack_exit_distance = 8.0f;
 	public float attack_damage = 1.0f;
 	public float fire_rate;
 	public float fire_damage;
 	public float fire_max_range;
	public int hits_before_hide = 0; //0 disable
	
	public int generate_childs = 0;
	public float child_generation_rate;
	public int child_prefab_idx;
	
	public bool follow_player = false;
	public bool check_occlusion = false;
	public float occlusion_radius = 0.5f;
 	public float occlusion_y_offset = 0.5f;
 	public bool warnable = false;
	public bool respawning_ignore_neighbours = false;

	
 	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
 	{
	}
}
