/*
 * Plays fights through whole runs of the host and checks each show's state, lives, position and
 * object lines. Every test starts from to_fight, so stick directions and positions are taken from
 * the arrival spot at door_fight. shows splits the output into one string per show and cuts each
 * one after its fight line and the indented lines under it, so later game log lines stay out of
 * the assertions. One test keeps the game live to change a room's respawn stair between commands.
 */
using Xunit;

// The fighting and dying half of exploring, in isola_fight (host/island_fight.cs), reached from the
// start through door_fight; the player arrives at (0,0,-3.5) facing north, the sword at its feet.
public class fight_tests : game_run
{
	/// <summary>
	/// Loads slot 0, holds the stick up and a little left until the player passes door_fight, and
	/// waits for the arrival in isola_fight.
	/// </summary>
	const string to_fight = boot + to_slots + "tap load_0\nframes 120\nstick -0.3 1 145\nframes 100\n";

	// The show of each "show" in the output, in order, up to the next line of the game's log.
	static string[] shows(string o)
	{
		// The slice drops the log before the first show, so index 0 here is the first show.
		string[] s = o.Replace("\r", "").Split("state: ")[1..];
		for (int i = 0; i < s.Length; i++)
		{
			// The cut starts at the first newline after the fight line; the loop then moves past
			// each following line that begins with a space, since those belong to the show.
			int end = s[i].IndexOf('\n', s[i].IndexOf("fight: "));
			while (end >= 0 && end + 1 < s[i].Length && s[i][end + 1] == ' ') end = s[i].IndexOf('\n', end + 1);
			s[i] = end < 0 ? s[i] : s[i].Substring(0, end);
		}
		return s;
	}

	[Fact]
	public void fire1_swings_the_sword_which_in_its_hit_window_operates_the_lever_and_cuts_the_brush()
	{
		string[] s = shows(run(to_fight + "show\nstick -0.6 -0.8 1\nhold Fire1 1\nframes 4\nshow\nframes 20\nshow\n"));
		Assert.Contains("item_sword", s[0]);
		// Before the hit window the swing has touched nothing.
		Assert.Contains("anim Sword1", s[1]);
		Assert.Contains("lever: idle", s[1]);
		Assert.Contains("brush: standing", s[1]);
		// Twenty frames later the swing's hit window has passed: the lever is active, the brush
		// gone, and extra_2 shows.
		Assert.Contains("extra_2", s[2]);
		Assert.Contains("lever: active", s[2]);
		Assert.Contains("brush: gone", s[2]);
	}

	[Fact]
	public void without_the_sword_fire1_swings_nothing()
	{
		string s = last_show(run(boot + to_slots + "tap load_0\nframes 120\nhold Fire1 1\nframes 5\nshow\n"));
		Assert.DoesNotContain("item_sword", s);
		Assert.Contains("fight: play, anim Idle", s);
	}

	[Fact]
	public void the_enemy_attacks_dies_to_the_sword_respawns_and_dying_again_releases_its_coin_and_key()
	{
		// The walk toward the enemy makes it walk, and standing there costs one life. Fire1 kills
		// it; stepping away for 150 frames brings it back idle without extra_1. Coming back and
		// killing it again leaves it gone.
		string o = run(to_fight + "show\nstick 0.49 0.87 86\nshow\nframes 30\nshow\nhold Fire1 1\nframes 40\nshow\n"
			+ "stick -0.49 -0.87 30\nframes 150\nshow\nstick 0.49 0.87 20\nframes 30\nhold Fire1 1\nframes 80\nshow\n");
		string[] s = shows(o);
		Assert.Contains("enemy: idle, life 1 at (3.5, 0.0, 3.0)", s[0]);
		Assert.Contains("enemy: walk", s[1]);
		Assert.Contains("lives 2/3", s[2]);
		Assert.Contains("enemy: killed", s[3]);
		Assert.Contains("enemy: idle, life 1", s[4]);
		Assert.DoesNotContain("extra_1", s[4]);
		Assert.Contains("enemy: gone", s[5]);
		// Coins 11 are the starting 10 plus the one coin released by the second death.
		Assert.Contains("coins 11", s[5]);
		Assert.Contains("extra_1", s[5]);
	}

	[Fact]
	public void the_turret_wakes_turns_to_the_player_and_its_bullets_hurt()
	{
		string[] s = shows(run(to_fight + "show\nstick 1 0 30\nframes 130\nshow\n"));
		Assert.Contains("turret: idle", s[0]);
		Assert.Contains("turret: active", s[1]);
		// After 130 frames beside the woken turret, one bullet has hit and lives read 2/3.
		Assert.Contains("lives 2/3", s[1]);
	}

	[Fact]
	public void the_shield_held_up_sends_the_turrets_bullets_back()
	{
		string o = run(to_fight + "tap btn_inventory\nframes 30\ntap itm_shield\nframes 30\nstick 1 0 30\nhold Fire2 190\nshow\nframes 100\nshow\n");
		string[] s = shows(o);
		Assert.Contains("reverted", o);
		// While Fire2 holds the shield up, lives stay 3/3 and the log shows bullets reverted.
		Assert.Contains("lives 3/3, coins 10, keys 0, item Itm_Shield", s[0]);
		Assert.Contains("anim Shield, shield out", s[0]);
		// Let down, the shield no longer stops them.
		Assert.Contains("lives 2/3", s[1]);
	}

