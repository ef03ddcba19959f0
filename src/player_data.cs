using UnityEngine;

/// <summary>
/// The player's data: collectible counts, equipment, lives, tutorial and card masks, the last
/// door or stair entered and the key flags. Each part is saved under its own keys of the current
/// naps_save slot; the key flags and the counts are packed in one string each, as a slot holds at
/// most 512 keys of a kind.
/// </summary>
public class player_data {

	public short[] collectibles_count;	// Indexed by (int)ItemType.
	public int current_item;			// (int)ItemType
	public int current_weapon;
	public int current_shield;
	public int current_armour;
	public int current_character;
	public int lives = 3;
	public int lives_max = 3;			// At most 10.
	public short tutorial_mask;			// 1 action, 2 item, 4 menu, 256 lever.
	public int cards_given_mask;		// 1 << card
	public string reference = string.Empty;	// "island>>room>>door"

	// Indexed by (int)_keys.
	public bool[] keys;

	public player_data() {
		collectibles_count = new short[(int)ItemType.Max];
		keys = new bool[(int)_keys.max];
	}

	/// <summary>
	/// Nothing in the game records a purchase, so nothing reads as bought.
	/// </summary>
	public bool check_bought(int sku_id) {
		return false;
	}

	public void load(naps_save s) {
		lives = s.GetInt("plr_lives");
		lives_max = s.GetInt("plr_lives_max");
		current_item = s.GetInt("plr_item");
		current_weapon = s.GetInt("plr_weapon");
		current_shield = s.GetInt("plr_shield");
		current_armour = s.GetInt("plr_armour");
		current_character = s.GetInt("plr_character");
		tutorial_mask = (short)s.GetInt("plr_tutorial");
		cards_given_mask = s.GetInt("plr_cards");
		reference = s.GetString("plr_ref");

		string k = s.GetString("plr_keys");
		for (int i = 0; i < keys.Length; i++)
			keys[i] = i < k.Length && k[i] == '1';

		string[] c = s.GetString("plr_clt").Split(',');
		for (int i = 0; i < collectibles_count.Length; i++)
			collectibles_count[i] = i < c.Length && c[i].Length > 0 ? short.Parse(c[i]) : (short)0;
	}

	public void save(naps_save s) {
		save_basic(s);
		save_navigation(s);
		save_collectibles(s);
		char[] k = new char[keys.Length];
		for (int i = 0; i < k.Length; i++)
			k[i] = keys[i] ? '1' : '0';
		s.SetString("plr_keys", new string(k));
	}

	public void save_basic(naps_save s) {
		s.SetInt("plr_lives", lives);
		s.SetInt("plr_lives_max", lives_max);
		s.SetInt("plr_item", current_item);
		s.SetInt("plr_weapon", current_weapon);
		s.SetInt("plr_shield", current_shield);
		s.SetInt("plr_armour", current_armour);
		s.SetInt("plr_character", current_character);
		s.SetInt("plr_tutorial", tutorial_mask);
		s.SetInt("plr_cards", cards_given_mask);
	}

	public void save_navigation(naps_save s) {
		s.SetString("plr_ref", reference);
	}

	/// <summary>
	/// Writes this one key's flag; the others stay as the slot holds them.
	/// </summary>
	public void save_key(naps_save s, int key) {
		char[] k = s.GetString("plr_keys").PadRight(keys.Length, '0').ToCharArray();
		k[key] = keys[key] ? '1' : '0';
		s.SetString("plr_keys", new string(k));
	}

	public void save_collectibles(naps_save s) {
		s.SetString("plr_clt", string.Join(",", collectibles_count));
	}

	/// <summary>
	/// Writes this one count; the others stay as the slot holds them, or are all written when it
	/// holds none.
	/// </summary>
	public void save_collectible(naps_save s, int type) {
		string[] c = s.GetString("plr_clt").Split(',');
		if (c.Length != collectibles_count.Length) {
			save_collectibles(s);
			return;
		}
		c[type] = collectibles_count[type].ToString();
		s.SetString("plr_clt", string.Join(",", c));
	}
}
