using System;
using System.IO;
using Xunit;

// A test that plays the game: each run is a new process of the host on the same preferences file.
public abstract class game_run : IDisposable
{
	protected readonly string prefs = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".prefs");

	protected const string boot = "frames 60\n";
	protected const string to_slots = "tap slots\nframes 70\n";
	protected const string play_0 = "tap load_0\nframes 70\n";
	protected const string back = "key Escape\nframes 70\n";

	public void Dispose() { File.Delete(prefs); }

	// One run of the game, as a new process on the same preferences file.
	protected string run(string commands)
	{
		fresh();
		StringWriter o = new StringWriter();
		Program.run(new StringReader(commands), o);
		return o.ToString();
	}

	protected void fresh()
	{
		game_data_tests.reset(prefs);
	}

	// The game started fresh in this process and left running, so a test can set up the scene
	// between commands.
	protected void live()
	{
		fresh();
		Program.start();
	}

	// Commands on the running game; what they and the game print.
	protected static string play(string commands)
	{
		StringWriter o = new StringWriter();
		TextWriter console = Console.Out;
		Console.SetOut(o);
		try
		{
			foreach (string c in commands.Split('\n')) Program.command(c, o);
		}
		finally
		{
			Console.SetOut(console);
		}
		return o.ToString();
	}

	protected static string last_show(string output) { return output.Substring(output.LastIndexOf("state:")).Replace("\r", ""); }

	protected static int count(string s, string what) { return s.Split(what).Length - 1; }
}
