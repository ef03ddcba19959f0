/*
 * Plays scripted input through the command loop and checks the text of each "show" dump for the
 * inventory pausing play, equipping by tap and saving, item descriptions, the map, tutorial hints,
 * hints over doors and the debug panels. Most tests join the shared constants into one script, run
 * it whole and read the last dump, or split the output on "state:". Tests that touch game objects
 * or the save start the game live and play commands step by step.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

// The inventory, the minimap, the tutorial hints, the hints over objects and the debug panels,
// played through the host's scenes and command loop.
public class hud_tests : game_run
{
	/// <summary>
	/// The shared path into a played game, then 50 frames before any further input.
	/// </summary>
	const string start = boot + to_slots + play_0 + "frames 50\n";
	/// <summary>
	/// Fire3 held for two frames toggles the inventory, and the 10 frames after it let the screen
	/// change before the next command.
	/// </summary>
	const string inventory = "hold Fire3 2\nframes 10\n";
	/// <summary>
	/// With the inventory closed, 90 frames of stick at (1, 0.4) and 150 frames of waiting take the
	/// player from room_a into room_b.
	/// </summary>
	const string to_room_b = "stick 1 0.4 90\nframes 150\n";

	// The game run on from a fresh start in this process, so the test can look at it between
	// commands.
	game_data live(string commands)
	{
		// The restart has to come first so that Instance() afterwards returns the game these
		// commands ran on.
		live();
		play(commands);
		return game_data.Instance();
	}

	// Commands on the live game; the last show.
	static string show(string commands)
	{
		// The appended show makes the output end in a dump, which is the one last_show picks.
		return last_show(play(commands + "show\n"));
	}

	[Fact]
	public void the_inventory_freezes_the_game_until_fire3_closes_it()
	{
		string o = run(start + inventory + "show\n" + to_room_b + "show\n" + inventory + to_room_b + "show\n");
		Assert.Contains("inventory: weapons itm_empty* itm_shield; items ;", o);
		// Index 0 is the text before the first dump and index 1 is the first dump, so index 2 is
		// the dump taken after walking with the inventory open. That dump must still say room_a.
		// Removing "\r" lets "\n" match on CRLF output.
		Assert.Contains("room room_a\n", o.Replace("\r", "").Split("state:")[2]);
		Assert.Contains("room room_b", last_show(o));
		Assert.DoesNotContain("inventory:", last_show(o));
	}

	[Fact]
	public void a_tap_equips_only_an_owned_weapon_and_saves_it()
	{
		game_data gd = live(start + inventory);
		// The start owns no sword, so its tap finds nothing to press, while the shield's tap
		// equips it and closes the inventory.
		string o = play("tap itm_sword\ntap itm_shield\nframes 10\nshow\n");
		Assert.Contains("no itm_sword on screen", o);
		Assert.Contains("item Itm_Shield, room room_a", last_show(o));
		Assert.DoesNotContain("inventory:", last_show(o));
		// The save keeps the equipped weapon under plr_item as its ItemType number.
		Assert.Equal((int)ItemType.Itm_Shield, gd.get_save_wrapper().GetInt("plr_item", 0));
	}

	[Fact]
	public void an_item_shows_its_description_until_closed()
	{
		game_data gd = live(start);
		// Collecting the key straight on the live game, with its _keys flag, puts portal_key in
		// the items row without walking anywhere.
		gd._game.collectible_collect((int)ItemType.ExtraKey_1, 1, _keys.extra_1);
		string s = show(inventory);
		Assert.Contains("items portal_key;", s);
		s = show("tap portal_key\nframes 5\n");
		Assert.Contains("description/text: <color=#000000ff>A key of old stone. It opens the </color><color=#ff0000ff>\"portal\"</color><color=#000000ff> on the island.</color>", s);
		Assert.DoesNotContain("description/text", show("tap close\nframes 5\n"));
		// Closing the description leaves the inventory open, and the empty command list only
		// dumps.
		Assert.Contains("inventory:", show(""));
	}

	[Fact]
	public void the_map_marks_the_visited_rooms_and_the_current_one_with_its_doors()
	{
		// Maps are dumped twice from the inventory, in room_a and then in room_b, and once over
		// the game after btn_map. The second btn_map tap hides the map again.
		string o = run(start + inventory + "show\n" + inventory + to_room_b + inventory + "show\n" + inventory + "tap btn_map\nframes 5\nshow\ntap btn_map\nframes 5\nshow\n");
		Assert.Contains("map: room_a current, room_b unvisited, room_c unvisited; doors undone(here) undone(here) undone(here) undone(here) undone(here)\n", o.Replace("\r", ""));
		Assert.Contains("map: room_a visited, room_b current, room_c unvisited; doors undone(here) undone(here) undone(here)\n", o.Replace("\r", ""));
		Assert.Contains("inventory/map_floor: Floor 0", o);
		// The map button shows it over the game, and hides it again.
		Assert.Contains("hud/hud_map_name: The Beach", o);
		// Of the five dumps, exactly three show a map: the two from the inventory and the one
		// opened by btn_map.
		Assert.Equal(3, count(o, "map: "));
		Assert.DoesNotContain("map:", last_show(o));
	}

	[Fact]
	public void tutorial_hints_go_by_their_first_use_and_stay_gone_in_the_next_run()
	{
		// Two Fire1 presses retire the action hint.
		string o = run(start + "show\nhold Fire1 2\nhold Fire1 2\nframes 5\nshow\n");
		Assert.Contains("tutorial: action item menu lever", o);
		Assert.Contains("tutorial: item menu lever", last_show(o));
		// This run already starts without the action hint. Fire2, the inventory and the stick then
		// retire item, menu and lever in turn.
		o = run(start + "show\nhold Fire2 2\n" + inventory + inventory + "stick 1 0 2\nframes 5\nshow\n");
		Assert.Contains("tutorial: item menu lever", o);
		Assert.DoesNotContain("tutorial:", last_show(o));
		// A third run shows no hint at all, so the retired hints are kept between runs.
		Assert.DoesNotContain("tutorial:", last_show(run(start + "show\n")));
	}

	[Fact]
	public void hints_show_over_the_doors_of_the_room_the_player_is_in()
	{
		string o = run(start + "show\n" + to_room_b + "show\n");
		Assert.Contains("hints: open over door_start, open over door_ab, open over door_things, open over door_fight, open over door_puzzles", o);
		Assert.Contains("hints: open over door_ab, open over door_cove\n", last_show(o));
	}

	[Fact]
	public void debug_panels_toggle_keys_count_collectibles_jump_and_save()
	{
		game_data gd = live(start);
		// room_1/btn turns the key on. From 1, two adds and one sub leave the count at 1 on
		// screen.
		string s = show("tap dbg\nframes 5\ntap room_1/btn\ntap Clt_1/btn_add\ntap Clt_1/btn_add\ntap Clt_1/btn_sub\nframes 2\n");
		Assert.Contains("debug: dbg_keys dbg_collectibles dbg_jumps dbg_save", s);
		Assert.Contains("key flags: room_1 item_empty", s);
		Assert.Contains("coltest(Clone)/num: 1", s);
		// Wrapping in commas lets ",1," match any field, including the first and the last, so no
		// field of the save holds 1 before dbg_save.
		Assert.DoesNotContain(",1,", "," + gd.get_save_wrapper().GetString("plr_clt", 0) + ",");
		s = show("tap room_1/btn\ntap Clt_1/btn_sub\ntap Clt_1/btn_sub\ntap Clt_1/btn_add\ntap dbg_save\nframes 2\n");
		Assert.Contains("key flags: item_empty", s);
		Assert.Contains("coltest(Clone)/num: 1", s);
		// The count does not go below zero here: sub, sub and add go 1, 0, 0, 1. dbg_save then
		// writes 1 into the field at Clt_1's index.
		Assert.Equal("1", gd.get_save_wrapper().GetString("plr_clt", 0).Split(',')[(int)ItemType.Clt_1]);
		Assert.Contains("room room_things", show("tap JUMP_C\nframes 100\n"));
		Assert.DoesNotContain("debug:", show("tap dbg\n"));
	}
}
