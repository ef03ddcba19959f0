// The game's scenes, as the scene files would hold them: "run_main" hands over to "game", which
// holds the screens, the explorer and the prefabs, with the inspector fields set. Art is blank.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static partial class scenes
{
    public static void register()
    {
        Engine.register_scene("run_main", () => go("run_main").AddComponent<run_main>());
        Engine.register_scene("game", build_game);
    }

    // ---------------- helpers ----------------
    static Font font;

    static GameObject go(string name, Transform parent = null)
    {
        GameObject g = new GameObject();
        g.name = name;
        if (parent != null) g.transform.SetParent(parent);
        g.transform.localPosition = new Vector3(0, 0, 0);
        return g;
    }

    // Adds a component and, for the game's own classes, gives its fields what a loaded scene gives
    // them: serialized strings, arrays and [Serializable] objects are never null.
    static T add<T>(GameObject g) where T : Component
    {
        T c = g.AddComponent<T>();
        if (typeof(T).Assembly != typeof(Component).Assembly) defaults(c);
        return c;
    }

    static void defaults(object o)
    {
        foreach (FieldInfo f in o.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            Type t = f.FieldType;
            if (f.IsDefined(typeof(NonSerializedAttribute)) || f.IsInitOnly || f.GetValue(o) != null) continue;
            if (t == typeof(string)) f.SetValue(o, "");
            else if (t.IsArray) f.SetValue(o, Array.CreateInstance(t.GetElementType(), 0));
            else if (t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly == o.GetType().Assembly && t.GetConstructor(Type.EmptyTypes) != null)
            {
                object v = Activator.CreateInstance(t);
                f.SetValue(o, v);
                defaults(v);
            }
        }
    }

    // A UI object: positions are local, in pixels, from the parent's centre.
    static RectTransform ui(string name, Transform parent, float x, float y, float w, float h)
    {
        GameObject g = go(name, parent);
        RectTransform rt = g.AddComponent<RectTransform>();
        rt.pivot = new Vector2(0.5f, 0.5f);
        rt.sizeDelta = new Vector2(w, h);
        rt.localPosition = new Vector3(x, y, 0);
        return rt;
    }

    // A screen root: an overlay canvas over the whole 1280x720 screen.
    static RectTransform screen(string name, Transform parent = null)
    {
        RectTransform rt = ui(name, parent, 0, 0, Screen.width, Screen.height);
        if (parent == null) rt.position = new Vector3(Screen.width / 2, Screen.height / 2, 0);
        rt.gameObject.AddComponent<Canvas>().scaleFactor = 1;
        return rt;
    }

    static Text text(string name, Transform parent, float x, float y, string s, float w = 300, float h = 40)
    {
        Text t = ui(name, parent, x, y, w, h).gameObject.AddComponent<Text>();
        t.font = font;
        t.fontSize = 20;
        t.text = s;
        return t;
    }

    // A text whose key localized_text swaps for the strings data's text at start.
    static Text label(Transform parent, string key)
    {
        Text t = text("label", parent, 0, 0, key);
        add<localized_text>(t.gameObject);
        return t;
    }

    static Image image(string name, Transform parent, float x, float y, float w, float h)
    {
        Image i = ui(name, parent, x, y, w, h).gameObject.AddComponent<Image>();
        i.sprite = sprite;
        return i;
    }

    static canvas_button button(string name, Transform parent, float x, float y, float w, float h, Transform receiver, int fn, int data = 0, string key = null)
    {
        GameObject g = image(name, parent, x, y, w, h).gameObject;
        add<input>(g);
        canvas_button b = add<canvas_button>(g);
        b.working = true;
        b.receiver = receiver;
        b.function_id = fn;
        b.data = data;
        if (key != null) label(g.transform, key);
        return b;
    }

    static Transform prefab(GameObject g)
    {
        Engine.make_prefab(g);
        return g.transform;
    }

    static Sprite sprite;
    static Texture2D texture;
    static AudioClip clip(string name) { AudioClip c = new AudioClip(); c.name = name; return c; }

    // ---------------- the "game" scene ----------------
    static void build_game()
    {
        font = new Font();
        sprite = new Sprite();
        texture = new Texture2D();

        // The game object comes first so its name is there; its scripts are added last, so the
        // explorer and its hud have started when game.Start initializes them.
        GameObject game_obj = go("game");
        Transform gt = game_obj.transform;

        GameObject parms = go("parameters");
        game_parameters gp = add<game_parameters>(parms);
        add<parameters>(parms);
        actor_shop_items shop_items = add<actor_shop_items>(parms);
        game_selector selector = add<game_selector>(go("game_selector"));
        selector._parameters = parms.GetComponent<parameters>();
        selector._game_parameters = gp;

        explorer ex = build_explorer();
        fill_parameters(gp, shop_items);
        hud_items();

        // fader
        RectTransform fd = screen("fader");
        fader f = add<fader>(fd.gameObject);
        f.quad = image("quad", fd, 0, 0, Screen.width, Screen.height).gameObject;
        RawImage white = ui("white", fd, 0, 0, Screen.width, Screen.height).gameObject.AddComponent<RawImage>();
        white.texture = texture;
        f.white = white.gameObject;
        f.colors = new Color[] { new Color(1, 1, 1, 1) };
        f.textures = new Texture[] { texture };

        // front: main buttons, the other games panel under them, the slots and the confirm screen
        RectTransform front = screen("front");
        RectTransform main_buttons = ui("main_buttons", front, 0, 0, Screen.width, Screen.height);
        button("play", main_buttons, 0, 150, 300, 80, gt, (int)button_type.play, 0, "str_play");
        button("slots", main_buttons, 0, 50, 300, 80, gt, (int)button_type.slots, 0, "str_slots");
        canvas_button btn_questions = button("btn_questions", main_buttons, 0, -50, 300, 80, gt, (int)button_type.map, 0, "str_questions");
        button("facebook", main_buttons, 560, 300, 120, 80, gt, (int)button_type.other, 10);
        // Shown with its bottom at the screen's foot, hidden 300 pixels below the screen.
        RectTransform dock = ui("games_dock", main_buttons, 0, -300, Screen.width, 100);
        RectTransform games = ui("hud_games", dock, 0, -300, Screen.width, 100);
        add<hud_games>(games.gameObject);
        add<platform_specific>(games.gameObject).android = true;
        for (int i = 1; i <= 5; i++)
            button("store_" + i, games, -500 + 250 * (i - 1), 0, 200, 80, gt, (int)button_type.other, i);

        RectTransform slots_buttons = ui("slots_buttons", front, 0, 0, Screen.width, Screen.height);
        for (int i = 0; i < 3; i++)
        {
            RectTransform sl = ui("slot_" + i, slots_buttons, -400 + 400 * i, 0, 360, 480);
            sl.gameObject.AddComponent<RawImage>().texture = texture;
            ui_save_slot s = add<ui_save_slot>(sl.gameObject);
            s.id = i;
            s.img = new Texture2D[] { new Texture2D(), new Texture2D() };
            s.text = text("text", sl, 0, 160, "", 340, 100);
            button("load_" + i, sl, 0, 20, 300, 120, gt, (int)button_type.load_data, i, "str_play");
            s.del_btn = button("delete_" + i, sl, -90, -170, 150, 80, gt, (int)button_type.erase_request, i, "str_delete").transform;
            s.ar_btn = button("ar_" + i, sl, 90, -170, 150, 80, gt, (int)button_type.set_data, i, "str_ar").transform;
        }
        button("back", slots_buttons, -540, 300, 160, 80, gt, (int)button_type.back, 0, "str_back");

        RectTransform confirm_buttons = ui("confirm_buttons", front, 0, 0, Screen.width, Screen.height);
        label(confirm_buttons, "str_erase_confirm").transform.localPosition = new Vector3(0, 150, 0);
        button("erase_yes", confirm_buttons, -150, 0, 200, 100, gt, (int)button_type.erase_data, 0, "str_yes");
        button("erase_no", confirm_buttons, 150, 0, 200, 100, gt, (int)button_type.erase, 0, "str_no");

        // questions
        RectTransform questions = screen("questions");
        questionario q = add<questionario>(questions.gameObject);
        q.panel = image("panel", questions, 0, 0, Screen.width, Screen.height);
        q.question = text("question", questions, 0, 220, "", 1000, 100);
        q.answers = new Image[4];
        for (int n = 0; n < 4; n++)
        {
            string letter = ((char)('a' + n)).ToString();
            q.answers[n] = image("answer_" + letter, questions, 0, 100 - 110 * n, 800, 90);
            text("text", q.answers[n].transform, 0, 0, "", 780, 80);
            add<input>(q.answers[n].gameObject);
            canvas_button b = add<canvas_button>(q.answers[n].gameObject);
            b.working = true;
            b.receiver = questions;
            b.data = n;
        }

        // the end, hidden in the scene until the game ends
        RectTransform the_end = screen("the_end");
        label(the_end, "str_the_end");
        the_end.gameObject.SetActive(false);
        Transform ar = build_ar();

        // the game object's scripts, wired to all of the above
        add<input>(game_obj);
        add<HideAndroidButtons>(game_obj);
        game g = add<game>(game_obj);
        g._hud = ex._hud.GetComponent<hud>();
        g._game = selector;
        g.btn_questions = btn_questions.transform;
        g.state_front = front;
        g.state_explorer = ex.transform;
        g.state_questions = questions;
        g.state_the_end = the_end;
        g.state_ar = ar;
        g.fader_canvas = fd;
        g.main_buttons = main_buttons;
        g.slots_buttons = slots_buttons;
        g.confirm_buttons = confirm_buttons;
        g.ptc_sparkles = prefab(go("ptc_sparkles"));
        g.music_front = clip("music_front");
        g.snd_coin_increase = clip("snd_coin_increase");
        g.snd_heart_increase = clip("snd_heart_increase");
        g.snd_shovel_dig = clip("snd_shovel_dig");
        g.snd_shovel_fail = clip("snd_shovel_fail");
        ex._game = g;
        // state_map, state_sea and state_shop are reached from no screen and stay empty.
    }

    static void fill_parameters(game_parameters gp, actor_shop_items shop_items)
    {
        parms = gp;
        gp.items = new item[0];
        add_item("itm_empty", ItemType.Itm_Empty, _keys.item_empty, true);
        add_item("itm_shield", ItemType.Itm_Shield, _keys.item_shield, true);
        add_item("itm_sword", ItemType.Itm_Sword, _keys.item_sword, true);
        add_item("coin", ItemType.CoinA, _keys.none, false);
        add_item("heart", ItemType.Heart, _keys.none, false);
        add_item("big_heart", ItemType.BigHeart, _keys.none, false);
        add_item("key", ItemType.Key, _keys.none, false);
        gp.map_materials = new Material[] { new Material(), new Material(), new Material() };
        for (int i = 0; i < 3; i++) gp.map_materials[i].name = new[] { "unvisited", "visited", "current" }[i];
        gp.hint_icons = new Sprite[] { sprite, sprite, sprite, sprite, sprite };
        gp.hint_texts = new string[] { "open", "click", "push", "talk", "grab" };
        GameObject door = go("door");
        BoxCollider trigger = door.AddComponent<BoxCollider>();
        trigger.isTrigger = true;
        trigger.center = new Vector3(0, 1, 0);
        trigger.size = new Vector3(2, 2, 0.5f);
        default_parameters door_hint = add<default_parameters>(door);
        door_hint.show_hint = _hint_type.open;
        door_hint.hint_offset_3d = new Vector3(0, 2.5f, 0);
        gp.doors = new Transform[] { prefab(door) };
        gp.stairs = new Transform[] { prefab(go("stair")) };
        gp.islands = new Transform[] { build_island(), build_island_b(), things_island(), fight_island(), puzzles_island() };
        gp.initial_keys_owned = new _keys[] { _keys.item_shield };
        collectible coins = new collectible();
        coins.type = ItemType.CoinA;
        coins.count = 10;
        gp.initial_collectibles = new collectible[] { coins };
        gp.launch_force = new Vector4(0, 4, 6, 10);
        gp.launch_bomb_force = new Vector4(0, 4, 6, 10);
        gp.player_speed = 4;
        gp.player_gravity = 10;
        gp.player_impact_time = 0.2f;
        gp.enemy_impact_time = 0.2f;
        gp.player_start_fall_meters = 1.5f;
        gp.player_diefade_fall_meters = 4;
        gp.player_die_fall_meters = 6;
        gp.enemy_hit_color = new Color(1, 0, 0, 1);
        gp.plr_hit_color = new Color(1, 0, 0, 1);
        gp.dark_with_lamp = texture;
        gp.dark_without_lamp = texture;
        gp.hit_prefab = prefab(go("hit"));
        gp.hit_fail_prefab = prefab(go("hit_fail"));
        foreach (FieldInfo fi in typeof(game_parameters).GetFields())
            if (fi.FieldType == typeof(AudioClip)) fi.SetValue(gp, clip(fi.Name));

        // the player's character: one character with one skin, the model the animator drives
        GameObject man = go("man");
        add<actor>(man);
        man.AddComponent<AudioSource>();
        // the biped's root bone, a metre up with its z axis up as models have it: carried things ride on it
        Transform bip = go("Bip001", man.transform).transform;
        bip.localPosition = new Vector3(0, 1, 0);
        bip.localRotation = Quaternion.Euler(-90, 0, 0);
        make_animator(man);
        GameObject character = go("character_0");
        add<actor_character>(character).skins = new Transform[] { prefab(man) };
        shop_items.characters = new Transform[] { prefab(character) };
        shop_items.shields = new Transform[] { prefab(go("shield")) };
        // the sword the characters wear: its collider marks the blade, where two swords clash
        GameObject sword = go("weapon_sword");
        add<actor_weapon>(sword);
        sword.AddComponent<SphereCollider>().isTrigger = true;
        shop_items.weapons = new Transform[] { prefab(sword) };
    }

    // The game's parameters, which the island builders fill their prefab banks and items into.
    static game_parameters parms;

    // An item prefab appended to game_parameters.items, unless one of its type is there already.
    static item add_item(string name, ItemType type, _keys key, bool inventory)
    {
        item found = Array.Find(parms.items, x => x.type == type);
        if (found != null) return found;
        GameObject g = go(name);
        item i = add<item>(g);
        i.type = type;
        i.key = key;
        i.icon = sprite;
        i.hud_inventory = inventory;
        prefab(g);
        parms.items = parms.items.Append(i).ToArray();
        return i;
    }

    // Appends a prefab to one of game_parameters' banks and gives the prefab_idx that names it.
    static int bank(ref Transform[] b, Transform prefab)
    {
        b = b.Append(prefab).ToArray();
        return b.Length - 1;
    }

    // The player's animator, with the states the code plays and its Hit and Action events.
    static void make_animator(GameObject man)
    {
        Animator a = man.AddComponent<Animator>();
        anim_extra_state_machine steps = events(anim_cmd.Step, 25, 25, anim_cmd.Step, 75, 75);
        steps.loop = true;
        a.add_state("Idle", 1, true, steps);
        foreach (string st in new[] { "IdleLamp", "IdleCarry", "Push_Idle", "Shield", "Bow", "Falling" })
            a.add_state(st, 1, true);
        a.add_state("Die", 1.5f, false);
        foreach (string st in new[] { "Punch", "Sword1", "Sword2" })
            a.add_state(st, 0.5f, false, events(anim_cmd.Hit, 30, 60));
        a.add_state("Shovel", 1, false, events(anim_cmd.Action, 50, 50));
        a.add_state("Push", 1, false);
        a.add_transition("Push", "Push_Idle");
        foreach (string st in new[] { "Collect", "Launch", "Hit" })
            a.add_state(st, 0.5f, false);
        foreach (string st in new[] { "Punch", "Sword1", "Sword2", "Shovel", "Collect", "Launch", "Hit" })
            a.add_transition(st, "Idle");
    }

    // A state behaviour firing the given events: command, start and end in percent of the clip.
    static anim_extra_state_machine events(params object[] ev)
    {
        anim_extra_state_machine b = new anim_extra_state_machine();
        defaults(b);
        b.extra.events = new extra_efx_event[ev.Length / 3];
        for (int i = 0; i < ev.Length / 3; i++)
        {
            extra_efx_event e = new extra_efx_event();
            defaults(e);
            e.command = (anim_cmd)ev[3 * i];
            e.time_range.rangeStart = (int)ev[3 * i + 1];
            e.time_range.rangeEnd = (int)ev[3 * i + 2];
            b.extra.events[i] = e;
        }
        return b;
    }

    // ---------------- the card scanning screen ----------------
    // "bracelet", hidden in the scene until AR is entered: child 0 the AR camera (with the sound
    // of taps), the intro, the overlays and buttons, and the eight image targets.
    static Transform build_ar()
    {
        RectTransform br = screen("bracelet");
        bracelet b = add<bracelet>(br.gameObject);
        add<input>(br.gameObject);
        br.gameObject.AddComponent<AudioSource>();
        GameObject cam = go("ARCamera", br);
        b.camera = cam.AddComponent<Camera>();
        cam.AddComponent<AudioSource>();
        cam.AddComponent<Vuforia.VuforiaBehaviour>();
        b.instructions = image("instructions", br, 0, 0, Screen.width, Screen.height);
        b.text = label(br, "str_ar_instructions");
        b.text.transform.localPosition = new Vector3(0, 250, 0);
        b.autofoc = button("ar_focus", br, 0, -200, 160, 160, br, 1255).GetComponent<Image>();
        b.aftext = label(br, "str_ar_focus");
        b.aftext.transform.localPosition = new Vector3(0, -310, 0);
        add<focus>(cam).text = b.aftext;
        button("ar_back", br, -540, 300, 160, 80, br, 255, 0, "str_back");
        b.back_button = image("back_button", br, 540, 300, 160, 80).transform;
        b.prizes = ui("prizes", br, 0, 0, Screen.width, Screen.height);
        b.prize_heart = prize("prize_heart", 100, "str_prize_heart");
        b.prize_coins = prize("prize_coins", 0, "str_prize_coins");
        b.prize_weapon = image("prize_weapon", br, 0, -100, 300, 80).transform;
        label(b.prize_weapon, "str_prize_weapon");
        b.prize_weapon.gameObject.SetActive(false);
        RawImage front = ui("front", br, 0, 0, Screen.width, Screen.height).gameObject.AddComponent<RawImage>();
        front.texture = texture;
        b.front = front;
        b.prefabs = new Transform[] { ar_actor(0), ar_actor(1) };
        b.image_targets = new Transform[8];
        for (int i = 0; i < 8; i++)
        {
            // the cards lie in a row on the table, each beside its partner (0 4 1 5 2 6 3 7): the
            // characters of neighbouring cards are a sword's reach apart
            GameObject t = go("card_" + i, br);
            t.transform.localPosition = new Vector3(-350 + 100 * (2 * (i % 4) + i / 4), 0, 0);
            t.AddComponent<Vuforia.MultiTargetBehaviour>();
            t.AddComponent<Vuforia.WireframeTrackableEventHandler>();
            b.image_targets[i] = t.transform;
        }
        // the coins prize is collected under Coins, which needs an item of that type
        add_item("coins", ItemType.Coins, _keys.none, false);
        b.sound_select = clip("sound_select");
        b.voices = new AudioClip[10];
        for (int i = 0; i < 10; i++) b.voices[i] = clip("voice_" + i);
        br.gameObject.SetActive(false);
        return br;
    }

    // A prize notice: prize_hud and an Image, its text the first child.
    static Transform prize(string name, float y, string key)
    {
        Image i = image(name, null, 0, y, 300, 80);
        label(i.transform, key);
        add<prize_hud>(i.gameObject);
        return prefab(i.gameObject);
    }

    // A character shown on a card: actor id 0 or 1, with the talk and sword animations and the
    // mounts actor puts the sword and the shield on, half a unit before it.
    static Transform ar_actor(int id)
    {
        GameObject a = go("ar_actor_" + id);
        add<actor>(a).id = id;
        go("sword", a.transform).AddComponent<MeshRenderer>().transform.localPosition = new Vector3(0, 1, 0.5f);
        go("shield", a.transform).AddComponent<MeshRenderer>().transform.localPosition = new Vector3(-0.3f, 1, 0.3f);
        a.AddComponent<AudioSource>();
        Animator an = a.AddComponent<Animator>();
        an.add_state("Idle", 1, true);
        an.add_state("TalkCard", 2, false);
        an.add_state("CardSword1", 1, false, events(anim_cmd.Hit, 40, 60));
        an.add_state("CardSword2", 1, false, events(anim_cmd.Hit, 40, 60));
        foreach (string st in new[] { "TalkCard", "CardSword1", "CardSword2" })
            an.add_transition(st, "Idle");
        return prefab(a);
    }

    // ---------------- the explorer, its hud, player and camera ----------------
    static explorer build_explorer()
    {
        GameObject eo = go("explorer");
        explorer ex = add<explorer>(eo);

        GameObject co = go("camera", eo.transform);
        Camera cam = co.AddComponent<Camera>();
        cam.fieldOfView = 30;
        cam.nearClipPlane = 0.3f;
        // where the scene leaves it: over the start, looking down on room_a (the hints over the
        // objects of the first room are placed before the camera follows the player)
        co.transform.position = new Vector3(0, 8, -12);
        co.transform.LookAt(new Vector3(0, 0, -4));
        camera c = add<camera>(co);
        c.setups = new camera_setup[] { new camera_setup(), new camera_setup() };
        c.setups[0].offset_distance = 8;
        c.setups[0].offset_height = 8;
        c.setups[1].offset_distance = 4;
        c.setups[1].offset_height = 3;
        ex._camera = c;

        // hud
        RectTransform hr = screen("hud", eo.transform);
        hr.position = new Vector3(Screen.width / 2, Screen.height / 2, 0);
        hud h = add<hud>(hr.gameObject);
        ex._hud = hr;
        // the hud's camera, which its buttons made at start test taps with: it sees the hud's plane
        // as the screen, pixel for pixel
        GameObject hc = go("hud_camera", eo.transform);
        hc.transform.position = new Vector3(Screen.width / 2, Screen.height / 2, -Screen.height / 2 / (float)Math.Tan(Math.PI / 6));
        hc.AddComponent<Camera>().fieldOfView = 60;
        h.camera = hc.transform;

        RectTransform dialog = ui("dialog", hr, 0, -250, 900, 180);
        dialog.gameObject.AddComponent<Image>().sprite = sprite;
        dialog_handler dh = add<dialog_handler>(dialog.gameObject);
        ex.dialog_text = text("text", dialog, 0, 0, "", 860, 160);
        dh.cnt_text = image("cnt_text", dialog, 420, -70, 30, 30).transform;
        dh.dlg_yes = image("dlg_yes", dialog, 300, -120, 100, 60).transform;
        dh.dlg_no = image("dlg_no", dialog, 420, -120, 100, 60).transform;
        ex.dialog_info = image("dialog_info", hr, 0, 0, 400, 300);
        ex.dialog_giveme = image("dialog_giveme", dialog, 380, 70, 80, 80);
        ex.dialog_giveme_quantity = text("quantity", ex.dialog_giveme.transform, 0, -30, "", 80, 30);

        RectTransform life = ui("lifebar", hr, -400, 320, 400, 40);
        add<hud_lifebar>(life.gameObject).heart_states = new Sprite[] { sprite };
        for (int i = 0; i < 10; i++) image("h" + i, life, -180 + 40 * i, 0, 36, 36);
        h.lifebar = life;
        RectTransform coins = ui("coins", hr, -580, 250, 80, 60);
        coins.gameObject.AddComponent<RawImage>().texture = texture;
        text("text", coins, 60, 0, "", 80, 40);
        add<hud_coins>(coins.gameObject);
        h.coins = coins;
        RectTransform keys = ui("keys", hr, -580, 180, 80, 60);
        text("text", keys, 60, 0, "", 80, 40);
        add<hud_keys>(keys.gameObject);
        h.keys = keys;
        RectTransform tut = ui("tutorial", hr, 0, 200, 400, 100);
        hud_tutorial ht = add<hud_tutorial>(tut.gameObject);
        ht.action = image("action", tut, -150, 0, 80, 80).transform;
        ht.item = image("item", tut, -50, 0, 80, 80).transform;
        ht.menu = image("menu", tut, 50, 0, 80, 80).transform;
        ht.lever = image("lever", tut, 150, 0, 80, 80).transform;
        h.tutorial = tut;

        // the on-screen joypad
        RectTransform jp = ui("joypad", hr, 0, 0, Screen.width, Screen.height);
        h.joypad = jp;
        Transform btn_item = image("btn_item", jp, 420, -300, 100, 100).transform;
        image("btn_item", btn_item, 0, 0, 80, 80);
        h.joypad_item = image("item_icon", btn_item, 0, 0, 60, 60).transform;
        Transform btn_lever = image("btn_lever", jp, -450, -200, 200, 200).transform;
        h.joypad_lever = btn_lever;
        h.joypad_btn_menu = image("btn_menu", jp, 580, 300, 80, 80).transform;
        h.btn_inventory = button("btn_inventory", hr, 580, 200, 80, 80, eo.transform, 100).transform;
        h.item_pnl = image("item_pnl", hr, 300, -300, 80, 60).transform;
        text("text", h.item_pnl, 0, 0, "", 80, 40);

        // inventory
        RectTransform inv = ui("inventory", hr, 0, 0, Screen.width, Screen.height);
        h.inventory = inv;
        h.inventory_weapons = ui("weapons", inv, -120, 0, 100, 600);
        h.inventory_items = ui("items", inv, 0, -80, 600, 100);
        h.inventory_collectibles = ui("collectibles", inv, 120, 0, 100, 600);
        // the map: in the inventory, and over the game by the map button (hud function 1)
        RectTransform map = ui("map", hr, 0, 100, 400, 300);
        h.inventory_map = map;
        ui("player", map, 0, 0, 20, 20);
        ex._hud_map = map;
        ex._hud_map_overlays = ui("overlays", map, 0, 0, 400, 300);
        h.map_name = text("map_name", inv, 0, 300, "");
        h.map_floor = text("map_floor", inv, 0, 260, "");
        h.hud_map_name = text("hud_map_name", hr, 0, 300, "");
        h.hud_map_floor = text("hud_map_floor", hr, 0, 260, "");
        h.hud_map_name.gameObject.SetActive(false);
        h.hud_map_floor.gameObject.SetActive(false);
        h.btn_map = button("btn_map", hr, 580, 0, 80, 60, hr, 1).transform;
        h.btn_inv = button("btn_inv", inv, -440, -300, 100, 80, eo.transform, 100).transform;
        RectTransform desc = ui("item_description", inv, 0, -200, 600, 150);
        text("text", ui("description", desc, 0, 0, 500, 140), 0, 0, "", 480, 130);
        image("itm", desc, -260, 0, 80, 80);
        button("close", desc, 260, 50, 60, 60, hr, 21);
        h.hud_item_description = desc;
        h.mesh_map = go("mesh_map", hr).transform;
        ex.mesh_map = h.mesh_map;

        RectTransform iname = ui("island_name", hr, 0, 150, 800, 150);
        hud_island_name hin = add<hud_island_name>(iname.gameObject);
        hin.title = text("title", iname, 0, 30, "", 780, 60);
        hin.bar = ui("bar", iname, 0, 0, 600, 6).gameObject.AddComponent<RawImage>();
        hin.subtitle = text("subtitle", iname, 0, -30, "", 780, 40);
        h.island_name = hin;

        RectTransform hints = ui("hints", hr, 0, 0, Screen.width, Screen.height);
        hints.gameObject.AddComponent<Canvas>().scaleFactor = 1;
        ex._hud_hint = hints;
        RectTransform halo = ui("dark_halo", hr, 0, 0, Screen.width, Screen.height);
        dark_halo dk = add<dark_halo>(halo.gameObject);
        dk.eye = ui("eye", halo, 0, 0, Screen.width, Screen.height).gameObject.AddComponent<RawImage>();
        ex.dark_halo = halo;

        // debug panels behind hud function 30, hung from the top of the screen (their rows go down
        // from y = -80)
        RectTransform dbg_top = ui("dbg_top", hr, 0, Screen.height / 2, Screen.width, 0);
        h.dbg_keys = ui("dbg_keys", dbg_top, -400, -80, 300, 600);
        h.dbg_collectibles = ui("dbg_collectibles", dbg_top, 0, -80, 300, 600);
        h.dbg_jumps = ui("dbg_jumps", dbg_top, 400, -80, 300, 600);
        h.dbg_save = button("dbg_save", hr, 580, -200, 80, 60, hr, 3).transform;
        button("dbg", hr, 580, 100, 80, 60, hr, 30);

        // hud prefabs
        h.prefab_item = slot_prefab("hud_item", "wpn", 20);
        h.prefab_weapon = slot_prefab("hud_weapon", "wpn", 10);
        h.prefab_collectible = slot_prefab("hud_collectible", "itm", 20);
        RectTransform kt = ui("keytest", null, 0, 0, 280, 28);
        kt.gameObject.AddComponent<Image>();
        add<keytest>(kt.gameObject);
        text("text", kt, -40, 0, "", 180, 28);
        button("btn", kt, 90, 0, 40, 28, null, 1);
        button("btn_add", kt, 130, 0, 40, 28, null, 2);
        h.prefab_keytest = prefab(kt.gameObject);
        RectTransform ct = ui("coltest", null, 0, 0, 280, 28);
        ct.gameObject.AddComponent<Image>();
        add<coltest>(ct.gameObject);
        text("text", ct, -60, 0, "", 140, 28);
        text("num", ct, 40, 0, "", 40, 28);
        button("btn_add", ct, 90, 0, 40, 28, null, 3);
        button("btn_sub", ct, 130, 0, 40, 28, null, 4);
        h.prefab_coltest = prefab(ct.gameObject);
        canvas_button jt = button("jumptest", null, 0, 0, 280, 50, null, 1);
        jt.receiver = jt.transform;
        add<jumptest>(jt.gameObject);
        text("text", jt.transform, 0, 0, "", 260, 40);
        h.prefab_jumptest = prefab(jt.gameObject);

        // explorer prefabs
        RectTransform hp = ui("hint", null, 0, 0, 120, 60);
        hint hn = add<hint>(hp.gameObject);
        hn.hint_img = image("img", hp, -30, 0, 50, 50);
        hn.hint_txt = text("txt", hp, 30, 0, "", 80, 40);
        add<link_to_node>(hp.gameObject);
        ex.hint_prefab = prefab(hp.gameObject);
        Image md = image("map_door", null, 0, 0, 16, 16);
        add<map_element>(md.gameObject).sprites = new Sprite[] { sprite, sprite, sprite };
        ex.map_door_prefab = prefab(md.gameObject);
        Text num = text("item_num", null, 0, 0, "");
        add<link_to_node>(num.gameObject);
        ex.prefab_item_num = prefab(num.gameObject);

        // the player, a direct child of the explorer
        GameObject po = go("player", eo.transform);
        CharacterController cc = po.AddComponent<CharacterController>();
        cc.center = new Vector3(0, 1, 0);
        cc.radius = 0.4f;
        add<input>(po);
        player pl = add<player>(po);
        pl._camera = c;
        pl.dummy = go("dummy", po.transform).transform;
        pl.attached_shield = go("shield", po.transform).transform;
        GameObject sword = go("sword", po.transform);
        // the sword's reach: in front of the player, low enough for bullets to fly over it
        SphereCollider reach = sword.AddComponent<SphereCollider>();
        reach.isTrigger = true;
        reach.center = new Vector3(0, 0.3f, 0.7f);
        pl.attached_sword = sword.transform;
        pl.attached_sword_rest = go("sword_rest", po.transform).transform;
        pl.prefab_shovel_particle = prefab(go("shovel_particle"));
        pl.prefab_shovel_sparkles = prefab(go("shovel_sparkles"));
        joypad j = add<joypad>(po);
        j.btn_yes = image("btn_yes", jp, 450, -200, 100, 100).transform;
        j.btn_no = image("btn_no", jp, 580, -200, 100, 100).transform;
        j.btn_item = btn_item;
        j.btn_action = image("btn_action", jp, 560, -300, 100, 100).transform;
        j.btn_menu = h.joypad_btn_menu;
        j.btn_lever = btn_lever;
        j.btn_compass = image("btn_compass", btn_lever, 0, 0, 200, 200).transform;
        j.btn_ball = image("btn_ball", btn_lever, 0, 0, 80, 80).transform;
        virtual_joypad vj = add<virtual_joypad>(po);
        vj.button = new Transform[] { j.btn_action, j.btn_item, j.btn_menu, j.btn_yes, j.btn_no };
        vj.cam = cam;
        vj.canvas = hr.GetComponent<Canvas>();
        vj.hud_joypad = j;
        ex._player = pl;
        return ex;
    }

    // The inventory's own items: a collectible shown with its count (the debug panel adds and takes
    // it) and a one-off item with a description (the portal key a pickup gives).
    static void hud_items()
    {
        add_item("shell", ItemType.Clt_1, _keys.none, true).npc_collectible = true;
        item pk = add_item("portal_key", ItemType.ExtraKey_1, _keys.extra_1, true);
        pk.itm_collectible = true;
        pk.description_dialog = "dlg_desc_portal_key";
    }

    // An inventory slot: hud_item or hud_collectible on the root, the button child named btn.
    static Transform slot_prefab(string name, string btn, int fn)
    {
        RectTransform r = ui(name, null, 0, 0, 100, 100);
        button(btn, r, 0, 0, 90, 90, null, fn);
        RectTransform info = ui("info", r, 30, -30, 40, 30);
        Text value = text("value", info, 0, 0, "", 40, 30);
        if (btn == "itm")
        {
            hud_collectible hc = add<hud_collectible>(r.gameObject);
            hc.image = r.FindChild(btn);
            hc.info = info;
            hc.value = value;
        }
        else
        {
            hud_item hi = add<hud_item>(r.gameObject);
            hi.image = r.FindChild(btn);
            hi.info = info;
            hi.value = value;
            hi.check = image("check", r, -30, 30, 30, 30).transform;
            hi.check.gameObject.SetActive(false);
        }
        // the count and the check mark show when the inventory fills the slot with them
        info.gameObject.SetActive(false);
        return prefab(r.gameObject);
    }
}
