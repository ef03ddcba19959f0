/*
 * Keeps game values in named slots, each with separate string, int and float dictionaries that are
 * written to and read from PlayerPrefs. naps_save builds four slots, loads each one from
 * PlayerPrefs when it is constructed, and forwards each call to the slot chosen by
 * set_current_slot. The getters can instead read an explicit slot index. Setters change only
 * memory and mark the slot dirty, so nothing reaches PlayerPrefs until flush is called on that
 * slot. Each dictionary is stored as one PlayerPrefs string under the slot name plus a type
 * suffix, holding entries as key|value§.
 */
using UnityEngine;
using System.Collections.Generic;

public class naps_saves_slot {
	public string slot_name;
	int stats_strings;
	int stats_ints;
	int stats_floats;
	Dictionary<string, string> strings;
	Dictionary<string, int> ints;
	Dictionary<string, float> floats; 
	/// <summary>
	/// Every setter sets this and only flush clears it; clear and load leave it as it is.
	/// </summary>
	bool need_save = false;

	public naps_saves_slot () {
		strings = new Dictionary<string, string>();
		ints = new Dictionary<string, int>();
		floats = new Dictionary<string, float>(); 
	}

	public bool get_need_save () {
		return need_save;
	}

	/// <summary>
	/// Does nothing unless a setter ran since the last flush. Each dictionary is rebuilt in full,
	/// so a slot with ints a=3 and b=7 is stored as a|3§b|7§ (in dictionary order) under
	/// slot_name+"_ints_". PlayerPrefs.Save then follows the three writes.
	/// </summary>
	public void flush () {
		if (need_save) {
			need_save = false;
			stats_strings = 0; stats_ints = 0; stats_floats = 0;

			string save_ints = string.Empty; string save_floats = string.Empty; string save_strings = string.Empty;
			string[] all_strings = new string[512]; strings.Keys.CopyTo(all_strings,0);
			for (int q = 0; q < strings.Keys.Count; q++) { save_strings+=all_strings[q]+"|"+strings[all_strings[q]].ToString()+"§"; }
			all_strings = new string[512]; ints.Keys.CopyTo(all_strings,0);
			for (int q = 0; q < ints.Keys.Count; q++) { save_ints+=all_strings[q]+"|"+ints[all_strings[q]].ToString()+"§"; }
			all_strings = new string[512]; floats.Keys.CopyTo(all_strings,0);
			for (int q = 0; q < floats.Keys.Count; q++) { save_floats+=all_strings[q]+"|"+floats[all_strings[q]].ToString()+"§"; }

			PlayerPrefs.SetString(slot_name+"_strings_",save_strings);
			PlayerPrefs.SetString(slot_name+"_ints_",save_ints);
			PlayerPrefs.SetString(slot_name+"_floats_",save_floats);
			PlayerPrefs.Save(); 
		}
	}
	/// <summary>
	/// Empties memory only. PlayerPrefs keeps the stored data and need_save is not set, so a later
	/// flush writes nothing unless a setter runs.
	/// </summary>
	public void clear () {
		strings.Clear();
		ints.Clear();
		floats.Clear();
	}
	/// <summary>
	/// Replaces the slot's contents with what PlayerPrefs holds. A missing key reads as an empty
	/// string, which splits into one empty entry with fewer than two parts, so it is skipped and
	/// the dictionary stays empty. Only the first two parts of an entry are kept, so keys and
	/// values must not contain | or §.
	/// </summary>
	public void load () {

		string save_ints = string.Empty; string save_floats = string.Empty; string save_strings = string.Empty;

		clear();
		save_strings = PlayerPrefs.GetString(slot_name+"_strings_");
		save_ints = PlayerPrefs.GetString(slot_name+"_ints_");
		save_floats = PlayerPrefs.GetString(slot_name+"_floats_");

		string[] s = save_strings.Split('§');
		string[] i = save_ints.Split('§');
		string[] f = save_floats.Split('§');

		if (s!=null) 
		for (int pp = 0; pp < s.Length; pp++) {
			string[] new_pair = s[pp].Split('|');
			if (new_pair.Length >= 2) strings.Add(new_pair[0],new_pair[1]);
		}
		if (i!=null) 
		for (int pp = 0; pp < i.Length; pp++) {
			string[] new_pair = i[pp].Split('|');
			if (new_pair.Length >= 2) ints.Add(new_pair[0],int.Parse(new_pair[1]));
		}
		if (f!=null) 
		for (int pp = 0; pp < f.Length; pp++) {
			string[] new_pair = f[pp].Split('|');
			if (new_pair.Length >= 2) floats.Add(new_pair[0],float.Parse(new_pair[1]));
		}

	}
	public void SetInt (string key,int value) {

		if (!ints.ContainsKey(key)) 
		ints.Add(key,value);
		else ints[key] = value;

		need_save = true;
		stats_ints++;
	}
	
