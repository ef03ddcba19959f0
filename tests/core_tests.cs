/*
 * Checks three basics outside the scenes. A naps_save slot flushed to the file named by
 * PLAYERPREFS reads back in a new naps_save after Engine.reset. state_machine calls the enter,
 * update and exit delegates in the order states change. The JSON helpers round-trip a Hashtable
 * holding an ArrayList.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// The scripts' own plumbing that every job rests on: saves, the state machine, JSON.
public class core_tests
{
	[Fact]
	public void save_slot_flushed_to_prefs_reads_back_in_a_new_run()
	{
		string prefs = Path.GetTempFileName();
		System.Environment.SetEnvironmentVariable("PLAYERPREFS", prefs);
		// The variable is set before Engine.reset, the same order game_data_tests.reset uses, so
		// the fresh engine starts on this test's temporary file.
		Engine.reset();
		naps_save save = new naps_save();
		save.set_current_slot(1);
		save.SetInt("lives", 7);
		save.SetFloat("SV", 12.5f);
		save.SetString("ref", "isle>>room>>door");
		Assert.True(save.get_need_save());
		save.flush();
		Assert.False(save.get_need_save());

		// A second reset and a new naps_save read the slot as a new run would, so the values must
		// come from the flushed file.
		Engine.reset();
		naps_save again = new naps_save();
		Assert.Equal(7, again.GetInt("lives", 1));
		Assert.Equal(12.5f, again.GetFloat("SV", 1));
		Assert.Equal("isle>>room>>door", again.GetString("ref", 1));
		// Other slots and missing keys read as 0 or empty.
		Assert.Equal(0, again.GetInt("lives", 0));
		Assert.Equal(0, again.GetInt("missing", 1));
		Assert.Equal(0.0f, again.GetFloat("missing", 1));
		Assert.Equal(string.Empty, again.GetString("missing", 1));
		File.Delete(prefs);
	}

	[Fact]
	public void state_machine_enters_updates_and_exits_in_order()
	{
		List<string> log = new List<string>();
		state_machine sm = new state_machine();
		sm.init(1, 4);
		sm.set_state(1, () => log.Add("enter1"), () => log.Add("update1"), () => log.Add("exit1"));
		sm.set_state(2, () => log.Add("enter2"), () => log.Add("update2"), () => log.Add("exit2"));
		sm.set_state(3, null, () => log.Add("update3"), () => log.Add("exit3"));

		sm.update(0.1f);
		sm.change_state(2);
		sm.update(0.1f);
		// Re-entering the current state runs neither exit nor enter.
		sm.change_state(2);
		// A state without an enter delegate is not entered.
		sm.change_state(3);
		sm.update(0.1f);

		// Trace: update1 on the first tick, then exit1 and enter2 on the change, then update2. The
		// repeated change to 2 adds nothing. The change to 3 runs exit2 but has no enter, and the
		// state stays 2. So the last tick runs update2 again.
		Assert.Equal(new[] { "enter1", "update1", "exit1", "enter2", "update2", "exit2", "update2" }, log);
		Assert.Equal(2, sm.get_state());
	}

	[Fact]
	public void json_round_trips_a_hashtable_with_a_nested_array()
	{
		Hashtable table = new Hashtable();
		table["name"] = "isle";
		table["rooms"] = new ArrayList { 1.0, "two", true };
		string json = table.toJson();

		Hashtable back = json.hashtableFromJson();
		Assert.Equal("isle", back["name"]);
		ArrayList rooms = (ArrayList)back["rooms"];
		Assert.Equal(new object[] { 1.0, "two", true }, rooms.ToArray());
		// A JSON array is not an object, so hashtableFromJson gives null while arrayListFromJson
		// reads its two items.
		Assert.Null("[1,2]".hashtableFromJson());
		Assert.Equal(2, "[1,2]".arrayListFromJson().Count);
	}
}
