/*
 * Drives the isola_puzzles room by scripted input and checks its dumps for the bow, bombs, shovel,
 * lantern, pot, night lever, pushable block, switches with their ordered gate, and the sword on
 * the brush. Each test walks in with arrive, or along the item row with items, and takes a weapon
 * through the inventory by name. It then reads the output whole, cut at a logged event such as
 * "bomb destroyed", or as the dumps counted back from the end of a split on "state:". Tests that
 * read the save or turn an object start the game live and play in steps.
 */
using Xunit;

// The items and the puzzles of isola_puzzles, reached from the start through door_puzzles.
public class puzzles_tests : game_run
{
	// New game, walked from door_start into door_puzzles: the player stands in front of door_back.
	const string arrive = boot + to_slots + "tap load_0\nframes 120\nstick 0.3 1 200\nframes 150\n";
	// Walked west along the row of items to the kerb: bow, arrows, bombs, shovel, lantern, sword.
	const string items = arrive + "stick -1 0 240\nframes 30\n";

	// The item of that name taken in hand from the inventory.
	static string equip(string item) { return "hold Fire3 2\nframes 10\ntap " + item + "\nframes 10\n"; }

	/// <summary>
	/// One press of Fire2 for 10 frames, then 10 frames more, is one bow shot.
	/// </summary>
	const string shot = "hold Fire2 10\nframes 10\n";

	[Fact]
	public void the_bow_fires_an_arrow_on_release_that_sticks_in_the_target_and_explodes()
	{
		// Fire2 held 20 frames draws the bow and the arrow leaves on release. The first dump,
		// taken before firing, has 3 arrows.
		string o = run(items + equip("itm_bow") + "show\nhold Fire2 20\nframes 20\nshow\nframes 100\nshow\n");
		Assert.Contains("key flags: item_empty item_sword item_shield item_bombs item_bow item_shovel item_lantern", o);
		Assert.Contains("arrows 3,", o);
		// The cut starts at the log of the shot, so any arrow count found after it comes from
		// after firing.
		string flying = o.Substring(o.IndexOf("use plr item 3"));
		Assert.Contains("arrows 2,", flying);
		Assert.Contains("efx arrow\n", flying.Replace("\r", ""));
		Assert.Contains("arrow hit target", o);
		Assert.Contains("efx arrow_explosion\n", last_show(o));
	}

	[Fact]
	public void each_shot_uses_one_arrow_and_none_fires_without_arrows()
	{
		// Four shots on three arrows take the count 3, 2, 1, 0. The fourth fires nothing, which
		// leaves exactly three explosions.
		string s = last_show(run(items + equip("itm_bow") + shot + shot + shot + shot + "frames 120\nshow\n"));
		Assert.Contains("arrows 0,", s);
		Assert.Contains("efx arrow_explosion x3\n", s);
	}

	[Fact]
	public void a_dropped_bomb_explodes_after_3s_breaking_the_wall_and_pulling_the_lever_and_a_thrown_one_on_landing()
	{
		// The first bomb is dropped at the wall after 60 frames north. The second is readied with
		// Fire2 and thrown with Fire1 while the stick points east.
		string o = run(items + equip("itm_bomb") + "stick 0 1 60\nhold Fire2 5\nframes 5\nhold Fire1 5\nframes 150\nshow\nframes 30\nshow\n"
			+ "hold Fire2 5\nframes 40\nstick 1 0 2 Fire1\nframes 80\nshow\n");
		// Cutting at the first "bomb destroyed" splits the room's state into before and after the
		// explosion.
		string before = o.Substring(0, o.IndexOf("bomb destroyed"));
		Assert.Contains("bomb dropped", before);
		Assert.Contains("wall_bomb idle, lever_bomb idle", before);
		string after = o.Substring(o.IndexOf("bomb destroyed"));
		Assert.Contains("wall_bomb off, lever_bomb active", after);
		Assert.Contains("gate open", after);
		Assert.Contains("key flags: room_2 room_3 ", after);
		// From the throw onwards, the log must show the bomb landing on floor_wide and being
		// destroyed there.
		string thrown = o.Substring(o.IndexOf("bomb launched"));
		Assert.Contains("bomb collider floor_wide", thrown);
		Assert.Contains("bomb destroyed", thrown);
	}

