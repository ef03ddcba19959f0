// The start: stands in for the Unity player and the game's scene files. It loads "run_main", runs
// the frame loop and reads the commands from standard input (README, "Running the game").
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// All state lives in Engine, Input and the game's own objects, so each command acts on whatever
/// the commands before it left behind; run must be called first so the scenes are registered and
/// loaded.
/// </summary>
public static class Program
{
    /// <summary>
    /// Uses the process's standard input and output; the exit code is 0 whatever the commands did.
    /// </summary>
    public static int Main(string[] args)
    {
        run(Console.In, Console.Out);
        return 0;
    }

    // Runs the game from a fresh start on the given commands; at their end the game quits. What the
    // game prints (Debug.Log, analytics hits, opened URLs) and what show prints go to output.
    public static void run(TextReader commands, TextWriter output)
    {
        // The current console writer is kept so the finally block can restore it even if a command
        // throws, after everything printed with Console has gone to output.
        TextWriter console = Console.Out;
        Console.SetOut(output);
        try
        {
            start();
            string line;
            // The quit flag is tested before reading, so no line is consumed once the game has
            // asked to quit.
            while (!Engine.quit_requested && (line = commands.ReadLine()) != null)
                command(line, output);
            // Tested so that Application.Quit is called only when the game has not already quit on
            // its own.
            if (!Engine.quit_requested) Application.Quit();
        }
        finally
        {
            Console.SetOut(console);
        }
    }

    // Registers the scenes and loads "run_main", whose run_main component loads "game".
    public static void start()
    {
        scenes.register();
        Engine.load_scene("run_main");
    }

    static void frames(int n)
    {
        // Stops early once the game quits, so "frames 500" after a quit runs no frames at all.
        for (int i = 0; i < n && !Engine.quit_requested; i++) Engine.frame();
    }

