/*
 * Runs the game's top-level flow as screen states in a state_machine, each with an enter, update
 * and exit callback registered in Start. A screen change asked for through change_state is only
 * recorded at first. Update then waits briefly, fades the shared game_data fade_white value up to
 * 1, switches state and fades it back down. UI buttons reach button_click as int arrays, which
 * select, erase or load save slots and move between screens. The class also keeps one island_info
 * per configured island, plus the player's lives, collectibles and keys, and writes them through
 * the game_data save wrapper on leaving exploration, on quit and when the wrapper flags a save.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// MonoBehaviour whose Inspector fields hold the screen roots, button groups and sound clips used
/// by the state callbacks; Start stores it in game_data so other code reaches it as
/// _gamedata._game.
/// </summary>
public class game : MonoBehaviour
{
    public hud _hud;
    public Transform btn_questions;
    public game_selector _game;
    /// <summary>
    /// Screen roots. close_all hides whichever are assigned, and each enter callback then shows the
    /// one it needs.
    /// </summary>
    public Transform state_front;
    public Transform state_the_end;
    public Transform state_map;
    public Transform state_ar;
    public Transform state_explorer;
    public Transform state_questions;
    public Transform state_shop;
    public Transform state_sea;
    public Transform fader_canvas;
    /// <summary>
    /// Three button groups under state_front. The front, slots and confirm states each show exactly
    /// one of them.
    /// </summary>
    public Transform main_buttons;
    public Transform slots_buttons;
    public Transform confirm_buttons;
    public Transform ptc_sparkles;
    public AudioClip music_front;
    public AudioClip snd_coin_increase;
    public AudioClip snd_heart_increase;
    public AudioClip snd_shovel_fail;
    public AudioClip snd_shovel_dig;
    
    /// <summary>
    /// Pending target state. While it differs from ID_NONE, Update fades out toward it instead of
    /// fading in, and button_click ignores presses.
    /// </summary>
    private int next_state;
    /// <summary>
    /// Seconds left before the fade-out toward next_state begins; change_state sets it to 0.125.
    /// </summary>
    private float wait_change;

    /// <summary>
    /// One entry per island in the game parameters, in the same order, so index i in both refers to
    /// the same island. Each entry is saved under its island GameObject's name.
    /// </summary>
    private island_info[] i_infos;
    private state_machine _state_machine;
    private input _input;
    /// <summary>
    /// Reset to false by every enter callback.
    /// </summary>
    private bool pressed;

    private game_data _gamedata;

    /// <summary>
    /// Units of fade_white per second. A full fade from 0 to 1 takes 0.5 s.
    /// </summary>
    private float fade_speed = 2.0f;

    private AudioSource audio_source;

    /// <summary>
    /// -1 means no island is chosen. Map enter resets it and go_island sets it.
    /// </summary>
    private int selected_island = -1;

    public island_info[] get_island_infos()
    {
        return i_infos;
    }

    public game_parameters get_game_parms()
    {
        // Fetches the game_parameters component from the same object as _game._parameters.
        return _game._parameters.GetComponent<game_parameters>();
    }

    public parameters get_parms()
    {
        return _game._parameters;
    }

    /// <summary>
    /// Sends an analytics event with a fixed platform label, the event name, an optional text label
    /// and an integer value.
    /// </summary>
    public void log_event(string ev, string text = "", int dt = 0)
    {
        GoogleAnalytics.Client.SendEventHit("Android",
                    ev,
                    text,
                    dt,
                    false);
    }

    // Use this for initialization
    void Start()
    {
        Screen.fullScreen = true;
        Application.targetFrameRate = 60;

        // game_data is a shared instance. Storing this object in it is what lets explorer enter
        // call change_item through _gamedata._game.
        _gamedata = game_data.Instance();
        _gamedata._game = this;
        _gamedata.game_params = _game._game_parameters;

        _input = this.GetComponent<input>();

        close_all();
        // The fader canvas is switched on here, and nothing in this class switches it off again.
        fader_canvas.gameObject.SetActive(true);
        

        audio_source = null;
        // Makes sure an AudioSource exists on this object, so the coin and heart sounds and
        // play_sound have a source to play on.
        if (this.gameObject.GetComponent<AudioSource>() == null)
        {
            audio_source = this.gameObject.AddComponent<AudioSource>();
        }
        audio_source = this.gameObject.GetComponent<AudioSource>();

        _state_machine = new state_machine();
		// ID_FRONT and 12 go to init. Eight states are then registered, each as an enter, update
		// and exit triple.
		_state_machine.init(state_machine.ID_FRONT, 12);
        _state_machine.set_state(state_machine.ID_FRONT, game_state_front_enter, game_state_front_update, game_state_front_exit);
        _state_machine.set_state(state_machine.ID_THE_END, game_state_the_end_enter, game_state_the_end_update, game_state_the_end_exit);
        _state_machine.set_state(state_machine.ID_SLOTS, game_state_slots_enter, game_state_slots_update, game_state_slots_exit);
        _state_machine.set_state(state_machine.ID_CONFIRM, game_state_confirm_enter, game_state_confirm_update, game_state_confirm_exit);
        _state_machine.set_state(state_machine.ID_EXPLORE, game_state_explorer_enter, game_state_explorer_update, game_state_explorer_exit);
        _state_machine.set_state(state_machine.ID_QUESTIONS, game_state_questions_enter, game_state_questions_update, game_state_questions_exit);
        _state_machine.set_state(state_machine.ID_AR, game_state_ar_enter, game_state_ar_update, game_state_ar_exit);
        _state_machine.set_state(state_machine.ID_QUIT, game_state_quit_enter, game_state_quit_update, game_state_quit_exit);


        close_all();
        // The explorer is initialized once here. Its enter runs only later, when a slot is loaded
        // and exploring begins.
        state_explorer.gameObject.GetComponent<explorer>().initialize();

        _gamedata.map_materials = _game._game_parameters.map_materials;

        _hud.inventory_off();
        // The HUD starts with its inventory hidden and shows the configured items.
        _hud.update_items(_game._game_parameters.items);

        _hud.set_debug_collectibles(_game._game_parameters.items);
        _hud.set_debug_jumps();

        //Inizialize safe structs for islands
        i_infos = new island_info[_game._game_parameters.islands.Length];
        // New island_info objects hold default values. They are written out on first boot and
        // replaced by loads later.
        for (int i = 0; i < _game._game_parameters.islands.Length; i++)
        {
            i_infos[i] = new island_info();
        }


        // On first boot, the default island infos and player data go to slots 0, 1 and 2, then to
        // SLOT_CURRENT_NEW, with a flush after each slot. SLOT_CURRENT_NEW keeps these defaults so
        // erase_data can reload them.
        if (_gamedata.first_boot == 0)
        {
            //Save default datas
            for (int s = 0; s < 3; s++)
            {
                // set_current_slot redirects the save wrapper's following reads and writes to slot
                // s.
                _gamedata.get_save_wrapper().set_current_slot(s);
                for (int i = 0; i < _game._game_parameters.islands.Length; i++)
                {
                    island ile = _game._game_parameters.islands[i].gameObject.GetComponent<island>();
                    i_infos[i].save(_gamedata.get_save_wrapper(), ile.gameObject.name);
                }
                _gamedata.plr_data.save(_gamedata.get_save_wrapper());
                _gamedata.get_save_wrapper().flush();
            }
            _gamedata.get_save_wrapper().set_current_slot(game_data.SLOT_CURRENT_NEW);
            for (int i = 0; i < _game._game_parameters.islands.Length; i++)
            {
                island ile = _game._game_parameters.islands[i].gameObject.GetComponent<island>();
                i_infos[i].save(_gamedata.get_save_wrapper(), ile.gameObject.name);
            }
            _gamedata.plr_data.save(_gamedata.get_save_wrapper());
            _gamedata.get_save_wrapper().flush();
        }
        else
        {

            // On later boots, slot 0 stays selected until a slot button picks another.
            _gamedata.get_save_wrapper().set_current_slot(0);
        }



        // Tracking starts after setup, so Boot is the first event sent.
        GoogleAnalytics.StartTracking();
        log_event("Boot");
    }

    /// <summary>
    /// Changes the held item. The player object is told first, then the type is stored as an int in
    /// player data, the HUD refreshes, and the basic player data is saved at once.
    /// </summary>
    public void change_item(ItemType wp)
    {
        _gamedata._explorer.get_player().changed_item(wp);
        _gamedata.plr_data.current_item = (int)wp;
        _hud.update_items(_game._game_parameters.items);
        _gamedata.plr_data.save_basic(_gamedata.get_save_wrapper());
    }

    //-------------------------------------------------
    // SLOTS
    //-------------------------------------------------
    void game_state_slots_enter()
    {
        // The slots screen reuses the front root with only the slot buttons showing.
        close_all();
        state_front.gameObject.SetActive(true);
        main_buttons.gameObject.SetActive(false);
        slots_buttons.gameObject.SetActive(true);
        confirm_buttons.gameObject.SetActive(false);
        // Only children that carry a ui_save_slot get enter called; other children of the group
        // are skipped.
        foreach (Transform t in slots_buttons)
        {
            if (t.gameObject.GetComponent<ui_save_slot>() != null)
            {
                t.gameObject.GetComponent<ui_save_slot>().enter();
            }
        }
        pressed = false;
        _gamedata.set_music(music_front);
    }
    void game_state_slots_update()
    {
        //Back to main menù
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            change_state(state_machine.ID_FRONT);
        }
    }
    void game_state_slots_exit()
    {
        // Only when leaving for exploration. The slot chosen in load_data gets the play time plus
        // one second, so for non-negative play time the stored value is above zero and a later
        // load_data won't treat the slot as fresh. The current island title is stored as well when
        // the player's reference resolves.
        if (next_state == state_machine.ID_EXPLORE)
        {
            _gamedata.get_save_wrapper().SetFloat(game_data.ST_TIME, _gamedata.play_time_in_seconds + 1.0f);
            // get_reference can return null, and then the stored title is left as it was.
            island_ref current_ref = _gamedata._explorer.get_reference(_gamedata.plr_data.reference);
            if (current_ref != null)
            {
                // nisland indexes the islands array. That island's title goes through get_string
                // before it is stored.
                _gamedata.get_save_wrapper().SetString(game_data.ST_SLOT_CURSONG, _gamedata.get_string(get_game_parms().islands[current_ref.nisland].gameObject.GetComponent<island>().title));
            }
        }
    }
    //-------------------------------------------------

    //-------------------------------------------------
    // CONFIRM
    //-------------------------------------------------
    void game_state_confirm_enter()
    {
        // The confirm screen also reuses the front root, with only the confirm buttons showing.
        close_all();
        state_front.gameObject.SetActive(true);
        main_buttons.gameObject.SetActive(false);
        slots_buttons.gameObject.SetActive(false);
        confirm_buttons.gameObject.SetActive(true);
        pressed = false;
        _gamedata.set_music(music_front);
    }
    void game_state_confirm_update()
    {
        //Back to slots
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            change_state(state_machine.ID_SLOTS);
        }
    }
    void game_state_confirm_exit()
    {
    }
    //-------------------------------------------------


    public void end()
    {
        // Switches straight to the end screen with no wait and no fade-out, unlike change_state.
        _state_machine.change_state(state_machine.ID_THE_END, 0.0f);
    }
    //-------------------------------------------------
    // THE END
    //-------------------------------------------------
    void game_state_the_end_enter()
    {

        // RenderSettings are global. Turning fog off and setting ambient light to mid grey (0.5)
        // keeps the previous screen's lighting from carrying over, the same as front enter does.
        RenderSettings.fog = false;
        RenderSettings.ambientLight = new Color(0.5f, 0.5f, 0.5f, 1.0f);
        close_all();
        state_the_end.gameObject.SetActive(true);
        pressed = false;
        _gamedata.set_music(music_front);
        // Music volume goes back to full, whatever a previous screen set.
        _gamedata.set_music_volume(1.0f);
    }
    void game_state_the_end_update()
    {
        //Back to main menù
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            change_state(state_machine.ID_FRONT);
        }
    }
    void game_state_the_end_exit()
    {
    }
    //-------------------------------------------------
    // FRONT
    //-------------------------------------------------
    void game_state_front_enter()
    {

        // Same lighting reset as the end screen, for the same reason.
        RenderSettings.fog = false;
        RenderSettings.ambientLight = new Color(0.5f, 0.5f, 0.5f, 1.0f);
        close_all();
        state_front.gameObject.SetActive(true);
        main_buttons.gameObject.SetActive(true);
        slots_buttons.gameObject.SetActive(false);
        confirm_buttons.gameObject.SetActive(false);
        pressed = false;
        // questions_done reads the PlayerPrefs "qst" mark that exit_questions writes, so the
        // button stays hidden once the questions are answered.
        if (_gamedata.questions_done != 0)
        {
            btn_questions.gameObject.SetActive(false);
        }
        _gamedata.set_music(music_front);
        _gamedata.set_music_volume(1.0f);
    }
    void game_state_front_update()
    {
        // Escape on the front screen starts the quit state, which fades to white and then quits.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            change_state(state_machine.ID_QUIT);
        }
    }
    void game_state_front_exit()
    {
    }
    //-------------------------------------------------

    //-------------------------------------------------
    // QUESTIONS
    //-------------------------------------------------
    void game_state_questions_enter()
    {
        // The questionnaire object is activated before its enter is called.
        close_all();
        state_questions.gameObject.SetActive(true);
        state_questions.gameObject.GetComponent<questionario>().enter();
        pressed = false;
    }

    /// <summary>
    /// Receives the answer sequence. A null or empty one, which Escape sends, only leaves the
    /// screen. A non-empty one is logged as an event, marked in PlayerPrefs, and hides the
    /// questions button.
    /// </summary>
    public void exit_questions(string aseq)
    {
        if (aseq != null && aseq.Length > 0)
        {
            log_event("answers", aseq);
            Debug.Log("answers " + aseq);
            PlayerPrefs.SetInt("qst", 1);
            btn_questions.gameObject.SetActive(false);
        }
        // fade_white is set to 1 together with a direct switch. The front screen starts fully
        // white and Update fades it in, skipping the wait and fade-out that change_state would
        // add.
        _gamedata.fade_white = 1.0f;
        _state_machine.change_state(state_machine.ID_FRONT, 0.0f);
    }

    void game_state_questions_update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            exit_questions(string.Empty);
        }
    }
    void game_state_questions_exit()
    {
    }
    //-------------------------------------------------


    //-------------------------------------------------
    // EXPLORER
    //-------------------------------------------------
    void game_state_explorer_enter()
    {

        close_all();
        state_explorer.gameObject.SetActive(true);
        state_explorer.gameObject.GetComponent<explorer>().enter();
        // The held item is reset to empty through change_item, which also saves basic player data.
        // The HUD then refreshes with the item list.
        _gamedata._game.change_item(ItemType.Itm_Empty);
        _hud.gameObject.GetComponent<hud>().update_items(get_items());
        pressed = false;
        // Clears fade_block so Update can fade the screen in after a respawn set it.
        _gamedata.fade_block = false;
    }
    void game_state_explorer_update()
    {
        // Play time grows only while exploring; the save code stores this running value.
        _gamedata.play_time_in_seconds += Time.deltaTime;

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            change_state(state_machine.ID_FRONT);
        }
    }
    void game_state_explorer_exit()
    {
        // Leaving exploration writes every island info, the player data, the exact play time and
        // the current island title to the current slot, then flushes. OnApplicationQuit repeats
        // the same steps if the app closes during exploration.
        for (int i = 0; i < _game._game_parameters.islands.Length; i++)
        {
            island ile = _game._game_parameters.islands[i].gameObject.GetComponent<island>();
            i_infos[i].save(_gamedata.get_save_wrapper(), ile.gameObject.name);
        }
        _gamedata.plr_data.save(_gamedata.get_save_wrapper());
        _gamedata.get_save_wrapper().SetFloat(game_data.ST_TIME, _gamedata.play_time_in_seconds);
        island_ref current_ref = _gamedata._explorer.get_reference(_gamedata.plr_data.reference);
        if (current_ref != null)
        {
            _gamedata.get_save_wrapper().SetString(game_data.ST_SLOT_CURSONG, _gamedata.get_string(get_game_parms().islands[current_ref.nisland].gameObject.GetComponent<island>().title));
        }

        _gamedata.get_save_wrapper().flush();
    }
    //-------------------------------------------------

    //-------------------------------------------------
    // AR
    //-------------------------------------------------
    void game_state_ar_enter()
    {
        close_all();
        // The AR screen shows its root and keeps the front music.
        state_ar.gameObject.SetActive(true);
        pressed = false;
        _gamedata.set_music(music_front);
    }
    void game_state_ar_update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            change_state(state_machine.ID_FRONT);
        }
    }

    void game_state_map_enter()
    {
        // -1 clears any island chosen earlier.
        selected_island = -1;
        close_all();
        state_map.gameObject.SetActive(true);
        state_map.gameObject.GetComponent<map>().enter();
        pressed = false;
    }

    void game_state_ar_exit()
    {
        // Leaving AR sets fade_white to 1, so the next screen starts white and fades in.
        _gamedata.fade_white = 1.0f;
    }

    void go_island(int isl)
    {
        // Only records the index; nothing else reads it here.
        selected_island = isl;
    }
    //-------------------------------------------------

    //-------------------------------------------------
    // QUIT
    //-------------------------------------------------
    void game_state_quit_enter()
    {
        // All screens are hidden, so only the fade remains while quit update runs.
        close_all();
        pressed = false;
    }
    void game_state_quit_update()
    {
        // At 2 units per second from 0, the quit takes 0.5 s; from a partly faded screen it takes
        // less.
        _gamedata.fade_white += Time.deltaTime * fade_speed;
        if (_gamedata.fade_white >= 1.0f)
        {
            // Application.Quit closes a built player; in the editor it has no effect, so the state
            // keeps running there.
            Application.Quit();
        }

    }
    void game_state_quit_exit()
    {

    }
    //-------------------------------------------------

    void Update()
    {
        // Each frame, if the save wrapper flags a needed save, the time plus one second and the
        // current island title are written. flush below runs every frame whatever the flag says.
        if (_gamedata.get_save_wrapper().get_need_save())
        {
            _gamedata.get_save_wrapper().SetFloat(game_data.ST_TIME, _gamedata.play_time_in_seconds + 1.0f);
            island_ref current_ref = _gamedata._explorer.get_reference(_gamedata.plr_data.reference);
            if (current_ref != null)
            {
                _gamedata.get_save_wrapper().SetString(game_data.ST_SLOT_CURSONG, _gamedata.get_string(get_game_parms().islands[current_ref.nisland].gameObject.GetComponent<island>().title));
            }
        }
        
        _gamedata.get_save_wrapper().flush();

        // realtimeSinceStartup ignores Time.timeScale, so shaders reading _time keep moving when
        // game time is slowed or paused.
        Shader.SetGlobalFloat("_time", Time.realtimeSinceStartup);

        // No transition is queued: the screen fades back in at fade_speed, unless fade_block holds
        // it white.
        if (next_state == state_machine.ID_NONE)
        {
            if (_gamedata.fade_white > 0.0f)
            {
                if (!_gamedata.fade_block)
                {
                    _gamedata.fade_white -= Time.deltaTime * fade_speed;
                }
            }
        }
        else
        {
            // A transition is queued: first the 0.125 s wait, then a fade to white, and the state
            // switches only once fully white. Example: from 0, a 0.125 s wait plus a 0.5 s fade
            // puts the switch at about 0.625 s.
            if (wait_change > 0.0f)
            {
                wait_change -= Time.deltaTime;
            }
            else if (_gamedata.fade_white < 1.0f)
            {
                _gamedata.fade_white += Time.deltaTime * fade_speed;
                if (_gamedata.fade_white >= 1.0f)
                {
                    // When exploration asks for exploration again, the explorer is respawned and
                    // entered here while fade_block is set, before the state machine change.
                    if ((_state_machine.get_state() == state_machine.ID_EXPLORE) && (next_state==state_machine.ID_EXPLORE))
                    {
                        _gamedata.fade_block = true;

                        _gamedata._explorer.respawn();
                        _gamedata._explorer.enter();
                    }
                  _state_machine.change_state(next_state, 0.0f);
                    // Clearing next_state sends Update to the fade-in branch on the next frame.
                    // fade_block is then released so the fade-in can proceed.
                    next_state = state_machine.ID_NONE;

                    _gamedata.fade_block = false;
                }
            }
        }
        // The current state's update callback is driven from here, after the save and fade
        // handling.
        _state_machine.update(Time.deltaTime);
    }


    public item[] get_items()
    {
        return _game._game_parameters.items;
    }

    /// <summary>
    /// Linear search that returns the first configured item with key k, or null if no item has it.
    /// </summary>
    public item get_item_by_key(_keys k)
    {
        for (int i = 0; i < _game._game_parameters.items.Length; i++)
        {
            if (_game._game_parameters.items[i].key == k)
            {
                return _game._game_parameters.items[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Maps a type number to the first configured item of that type. For Random, a type is rolled
    /// first, and the result may be null.
    /// </summary>
    public item get_item(int type)
    {
        // r is rolled every time but read only when the Random roll is 2.
        int r = Mathf.FloorToInt(UnityEngine.Random.value * 6.0f);
        //Forza casualità
        if (type == (int)ItemType.Random)
        {
            // rfix picks the outcome: 0 gives nothing, 1 gives BigHeart, 2 a coin or heart chosen
            // by r, 3 bombs and 4 bow only when the player owns that key, anything else nothing.
            // Example: rfix 4 without the bow key returns null; with it, the Itm_Bow item is
            // looked up below.
            int rfix = Mathf.FloorToInt(UnityEngine.Random.value * 10.0f);
            switch (rfix)
            {
                case 0:
                    return null;
                case 1: //Cuore grande
                    type = (int)ItemType.BigHeart;
                    break;
                case 2: //cuore o + 10 monete
                    switch (r)
                    {
                        case 0:
                            type = (int)ItemType.CoinA;
                            break;
                        case 1:
                            type = (int)ItemType.CoinA;
                            break;
                        case 2:
                            type = (int)ItemType.CoinA;
                            break;
                        case 3:
                            type = (int)ItemType.CoinA;
                            break;
                        case 4:
                            type = (int)ItemType.CoinA;
                            break;
                        case 5:
                            type = (int)ItemType.CoinA;
                            break;
                        case 6:
                            type = (int)ItemType.Heart;
                            break;
                        case 7:
                            type = (int)ItemType.Heart;
                            break;
                        case 8:
                            type = (int)ItemType.Heart;
                            break;
                        case 9:
                            type = (int)ItemType.Heart;
                            break;
                    }
                    break;


                case 3: //bombe o nulla
                    if (_gamedata._explorer.get_key(_keys.item_bombs)) type = (int)ItemType.Itm_Bomb; else return null;
                    break;
                case 4: //frecce o nulla
                    if (_gamedata._explorer.get_key(_keys.item_bow)) type = (int)ItemType.Itm_Bow; else return null;
                    break;

                default: //Nulla
                    return null;
            }
        }
        // Looks up the resolved type. A type with no configured item returns null, which
        // consume_item treats as nothing to spend.
        for (int i = 0; i < _game._game_parameters.items.Length; i++)
        {
            if (_game._game_parameters.items[i].type == (ItemType)type)
            {
                return _game._game_parameters.items[i];
            }
        }

        return null;
    }

    public void consume_item(int type, int value = 1)
    {
        item i = get_item(type);

        // consume_item only spends if the type is configured and the count stays at or above zero.
        // Asking for more than is owned does nothing. Random goes through the random roll,
        // so it should not be passed here.
        if ((i != null) && (_gamedata.plr_data.collectibles_count[type] - value >= 0))
        {
            // The count is a short and is saved for this one type only. Example: with 5 owned, a
            // value of 2 leaves 3, while a value of 6 leaves the 5 untouched.
            _gamedata.plr_data.collectibles_count[type] -= (short)value;
            _gamedata.plr_data.save_collectible(_gamedata.get_save_wrapper(), type);
        }

    }

    /// <summary>
    /// Applies a pickup of the given type and amount. Only the first configured item of that type
    /// is used; if none is configured, nothing changes and nothing is saved. Two flags record which
    /// parts of player data to save, and both are written once after the loop.
    /// </summary>
    public void collectible_collect(int type, int value = 1, _keys key = _keys.none)
    {
        bool save_basis = false;
        bool save_collect = false;
        for (int i = 0; i < _game._game_parameters.items.Length; i++)
        {
            if (_game._game_parameters.items[i].type == (ItemType)type)
            {
                switch ((ItemType)type)
                {
                    case ItemType.CoinA:
                    case ItemType.CoinB:
                    case ItemType.CoinC:
                    case ItemType.Coins:
                        audio_source.PlayOneShot(snd_coin_increase);
                        save_basis = true;
                        // Any coin adds to the Coins counter, not to its own type, and both
                        // the basic and collectible data are saved.
                        _gamedata.plr_data.collectibles_count[(int)ItemType.Coins] += (short)value;
                        save_collect = true;
                        break;
                    case ItemType.Heart:
                        // Lives belong to the basic player data, so only that part is flagged for
                        // saving.
                        heart_increase(value);
                        save_basis = true;
                        break;
                    case ItemType.BigHeart:
                        bigheart_increase(value);
                        save_basis = true;
                        break;
                    case ItemType.BossKey_1:
                    case ItemType.BossKey_2:
                    case ItemType.BossKey_3:
                    case ItemType.BossKey_4:
                    case ItemType.BossKey_5:
                    case ItemType.BossKey_6:
                    case ItemType.BossKey_7:
                    case ItemType.BossKey_8:
                    case ItemType.ExtraKey_1:
                    case ItemType.ExtraKey_2:
                    case ItemType.ExtraKey_3:
                    case ItemType.ExtraKey_4:
                    case ItemType.ExtraKey_5:
                    case ItemType.ExtraKey_6:
                    case ItemType.ExtraKey_7:
                    case ItemType.ExtraKey_8:
                    case ItemType.ExtraKey_9:
                    case ItemType.ExtraKey_10:
                    case ItemType.ExtraKey_11:
                    case ItemType.ExtraKey_12:
                    case ItemType.ExtraKey_13:
                    case ItemType.ExtraKey_14:
                    case ItemType.ExtraKey_15:
                    case ItemType.ExtraKey_16:
                    case ItemType.ExtraKey_17:
                    case ItemType.ExtraKey_18:
                    case ItemType.ExtraKey_19:
                    case ItemType.ExtraKey_20:
                    case ItemType.TheEnd:
                        // Key-like items set the key passed by the caller, saving its flag, and
                        // set the count to 1, so a second pickup doesn't stack. With the default
                        // argument, _keys.none is the key that gets set.
                        _gamedata._explorer.set_key(key, true, true);
                        _gamedata.plr_data.collectibles_count[type] = 1;
                        save_collect = true;
                        break;
                    case ItemType.Key:
                        // Dungeon keys are counted per island, and add_dungeon_key saves the
                        // island info itself, so no flag is set here.
                        add_dungeon_key();
                        break;
                    case ItemType.Arrows:
                        // Ammo is counted under the weapon's own type, which the bow and the
                        // bombs spend from.
                        _gamedata.plr_data.collectibles_count[(int)ItemType.Itm_Bow] += (short)value;
                        save_collect = true;
                        break;
                    case ItemType.Bombs:
                        _gamedata.plr_data.collectibles_count[(int)ItemType.Itm_Bomb] += (short)value;
                        save_collect = true;
                        break;
                    case ItemType.Clt_1:
                    case ItemType.Clt_2:
                    case ItemType.Clt_3:
                    case ItemType.Clt_4:
                    case ItemType.Clt_5:
                    case ItemType.Clt_6:
                    case ItemType.Clt_7:
                    case ItemType.Clt_8:
                    case ItemType.Clt_9:
                    case ItemType.Clt_10:
                    case ItemType.Clt_11:
                    case ItemType.Clt_12:
                        // Numbered collectibles stack under their own type and refresh the HUD at
                        // once.
                        _gamedata.plr_data.collectibles_count[type] += (short)value;
                        _hud.update_items(_game._game_parameters.items);
                        save_collect = true;
                        break;
                    case ItemType.Itm_Sword:
                    case ItemType.Itm_Shield:
                    case ItemType.Itm_Bow:
                    case ItemType.Itm_Bomb:
                    case ItemType.Itm_Lantern:
                    case ItemType.Itm_Shovel:
                    case ItemType.Itm_Mandolino:
                        // Weapons only set the explorer key. Nothing is added to
                        // collectibles_count; set_key saves the key's flag.
                        _gamedata._explorer.set_key(key, true, true);
                        break;
                }
                // Stops at the first matching item, so a type listed twice is still applied only
                // once.
                break;
            }
        }
        if (save_basis) _gamedata.plr_data.save_basic(_gamedata.get_save_wrapper());
        if (save_collect) _gamedata.plr_data.save_collectibles(_gamedata.get_save_wrapper());
    }

    /// <summary>
    /// The sound plays even when lives are full. Lives rise only while below lives_max and are
    /// clamped to it. Example: lives 3, max 5, n 4 gives 7, clamped to 5. Nothing is saved here.
    /// </summary>
    public void heart_increase(int n)
    {
        audio_source.PlayOneShot(snd_heart_increase);
        if (_gamedata.plr_data.lives < _gamedata.plr_data.lives_max)
        {
            _gamedata.plr_data.lives += n;
            _gamedata.plr_data.lives = Mathf.Clamp(_gamedata.plr_data.lives, 0, _gamedata.plr_data.lives_max);
        }
    }

    /// <summary>
    /// Lowers lives by n with a floor of 0, and does nothing if lives are already 0. Example: 2
    /// minus 3 ends at 0. Nothing is saved here.
    /// </summary>
    public void heart_decrease(int n)
    {
        if (_gamedata.plr_data.lives > 0)
        {
            _gamedata.plr_data.lives -= n;
            if (_gamedata.plr_data.lives < 0) _gamedata.plr_data.lives = 0;
        }
    }

    /// <summary>
    /// Raises lives_max with a cap of 10; current lives stay unchanged. Example: 9 plus 2 ends at
    /// 10.
    /// </summary>
    public void bigheart_increase(int n)
    {
        if (_gamedata.plr_data.lives_max < 10)
        {
            _gamedata.plr_data.lives_max += n;
            _gamedata.plr_data.lives_max = Mathf.Clamp(_gamedata.plr_data.lives_max, 0, 10);
        }
    }

    /// <summary>
    /// Hides the screen roots that are assigned.
    /// </summary>
    private void close_all()
    {
        if (state_the_end != null) state_the_end.gameObject.SetActive(false);
        if (state_questions != null) state_questions.gameObject.SetActive(false);
        if (state_front != null) state_front.gameObject.SetActive(false);
        if (state_map != null) state_map.gameObject.SetActive(false);
        if (state_explorer != null) state_explorer.gameObject.SetActive(false);
        if (state_sea != null) state_sea.gameObject.SetActive(false);
        if (state_shop != null) state_shop.gameObject.SetActive(false);
        if (state_ar != null) state_ar.gameObject.SetActive(false);
    }

    /// <summary>
    /// A volume of zero or less is raised to 0.01. With no clip or no source, nothing plays and the
    /// source settings stay as they were. Otherwise the clip plays as a one-shot, and volume, loop
    /// and pitch are then set on the shared source, where they stay for later sounds.
    /// </summary>
    public void play_sound(AudioClip clip, float v = 1, bool loop = false, float pitch = 1.0f)
    {
        if (v <= 0.0f) v = 0.01f;
        if ((clip != null) && (audio_source != null))
        {
            audio_source.PlayOneShot(clip);
            audio_source.volume = v;
            audio_source.loop = loop;
            audio_source.pitch = pitch;
        }
    }

    /// <summary>
    /// fn is read by index: button.type gives the action, button.other_fn picks a link, and
    /// button.slot picks a save slot. Presses are dropped while a transition is queued or the
    /// screen is not fully faded in.
    /// </summary>
    public void button_click(int[] fn)
    {
        if (next_state != state_machine.ID_NONE) return;
        if (_gamedata.fade_white > 0.0f) return;
        switch (fn[(int)button.type])
        {
            case (int)button_type.other:
                switch (fn[(int)button.other_fn])
                {
                    // Cases 1 to 5 and 10 open external store or social links, some after logging
                    // an event. Other numbers do nothing.
                    case 1:
                        Application.OpenURL("market://details?id=com.example.gameone");
                        break;
                    case 2:
                        Application.OpenURL("market://details?id=com.example.gametwo");
                        break;
                    case 3:
                        log_event("click_polaretti");
                        Application.OpenURL("market://details?id=com.example.gamethree");
                        break;
                    case 4:
                        Application.OpenURL("market://details?id=com.example.gamefour");
                        break;
                    case 5:
                        Application.OpenURL("market://details?id=com.example.gamefive");
                        break;
                    case 10:
                        log_event("click_facebook");
                        Application.OpenURL("fb://facewebmodal/f?href=https://www.facebook.com/n/?examplepage");
                        break;
                    default:
                        break;
                }
                break;
            case (int)button_type.back:
                change_state(state_machine.ID_FRONT);
                break;
            case (int)button_type.erase_data:
                // Erases the slot that erase_request selected. The current slot is remembered, and
                // the defaults in SLOT_CURRENT_NEW are loaded into i_infos and plr_data. The slot
                // is then restored, cleared and rewritten with those defaults, a time of 0 and the
                // island title, then flushed.
                _gamedata.play_time_in_seconds = 0.0f;
                int bk = _gamedata.get_save_wrapper().get_current_slot();
                _gamedata.get_save_wrapper().set_current_slot(game_data.SLOT_CURRENT_NEW);
                for (int i = 0; i < _game._game_parameters.islands.Length; i++)
                {
                    island ile = _game._game_parameters.islands[i].gameObject.GetComponent<island>();
                    i_infos[i].load(_gamedata.get_save_wrapper(), ile.gameObject.name, i_infos[i]);
                }
                _gamedata.plr_data.load(_gamedata.get_save_wrapper());

                _gamedata.get_save_wrapper().set_current_slot(bk);
                _gamedata.get_save_wrapper().clear();
                for (int i = 0; i < _game._game_parameters.islands.Length; i++)
                {
                    island ile = _game._game_parameters.islands[i].gameObject.GetComponent<island>();
                    i_infos[i].save(_gamedata.get_save_wrapper(), ile.gameObject.name);
                }
                _gamedata.plr_data.save(_gamedata.get_save_wrapper());
                _gamedata.get_save_wrapper().SetFloat(game_data.ST_TIME, _gamedata.play_time_in_seconds);
                island_ref current_ref = _gamedata._explorer.get_reference(_gamedata.plr_data.reference);
                if (current_ref != null)
                {
                    _gamedata.get_save_wrapper().SetString(game_data.ST_SLOT_CURSONG, _gamedata.get_string(get_game_parms().islands[current_ref.nisland].gameObject.GetComponent<island>().title));
                }

                _gamedata.get_save_wrapper().flush();
                change_state(state_machine.ID_SLOTS);
                break;
            case (int)button_type.erase_request:
                // Selects the slot to erase and opens the confirm screen, where erase_data acts on
                // this slot.
                _gamedata.get_save_wrapper().set_current_slot(fn[(int)button.slot]);
                change_state(state_machine.ID_CONFIRM);
                break;
            case (int)button_type.set_data:
                _gamedata.get_save_wrapper().set_current_slot(fn[(int)button.slot]);
                change_state(state_machine.ID_AR);
                // change_state only queues the move, so this load finishes before the AR screen's
                // enter runs.
                _gamedata.plr_data.load(_gamedata.get_save_wrapper());
                break;
            case (int)button_type.load_data:
                _gamedata.get_save_wrapper().set_current_slot(fn[(int)button.slot]);
                // -1 reads the current slot, where a missing time reads as 0. That, or a stored 0
                // (as left by erase), marks a fresh slot, and the starting keys and collectibles
                // from game_params are granted below.
                _gamedata.play_time_in_seconds = _gamedata.get_save_wrapper().GetFloat(game_data.ST_TIME, -1);
                Debug.Log("playing from slot " + fn[(int)button.slot]);
                for (int i = 0; i < _game._game_parameters.islands.Length; i++)
                {
                    island ile = _game._game_parameters.islands[i].gameObject.GetComponent<island>();
                    i_infos[i].load(_gamedata.get_save_wrapper(), ile.gameObject.name, i_infos[i]);
                }
                _gamedata.plr_data.load(_gamedata.get_save_wrapper());
                // A fresh slot is given the initial keys and the initial collectibles. The
                // collectibles go through collectible_collect, so coins and ammo land in their
                // shared counters. The player data is then saved.
                if (_gamedata.play_time_in_seconds <= 0.0f)
                {
                    for (int k = 0; k < _gamedata.game_params.initial_keys_owned.Length; k++)
                    {
                        _gamedata._explorer.set_key(_gamedata.game_params.initial_keys_owned[k], true, true);
                    }
                    for (int k = 0; k < _gamedata.game_params.initial_collectibles.Length; k++)
                    {
                        collectible_collect((int)_gamedata.game_params.initial_collectibles[k].type, _gamedata.game_params.initial_collectibles[k].count);
                    }
                    _gamedata.plr_data.save(_gamedata.get_save_wrapper());
                }
                // The empty-item key is set on every load, fresh slot or not.
                _gamedata._explorer.set_key(_keys.item_empty, true, true);
                change_state(state_machine.ID_EXPLORE);
                break;
            case (int)button_type.erase:
                change_state(state_machine.ID_SLOTS);
                break;
            case (int)button_type.play:
                // The play button type has no action here.
                break;
            case (int)button_type.slots:
                change_state(state_machine.ID_SLOTS);
                break;
            case (int)button_type.map:
                // The map button opens the questions screen.
                change_state(state_machine.ID_QUESTIONS);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Only queues the change: next_state is set and a 0.125 s wait starts, and Update does the
    /// fade and the switch. A second call before the switch replaces the target and restarts the
    /// wait.
    /// </summary>
    public void change_state(int nstate)
    {
        next_state = nstate;
        wait_change = 0.125f;
    }

    void OnApplicationQuit()
    {
        // Saves only when the app closes during exploration; other states rely on the save made
        // when exploration was left.
        if (_state_machine.get_state() == state_machine.ID_EXPLORE)
        {
            for (int i = 0; i < _game._game_parameters.islands.Length; i++)
            {
                island ile = _game._game_parameters.islands[i].gameObject.GetComponent<island>();
                i_infos[i].save(_gamedata.get_save_wrapper(), ile.gameObject.name);
            }
            _gamedata.plr_data.save(_gamedata.get_save_wrapper());
            _gamedata.get_save_wrapper().SetFloat(game_data.ST_TIME, _gamedata.play_time_in_seconds);
            island_ref current_ref = _gamedata._explorer.get_reference(_gamedata.plr_data.reference);
            if (current_ref != null)
            {
                _gamedata.get_save_wrapper().SetString(game_data.ST_SLOT_CURSONG, _gamedata.get_string(get_game_parms().islands[current_ref.nisland].gameObject.GetComponent<island>().title));
            }

            _gamedata.get_save_wrapper().flush();
        }
    }

    /// <summary>
    /// Dungeon keys live in the island info of the island the current room belongs to. The count is
    /// saved at once under the current island's object name.
    /// </summary>
    public void add_dungeon_key()
    {
        island_info[] isl_infos = get_island_infos();
        isl_infos[_gamedata._explorer.get_room().get_island_id()].dungeon_keys += 1;
        isl_infos[_gamedata._explorer.get_room().get_island_id()].save(_gamedata.get_save_wrapper(), _gamedata._explorer.get_island().gameObject.name);
    }
    public int get_dungeon_keys()
    {
        island_info[] isl_infos = get_island_infos();
        // Returns the key count of the current room's island.
        return isl_infos[_gamedata._explorer.get_room().get_island_id()].dungeon_keys;
    }
    /// <summary>
    /// The count never goes below 0, and the island info is saved even when there was no key to
    /// spend.
    /// </summary>
    public void consume_dungeon_key()
    {
        island_info[] isl_infos = get_island_infos();
        if (isl_infos[_gamedata._explorer.get_room().get_island_id()].dungeon_keys > 0)
        {
            isl_infos[_gamedata._explorer.get_room().get_island_id()].dungeon_keys -= 1;
        }
        isl_infos[_gamedata._explorer.get_room().get_island_id()].save(_gamedata.get_save_wrapper(), _gamedata._explorer.get_island().gameObject.name);


    }
}
