using UnityEngine;

/// <summary>
/// What one island keeps per save slot: its dungeon keys and the rooms visited, saved under the
/// island's name.
/// </summary>
public class island_info {

	public int dungeon_keys;

	// One flag per room id, grown as rooms are visited.
	bool[] visited_rooms = new bool[0];

	public void visit_room(int r) {
		if (r >= visited_rooms.Length)
			System.Array.Resize(ref visited_rooms, r + 1);
		visited_rooms[r] = true;
	}

	public bool get_visited_room(int r) {
		return r < visited_rooms.Length && visited_rooms[r];
	}

	public void save(naps_save s, string island, string extra = "") {
		char[] v = new char[visited_rooms.Length];
		for (int i = 0; i < v.Length; i++)
			v[i] = visited_rooms[i] ? '1' : '0';
		s.SetInt(island + extra + "_dkeys", dungeon_keys);
		s.SetString(island + extra + "_rooms", new string(v));
	}

	/// <summary>
	/// Replaces what into holds with what the current slot holds for the island; an island never
	/// saved reads as no keys and no room visited.
	/// </summary>
	public void load(naps_save s, string island, island_info into) {
		string v = s.GetString(island + "_rooms");
		into.dungeon_keys = s.GetInt(island + "_dkeys");
		into.visited_rooms = new bool[v.Length];
		for (int i = 0; i < v.Length; i++)
			into.visited_rooms[i] = v[i] == '1';
	}
}
