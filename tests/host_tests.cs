/*
 * Plays the front screen and menus through whole runs of the host and checks the shows, the log
 * lines and the preferences file. Runs share one file, so several tests play one run to make a
 * saved slot and a second run to look at it. screen_of cuts a show at its player line, so two
 * boots are compared by the screen alone. One test drives the host command by command to read the
 * stamped play time between steps.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The start and the menus, run through the host's scenes and command loop as a player would.
public class host_tests : game_run
{
	// What show says of the screen, without the player's figures.
	static string screen_of(string show) { return show.Substring(0, show.IndexOf("player:")); }

	[Fact]
	public void first_start_writes_the_default_slots_and_logs_boot()
	{
		string o = run(boot + "show\n");
		Assert.Contains("Boot", o);
		Assert.StartsWith("state: front\nscreens: front main_buttons\n", last_show(o));
		string file = File.ReadAllText(prefs);
		// The first start writes int entries under each of the four slot names.
		foreach (string slot in new[] { "SLOT_A", "SLOT_B", "SLOT_C", "EMPTY" })
			Assert.Contains(slot + "_ints_", file);
	}

	[Fact]
	public void front_leads_to_the_slots_showing_three_new_games()
	{
		string o = run(boot + to_slots + "show\ntap delete_0\n");
		string s = last_show(o);
		Assert.StartsWith("state: slots", s);
		Assert.Contains("screens: front slots_buttons", s);
		// With nothing played, all three slots read New game, and an empty slot has no delete_0 on
		// screen.
		Assert.Equal(3, count(s, "text: New game"));
		Assert.Contains("no delete_0 on screen", s);
	}

	[Fact]
	public void loading_an_empty_slot_explores_with_the_initial_keys_and_collectibles()
	{
		string s = last_show(run(boot + to_slots + play_0 + "show\n"));
		Assert.StartsWith("state: explorer", s);
		Assert.Contains("coins 10,", s);
		Assert.Contains("room room_a", s);
		Assert.Contains("item_shield", s);
	}

	[Fact]
	public void a_saved_slot_shows_in_this_run_and_after_a_second_boot()
	{
		string o = run(boot + to_slots + play_0 + "frames 120\n" + back + "show\n" + to_slots + "show\n");
		Assert.Contains("screens: front main_buttons", o);
		string s = last_show(o);
		// The played slot shows its island and a play time starting 00:00:0, with Delete and Cards
		// buttons, leaving two New game slots.
		Assert.Contains("text: The Beach / Play time 00:00:0", s);
		Assert.Contains("label: Delete", s);
		Assert.Contains("label: Cards", s);
		Assert.Equal(2, count(s, "text: New game"));

		// A second boot leaves the slots as they were saved.
		Assert.Equal(screen_of(s), screen_of(last_show(run(boot + to_slots + "show\n"))));
	}

	[Fact]
	public void erase_asks_first_then_empties_the_slot_and_cancel_keeps_it()
	{
		run(boot + to_slots + play_0 + back);
		string o = run(boot + to_slots + "tap delete_0\nframes 70\nshow\ntap erase_no\nframes 70\nshow\n");
		// The confirm screen asks before erasing; erase_no goes back, and the slot still names The
		// Beach.
		Assert.Contains("state: confirm\nscreens: front confirm_buttons\n  confirm_buttons/label: Erase this game?", o.Replace("\r", ""));
		Assert.Contains("The Beach", last_show(o));
		o = run(boot + to_slots + "tap delete_0\nframes 70\ntap erase_yes\nframes 70\nshow\n");
		Assert.StartsWith("state: slots", last_show(o));
		// A later run that answers yes leaves all three slots as New game again.
		Assert.Equal(3, count(last_show(o), "text: New game"));
	}

	[Fact]
	public void an_erased_slot_gets_the_template_and_starts_anew()
	{
		// The player in memory holds the played slot's coins; the template's empty purse replaces
		// them, so the new game is granted its 10 coins once.
		string o = run(boot + to_slots + play_0 + back + to_slots + "tap delete_0\nframes 70\ntap erase_yes\nframes 70\n" + play_0 + "show\n");
		Assert.Contains("coins 10,", last_show(o));
	}

	[Fact]
	public void leaving_the_slots_stamps_the_play_time_at_once()
	{
		run(boot + to_slots + play_0 + "frames 120\n" + back);
		fresh();
		// Output is discarded; the test steps the host itself so it can read the saved time
		// between commands.
		Console.SetOut(TextWriter.Null);
		Program.start();
		foreach (string c in (boot + to_slots).Split('\n')) Program.command(c, TextWriter.Null);
		game_data gd = game_data.Instance();
		float saved = gd.get_save_wrapper().GetFloat(game_data.ST_TIME, 0);
		// The first run's 120 frames of play left slot 0 with more than 2 stored as its time.
		Assert.True(saved > 2);
		Program.command("tap load_0", TextWriter.Null);
		game g = GameObject.Find("game").GetComponent<game>();
		while (!g.state_explorer.gameObject.activeSelf) Engine.frame();
		// Frames run until the explorer is active; by then the stored time has grown by exactly 1
		// from the value read on the slots screen.
		Assert.Equal(saved + 1, gd.get_save_wrapper().GetFloat(game_data.ST_TIME, 0));
	}

	[Fact]
	public void the_questionnaire_records_the_answers_and_its_button_stays_hidden()
	{
		string o = run(boot + "tap btn_questions\nframes 200\ntap answer_b\nframes 130\ntap answer_a\nframes 130\ntap answer_b\nframes 130\nshow\n");
		// The taps b, a, b are recorded in order as bab, and the questions button is gone from
		// front, in the next run too.
		Assert.Contains("answers bab", o);
		Assert.StartsWith("state: front", last_show(o));
		Assert.DoesNotContain("Questions", last_show(o));
		Assert.Contains("no btn_questions on screen", run(boot + "tap btn_questions\n"));
	}

	[Fact]
	public void escape_leaves_the_questionnaire_without_answers()
	{
		string o = run(boot + "tap btn_questions\nframes 200\ntap answer_a\nframes 130\n" + back + "show\n");
		Assert.DoesNotContain("answers", o);
		Assert.StartsWith("state: front", last_show(o));
		Assert.Contains("label: Questions", last_show(o));
	}

	[Fact]
	public void store_and_facebook_buttons_open_their_addresses()
	{
		string o = run(boot + "tap facebook\ntap store_3\n");
		Assert.Contains("click_facebook", o);
		// The social button logs its click and opens its app address.
		Assert.Contains("OpenURL fb://", o);
		// The other games come up once a slot has two minutes of play.
		Assert.Contains("store_3 is off screen", o);
		// After 7300 frames of play in slot 0, the third store button is on screen and opens its
		// market address.
		o = run(boot + to_slots + play_0 + "frames 7300\n" + back + "frames 120\ntap store_3\n");
		Assert.Contains("click_polaretti", o);
		Assert.Contains("OpenURL market://details?id=com.example.gamethree", o);
	}

	[Fact]
	public void escape_on_front_fades_out_and_quits()
	{
		string o = run(boot + "key Escape\nframes 10\nshow\nframes 100\nshow\n");
		// Only the first show prints: after the fade the game has quit, and the second show gives
		// nothing.
		Assert.Equal(1, count(o, "state:"));
		Assert.StartsWith("state: front -> quit", last_show(o));
	}

	[Fact]
	public void quitting_while_exploring_saves_the_slot()
	{
		run(boot + to_slots + play_0 + "frames 120\n");
		// The first run ends while exploring, with no back, yet the second run finds the slot
		// saved.
		Assert.Contains("text: The Beach / Play time", last_show(run(boot + to_slots + "show\n")));
	}

	[Fact]
	public void the_cards_button_opens_the_ar_screen_with_the_slots_player_and_back_returns_to_front()
	{
		run(boot + to_slots + play_0 + back);
		string o = run(boot + to_slots + "tap ar_0\nframes 70\nshow\nkey S\nframes 200\ntap ar_back\nframes 70\nshow\n");
		string ar = o.Substring(o.IndexOf("state:")).Replace("\r", "");
		Assert.StartsWith("state: ar\nscreens: bracelet\n", ar);
		// Coins are read only before the key flags line, so the 10 matched is the player's own.
		Assert.Contains("coins 10,", ar.Substring(0, ar.IndexOf("key flags")));
		Assert.StartsWith("state: front\nscreens: front main_buttons\n", last_show(o));
	}

	[Fact]
	public void taps_do_nothing_while_white_or_while_a_change_is_pending()
	{
		// Without boot's 60 frames, the first tap comes while the screen is white and does
		// nothing, so front shows. The second slots tap starts a change, and the btn_questions tap
		// right after it is ignored, so the run ends on slots.
		string o = run("tap slots\nframes 70\nshow\ntap slots\ntap btn_questions\nframes 70\nshow\n");
		Assert.Contains("state: front\n", o.Replace("\r", ""));
		Assert.StartsWith("state: slots", last_show(o));
	}
}
