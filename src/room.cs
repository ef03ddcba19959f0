using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A room of an island. Its doors, stairs and objects are its own direct children, gathered by
/// init_unique_ids; the room initializes them, switches them on and off, freezes them, checks
/// their keys and answers what the player hits or uses.
/// </summary>
public class room : MonoBehaviour {

	public int floor;
	public camera_setup camera = new camera_setup();
	public Transform respawn_door_stair;

	public AudioClip music;
	public AudioClip music_night;
	public float music_volume = 1;
	public Light dirlight;
	public Light dirlight_night;
	public bool use_ambient_color;
	public Color ambient_color;
	public Color ambient_color_night;
	public bool fog;
	public Color fogColor;
	public Color fogColor_night;
	public float fogStartDistance;
	public float fogEndDistance;

	public bool always_reset_local_killings;

	int id;
	int island_id;
	bool external;
	explorer _explorer;

	List<_keys> keys_changed = new List<_keys>();

	super_class[] objects = new super_class[0];
	door[] doors = new door[0];
	stair[] stairs = new stair[0];
	chasing_enemy[] enemies = new chasing_enemy[0];
	brazier[] braziers = new brazier[0];
	lever[] levers = new lever[0];
	npc[] npcs = new npc[0];
	carryable[] carryables = new carryable[0];
	moveable_block[] moveables = new moveable_block[0];
	brush[] brushes = new brush[0];
	chest[] chests = new chest[0];
	dungeon_object[] dungeon_objects = new dungeon_object[0];

	public void set_id(int i) { id = i; }
	public int get_id() { return id; }
	public void set_island_id(int i) { island_id = i; }
	public int get_island_id() { return island_id; }

	// An external room is one switched on from elsewhere to follow the explorer's pending key.
	public void set_external(bool e) { external = e; }

	/// <summary>
	/// Gathers the objects and numbers them: doors and stairs each from 0 in child order, as island
	/// links and jumps count them, and every object gets the name "island>>room>>object".
	/// </summary>
	public void init_unique_ids() {
		List<super_class> objs = new List<super_class>();
		int n_door = 0;
		int n_stair = 0;
		int n_obj = 0;

		foreach (Transform t in transform) {
			super_class o = t.gameObject.GetComponent<super_class>();
			if (o == null)
				continue;

			if (o is door)
				o.set_id(n_door++);
			else if (o is stair)
				o.set_id(n_stair++);
			else
				o.set_id(n_obj++);
			o.set_id(transform.parent.gameObject.name + ">>" + gameObject.name + ">>" + t.gameObject.name);
			objs.Add(o);
		}

		objects = objs.ToArray();
		doors = kind<door>();
		stairs = kind<stair>();
		enemies = kind<chasing_enemy>();
		braziers = kind<brazier>();
		levers = kind<lever>();
		npcs = kind<npc>();
		carryables = kind<carryable>();
		moveables = kind<moveable_block>();
		brushes = kind<brush>();
		chests = kind<chest>();
		dungeon_objects = kind<dungeon_object>();
	}

	T[] kind<T>() where T : super_class {
		List<T> l = new List<T>();
		for (int i = 0; i < objects.Length; i++)
			if (objects[i] is T)
				l.Add((T)objects[i]);
		return l.ToArray();
	}

	public void set_explorer(Transform e) {
		_explorer = e.gameObject.GetComponent<explorer>();
		for (int i = 0; i < objects.Length; i++)
			objects[i].set_explorer(_explorer);
	}

	public void initialize(bool soft) {
		for (int i = 0; i < objects.Length; i++)
			objects[i]._initialize(soft);
	}

	public void on() {
		for (int i = 0; i < objects.Length; i++)
			objects[i].room_on(false);
	}

	public void off() {
		for (int i = 0; i < objects.Length; i++)
			objects[i].off();
		external = false;
	}

	// While frozen, or in a dialog, the objects' animations hold still unless dont_freeze_me.
	public void freeze() { set_animation_speed(0.0f); }
	public void unfreeze() { set_animation_speed(1.0f); }
	public void start_dialog() { set_animation_speed(0.0f); }
	public void end_dialog() { set_animation_speed(1.0f); }

	void set_animation_speed(float s) {
		for (int i = 0; i < objects.Length; i++) {
			if (objects[i]._instance == null || objects[i].Activation.dont_freeze_me)
				continue;
			Animation a = objects[i]._instance.gameObject.GetComponent<Animation>();
			if (a != null)
				foreach (AnimationState st in a)
					st.speed = s;
		}
	}

	/// <summary>
	/// Drops, bombs and bullets left in the room go with it.
	/// </summary>
	public void clean() {
		foreach (Transform t in transform) {
			if (t.gameObject.GetComponent<item>() != null || t.gameObject.GetComponent<bomb>() != null || t.gameObject.GetComponent<bullet>() != null)
				Destroy(t.gameObject);
		}
	}