	public void SetFloat (string key, float value) {

		if (!floats.ContainsKey(key)) 
		floats.Add(key,value);
		else floats[key] = value;

		need_save = true;
		stats_floats++;
	}
	
	public void SetString (string key, string value) {
	
		if (!strings.ContainsKey(key)) 
		strings.Add(key,value);
		else strings[key] = value;

		need_save = true;
		stats_strings++;
	}

	public int GetInt (string key) {
		int ret = 0;
		ints.TryGetValue(key, out ret);
		return ret;
		
	}
		
	public float GetFloat (string key) {
		float ret = 0;
		floats.TryGetValue(key, out ret);
		return ret;
		
	}
	
	/// <summary>
	/// TryGetValue leaves ret null on a miss, so it is reset to keep the empty-string default,
	/// which matches the 0 returned by the int and float getters.
	/// </summary>
	public string GetString (string key) {
		
		string ret = string.Empty;
		if (!strings.TryGetValue(key, out ret)) ret = string.Empty;
		return ret;
		
	}

}

public class naps_save {
	naps_saves_slot[] slots;
	int current_slot;

	// Use this for initialization
	public naps_save () {
		slots = new naps_saves_slot[4];
		for (int i = 0; i < slots.Length; i++) { slots[i] = new naps_saves_slot(); }
		slots[0].slot_name = "SLOT_A";
		slots[1].slot_name = "SLOT_B";
		slots[2].slot_name = "SLOT_C";
		slots[3].slot_name = "EMPTY";

		for (int i = 0; i < slots.Length; i++) {
			slots[i].load();
		}
	}

	public void set_current_slot (int n) { 
		current_slot = n;
	}

	public bool get_need_save () {
		return slots[current_slot].get_need_save();
	}

	public int get_current_slot () { return current_slot; }

	public void clear () {
		slots[current_slot].clear();
	}

	public void load () {
		slots[current_slot].load();
	}

	public void flush () {
		slots[current_slot].flush();
	}

	public void SetInt (string key,int value) {
		slots[current_slot].SetInt(key,value);
	}
	public void SetFloat (string key, float value) {
		slots[current_slot].SetFloat(key,value);
	}
	public void SetString (string key, string value) {
		slots[current_slot].SetString(key,value);
	}
	/// <summary>
	/// An slt of -1, the default, reads the current slot; any other value indexes the four slots
	/// directly.
	/// </summary>
	public int GetInt (string key, int slt = -1) {
		if (slt==-1) return slots[current_slot].GetInt(key);
		return slots[slt].GetInt(key);
	}
	public float GetFloat (string key, int slt = -1) {
		if (slt==-1) return slots[current_slot].GetFloat(key);
		return slots[slt].GetFloat(key);
	}	
	public string GetString (string key, int slt = -1) {
		if (slt==-1) return slots[current_slot].GetString(key);
		return slots[slt].GetString(key);
	}
}
