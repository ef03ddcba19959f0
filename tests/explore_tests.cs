using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Exploration (JOBS.md 6): walking, the camera, doors, stairs, a second island and a locked door,
// run through the host's scenes and command loop as a player would.
public class explore_tests : game_run
{
	const string enter = boot + to_slots + "tap load_0\nframes 120\n";
	// From the start to room_b through door_ab, the player standing at (26.5, 0, 0).
	const string to_room_b = enter + "stick 1 0.4 90\nframes 150\n";

	[Fact]
	public void the_stick_walks_the_player_turned_its_way_until_a_wall_and_the_camera_follows()
	{
		string o = run(enter + "show\nstick 1 0 30\nshow\nstick 1 0 120\nshow\n");
		Assert.Contains("position: 0.0 0.0 -4.0, camera setup 0, floor 0, island The Beach", o);
		Assert.Contains("position: 1.9 0.0 -4.0,", o);
		Assert.Contains("position: 5.6 0.0 -4.0,", last_show(o));
		Transform p = GameObject.Find("player").transform;
		Assert.Equal(90, p.rotation.eulerAngles.y, 1);
		Vector3 cam = GameObject.Find("camera").transform.position;
		Assert.Equal(p.position.x, cam.x, 1);
	}

	[Fact]
	public void a_door_of_the_same_island_leads_to_its_linked_door_and_marks_the_room_visited()
	{
		string o = run(to_room_b + "show\n");
		string s = last_show(o);
		Assert.Contains("room room_b", s);
		Assert.Contains("position: 26.5 0.0 0.0, camera setup 0, floor 0, island The Beach", s);
		Assert.Contains("analytics: Android isola_a>>room_b>>door_ab \"enter\"", o);
		Assert.DoesNotContain("LINK_", o.Substring(o.IndexOf("door_start \"enter\"")));
		Assert.Contains("isola_a_rooms|11", File.ReadAllText(prefs));
	}

	[Fact]
	public void a_door_used_by_the_action_button_leads_through_its_external_link_to_the_second_island()
	{
		// door_cove needs the action button: walking into it is not enough.
		string o = run(to_room_b + "stick 0.7 -1 90\nframes 150\nshow\nhold Fire1 1\nframes 150\nshow\n");
		Assert.Contains("room room_b", o.Substring(0, o.LastIndexOf("state:")));
		string s = last_show(o);
		Assert.Contains("room room_b1", s);
		Assert.Contains("island_name/title: The Cove", s);
		Assert.Contains("island The Cove", s);
		Assert.Contains("analytics: Android isola_b>>room_b1>>door_back \"enter\"", o);

		// Leaving to front and continuing starts at the door last come through, not at JUMP_START.
		run(enter + back);
		s = last_show(run(enter + "show\n"));
		Assert.Contains("room room_b1", s);
		Assert.Contains("island The Cove", s);

		// Its door leads back to the door of isola_a that links to it.
		s = last_show(run(enter + "stick 0 -1 60\nframes 150\nshow\n"));
		Assert.Contains("room room_b", s);
		Assert.Contains("position: 30.0 0.0 -3.5,", s);
	}

	[Fact]
	public void a_stair_used_by_the_action_button_leads_to_its_pair_on_the_other_floor()
	{
		string s = last_show(run(to_room_b + "stick 1 0 150\nhold Fire1 1\nframes 150\ntap btn_inventory\nframes 30\nshow\n"));
		Assert.Contains("room room_up", s);
		Assert.Contains("position: 85.5 4.0 0.0, camera setup 0, floor 1,", s);
		Assert.Contains("inventory/map_floor: Floor 1", s);
		s = last_show(run(enter + "hold Fire1 1\nframes 150\nshow\n"));
		Assert.Contains("room room_b", s);
		Assert.Contains("floor 0,", s);
	}

	[Fact]
	public void a_locked_door_stays_shut_without_a_key_and_opens_for_good_with_one()
	{
		// Without a key: its closed dialog, and the door holds the player back.
		string s = last_show(run(to_room_b + "stick 0.71 1 90\nhold Fire1 1\nframes 30\nhold Fire1 1\nframes 5\nshow\n"));
		Assert.Contains("dialog/text: <color=#000000ff>The door is locked. You need a key.", s);
		Assert.Contains("keys 0, item Itm_Empty, room room_b", s);
		Assert.Contains("position: 30.0 0.0 4.9,", s);

		// A new game: the key lying in room_b, then the door opens, takes the key and leads on.
		File.Delete(prefs);
		string o = run(to_room_b + "stick 0 -1 45\nframes 60\nshow\nstick 0.44 1 130\nhold Fire1 1\nframes 120\nstick 0 1 60\nframes 150\nshow\n");
		Assert.Contains("keys 1,", o);
		s = last_show(o);
		Assert.Contains("keys 0,", s);
		Assert.Contains("room room_c", s);

		// In the next run it is still open: back through it from room_c, and in again.
		o = run(enter + "stick -1 0 60\nframes 150\nstick 0 1 60\nframes 150\nshow\n");
		Assert.Contains("analytics: Android isola_a>>room_b>>door_bc \"enter\"", o);
		Assert.Contains("room room_c", last_show(o));
	}
}