	[Fact]
	public void the_shovel_sparks_outside_its_zone_and_digs_the_zone_once()
	{
		// The first dig is outside the zone. After 30 frames north the shovel digs twice inside
		// it.
		string o = run(items + equip("itm_shovel") + "hold Fire2 5\nframes 70\nshow\nstick 0 1 30\nhold Fire2 5\nframes 100\nshow\nhold Fire2 5\nframes 100\nshow\n");
		// The last three dumps, counted from the end, are the failed dig, the first dig in the
		// zone and the second dig in the zone.
		string[] shows = o.Replace("\r", "").Split("state:");
		Assert.Contains("sounds step_stone/step_stone/snd_shovel_fail, efx shovel_sparkles\n", shows[shows.Length - 3]);
		Assert.Contains("coins 11,", shows[shows.Length - 2]);
		Assert.Contains("key flags: room_5 ", shows[shows.Length - 2]);
		Assert.Contains("rock off", shows[shows.Length - 2]);
		// Both digs in the zone release a single CoinA between them, so the coins stay at 11.
		Assert.Equal(1, count(o, "releasing CoinA"));
		Assert.Contains("coins 11,", shows[shows.Length - 1]);
		Assert.Contains("snd_shovel_dig/snd_shovel_dig, efx shovel_sparkles shovel_particle x2", shows[shows.Length - 1]);
	}

	[Fact]
	public void the_lantern_lights_the_braziers_it_touches_the_halo_shows_their_share_and_a_timed_one_goes_out()
	{
		// The lantern is lit, carried south to brazier_a, then east to brazier_b, and walked back
		// west. The 180 frames of waiting let the timed brazier go out.
		string o = run(items + equip("itm_lantern") + "hold Fire2 5\nframes 10\nshow\nstick 0 -1 50\nshow\nstick 1 0 40\nshow\nstick -1 0 20\nframes 180\nshow\n");
		string[] shows = o.Replace("\r", "").Split("state:");
		// The halo is the lit share of the two braziers: 0.00, then 0.50 with one lit, 1.00 with
		// both, and 0.50 again.
		Assert.Contains("halo 0.00,", shows[shows.Length - 4]);
		Assert.Contains("halo 0.50,", shows[shows.Length - 3]);
		Assert.Contains("brazier_a active, brazier_b idle", shows[shows.Length - 3]);
		Assert.Contains("halo 1.00,", shows[shows.Length - 2]);
		Assert.Contains("brazier_a active, brazier_b active", shows[shows.Length - 2]);
		Assert.Contains("halo 0.50,", shows[shows.Length - 1]);
		Assert.Contains("brazier_a active, brazier_b idle", shows[shows.Length - 1]);
	}

	[Fact]
	public void the_pot_is_picked_up_carried_dropped_and_thrown_along_launch_force()
	{
		// Fire1 lifts the pot, which is carried 30 frames north and set down with Fire1. It is
		// then lifted again and thrown with the stick pointing north.
		string o = run(arrive + "stick 0 1 52\nhold Fire1 5\nframes 40\nshow\nstick 0 1 30\nshow\nhold Fire1 5\nframes 70\nshow\n"
			+ "hold Fire1 5\nframes 40\nstick 0 1 2 Fire1\nframes 20\nshow\nframes 60\nshow\n");
		string[] shows = o.Replace("\r", "").Split("state:");
		// The height is 2.0 while carried and 0.0 once set down. The optional minus accepts
		// "-0.0".
		Assert.Matches("pot standing at -?0.0,2.0,0.0,", shows[shows.Length - 5]);
		Assert.Matches("pot standing at -?0.0,2.0,1.0,", shows[shows.Length - 4]);
		Assert.Matches("pot standing at -?0.0,0.0,1.0,", shows[shows.Length - 3]);
		Assert.Matches("pot standing at -?0.0,2.8,3.1,", shows[shows.Length - 2]);
		Assert.Equal(1, count(o, "releasing CoinA"));
		Assert.Contains("coins 11,", shows[shows.Length - 1]);
	}

	[Fact]
	public void the_night_lever_hit_by_the_thrown_pot_switches_the_room_to_night_and_back()
	{
		// Each throw gets 200 frames to strike the lever and for the pot to come back.
		string throw_pot = "stick 0 1 52\nhold Fire1 5\nframes 40\nstick 0 1 2 Fire1\nframes 200\nshow\n";
		string o = run(arrive + throw_pot + throw_pot);
		string[] shows = o.Replace("\r", "").Split("state:");
		Assert.Equal(2, count(o, "respawning"));
		Assert.Contains("night on,", shows[shows.Length - 2]);
		Assert.Contains("lever_night active", shows[shows.Length - 2]);
		// After the first throw the pot stands back at 0,0,1 and the lever holds night on.
		Assert.Contains("pot standing at 0.0,0.0,1.0", shows[shows.Length - 2]);
		Assert.Contains("night off,", shows[shows.Length - 1]);
		Assert.Contains("lever_night idle", shows[shows.Length - 1]);
	}

