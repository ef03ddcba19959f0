using Xunit;

// Pickups, chests, dialogs, trades, the info point, the container and the end (JOBS.md 7, 11), in
// isola_things, walked to from the start through isola_a's door_things.
public class things_tests : game_run
{
	// From the front to isola_things: the player stands at (0, 0, -3.5) facing +z.
	const string to_things = boot + to_slots + play_0 + "frames 50\nstick -1 0.4 90\nstick 0 1 20\nframes 150\n";
	// The action button, then the time for the dialog's letters to show.
	const string fire1 = "hold Fire1 1\nframes 20\n";
	const string fire2 = "hold Fire2 1\nframes 20\n";
	// Up to the NPC in the middle, or to the row of the left or right NPC.
	const string to_trader = "stick 0 1 58\n";
	const string to_left = "stick 0 1 38\nstick -1 0 ";
	const string to_right = "stick 0 1 38\nstick 1 0 ";
	// Left along the pickups' row past the heart and the coin (15 coins), then back.
	const string take_coin = "stick -1 0 50\nframes 30\nstick 1 0 49\n";

	[Fact]
	public void pickups_raise_lives_coins_keys_and_set_the_weapon_key()
	{
		string s = last_show(run(to_things + "stick 1 0 50\nframes 30\nstick -1 0 125\nframes 60\nshow\n"));
		Assert.Contains("room room_things", s);
		Assert.Contains("player: lives 4/4, coins 15, keys 1,", s);
		Assert.Contains("coins/text: 15", s);
		Assert.Contains("lifebar: 4 of 4 hearts full", s);
		Assert.Contains("keys/text: 1", s);
		Assert.Contains("item_sword", s);
	}

	[Fact]
	public void a_heart_at_full_lives_is_used_up_without_raising_them()
	{
		string o = run(to_things + "stick -1 0 25\nframes 40\nshow\nstick 1 0 45\nframes 40\nstick -1 0 45\nframes 40\nshow\n");
		Assert.Contains("lives 3/3,", o);
		// after the big heart, the heart's place is empty
		Assert.Contains("lifebar: 3 of 4 hearts full", last_show(o));
	}

	[Fact]
	public void a_chest_left_at_its_default_releases_the_chest_info_content()
	{
		string s = last_show(run(to_things + "stick 0 1 15\n" + fire1 + "frames 20\nstick 0 1 20\nframes 60\nshow\n"));
		Assert.Contains("coins 11,", s);
	}

	[Fact]
	public void a_remembered_chest_opens_once_and_stays_open_in_the_next_run()
	{
		const string open = "stick 1 0 38\n" + fire1 + "frames 20\nstick 1 0 20\nframes 60\n";
		string o = run(to_things + "stick 0 1 12\n" + open + "show\n");
		Assert.Contains("releasing Key", o);
		Assert.Contains("keys 1,", last_show(o));

		// The next run starts at the door the player last came through, 1 m further back.
		o = run(boot + to_slots + play_0 + "frames 50\nstick 0 1 27\n" + open + "show\n");
		Assert.DoesNotContain("releasing", o);
		Assert.Contains("keys 1,", last_show(o));
	}

	[Fact]
	public void an_npc_talks_in_pages_and_gives_control_back()
	{
		string o = run(to_things + to_left + "45\nstick 0 1 20\n" + fire1 + fire1 + "show\n" + fire1 + fire1 + "show\n" + fire1
			+ "stick 0 -1 60\nframes 60\nshow\n");
		Assert.Contains("dialog/text: <color=#000000ff>Welcome to the island of things.", o);
		Assert.Contains("dialog/text: <color=#000000ff>them. The old man", o);
		// closed, the player walks down onto the coin
		string s = last_show(o);
		Assert.DoesNotContain("dialog/text", s);
		Assert.Contains("coins 15,", s);
	}

	[Fact]
	public void an_npc_without_voice_clips_talks_all_the_same()
	{
		live();
		play(to_things + to_left + "45\nstick 0 1 20\n");
		foreach (npc_info i in UnityEngine.GameObject.Find("npc_talk").GetComponentsInChildren<npc_info>()) i.voices = new UnityEngine.AudioClip[0];
		string o = play(fire1 + fire1 + "show\n");
		Assert.Contains("npc_talk dialog", o);
		Assert.Contains("dialog/text: <color=#000000ff>Welcome to the island of things.", o);
	}

	[Fact]
	public void the_trader_asks_yes_or_no_and_trades_when_the_player_has_the_coins()
	{
		string o = run(to_things + take_coin + to_trader + fire1 + fire1 + fire1 + fire1 + "show\n" + fire1 + "frames 40\n"
			+ fire1 + fire1 + fire2 + fire1 + "show\n" + fire1 + "frames 60\nshow\n");
		// Fire1 answers no: the coins stay
		Assert.Contains("NO", o);
		Assert.Contains("dialog/text: <color=#000000ff>Come back when you have fifteen coins.", o);
		Assert.Contains("dialog_giveme/quantity: 15", o);
		// Fire2 answers yes: the coins go, the mandolin comes when the dialog closes
		Assert.Contains("dialog/text: <color=#000000ff>A fair trade.", o);
		string s = last_show(o);
		Assert.Contains("coins 0,", s);
		Assert.Contains("item_mandolino", s);
		Assert.DoesNotContain("dialog", s);
	}

	[Fact]
	public void the_trader_refuses_when_the_player_lacks_the_coins()
	{
		string o = run(to_things + to_trader + fire1 + fire1 + fire2 + fire1 + "show\n" + fire1 + "frames 60\nshow\n");
		Assert.Contains("answer 2", o);
		Assert.Contains("dialog/text: <color=#000000ff>Come back when you have fifteen coins.", o);
		string s = last_show(o);
		Assert.Contains("coins 10,", s);
		Assert.DoesNotContain("item_mandolino", s);
	}

	[Fact]
	public void the_info_point_gives_its_coin_and_key_only_once()
	{
		string o = run(to_things + to_left + "49\n" + fire1 + fire1 + fire1 + "stick -1 0 20\nframes 60\n" + fire1 + fire1 + fire1 + "frames 60\nshow\n");
		Assert.Equal(1, count(o, "releasing CoinA"));
		string s = last_show(o);
		Assert.Contains("coins 11,", s);
		Assert.Contains("extra_11", s);
	}

	[Fact]
	public void a_container_sets_its_key_when_its_item_is_taken()
	{
		Assert.Contains("extra_12", last_show(run(to_things + to_right + "70\nframes 60\nshow\n")));
	}

	[Fact]
	public void the_end_game_dialog_leads_to_the_end_and_escape_to_the_front()
	{
		string o = run(to_things + to_right + "45\nstick 0 1 20\n" + fire1 + fire1 + fire1 + "show\n" + back + "show\n");
		Assert.Contains("state: the_end\nscreens: the_end\n  the_end/label: The end.", o.Replace("\r", ""));
		Assert.StartsWith("state: front\nscreens: front main_buttons\n", last_show(o));
	}
}
