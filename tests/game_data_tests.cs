/*
 * Tests game_data and the save pieces it holds outside the scenes, except the first-start test,
 * which runs the host for a few frames. reset points PLAYERPREFS at a given file, resets the
 * engine and clears game_data's private static instance by reflection, and fresh then calls
 * game_data.Instance() on that file. Tests write through naps_save, plr_data, island_info or room,
 * then flush or reset and read back as a new run would. The assembly attribute keeps tests
 * sequential, since they share static engine and game_data state.
 */
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// The engine stand-in is static: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The game's shared data: save slots on first start, the player's and islands' saved data, the
// texts, and the rooms' key checks.
public class game_data_tests
{
	// A fresh player on its own prefs file, with no game_data left from another run.
	internal static void reset(string prefs)
	{
		System.Environment.SetEnvironmentVariable("PLAYERPREFS", prefs);
		Engine.reset();
		typeof(game_data).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
	}

	static game_data fresh(string prefs)
	{
		reset(prefs);
		return game_data.Instance();
	}

	[Fact]
	public void first_start_fills_the_slots_and_a_second_start_leaves_them()
	{
		string prefs = Path.GetTempFileName();
		// The temporary file is deleted at once so the host boots with no preferences at all.
		File.Delete(prefs);
		reset(prefs);
		Program.run(new StringReader("frames 10"), new StringWriter());

		naps_save save = new naps_save();
		// Slots run from 0 through SLOT_CURRENT_NEW inclusive; after the first start each holds 3
		// of 3 lives and an empty reference.
		for (int slot = 0; slot <= game_data.SLOT_CURRENT_NEW; slot++)
		{
			Assert.Equal(3, save.GetInt("plr_lives", slot));
			Assert.Equal(3, save.GetInt("plr_lives_max", slot));
			Assert.Equal(string.Empty, save.GetString("plr_ref", slot));
		}
		save.set_current_slot(1);
		save.SetInt("plr_lives_max", 7);
		save.flush();

		reset(prefs);
		Program.run(new StringReader("frames 10"), new StringWriter());
		// The second start sets first_boot to 1, and slot 1 still holds the 7 written before it,
		// so the defaults were not written over the saved slot.
		Assert.Equal(1, game_data.Instance().first_boot);
		Engine.reset();
		Assert.Equal(7, new naps_save().GetInt("plr_lives_max", 1));
		File.Delete(prefs);
	}

	[Fact]
	public void player_data_saved_in_a_slot_loads_back_in_a_new_run()
	{
		string prefs = Path.GetTempFileName();
		game_data gd = fresh(prefs);
		naps_save save = gd.get_save_wrapper();
		save.set_current_slot(2);
		gd.plr_data.lives = 4;
		gd.plr_data.lives_max = 6;
		gd.plr_data.collectibles_count[(int)ItemType.Coins] = 42;
		gd.plr_data.current_item = (int)ItemType.Itm_Bow;
		gd.plr_data.reference = "isola_a>>room_a>>door_ab";
		// dungeon_3 is set before plr_data.save, so it is saved along with the rest of the player.
		gd.set_key((int)_keys.dungeon_3, true);
		gd.plr_data.save(save);
		// One key saved on its own leaves the others as saved: the room key set meanwhile stays out.
		gd.set_key((int)_keys.room_1, true);
		gd.set_key((int)_keys.boss_2, true);
		gd.plr_data.save_key(save, (int)_keys.boss_2);
		save.flush();

		game_data again = fresh(prefs);
		again.get_save_wrapper().set_current_slot(2);
		again.plr_data.load(again.get_save_wrapper());
		Assert.Equal(4, again.plr_data.lives);
		Assert.Equal(6, again.plr_data.lives_max);
		Assert.Equal(42, again.plr_data.collectibles_count[(int)ItemType.Coins]);
		Assert.Equal((int)ItemType.Itm_Bow, again.plr_data.current_item);
		Assert.Equal("isola_a>>room_a>>door_ab", again.plr_data.reference);
		Assert.True(again.key_is_on((int)_keys.dungeon_3));
		Assert.True(again.key_is_on((int)_keys.boss_2));
		Assert.False(again.key_is_on((int)_keys.room_1));
		Assert.False(again.key_is_on((int)_keys.dungeon_4));
		File.Delete(prefs);
	}

