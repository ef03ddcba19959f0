using UnityEngine;

/// <summary>
/// Tuning values for a non-player character; only the none type exists so far.
/// </summary>
public class npc_info : MonoBehaviour {
	
	
	public enum NpcType {none};
	public NpcType type = NpcType.none;
	public float life;
	
	public _group group;
	public AudioClip[] voices;

	public float walk_speed = 1.0f;
    public float look_range = 4.0f;
	public float rot_damping = 0.125f;
	public float walk_range = 10.0f;
	public float talk_range = 1.5f;
	public bool follow_player = false;
	
	
 	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
      
	}
}
