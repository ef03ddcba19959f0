/*
 * Drives the card screen through whole runs of the host: each test scripts taps, keys, frames and
 * `card N found|lost` commands, then reads the text each show prints. All runs share one
 * preferences file, so a prize won in one show is checked again in a later show or run. reload_0
 * returns to slot 0's explorer to see what the slot kept. nth_show picks a show by its order and
 * last_show takes the final one, so each assertion is tied to the moment its text was printed.
 */
using System.Text.RegularExpressions;
using Xunit;

// The card screen (AR): the host's `card N found|lost` as the camera, through the trackable handler
// to the bracelet, its characters and its prizes.
public class ar_tests : game_run
{
	// Slot 0 played once, then its cards button, the intro cut short and run out.
	const string cards = boot + to_slots + play_0 + "frames 50\n" + back + to_slots + "tap ar_0\nframes 70\nkey S\nframes 150\n";
	/// <summary>
	/// Leaves the card screen, opens slot 0 and shows it, so the last show is the explorer reading
	/// the lives and coins saved in the slot.
	/// </summary>
	const string reload_0 = "tap ar_back\nframes 70\n" + to_slots + "tap load_0\nframes 120\nshow\n";

	static string nth_show(string o, int n)
	{
		// Splitting on the state header leaves the game's log before the first show at index 0, so
		// n counts shows from 1; carriage returns are dropped so expected text can use bare
		// newlines.
		string[] shows = o.Replace("\r", "").Split("state:");
		return shows[n];
	}

	[Fact]
	public void a_found_card_brings_its_character_who_talks_and_a_lost_card_takes_it_away()
	{
		string o = run(cards + "card 0 found\nframes 10\nshow\ncard 0 lost\nframes 10\nshow\n");
		Assert.Contains("  card 0: ar_actor_0(Clone) plays TalkCard, sword in hand\n", nth_show(o, 1));
		Assert.DoesNotContain("card 0:", last_show(o));
	}

	[Fact]
	public void a_second_card_brings_the_other_character_and_the_two_fence()
	{
		string s = last_show(run(cards + "card 1 found\nframes 10\ncard 5 found\nframes 10\nkey S\nframes 25\nshow\n"));
		// The pattern accepts either sword animation and any clash count, so it holds whichever
		// animation each character plays.
		Assert.Matches(@"card 1: ar_actor_0\(Clone\) plays CardSword[12], sword in hand\n  card 5: ar_actor_1\(Clone\) plays CardSword[12], sword in hand\n  sword clashes: \d", s);
	}

	[Fact]
	public void a_single_card_raises_lives_max_once_and_the_heart_stays_in_the_slot()
	{
		// Card 2 is found twice in one run; the second show must still read lives 3/4 with the
		// heart marked already given, so the raise is not repeated.
		string o = run(cards + "card 2 found\nframes 40\nshow\ncard 2 lost\nframes 10\ncard 2 found\nframes 40\nshow\n" + reload_0);
		Assert.Contains("lives 3/4,", nth_show(o, 1));
		Assert.Contains("  prize: prize_heart(Clone)\n", nth_show(o, 1));
		Assert.Contains("lives 3/4,", nth_show(o, 2));
		Assert.Contains("  prize: prize_heart(Clone), already given\n", nth_show(o, 2));
		Assert.StartsWith("state: explorer", last_show(o));
		Assert.Contains("lives 3/4,", last_show(o));
	}

	[Fact]
	public void a_pair_gives_50_coins_once_counted_under_coins_and_kept_in_the_slot()
	{
		// The pair 4 and 0 is found, lost and found again in the other order; coins stay at 60
		// both times, the starting 10 plus 50 once.
		string o = run(cards + "card 4 found\nframes 10\ncard 0 found\nframes 40\nshow\ncard 0 lost\ncard 4 lost\nframes 10\ncard 4 found\ncard 0 found\nframes 40\nshow\n" + reload_0);
		Assert.Contains("coins 60,", nth_show(o, 1));
		Assert.Contains("  prize: prize_coins(Clone)\n", nth_show(o, 1));
		Assert.Contains("coins 60,", nth_show(o, 2));
		Assert.Contains("  prize: prize_coins(Clone), already given\n", nth_show(o, 2));
		Assert.Contains("coins 60,", last_show(o));
	}

	[Fact]
	public void a_card_heart_and_its_pair_coins_are_won_apart_in_either_order()
	{
		string o = run(cards + "card 0 found\nframes 40\ncard 4 found\nframes 40\nshow\ncard 0 lost\ncard 4 lost\nframes 10\n"
			+ "card 1 found\ncard 5 found\nframes 40\ncard 5 lost\nframes 40\nshow\n");
		Assert.Contains("lives 3/4, coins 60,", nth_show(o, 1));
		Assert.Contains("  prize: prize_heart(Clone)\n  prize: prize_coins(Clone)\n", nth_show(o, 1));
		// Max lives 3/5 means card 1, left alone once card 5 is lost, won a second heart; coins
		// 110 are 10 plus 50 for each of the two pairs.
		Assert.Contains("lives 3/5, coins 110,", last_show(o));
		Assert.Contains("  prize: prize_heart(Clone)\n  prize: prize_coins(Clone)\n  prize: prize_coins(Clone)\n  prize: prize_heart(Clone)\n", last_show(o));
	}

	[Fact]
	public void other_sets_of_the_first_four_cards_show_the_weapon_prize_only()
	{
		string s = last_show(run(cards + "card 0 found\ncard 3 found\nframes 40\nshow\n"));
		Assert.Contains("  prize_weapon/label:", s);
		Assert.DoesNotContain("prize:", s);
		// Lives and coins stay at the starting 3/3 and 10, so this set paid no prize.
		Assert.Contains("lives 3/3, coins 10,", s);
	}

	[Fact]
	public void a_lost_card_clears_its_bit_so_the_card_left_gives_its_prize()
	{
		// Card 1 found together with card 4 is not alone; once card 4 is lost, card 1 alone wins
		// its heart and lives reach 3/4.
		string s = last_show(run(cards + "card 4 found\ncard 1 found\nframes 40\ncard 4 lost\nframes 40\nshow\n"));
		Assert.Contains("  prize: prize_heart(Clone)\n", s);
		Assert.Contains("lives 3/4,", s);
	}

	[Fact]
	public void cards_are_logged_autofocus_is_set_and_back_leads_to_front_and_in_again()
	{
		string o = run(cards + "card 2 found\nframes 40\ncard 2 lost\nframes 610\ntap ar_focus\nframes 5\nshow\ntap ar_back\nframes 70\nshow\n"
			+ to_slots + "tap ar_0\nframes 70\ncard 2 found\nframes 10\nshow\n");
		// Card 2 is found once in each of two card-screen visits: it is activated once but used on
		// both visits.
		Assert.Equal(1, count(o, "activated card \"2\""));
		Assert.Equal(2, count(o, "using card \"2\""));
		Assert.Contains("focus: FOCUS_MODE_TRIGGERAUTO\n", nth_show(o, 1));
		// The split removed the state header, so it is put back before matching the front show.
		Assert.StartsWith("state: front\n", "state:" + nth_show(o, 2));
		Assert.StartsWith("state: ar\n", last_show(o));
		Assert.Contains("  card 2: ar_actor_0(Clone) plays TalkCard", last_show(o));
	}
}