	[Fact]
	public void the_slot_holds_the_night_as_soon_as_it_falls()
	{
		// Live, so the save can be read right after the hit with no save command in between.
		live();
		play(arrive + "stick 0 1 52\nhold Fire1 5\nframes 40\nstick 0 1 2 Fire1\nframes 200\n");
		game_data gd = game_data.Instance();
		Assert.True(gd.key_is_on((int)_keys.night));
		// plr_keys holds one character per key, indexed by the key's number.
		Assert.Equal('1', gd.get_save_wrapper().GetString("plr_keys")[(int)_keys.night]);
	}

	// Pushed one step east onto its switch, which holds the key the lamp post is lit by; then the
	// player stands on the second switch: its key is set, the pillar appears and the gate of both
	// keys, in this order, opens; walked off, the key and the pillar go.
	const string push = "stick 1 0 30\nhold Fire1 5\nframes 70\nshow\n";

	[Fact]
	public void the_block_is_pushed_one_step_with_its_sounds_onto_the_switch_that_holds_its_key()
	{
		string o = run(arrive + push);
		// A single "push 1" log means the block moved one step.
		Assert.Equal(1, count(o, "push 1"));
		string s = last_show(o);
		Assert.Contains("block standing at 3.5,0.0,-3.5 snd_push/snd_push_stop, switch_block active", s);
		Assert.Contains("key flags: room_7 room_8 ", s);
		Assert.Contains("lamp_post active", s);
	}

	[Fact]
	public void a_block_turned_a_quarter_on_its_spot_is_pushed_the_same()
	{
		live();
		play(arrive);
		// The block is turned 90 degrees about y in place before the push, and it must still end
		// at 3.5,0.0,-3.5.
		UnityEngine.Object.FindObjectOfType<moveable_block>().get_real_transform().localRotation = UnityEngine.Quaternion.Euler(0, 90, 0);
		string o = play(push);
		Assert.Equal(1, count(o, "push 1"));
		Assert.Contains("block standing at 3.5,0.0,-3.5 snd_push/snd_push_stop, switch_block active", last_show(o));
	}

	[Fact]
	public void a_switch_holds_its_key_while_stood_on_and_the_keys_open_in_their_order()
	{
		// After the push, the player walks onto switch_step and then off it again, and each
		// position is dumped.
		string o = run(arrive + push + "stick 0 1 30\nframes 5\nshow\nstick 0 1 30\nframes 5\nshow\n");
		string[] shows = o.Replace("\r", "").Split("state:");
		Assert.Contains("key flags: room_6 room_7 ", shows[shows.Length - 2]);
		Assert.Contains("switch_step active, gate closed, rock idle, pillar appear, lamp_post active, order_gate open", shows[shows.Length - 2]);
		Assert.Contains("key flags: room_7 room_8 ", shows[shows.Length - 1]);
		Assert.Contains("switch_step idle, gate closed, rock idle, pillar off, lamp_post active, order_gate closed", shows[shows.Length - 1]);
	}

	[Fact]
	public void a_switch_of_a_group_is_not_held_by_the_player()
	{
		// Walking across switch_block without the block sets no key and leaves that switch idle.
		string s = last_show(run(arrive + "stick 0 1 30\nstick 1 0 53\nstick 0 -1 30\nframes 5\nshow\n"));
		Assert.Contains("key flags: item_empty", s);
		Assert.Contains("switch_block idle", s);
	}

	[Fact]
	public void keys_set_out_of_their_order_leave_the_gate_closed()
	{
		// Crossing the step switch before the push sets its key ahead of the block's. The end
		// state then matches the ordered test, except that order_gate stays closed.
		string s = last_show(run(arrive + "stick 0 1 30\nstick 1 0 38\nstick -1 0 38\nstick 0 -1 30\n" + push + "stick 0 1 30\nframes 5\nshow\n"));
		Assert.Contains("key flags: room_6 room_7 ", s);
		Assert.Contains("switch_step active, gate closed, rock idle, pillar appear, lamp_post active, order_gate closed", s);
	}

	[Fact]
	public void the_sword_cuts_the_brush_which_releases_its_coin()
	{
		// The sword, first in the row of owned items, is swung with Fire1 at the brush by the
		// kerb.
		string s = last_show(run(items + "hold Fire1 5\nframes 60\nshow\n"));
		Assert.Contains("coins 11,", s);
		Assert.Contains("brush off", s);
		Assert.Contains("efx brush_cut", s);
	}
}