	[Fact]
	public void hits_take_lives_down_to_0_and_death_respawns_at_the_rooms_respawn_door_with_full_lives()
	{
		string o = run(to_fight + "stick -0.61 0.79 70\nshow\nframes 150\nshow\ntap btn_inventory\nframes 130\nshow\n");
		string[] s = shows(o);
		Assert.Contains("lives 2/3", s[0]);
		Assert.Contains("lives 0/3", s[1]);
		Assert.Contains("fight: dead", s[1]);
		Assert.Contains("anim Die", s[1]);
		// The hud heard of the death: its buttons are gone.
		Assert.Contains("no btn_inventory on screen", o);
		Assert.Contains("lives 3/3", s[2]);
		// The respawn lands at the room's respawn door at (-3.5, 0, 4.0) with lives back to 3/3,
		// and the log shows door_respawn entered.
		Assert.Contains("position: -3.5 0.0 4.0", s[2]);
		Assert.Contains("door_respawn \"enter\"", o);
	}

	[Fact]
	public void in_a_room_without_a_respawn_door_death_respawns_at_the_last_door()
	{
		string o = run(to_fight + "stick -0.9 0.43 110\nframes 150\nshow\nstick -1 0 100\nframes 180\nshow\n");
		string[] s = shows(o);
		Assert.Contains("room room_pit", s[0]);
		Assert.Contains("position: 30.0 0.0 3.5", s[0]);
		Assert.Contains("fight: play", s[0]);
		// Two enters of door_pit: the walk into room_pit and the respawn after dying there.
		Assert.Equal(2, count(o, "room_pit>>door_pit \"enter\""));
		Assert.Contains("lives 3/3", s[1]);
		Assert.Contains("position: 30.0 0.0 3.5", s[1]);
		Assert.Contains("fight: play", s[1]);
	}

	[Fact]
	public void in_a_room_whose_respawn_point_is_a_stair_death_respawns_there_whatever_door_was_entered()
	{
		live();
		play(to_fight + "stick -0.9 0.43 110\nframes 150\n");
		// With the game live, room_pit's respawn_door_stair is set to its stair between commands,
		// so the death that follows must respawn at the stair although the player came in by
		// door_pit.
		UnityEngine.GameObject.Find("room_pit").GetComponent<room>().respawn_door_stair = UnityEngine.GameObject.Find("room_pit/stair_pit").transform;
		string o = play("stick -1 0 100\nframes 180\nshow\n");
		string s = shows(o)[0];
		Assert.Contains("room_pit>>stair_pit \"enter\"", o);
		Assert.Contains("lives 3/3", s);
		Assert.Contains("position: 30.0 0.0 -4.5", s);
		Assert.Contains("fight: play", s);
	}

	[Fact]
	public void without_a_respawn_door_or_a_last_door_death_respawns_at_the_last_stair()
	{
		// Fire1 at the walk's end takes the stair into room_pit. The two stair_pit enters are that
		// arrival and the respawn.
		string o = run(to_fight + "stick -0.34 0.94 130\nhold Fire1 1\nframes 150\nshow\nstick -1 0 100\nframes 180\nshow\n");
		string[] s = shows(o);
		Assert.Contains("position: 30.0 0.0 -4.5", s[0]);
		Assert.Contains("fight: play", s[0]);
		Assert.Equal(2, count(o, "room_pit>>stair_pit \"enter\""));
		Assert.Contains("lives 3/3", s[1]);
		Assert.Contains("position: 30.0 0.0 -4.5", s[1]);
		Assert.Contains("fight: play", s[1]);
	}

	[Fact]
	public void walking_west_a_slow_zone_halves_the_pace_then_a_fall_zone_kills_and_the_player_respawns()
	{
		string[] s = shows(run(to_fight + "stick -1 0 30\nshow\nstick -1 0 30\nshow\nstick -1 0 50\nshow\nframes 240\nshow\n"));
		// Walking west, the first 30 frames reach x -1.8; the next 30 only 1.0 further, to -2.8,
		// inside the slow zone.
		Assert.Contains("position: -1.8 0.0 -3.5", s[0]);
		Assert.Contains("fight: play, anim Idle, slow", s[0]);
		Assert.Contains("position: -2.8 0.0 -3.5", s[1]);
		Assert.Contains("fight: play, anim Idle, slow", s[1]);
		Assert.Contains("fight: fall", s[2]);
		Assert.Contains("anim Die", s[2]);
		Assert.Contains("position: -3.5 0.0 4.0", s[3]);
	}

	[Fact]
	public void walking_north_a_camera_zone_takes_the_camera_ice_keeps_the_player_sliding_and_the_edge_is_a_deadly_drop()
	{
		string[] s = shows(run(to_fight + "show\nstick 0 1 20\nshow\nstick 0 1 50\nshow\nframes 60\nshow\nstick 0 1 50\nframes 30\nshow\nframes 150\nshow\n"));
		Assert.DoesNotContain("camera zone_camera", s[0]);
		Assert.Contains("fight: play, anim Idle, camera zone_camera", s[1]);
		// The first leg north takes the camera zone. After the next leg the player stands on ice
		// at z 1.3. Sixty frames with no stick still carry it to z 2.5.
		Assert.Contains("position: 0.0 0.0 1.3", s[2]);
		Assert.Contains("fight: play, anim Idle, ice, bullets", s[2]);
		Assert.Contains("position: 0.0 0.0 2.5", s[3]);
		Assert.Contains("fight: play, anim Idle, ice", s[3]);
		// Dropping past player_diefade_fall_meters kills in the air.
		Assert.Contains("fight: falling", s[4]);
		Assert.Contains("lives 0/3", s[4]);
		Assert.Contains("lives 3/3", s[5]);
		Assert.Contains("position: -3.5 0.0 4.0", s[5]);
		Assert.Contains("fight: play", s[5]);
	}
}