	public void reset_killings() {
		for (int i = 0; i < objects.Length; i++)
			objects[i].killed_locally = false;
	}

	/// <summary>
	/// Runs the key check of every object waiting for a key changed since the last check (for an
	/// external room, the explorer's pending key); on entering, every key-driven object takes the
	/// state the keys give it now. True when an object changed. A changed object with look_at_me
	/// holds the camera for look_at_me_time.
	/// </summary>
	public bool check(bool entering) {
		List<_keys> keys = new List<_keys>(keys_changed);
		if (external)
			keys.Add(_explorer.get_check_key());
		keys_changed.Clear();

		bool changed = false;
		super_class look = null;
		for (int i = 0; i < objects.Length; i++) {
			super_class o = objects[i];
			bool checked_key = false;
			for (int k = 0; k < keys.Count; k++) {
				if (!waits_for(o, keys[k]))
					continue;
				checked_key = true;
				if (o.check_activators(keys[k], entering)) {
					changed = true;
					if (o.Activation.look_at_me)
						look = o;
				}
			}
			if (entering && !checked_key && (o.Activation.behaviour != super_class.ActivationType.None || o.Activation.disappear_on_key != _keys.none)) {
				if (o.check_activators(_keys.none, true))
					changed = true;
			}
		}

		if (look != null && !entering && !external) {
			_explorer.get_camera().focus_on_target(look.transform, 0.125f, false);
			_explorer.freeze(look.Activation.look_at_me_time);
		}
		return changed;
	}

	bool waits_for(super_class o, _keys k) {
		if (k == _keys.none)
			return false;
		if (o.Activation.disappear_on_key == k)
			return true;
		if (o.Activation.key_activators != null)
			for (int i = 0; i < o.Activation.key_activators.Length; i++)
				if (o.Activation.key_activators[i] != null && o.Activation.key_activators[i].key == k)
					return true;
		return false;
	}

	// True when an object of the room acts on the key.
	public bool has_key(_keys k) {
		for (int i = 0; i < objects.Length; i++)
			if (waits_for(objects[i], k))
				return true;
		return false;
	}

	// True when an object of the room refers to the key in any way.
	public bool references_key(_keys k) {
		for (int i = 0; i < objects.Length; i++)
			if (objects[i].references_key(k))
				return true;
		return false;
	}

	public void add_to_keys_changed_list(_keys k) {
		if (!keys_changed.Contains(k))
			keys_changed.Add(k);
	}

	public void clear_keys_changed_list() {
		keys_changed.Clear();
	}

	public player get_player() { return _explorer.get_player(); }
	public super_class[] get_objects() { return objects; }
	public chasing_enemy[] get_enemies() { return enemies; }
	public brazier[] get_braziers() { return braziers; }
	public lever[] get_levers() { return levers; }
	public door[] get_doors() { return doors; }
	public stair[] get_stairs() { return stairs; }
	public npc[] get_npcs() { return npcs; }
	public carryable[] get_carriables() { return carryables; }
	public moveable_block[] get_moveables() { return moveables; }

	public naps_path get_perimeter() {
		Transform p = transform.FindChild("perimeter");
		if (p == null)
			return null;
		return p.gameObject.GetComponent<naps_path>();
	}

	// The nearest brush standing within radius of p.
	public brush hit_brush(Vector3 p, float radius) {
		return nearest(brushes, p, radius);
	}

	// The nearest chest standing within radius of p.
	public chest hit_chest(Vector3 p, float radius) {
		return nearest(chests, p, radius);
	}

	T nearest<T>(T[] l, Vector3 p, float radius) where T : super_class {
		T best = null;
		float best_d = radius;
		for (int i = 0; i < l.Length; i++) {
			if (!l[i].gameObject.activeSelf || l[i]._instance == null)
				continue;
			float d = Vector3.Distance(p, l[i]._instance.position);
			if (d <= best_d) {
				best = l[i];
				best_d = d;
			}
		}
		return best;
	}

	/// <summary>
	/// The nearest standing object of the interact type whose activation range holds p; a range of
	/// 0 or less reaches any distance, as in dungeon_object.interact.
	/// </summary>
	public dungeon_object interact_dungeon_object(Vector3 p) {
		dungeon_object best = null;
		float best_d = float.MaxValue;
		for (int i = 0; i < dungeon_objects.Length; i++) {
			dungeon_object o = dungeon_objects[i];
			if (!o.gameObject.activeSelf || o._instance == null || o.get_obj_info() == null)
				continue;
			if (o.get_type() != object_info.ObjectType.interact)
				continue;
			float d = Vector3.Distance(p, o._instance.position);
			float range = o.get_obj_info().activation_range;
			if ((range <= 0.0f || d < range) && d < best_d) {
				best = o;
				best_d = d;
			}
		}
		return best;
	}

	public void release_collectible(ItemType type, Vector3 p, super_class uid = null, bool autocollect = false) {
		if (_explorer != null)
			_explorer.release_collectible(type, p, uid, autocollect);
	}
}
