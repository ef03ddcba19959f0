using UnityEngine;

/// <summary>
/// The game's inspector data: islands, items, the prefab banks that super_class.prefab_idx
/// indexes, the starting keys and collectibles, player and enemy tuning, effects and sounds.
/// </summary>
public class game_parameters : MonoBehaviour {

	public Transform[] islands;
	public item[] items;
	public Material[] map_materials;

	// Indexed by (int)_hint_type - 1.
	public Sprite[] hint_icons;
	public string[] hint_texts;

	[Header("Prefab banks")]
	public Transform[] zones;
	public Transform[] braziers;
	public Transform[] objects;
	public Transform[] doors;
	public Transform[] stairs;
	public Transform[] chests;
	public Transform[] npcs;
	public Transform[] infos;
	public Transform[] efxs;
	public Transform[] moveables;
	public Transform[] levers;
	public Transform[] brushes;
	public Transform[] containeds;
	public Transform[] carryables;
	public Transform[] enemies;
	public Transform[] switches;

	[Header("New game")]
	public _keys[] initial_keys_owned;
	public collectible[] initial_collectibles;

	[Header("Player and enemies")]
	// xyz the throw speed, w the gravity.
	public Vector4 launch_force;
	public Vector4 launch_bomb_force;
	public float player_speed;
	public float player_gravity;
	public float player_impact_time;
	public float enemy_impact_time;
	public float player_start_fall_meters;
	public float player_diefade_fall_meters;
	public float player_die_fall_meters;
	public Color enemy_hit_color;
	public Color plr_hit_color;
	public Texture dark_with_lamp;
	public Texture dark_without_lamp;
	public Transform hit_prefab;
	public Transform hit_fail_prefab;

	[Header("Sounds")]
	public AudioClip snd_hit;
	public AudioClip snd_hit_fail;
	public AudioClip snd_hit_sword;
	public AudioClip snd_open_door;
	public AudioClip snd_close_door;
	public AudioClip snd_climb_stair;
	public AudioClip snd_special_event;
	public AudioClip snd_tada;
	public AudioClip step_peat;
	public AudioClip step_grass;
	public AudioClip step_water;
	public AudioClip step_wood;
	public AudioClip step_metal;
	public AudioClip step_ice;
	public AudioClip step_stone;
	public AudioClip step_sand;

	/// <summary>
	/// The footstep set is named in the material's name, e.g. "grass_01" is grass; a name that
	/// names none is unknown.
	/// </summary>
	public material_type get_material_type(Material m) {
		string n = m.name.ToLower();
		foreach (material_type t in System.Enum.GetValues(typeof(material_type))) {
			if (t != material_type.unknown && n.Contains(t.ToString()))
				return t;
		}
		return material_type.unknown;
	}
}