    // Runs one command line and its frames.
    public static void command(string line, TextWriter o)
    {
        // Empty entries are dropped, so "tap   play" gives two tokens; blank lines and lines
        // starting with # are skipped without printing anything.
        string[] c = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (c.Length == 0 || c[0].StartsWith("#")) return;
        try
        {
            switch (c[0])
            {
                case "frames":
                    // A missing count makes c[1] throw IndexOutOfRangeException, which the filter
                    // below catches so the usage line is printed.
                    frames(int.Parse(c[1]));
                    return;
                case "tap":
                    tap(c[1], o);
                    return;
                case "key":
                    // Case-insensitive, so "key space" parses; the key is down for exactly one
                    // frame, and the release takes effect on the next frame some later command
                    // runs.
                    KeyCode k = Enum.Parse<KeyCode>(c[1], true);
                    Input.set_key(k, true);
                    frames(1);
                    Input.set_key(k, false);
                    return;
                case "hold":
                    // The button stays down for N frames; like key, no frame runs after the
                    // release.
                    Input.set_button(c[1], true);
                    frames(int.Parse(c[2]));
                    Input.set_button(c[1], false);
                    return;
                case "stick":
                    // The invariant culture makes "0.5" parse the same on any locale; for example
                    // "stick -1 0 10 Fire1" pushes left with Fire1 held for 10 frames, then both
                    // axes go back to 0.
                    Input.set_axis("Horizontal", float.Parse(c[1], System.Globalization.CultureInfo.InvariantCulture));
                    Input.set_axis("Vertical", float.Parse(c[2], System.Globalization.CultureInfo.InvariantCulture));
                    if (c.Length > 4) Input.set_button(c[4], true);
                    frames(int.Parse(c[3]));
                    Input.set_axis("Horizontal", 0);
                    Input.set_axis("Vertical", 0);
                    if (c.Length > 4) Input.set_button(c[4], false);
                    return;
                case "card":
                    // Any word other than "found" is taken as lost.
                    card(int.Parse(c[1]), c[2] == "found", o);
                    return;
                case "show":
                    show(o);
                    return;
            }
        }
        catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException || e is OverflowException)
        {
        }
        // Reached only by unknown command names and by the caught parse or argument errors, since
        // every successful case returns first.
        o.WriteLine("? commands: frames N | tap NAME | key K | hold Fire1|Fire2|Fire3 N | stick X Y N [B] | card N found|lost | show");
    }

    // The mouse goes down at the centre of the first active UI object of that name for one frame
    // and up the next, as a finger's tap.
    static void tap(string name, TextWriter o)
    {
        // The name must belong to an active UI object (one with a RectTransform); unnamed is tried
        // only when no such object matches.
        GameObject g = Engine.all_objects.FirstOrDefault(x => x.name == name && x.activeInHierarchy && x.transform is RectTransform) ?? unnamed(name);
        if (g == null)
        {
            o.WriteLine("no " + name + " on screen");
            return;
        }
        RectTransform rt = (RectTransform)g.transform;
        Vector3 s = rt.lossyScale;
        // Moves from the pivot to the rectangle's centre: with pivot (0,0), size 100x40, scale 1
        // and position (10,20) the tap lands on (60,40).
        Vector3 p = rt.position + new Vector3((0.5f - rt.pivot.x) * rt.sizeDelta.x * s.x, (0.5f - rt.pivot.y) * rt.sizeDelta.y * s.y, 0);
        // The position is treated as screen pixels, so anything outside 0..width by 0..height is
        // refused rather than tapped.
        if (p.x < 0 || p.y < 0 || p.x > Screen.width || p.y > Screen.height)
        {
            o.WriteLine(name + " is off screen");
            return;
        }
        // A second frame runs after the release so the game sees the button come up before the
        // next command.
        Input.set_mouse(p, true);
        frames(1);
        Input.set_mouse(p, false);
        frames(1);
    }

    // The buttons the game makes without a name of their own: an inventory slot by its item's name
    // (itm_shield), a button by the text on it (JUMP_C), a row's button by the row's text and the
    // button's name (room_1/btn, Clt_1/btn_add).
    static GameObject unnamed(string name)
    {
        GameObject game = GameObject.Find("game");
        // A name matching an item in the game parameters selects that item's inventory slot: an
        // active child of a hud_item whose canvas_button data equals the item type's number.
        item it = game == null ? null : Array.Find(game.GetComponent<game>()._game._game_parameters.items, x => x.name == name);
        if (it != null)
            return Engine.all_objects.FirstOrDefault(x => x.activeInHierarchy && x.transform.parent != null && x.transform.parent.GetComponent<hud_item>() != null
                && x.GetComponent<canvas_button>() != null && x.GetComponent<canvas_button>().data == (int)it.type);
        // Otherwise the text before the slash is matched against the text of an active Text
        // component.
        string[] p = name.Split('/');
        GameObject label = Engine.all_objects.FirstOrDefault(x => x.activeInHierarchy && x.GetComponent<Text>() != null && x.GetComponent<Text>().text == p[0]);
        if (label == null || label.transform.parent == null) return null;
        // With one part the label's parent is the button; with two, for example "Clt_1/btn_add",
        // it is the child named btn_add of the label's parent.
        Transform b = p.Length > 1 ? label.transform.parent.FindChild(p[1]) : label.transform.parent;
        // Returns null unless the result is active and carries a canvas_button.
        return b != null && b.gameObject.activeInHierarchy && b.GetComponent<canvas_button>() != null ? b.gameObject : null;
    }

    // The AR camera finds or loses card n: image target n of the card scanning screen.
    static void card(int n, bool found, TextWriter o)
    {
        GameObject b = Engine.all_objects.FirstOrDefault(x => x.name == "bracelet" && x.activeInHierarchy);
        // Refused when no active bracelet exists or n is outside its image_targets, so "card 5"
        // with five targets prints the message.
        if (b == null || n < 0 || n >= b.GetComponent<bracelet>().image_targets.Length)
        {
            o.WriteLine("no card " + n + " in view");
            return;
        }
        b.GetComponent<bracelet>().image_targets[n].GetComponent<Vuforia.TrackableBehaviour>()
            .set_status(found ? Vuforia.TrackableBehaviour.Status.TRACKED : Vuforia.TrackableBehaviour.Status.NOT_FOUND);
    }

    /// <summary>
    /// Reads a non-public instance field by name through reflection on the object's runtime type.
    /// </summary>
    static object field(object o, string name)
    {
        return o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
    }

    static string state_of(super_class x)
    {
        int st = ((state_machine)field(x, "_state_machine")).get_state();
        // A negative state prints as "standing"; any other value is shown by its super_class.state
        // name.
        return st < 0 ? "standing" : ((super_class.state)st).ToString();
    }

    // Where a carryable or a block stands, and a block's sounds.
    static string at(super_class x)
    {
        Transform t = (Transform)field(x, "_instance");
        // Only carryables and moveable blocks with a live instance report anything; every other
        // object gets an empty suffix.
        if (t == null || !(x is carryable || x is moveable_block)) return "";
        AudioSource a = t.GetComponent<AudioSource>();
        // For example " at 2.5,0.0,-3.5 snd_push/snd_push_stop": the position to one decimal, then
        // the names of all clips the instance's AudioSource has played.
        return string.Format(System.Globalization.CultureInfo.InvariantCulture, " at {0:0.0},{1:0.0},{2:0.0}", t.position.x, t.position.y, t.position.z)
            + (a != null && a.played.Count > 0 ? " " + string.Join("/", a.played.Select(c => c.name)) : "");
    }

    // The game state, the screens shown, the texts in view and the player's figures.
    static void show(TextWriter o)
    {
        GameObject go = GameObject.Find("game");
        game g = go != null ? go.GetComponent<game>() : null;
        // Until the "game" object and its game component exist, only this single line is printed.
        if (g == null)
        {
            o.WriteLine("state: loading");
            return;
        }
        int next = (int)field(g, "next_state");
        // A non-zero next_state adds the pending transition, as in "state: A -> B".
        o.WriteLine("state: " + (game_state)((state_machine)field(g, "_state_machine")).get_state()
            + (next != 0 ? " -> " + (game_state)next : ""));
        Transform[] roots = { g.state_front, g.main_buttons, g.slots_buttons, g.confirm_buttons, g.state_questions, g.state_explorer, g.state_the_end, g.state_ar };
        o.WriteLine("screens: " + string.Join(" ", roots.Where(t => t != null && t.gameObject.activeInHierarchy).Select(t => t.name)));
        // Every active, enabled Text with non-empty text is listed under its parent's name, with
        // line breaks shown as " / ".
        foreach (GameObject t in Engine.all_objects)
        {
            Text tx = t.activeInHierarchy ? t.GetComponent<Text>() : null;
            if (tx != null && tx.enabled && !string.IsNullOrEmpty(tx.text))
                o.WriteLine("  " + (t.transform.parent != null ? t.transform.parent.name + "/" : "") + t.name + ": " + tx.text.Replace("\n", " / "));
        }
        game_data gd = game_data.Instance();
        player_data p = gd.plr_data;
        // A room is found only while the explorer exists and its screen is active; the keys, room,
        // position, puzzles, objects, HUD and fight output all depend on it.
        room r = gd._explorer != null && g.state_explorer.gameObject.activeInHierarchy ? gd._explorer.get_room() : null;
        o.WriteLine("player: lives " + p.lives + "/" + p.lives_max + ", coins " + p.collectibles_count[(int)ItemType.Coins]
            + (r != null ? ", keys " + g.get_dungeon_keys() : "") + ", item " + (ItemType)p.current_item
            + (r != null ? ", room " + r.name : ""));
        if (g.state_ar.gameObject.activeInHierarchy)
        {
            // the card screen: the camera's focus, the characters on the cards, the prizes shown
            bracelet b = g.state_ar.GetComponent<bracelet>();
            o.WriteLine("focus: " + Vuforia.CameraDevice.Instance.focus_mode);
            for (int i = 0; i < b.image_targets.Length; i++)
                foreach (actor a in b.image_targets[i].GetComponentsInChildren<actor>())
                    o.WriteLine("  card " + i + ": " + a.name + " plays " + a.GetComponent<Animator>().GetCurrentAnimatorClipInfo(0)[0].clip.name
                        + (a.GetComponent<ar_jack>().attached_sword != null ? ", sword in hand" : ""));
            // Sword clashes are counted as the live clones of the sparkles prefab.
            int clashes = Engine.all_objects.Count(x => x.name == g.ptc_sparkles.name + "(Clone)");
            if (clashes > 0) o.WriteLine("  sword clashes: " + clashes);
            foreach (prize_hud ph in b.prizes.GetComponentsInChildren<prize_hud>())
                o.WriteLine("  prize: " + ph.name + ((bool)field(ph, "given") ? ", already given" : ""));
        }
        if (r != null)
        {
            Vector3 pp = gd._explorer.get_player().transform.position;
            // Adding 0 turns a negative zero into positive zero, so -0.04 prints as "0.0" and not
            // "-0.0".
            o.WriteLine("position: " + string.Join(" ", new[] { pp.x, pp.y, pp.z }.Select(v => (Math.Round(v, 1) + 0).ToString("0.0", System.Globalization.CultureInfo.InvariantCulture)))
                + ", camera setup " + gd._explorer._camera.current_setup + ", floor " + r.floor + ", island " + gd.get_string(gd._explorer.get_island().title));
            // Hearts are the lifebar Images whose names start with "h"; a heart counts as full
            // when its red channel is above 0.
            Image[] hearts = g._hud.lifebar.GetComponentsInChildren<Image>().Where(i => i.name.StartsWith("h")).ToArray();
            o.WriteLine("lifebar: " + hearts.Count(i => i.color.r > 0) + " of " + hearts.Length + " hearts full");
        }
        // Checks every value from 1 up to max minus 1 that is a defined _keys member and lists
        // those that are on.
        o.WriteLine("key flags: " + string.Join(" ", Enumerable.Range(1, (int)_keys.max - 1)
            .Where(k => Enum.IsDefined(typeof(_keys), k) && gd.key_is_on(k)).Select(k => ((_keys)k).ToString())));
        if (r != null)
        {
            // the items and puzzles: ammo, the dark halo's light, night, the player's last sounds, the room's objects
            dark_halo dh = gd._explorer.dark_halo.GetComponent<dark_halo>();
            o.WriteLine("puzzles: arrows " + p.collectibles_count[(int)ItemType.Itm_Bow] + ", bombs " + p.collectibles_count[(int)ItemType.Itm_Bomb]
                + ", halo " + (dh.gameObject.activeInHierarchy ? dh.light.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) : "off")
                + ", night " + (gd.key_is_on((int)_keys.night) ? "on" : "off")
                + ", sounds " + string.Join("/", gd._explorer.get_player().GetComponent<AudioSource>().played.TakeLast(3).Select(c => c.name))
                + ", efx " + string.Join(" ", Engine.all_objects.Where(g => g.activeInHierarchy && g.name.EndsWith("(Clone)")
                    && (g.GetComponent<arrow>() != null || g.GetComponent<bomb>() != null || g.GetComponents<Component>().Length == 1))
                    .GroupBy(g => g.name.Replace("(Clone)", "")).Select(e => e.Key + (e.Count() > 1 ? " x" + e.Count() : ""))));
            // Doors and stairs are left out; inactive objects print as "off".
            string[] objs = r.get_objects().Where(x => !(x is door) && !(x is stair)).Select(x => x.name + " "
                + (x.gameObject.activeSelf ? state_of(x) : "off") + at(x)).ToArray();
            if (objs.Length > 0) o.WriteLine("objects: " + string.Join(", ", objs));
        }
        if (r != null) show_hud(g, o);
        if (r != null) fight(o, gd._explorer, r);
    }

    // Exploring: the inventory's slots, the map's rooms and door markers, the tutorial hints and the
    // hints over objects, and the debug panels shown.
    static void show_hud(game g, TextWriter o)
    {
        hud h = g._hud;
        explorer ex = game_data.Instance()._explorer;
        item[] items = g._game._game_parameters.items;
        // Each active hud_item slot prints the item whose type matches its button's data ("?" if
        // none), then "*" when its check mark is shown and " xN" when its count is shown.
        Func<Transform, string> slots = col => string.Join(" ", col.Cast<Transform>().Where(t => t.gameObject.activeSelf && t.GetComponent<hud_item>() != null).Select(t =>
        {
            hud_item hi = t.GetComponent<hud_item>();
            item it = Array.Find(items, x => (int)x.type == hi.image.GetComponent<canvas_button>().data);
            return (it != null ? it.name : "?") + (hi.check.gameObject.activeSelf ? "*" : "") + (hi.info.gameObject.activeSelf ? " x" + hi.value.text : "");
        }));
        if (h.inventory.gameObject.activeInHierarchy)
            o.WriteLine("inventory: weapons " + slots(h.inventory_weapons) + "; items " + slots(h.inventory_items) + "; collectibles "
                + string.Join(" ", h.inventory_collectibles.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => "x" + t.GetComponent<hud_collectible>().value.text)));
        if (h.inventory_map.gameObject.activeInHierarchy)
            o.WriteLine("map: " + string.Join(", ", h.mesh_map.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t =>
                t.name.Substring(t.name.IndexOf(' ') + 1) + " " + (t.GetComponent<MeshRenderer>().materials.Length > 0 && t.GetComponent<MeshRenderer>().materials[0] != null ? t.GetComponent<MeshRenderer>().materials[0].name : "-")))
                + "; doors " + string.Join(" ", ex.get_hud_map_overlays().Cast<Transform>().Where(t => t.gameObject.activeInHierarchy).Select(t => t.GetComponent<map_element>())
                    .Select(m => (m.idx == 1 ? "done" : m.idx == 2 ? "undone" : "point") + (m.hide ? "" : "(here)"))));
        if (h.tutorial.gameObject.activeInHierarchy)
            o.WriteLine("tutorial: " + string.Join(" ", h.tutorial.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name)));
        // Each active hint prints its text and the name of the parent of the node it is attached
        // to.
        o.WriteLine("hints: " + string.Join(", ", ex.get_hud_hint().Cast<Transform>().Where(t => t.gameObject.activeInHierarchy && t.GetComponent<hint>() != null).Select(t =>
            t.GetComponent<hint>().hint_txt.text + " over " + t.GetComponent<link_to_node>().get_attached_node().parent.name)));
        // The debug panels are listed only while dbg_keys itself is shown.
        if (h.dbg_keys.gameObject.activeSelf) o.WriteLine("debug: " + string.Join(" ", new[] { h.dbg_keys, h.dbg_collectibles, h.dbg_jumps, h.dbg_save }.Where(t => t.gameObject.activeSelf).Select(t => t.name)));
    }

    static string xyz(Vector3 p)
    {
        // Rounds to one decimal and adds 0 so negative zero prints as 0.0, as in show's position
        // line.
        Func<float, float> r = v => (float)Math.Round(v, 1) + 0f;
        return string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0:0.0}, {1:0.0}, {2:0.0})", r(p.x), r(p.y), r(p.z));
    }

    // The fight: the player's state, animation, shield, terrain and camera zone; the room's enemies,
    // turrets, levers and brushes with their states; the bullets in flight.
    static void fight(TextWriter o, explorer ex, room r)
    {
        player pl = ex.get_player();
        Transform man = pl.transform.FindChild("_man_");
        // The hash of the current state of animator layer 0, or 0 when the player has no _man_
        // child.
        int anim = man != null ? man.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).fullPathHash : 0;
        string[] anims = { "Idle", "Shield", "Sword1", "Sword2", "Die", "Falling", "Collect", "Push", "Bow", "Shovel", "Launch" };
        zone cz = pl.get_camera_zone();
        // The hash is compared with "Base Layer." plus each known name; a state outside the list
        // prints "other".
        o.WriteLine("fight: " + (player_state)pl.get_state() + ", anim " + (anims.FirstOrDefault(a => Animator.StringToHash("Base Layer." + a) == anim) ?? "other")
            + (pl.attached_shield != null && pl.attached_shield.gameObject.activeSelf ? ", shield out" : "")
            + ((bool)field(pl, "slow_terrain") ? ", slow" : "") + ((bool)field(pl, "ice_terrain") ? ", ice" : "")
            + (cz != null ? ", camera " + cz.name : "")
            + ", bullets " + r.GetComponentsInChildren<bullet>().Length);
        foreach (super_class s in r.get_objects())
        {
            // Only enemies, dungeon objects, levers and brushes are listed; brushes always print
            // "standing".
            if (!(s is chasing_enemy || s is dungeon_object || s is lever || s is brush)) continue;
            string st = s is brush ? "standing" : ((super_class.state)((state_machine)field(s, "_state_machine")).get_state()).ToString();
            Transform inst = (Transform)field(s, "_instance");
            // Chasing enemies with a live instance also print their life field and position, for
            // example "life 2 at (3.5, 0.0, 3.0)".
            if (s is chasing_enemy && inst != null) st += ", life " + field(s, "life") + " at " + xyz(inst.position);
            // An inactive object prints "gone" instead of its state.
            o.WriteLine("  " + s.name + ": " + (s.gameObject.activeSelf ? st : "gone"));
        }
    }
}
