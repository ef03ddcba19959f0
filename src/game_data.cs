using UnityEngine;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// The running game's shared state, made on first use: the save slots and the player's data, the
/// links to game, explorer, island and parameters, time, fade, dialog and equipment state, the key
/// flags, the music and the texts.
/// </summary>
public class game_data {

	public const int SLOT_CURRENT_NEW = 3;			// naps_save slot "EMPTY", the new game template.
	public const string ST_TIME = "SV";				// Play time of a slot.
	public const string ST_SLOT_CURSONG = "SN";		// Title of the slot's current island.

	private static game_data instance;

	naps_save save_wrapper;
	public player_data plr_data;
	public int first_boot;
	public float play_time_in_seconds;

	public game _game;
	public explorer _explorer;
	public island _island;
	public int current_room;
	public game_parameters game_params;
	public Material[] map_materials;	// [0] unvisited, [1] visited, [2] current room.

	public float life_time_delta;		// Gameplay time step, 0 while frozen.
	public float game_time_delta;
	public float drag_time;

	public float fade_white;
	public bool fade_block;
	public int fade_idx;
	public float ar_alpha;

	public bool wear_shield;
	public bool wear_weapon;

	public string[] dialog_sentences = new string[0];
	public int current_sentence;
	public int current_letter;
	public bool sentence_over;
	public float time_speech;
	public bool dialog_is_question;
	public bool dialog_is_autoquestion;
	public bool dialog_fast;
	public bool book_end_game;
	public npc dialog_npc;
	public dungeon_object dialog_dobj;
	public door dialog_door;
	public info dialog_info;
	public item dialog_item;
	public Transform dialog_item_giver;
	public GameObject dummy_dialog_target;

	// Channel 0 plays the menus' music, channel 1 the islands'.
	AudioSource[] music;
	int music_channel = -1;

	Dictionary<string, string> texts;

	public static game_data Instance() {
		if (instance == null)
			instance = new game_data();
		return instance;
	}

	game_data() {
		save_wrapper = new naps_save();
		plr_data = new player_data();
		// 0 on the very first run only; the mark reaches the prefs file with the first flush.
		first_boot = PlayerPrefs.GetInt("first_boot");
		PlayerPrefs.SetInt("first_boot", 1);
	}

	public naps_save get_save_wrapper() {
		return save_wrapper;
	}

	// Set by game.exit_questions.
	public int questions_done {
		get { return PlayerPrefs.GetInt("qst"); }
	}

	public void set_key(int key, bool on) {
		plr_data.keys[key] = on;
	}

	public bool key_is_on(int key) {
		return plr_data.keys[key];
	}

	/// <summary>
	/// The clip keeps playing when it already plays on its channel; otherwise it starts over and
	/// the other channel stops.
	/// </summary>
	public void set_music(AudioClip clip, bool second = false) {
		AudioSource[] m = get_music();
		int c = second ? 1 : 0;
		if (c == music_channel && m[c].clip == clip)
			return;
		m[1 - c].Stop();
		m[c].clip = clip;
		m[c].loop = true;
		m[c].Play();
		music_channel = c;
	}

	public void set_music_volume(float v) {
		AudioSource[] m = get_music();
		m[0].volume = v;
		m[1].volume = v;
	}

	// The music's own object survives level loads.
	AudioSource[] get_music() {
		if (music == null || music[0] == null) {
			GameObject g = new GameObject();
			g.name = "music";
			Object.DontDestroyOnLoad(g);
			music = new AudioSource[] { g.AddComponent<AudioSource>(), g.AddComponent<AudioSource>() };
			music_channel = -1;
		}
		return music;
	}

	public string get_string(string key) {
		return get_text(key);
	}

	public string get_dialog(string key) {
		return get_text(key);
	}

	// The texts are lines of key, tab and text in strings.txt, embedded in the assembly.
	string get_text(string key) {
		if (texts == null) {
			texts = new Dictionary<string, string>();
			System.Reflection.Assembly a = typeof(game_data).Assembly;
			foreach (string r in a.GetManifestResourceNames()) {
				if (!r.EndsWith("strings.txt"))
					continue;
				using (StreamReader sr = new StreamReader(a.GetManifestResourceStream(r))) {
					string line;
					while ((line = sr.ReadLine()) != null) {
						int tab = line.IndexOf('\t');
						if (tab > 0)
							texts[line.Substring(0, tab)] = line.Substring(tab + 1);
					}
				}
			}
		}
		string s;
		if (key != null && texts.TryGetValue(key, out s))
			return s;
		return "no text";
	}
}