	[Fact]
	public void island_info_is_saved_under_its_island()
	{
		game_data gd = fresh(Path.GetTempFileName());
		naps_save save = gd.get_save_wrapper();
		island_info a = new island_info();
		a.dungeon_keys = 2;
		a.visit_room(3);
		a.save(save, "isola_a");

		island_info b = new island_info();
		// No entries are saved under isola_b, so b keeps zero keys and no visited rooms.
		b.load(save, "isola_b", b);
		Assert.Equal(0, b.dungeon_keys);
		Assert.False(b.get_visited_room(3));

		// The same object loaded under isola_a gets 2 dungeon keys and room 3 visited, while room
		// 0 stays unvisited.
		b.load(save, "isola_a", b);
		Assert.Equal(2, b.dungeon_keys);
		Assert.True(b.get_visited_room(3));
		Assert.False(b.get_visited_room(0));
	}

	[Fact]
	public void texts_come_from_the_strings_data_and_a_missing_key_has_no_text()
	{
		game_data gd = fresh(Path.GetTempFileName());
		Assert.Equal("New game", gd.get_string("str_newgame"));
		Assert.NotEqual("no text", gd.get_string("str_question_a"));
		// str_question_g and a null dialog both come back as the fixed text no text.
		Assert.Equal("no text", gd.get_string("str_question_g"));
		Assert.Equal("no text", gd.get_dialog(null));
	}

	[Fact]
	public void room_check_shows_an_object_once_its_key_is_set()
	{
		game_data gd = fresh(Path.GetTempFileName());
		GameObject po = new GameObject("parameters");
		game_selector sel = po.AddComponent<game_selector>();
		sel._parameters = po.AddComponent<parameters>();
		sel._game_parameters = po.AddComponent<game_parameters>();
		// The objects the room reaches through gd._game are built by hand: a game_selector with
		// parameters, and game parameters holding one efx prefab.
		sel._game_parameters.efxs = new Transform[] { Engine.make_prefab(new GameObject("efx")).transform };
		gd._game = new GameObject("game").AddComponent<game>();
		gd._game._game = sel;

		// The hierarchy explorer, isola_a, room_a, gate gives the gate its id
		// isola_a>>room_a>>gate.
		GameObject eo = new GameObject("explorer");
		eo.AddComponent<explorer>();
		GameObject io = new GameObject("isola_a");
		io.transform.SetParent(eo.transform);
		GameObject ro = new GameObject("room_a");
		ro.transform.SetParent(io.transform);
		room r = ro.AddComponent<room>();
		GameObject fo = new GameObject("gate");
		fo.transform.SetParent(ro.transform);
		efx gate = fo.AddComponent<efx>();
		gate.Activation = new super_class.act_behaviour();
		gate.Activation.behaviour = super_class.ActivationType.Appear;
		gate.Activation.key_activators = new super_class.key_behaviour[] { new super_class.key_behaviour() };
		gate.Activation.key_activators[0].key = _keys.dungeon_1;

		// The room gets its ids, its explorer, initialize and on, in that order, before check is
		// called.
		r.init_unique_ids();
		r.set_explorer(eo.transform);
		r.initialize(false);
		r.on();
		Assert.Equal("isola_a>>room_a>>gate", gate.get_name_id());
		// With dungeon_1 unset, the Appear activation keeps the gate hidden and check returns
		// false; once the key is set, check returns true and the gate becomes active.
		Assert.False(r.check(true));
		Assert.False(fo.activeSelf);

		gd.set_key((int)_keys.dungeon_1, true);
		Assert.True(r.check(true));
		Assert.True(fo.activeSelf);
	}
}
