/*
 * Runs play inside the island and room the player is in. It builds the island and room to enter
 * from a pending door, stair, island link or jump, places the player there, and each frame keeps
 * lighting, fog, darkness, the HUD map and the dialog box in step. Other components ask for a
 * transition through door_enter, stair_enter, island_enter or island_jump, which store a target
 * and switch the game to TELEPORT; enter() reads those targets and clears them. Key changes go
 * through set_key, which books a delayed room check that Update runs, and that check can reach
 * another room of the island through external_check and a timed freeze. initialize() must run
 * first: it builds the link, jump and reference tables that enter() indexes, and Update does
 * nothing until it has.
 */
using UnityEngine;
using System.Collections.Generic;

public class explorer : MonoBehaviour {

	/// <summary>
	/// Holds the hud component and the Canvas whose scaleFactor turns map sizes into screen pixels;
	/// counters for released rechargeable items are parented under it.
	/// </summary>
	public Transform _hud;
	public Transform _hud_hint;
	/// <summary>
	/// Its RectTransform sizeDelta sets both the scale of the map mesh and the spacing of the
	/// player marker on the map.
	/// </summary>
	public Transform _hud_map;
	/// <summary>
	/// Parent of the door and point markers; update_map_overlays destroys and rebuilds all of its
	/// children each time it runs.
	/// </summary>
	public Transform _hud_map_overlays;

	/// <summary>
	/// Parent of the generated map mesh: enter() empties and rescales it, then the chosen
	/// map_container fills it.
	/// </summary>
	public Transform mesh_map;
	public Transform hint_prefab;
	public Transform debug_hint_prefab;
	/// <summary>
	/// Instantiated once for each map_info_point of each visited room on the floor shown by the
	/// map.
	/// </summary>
	public Transform map_door_prefab;

	// variabili di utilita'
	public island_ref[] all_references;
	
	// proprietà degli island_link
	// NEW new_links:
	private island_link[] island_links;
	// NEW destinations:
	private island_jump[] island_jumps;
	/// <summary>
	/// Island prefab to instantiate next. enter() sets it from the jump, the link or the saved
	/// reference, and prepare_island_links also leaves it on the last island it matched.
	/// </summary>
	private Transform island_prefab;	// DA NUOVO ISOLA 

	/// <summary>
	/// Map container for the current room's floor, or null when no container's collider holds the
	/// room; while null, the player marker is not moved and the overlays stay empty.
	/// </summary>
	private map_container _mc;

	public player _player;

	public game _game;

	public camera _camera;

	public Transform dialog;
	public UnityEngine.UI.Text dialog_text;
	public UnityEngine.UI.Image dialog_info;

	public UnityEngine.UI.Image dialog_giveme;
	public UnityEngine.UI.Text dialog_giveme_quantity;

	public Transform spawn_dummy;

	/// <summary>
	/// HUD text prefab shown next to rechargeable items released by release_collectible.
	/// </summary>
	public Transform prefab_item_num;

	/// <summary>
	/// Darkness overlay; Update enables it only in rooms that have braziers counted for lighting.
	/// </summary>
	public Transform dark_halo;

	/// <summary>
	/// The direct child named hud, found in initialize(); its RectTransform size converts screen
	/// points into overlay positions.
	/// </summary>
	private Transform canvas;

	private game_data _gamedata;

	/// <summary>
	/// Read from the night key only in enter(), so lighting, fog and music follow a night change
	/// only after the next room entry.
	/// </summary>
	private bool is_night;

	private float fade_speed = 3f;
	
	private room _room;

	/// <summary>
	/// Pending delayed check: check_time counts down in Update, check_key (if not none) is then
	/// searched for in other rooms, and check_entering makes the first check after enter() an
	/// entering check.
	/// </summary>
	private _keys check_key;
	private float check_time;
	private bool check_entering;

	/// <summary>
	/// Pending jump target; enter() gives it priority over links and the saved reference and clears
	/// it at its end.
	/// </summary>
	private island_jump jump_to;
	/// <summary>
	/// Room of the same island switched on by external_check. Only set until unfreeze() or a failed
	/// check turns it off, and while set its ambient colour and fog override the current room's.
	/// </summary>
	private room external_room;
	private Transform _island;

	private Transform _room_in;

	/// <summary>
	/// Pending targets: door_to_enter and stair_to_enter come from door_enter and stair_enter and
	/// keep the current island; the island_ ones come from island_enter and lead through an
	/// external link.
	/// </summary>
	private door door_to_enter;
	private stair stair_to_enter;
	private door island_door_to_enter_from;
	private stair island_stair_to_enter_from;
	/// <summary>
	/// Door or stair of the latest entry, kept as the fallback respawn point for die() and for the
	/// night switch.
	/// </summary>
	private door last_door_entered;
	private stair last_stair_entered;
	
	private bool dialog_on;

	/// <summary>
	/// Set by die() and by the night switch, cleared at the end of enter(); respawn() refills lives
	/// only while it is set, and enter() passes it to player.initialize.
	/// </summary>
	private bool respawning;

	/// <summary>
	/// Seconds of freeze left. Update counts it down and calls unfreeze() when it reaches zero, and
	/// life_time_delta is zero while it is above zero.
	/// </summary>
	private float freezed;

	/// <summary>
	/// True when the freeze came from a key that worked in another room; unfreeze() passes it to
	/// the camera and then clears it.
	/// </summary>
	private bool freezed_external;

	/// <summary>
	/// Near-plane world corners seen at the last change; when the current corners differ, the view
	/// or the screen changed and the map mesh is rescaled.
	/// </summary>
	private Vector3 initialVectorBottomLeft;
	private Vector3 initialVectorTopRight;
	private Vector3 UpdatedVectorBottomLeft;
	private Vector3 UpdatedVectorTopRight;

	/// <summary>
	/// Names of the last three distinct rooms entered, oldest in slot 0; enter() uses it to reset
	/// killings in rooms left behind.
	/// </summary>
	private string[] rooms_ring;

	public door get_last_door_entered(){ return last_door_entered; }
	public stair get_last_stair_entered(){ return last_stair_entered; }

	public island_jump[] get_jumps() { return island_jumps; }

	public _keys get_check_key() { return check_key; }

	/// <summary>
	/// Schedules a room check after 0.125 seconds plus usr_delay. A later call replaces the key and
	/// restarts the delay; none is ignored, so it never cancels a booked key.
	/// </summary>
	public void book_check(_keys lk, float usr_delay = 0) {
		
		if(lk == _keys.none) return;

		check_key = lk;
		check_time = 0.125f + usr_delay;
	}

	public player get_player() { return _player; }

	public camera get_camera() { return _camera; }

	public island get_island() { return _island.gameObject.GetComponent<island>(); }
	public room get_room() { if(_room == null) return null; return _room; }

	public game get_game() { return _game; }

	public bool get_inventory_on() { return _hud.gameObject.GetComponent<hud>().get_inventory_on(); }

	public bool get_dialog_on() { return dialog_on; }

	public Transform get_canvas() { return canvas; }

	/// <summary>
	/// Only stores the jump; nothing moves until enter() runs. j indexes island_jumps, which holds
	/// _jumps.max entries.
	/// </summary>
	public void island_jump(int j) {
		
		jump_to = island_jumps[j];
	}

	/// <summary>
	/// Door whose external_link leads to another island; enter() finds the far end of that link in
	/// island_links.
	/// </summary>
	public void island_enter(door _door) {
		island_door_to_enter_from = _door;
		_gamedata._game.change_state (eState.TELEPORT);
	}

	public void island_enter(stair _stair) {
		island_stair_to_enter_from = _stair;
		_gamedata._game.change_state (eState.TELEPORT);
	}
	
	public stair get_stair() { return stair_to_enter; }
	public door get_door() { return door_to_enter; }

	/// <summary>
	/// Same-island transition: enter() keeps the current island and takes the room from the door's
	/// parent.
	/// </summary>
	public void door_enter(door _door) {
		
		door_to_enter = _door;
		_gamedata._game.change_state (eState.TELEPORT);
	}

	public void stair_enter(stair _stair) {

		stair_to_enter = _stair;
		_gamedata._game.change_state (eState.TELEPORT);
	}

	/// <summary>
	/// Island ids are assigned before the tables are built. prepare_island_links and
	/// prepare_all_islands_references both walk the prefabs' direct children, counting rooms, doors
	/// and stairs in transform order.
	/// </summary>
	public void initialize() {
		
		_gamedata = game_data.Instance ();
		_gamedata._explorer = this;
		
		// FindChild searches direct children only, so the hud must sit directly under this object.
		canvas = transform.FindChild("hud");

		dialog = canvas.transform.FindChild("dialog");
		dialog.gameObject.SetActive(false);

		dialog_giveme.gameObject.SetActive(false);
		dialog_info.gameObject.SetActive(false);

		// Stores the world corners at depth 0.3; Update compares against them to detect a resize
		// or a camera change.
		initialVectorBottomLeft = _camera.GetComponent<Camera>().ScreenToWorldPoint(new Vector3(0,0,0.3f));
		initialVectorTopRight = _camera.GetComponent<Camera>().ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0.3f));

		// Each island prefab's id becomes its index in game_params.islands.
		for(int i = 0; i < _gamedata.game_params.islands.Length; i++) { _gamedata.game_params.islands[i].gameObject.GetComponent<island>().id = i; }
		check_disappear_onkey();
		prepare_island_links();
		prepare_all_islands_references();
	}

	void Start(){

		// Asks the font to put these characters into its texture ahead of use by split_dialog's
		// GetCharacterInfo.
		dialog_text.font.RequestCharactersInTexture("abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789àèìòù");
		
		// The ring starts empty; enter() skips null slots when it searches it.
		rooms_ring = new string[3];
	}

	public hud get_hud() { return _hud.gameObject.GetComponent<hud>(); }

	public Transform get_hud_hint() { return _hud_hint; }
	public Transform get_hud_map_overlays() { return _hud_map_overlays; }

	void Update () {
		
		// Nothing runs before initialize() sets _gamedata. Past this point _room and _island are
		// used without checks, so a room must already have been entered.
		if(_gamedata == null) return;

		_gamedata.game_time_delta = Time.deltaTime;

		UpdatedVectorBottomLeft = _camera.GetComponent<Camera> ().ScreenToWorldPoint (new Vector3 (0, 0, 0.3f));
		UpdatedVectorTopRight = _camera.GetComponent<Camera> ().ScreenToWorldPoint (new Vector3 (Screen.width, Screen.height, 0.3f));
		
		if ((initialVectorBottomLeft != UpdatedVectorBottomLeft) || (initialVectorTopRight != UpdatedVectorTopRight)) {
			
			initialVectorBottomLeft = UpdatedVectorBottomLeft;
			initialVectorTopRight = UpdatedVectorTopRight;				
			
			RectTransform r = _hud_map.gameObject.GetComponent<RectTransform>(); 
			
			float width = r.sizeDelta.x;
			float height = r.sizeDelta.y;
			
			width *= get_hud().gameObject.GetComponent<Canvas>().scaleFactor;
			height *= get_hud().gameObject.GetComponent<Canvas>().scaleFactor;
			
			// Converts half the map's pixel size to viewport units and keeps the smaller
			// coordinate, by absolute value. With a 400 by 400 map, scaleFactor 1 and a 1920 by
			// 1080 screen, x is about -0.104 and y about 0.185, so the mesh scale becomes 0.104.
			Vector3 pos_map = _camera.gameObject.GetComponent<Camera>().ScreenToViewportPoint ( new Vector3(-width / 2, height / 2, 0.3f));
			
			float mn = pos_map.x;
			if(pos_map.y < mn) mn = pos_map.y;

			mn = Mathf.Abs(mn);

			mesh_map.transform.localScale = new Vector3(mn, mn, mn);
		}

		// Freeze countdown; reaching zero calls unfreeze() in the same frame.
		if(freezed > 0) {
			freezed -= Time.deltaTime;
			if(freezed <= 0) unfreeze();
		}

		// Life timers get zero time while frozen, while game_time_delta above keeps running.
		if(freezed <= 0) _gamedata.life_time_delta = Time.deltaTime;
		else _gamedata.life_time_delta = 0;

		
		// Darkness is the share of counted braziers that are active: with 4 counted and 3 active,
		// light is 0.75. Braziers flagged to be ignored count for neither figure, and with none
		// counted the halo is switched off.
		brazier[] braziers = _room.get_braziers();
		int brazier_cnt = 0;
		
		if(braziers != null) 
			for(int i = 0; i < braziers.Length; i++) 
				if(braziers[i].get_obj_info().brazier_ignore_for_lighting == false) brazier_cnt++;

		if(braziers != null && brazier_cnt > 0) {
			float light_dst = 0;

			float dvd = 1.0f / brazier_cnt;

			for(int i = 0; i < braziers.Length; i++) 
				if(braziers[i].get_obj_info().brazier_ignore_for_lighting == false) 
					if(braziers[i].get_state() == (int)super_class.state.active) light_dst += dvd;

			dark_halo bl = dark_halo.gameObject.GetComponent<dark_halo>();

			// The halo texture depends on whether the lantern is the current item.
			bl.eye.texture =  _gamedata.plr_data.current_item == (int)ItemType.Itm_Lantern ? _gamedata.game_params.dark_with_lamp : _gamedata.game_params.dark_without_lamp;
			bl.light = light_dst;
			bl.gameObject.SetActive (true);

		} else dark_halo.gameObject.GetComponent<dark_halo>().gameObject.SetActive (false);

		// handle ambient light
		RenderSettings.ambientLight = _island.gameObject.GetComponent<island>().ambient_color; 

		// Last write wins: first the island's day or night colour, then the room's if it uses its
		// own, then that of an active external room.
		if(is_night) RenderSettings.ambientLight = _island.gameObject.GetComponent<island>().ambient_color_night; 
		
		if(_room.use_ambient_color) {
			if(is_night) RenderSettings.ambientLight = _room.ambient_color_night; else RenderSettings.ambientLight = _room.ambient_color;
		}

		if(external_room != null && external_room.use_ambient_color) {
			if(is_night) RenderSettings.ambientLight = external_room.ambient_color_night; else RenderSettings.ambientLight = external_room.ambient_color;
		}

		// The booked check counts down only during play with no dialog open, so a check booked
		// during a dialog fires after it ends. When it fires, the room check runs with the
		// entering flag once after each enter(), and a key that is not none is then searched for
		// in other rooms. check_key is not cleared here; the next booking replaces it.
		if(get_player().get_state() == (int)player_state.play && get_dialog_on() == false) {
			if(check_time > 0) {
				check_time -= Time.deltaTime;
				if(check_time <= 0) {

					_room.check(check_entering);
					check_entering = false;

					if(check_key != _keys.none) external_check(check_key);
				}
			}
		}

		if(_island != null) {
			
			Shader.SetGlobalFloat("_time", Time.realtimeSinceStartup);
			 
			// Fog follows the same order as ambient light: island, then room, then external room.
			// Start and end distances are the same by day and by night; only the colour changes.
			RenderSettings.fog = _island.gameObject.GetComponent<island>().fog;

			if(is_night) {
				RenderSettings.fogColor = _island.gameObject.GetComponent<island>().fogColor_night;
				RenderSettings.fogEndDistance = _island.gameObject.GetComponent<island>().fogEndDistance;
				RenderSettings.fogStartDistance = _island.gameObject.GetComponent<island>().fogStartDistance;
			} else {
				RenderSettings.fogColor = _island.gameObject.GetComponent<island>().fogColor;
				RenderSettings.fogEndDistance = _island.gameObject.GetComponent<island>().fogEndDistance;
				RenderSettings.fogStartDistance = _island.gameObject.GetComponent<island>().fogStartDistance;
			} 

			if(_room.fog) {
				RenderSettings.fog = true;
				
				if(is_night) {
					RenderSettings.fogColor = _room.fogColor_night;
					RenderSettings.fogEndDistance = _room.fogEndDistance;
					RenderSettings.fogStartDistance = _room.fogStartDistance;
				} else {
					RenderSettings.fogColor = _room.fogColor;
					RenderSettings.fogEndDistance = _room.fogEndDistance;
					RenderSettings.fogStartDistance = _room.fogStartDistance;
				}
		
			}   
			
			if(external_room != null && external_room.fog) {
				RenderSettings.fog = true;
				
				if(is_night) {
					RenderSettings.fogColor = external_room.fogColor_night;
					RenderSettings.fogEndDistance = external_room.fogEndDistance;
					RenderSettings.fogStartDistance = external_room.fogStartDistance;
				} else {
					RenderSettings.fogColor = external_room.fogColor;
					RenderSettings.fogEndDistance = external_room.fogEndDistance;
					RenderSettings.fogStartDistance = external_room.fogStartDistance;
				}
				
			}   
		}

		// ---------------------------
		if(_mc != null) {
			
			// Moves the player spot by the room perimeter's middle in map coordinates, negated and
			// scaled by twice the smaller map side. On a 200 by 300 map, an rpos.x of 0.1 gives an
			// x of -40.
			Vector3 rpos = _mc.world_to_uvui(_room.get_perimeter().get_middle());
			
			RectTransform r = _hud_map.gameObject.GetComponent<RectTransform>();
			
			float width = r.sizeDelta.x;
			float height = r.sizeDelta.y;
			
			float mn = width < height ? width : height;

			Transform pl_map_spot = get_hud().inventory_map.FindChild("player");

			if(pl_map_spot != null) {
				
				pl_map_spot.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(-rpos.x * 2 * mn, -rpos.z * 2 * mn);
			}
		}

		// Fire3 does the same as inventory button code 100.
		if(Input.GetButtonDown("Fire3")) {
			int[] args = new int[]{100, (int)ItemType.None};
			button_click(args);
		}
	}
	
	// (maybe) hook for event : on player respawned
	public void respawn() { 
		// Does nothing unless respawning is set; enter() clears that flag at its end.
		if(respawning) {
			_gamedata.plr_data.lives = _gamedata.plr_data.lives_max;
			_hud.gameObject.GetComponent<hud>().respawn(); 
		}
	}
	
	// (maybe) hook for event : on player really dead
	public void dead() {

		// Closes the inventory and the map markers before the hud shows the death state.
		_hud.gameObject.GetComponent<hud>().inventory_off ();
		_hud_map_overlays.gameObject.SetActive(false);

		_hud.gameObject.GetComponent<hud>().dead(); 
	}
	
	// hook for event : player died 
	public void die() { 
		
		// The target is the room's respawn_door_stair when set, as a door if it has one and
		// otherwise as a stair; without it, the last door entered, otherwise the last stair. If
		// none exists nothing is booked, but respawning stays true.
		respawning = true;
		
		if((_room.respawn_door_stair == null && last_door_entered != null) || (_room.respawn_door_stair != null && _room.respawn_door_stair.gameObject.GetComponent<door>() != null)) 
			door_enter(_room.respawn_door_stair != null ? _room.respawn_door_stair.gameObject.GetComponent<door>() : last_door_entered);
		else if(last_stair_entered != null || (_room.respawn_door_stair != null && _room.respawn_door_stair.gameObject.GetComponent<stair>() != null)) 
			stair_enter(_room.respawn_door_stair != null ? _room.respawn_door_stair.gameObject.GetComponent<stair>() : last_stair_entered);
	}

	/// <summary>
	/// Words are grouped into pages, at most 10. dialog_width rolls over at 350 advance units, and
	/// each rollover counts as a line; after 4 lines a new page starts with the current word. gsent
	/// holds 10 pages, so longer text overflows the array. Characters without font info are logged
	/// and contribute zero width.
	/// </summary>
	public void split_dialog(string dlg) {
		
		// Splitting on single spaces: two spaces in a row give an empty word that still adds a
		// space. An empty dlg gives one page holding a single space.
		string[] words = dlg.Split(' ');

		string[] gsent = new string[10];
		
		int npages = 0;
		
		float dialog_width = 0;
		int dialog_nlines = 0;
		
		string sentence = string.Empty;
		
		CharacterInfo ci;
		
		foreach(string s in words) {
			
			float word_width = 0;
			foreach(char c in s) {
				
				if(!dialog_text.font.GetCharacterInfo(c, out ci, dialog_text.fontSize, dialog_text.fontStyle)) {
					Debug.Log("failed to get font char info for : " + c);
				} else {
					
					dialog_width += ci.advance;
					word_width += ci.advance;
				}
			}

			// The rollover is tested after the whole word is measured and resets the width to
			// zero, so the word that crossed 350 stays on the current line and its width is not
			// carried over.
			if(dialog_width > 350) {
				dialog_width = 0;
				dialog_nlines++;
			}
			
			// Below four rollovers, the word and a space join the page. On the fourth, the word
			// opens a new page whose width starts at that word alone, without the space.
			if(dialog_nlines < 4) {
				
				dialog_text.font.GetCharacterInfo(' ', out ci, dialog_text.fontSize, dialog_text.fontStyle);
				
				sentence +=  (s + " ");
				dialog_width += ci.advance;
				
			} else {
				
				dialog_width = 0;
				dialog_nlines = 0;
				
				gsent[npages++] =  sentence;
				
				dialog_width = word_width;
				
				sentence =  (s + " ");
			}
		}
		
		// The last page is always stored, so npages is at least 1.
		gsent[npages++] = sentence;
		
		// Copies into an array exactly npages long and rewinds the reader to the first letter of
		// the first page.
		_gamedata.dialog_sentences = new string[npages];
		for(int i = 0; i < npages; i++) _gamedata.dialog_sentences[i] = gsent[i];
		
		_gamedata.current_sentence = 0;
		_gamedata.current_letter = 0;
		_gamedata.sentence_over = false;
		
		dialog.gameObject.GetComponent<dialog_handler>().reset();
	}

	/// <summary>
	/// Each non-null source calls split_dialog, which replaces dialog_sentences. When several are
	/// set, the last in the order npc, dobj, door, info, item is the one shown.
	/// </summary>
	public void start_dialog() {

		dialog_on = true;

		_room.start_dialog();

		if(_gamedata.dialog_npc != null) split_dialog(_gamedata.dialog_npc.get_dialogs());

		if(_gamedata.dialog_dobj != null) split_dialog(_gamedata.dialog_dobj.get_dialogs());
		
		if(_gamedata.dialog_door != null) split_dialog(_gamedata.dialog_door.get_dialogs());

		if(_gamedata.dialog_info != null) split_dialog(_gamedata.dialog_info.get_dialogs());
		
		if(_gamedata.dialog_item != null) split_dialog(_gamedata.get_dialog(_gamedata.dialog_item.on_collect_dialog));
		
		_gamedata.dialog_is_question = false;
		_gamedata.dialog_is_autoquestion = false;
		
        _camera.current_setup = 0;
		
		dialog.gameObject.SetActive(true);
		dialog_giveme.gameObject.SetActive(false);
		
		// Only an npc that is not done asks for something. A give_me_key makes an automatic
		// question; otherwise an item with quantity above zero makes a question, showing the item
		// icon and count unless the item has hide_in_dialog set.
		if(_gamedata.dialog_npc != null && !_gamedata.dialog_npc.get_done()) {

			if(_gamedata.dialog_npc.give_me_key != _keys.none) _gamedata.dialog_is_autoquestion = true; else
			if(_gamedata.dialog_npc.give_me_item != ItemType.None && _gamedata.dialog_npc.quantity > 0) {

				_gamedata.dialog_is_question = true;

				if(_gamedata.dialog_npc.give_me_item != ItemType.None) {

					item itm = _game.get_item((int)_gamedata.dialog_npc.give_me_item);
					if(itm != null && !itm.hide_in_dialog) {

						dialog_giveme.gameObject.SetActive(true);
						dialog_giveme.sprite = _game.get_item((int)_gamedata.dialog_npc.give_me_item).icon;		
						dialog_giveme_quantity.text = _gamedata.dialog_npc.quantity.ToString();
					} else  dialog_giveme.gameObject.SetActive(false);

				} else  dialog_giveme.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Clears the npc, info, dobj and door sources but leaves dialog_item as it is. A booked end of
	/// game fires here, after the box is hidden, and its flag is cleared first.
	/// </summary>
	public void end_dialog() {

		if(_gamedata.dialog_npc != null) _gamedata.dialog_npc.end_dialog();
		if(_gamedata.dialog_info != null) _gamedata.dialog_info.end_dialog();

		dialog_on = false;
		_camera.current_setup = 0;
		
		if(_room != null) _room.end_dialog();
		
		dialog.gameObject.SetActive(false);
		
		_gamedata.dialog_npc = null;
		_gamedata.dialog_info = null;
		_gamedata.dialog_dobj = null;
		_gamedata.dialog_door = null;
		
		if(_gamedata.book_end_game) {
			_gamedata.book_end_game = false;
			_gamedata._game.end();
		}
	}

	// frz_external indica che il freezing NON è locale ma generale ( ad esempio, ho usato una chiave )
    public void freeze(float frz_time, bool frz_external = false) {

		// A freeze already running is neither extended nor shortened. An external freeze also
		// starts a white fade, and button_click ignores input while that fade is above zero.
		if(freezed <= 0) {

			if(frz_external)
				_gamedata.fade_white = 1;

			freezed_external = frz_external;
			freezed = frz_time;
			_gamedata.life_time_delta = 0;

			if(external_room != null) external_room.freeze();
			_room.freeze();
		}
	}

	// restore normal state after manual pause
	// external_rooms structure is still quite complex!!
	public void unfreeze() {
		
		// An external room is unfrozen and turned off and the current room's object reactivated
		// before the camera returns to the player. Afterwards the external room is deactivated on
		// the island unless it is the current room.
		if(external_room != null) {

			external_room.unfreeze();
			external_room.off();
			_room.gameObject.SetActive(true);
		}
		 
		// Refocuses on the player over 0.125 s.
		if(get_camera() != null) _camera.focus_on_target(get_player().transform, 0.125f, freezed_external);
        
		_room.unfreeze();
		
		if(external_room != null && external_room != _room) _island.gameObject.GetComponent<island>().deactivate_room(external_room.transform);
		
		
		external_room = null;
		freezed_external = false;
		freezed = 0;
	}

	// "external_check(_keys lk)"
	// is trying to solve the problem of operating (switching on/off, for example) a door/object residing in a different room.
	// in that case, the checking system should be able to handle event triggering and item checking in "exterior" rooms.
	// let's try to check ALL the rooms of the CURRENT island, and those one which has NOT to be deactivated...let's find what we are looking for !!! 
	// if a room with the specified key has been found, it gets switched on and all the object of the room are checked, since they have been activated
	// at the beginning of this method.
	// once the rooms has been checked, it is deactivated again.
	// called after each room check with a pending key, to search for it in the other rooms of the current island.
	public void external_check(_keys lk) {
		
		// Scans the island's direct children in transform order and handles only the first room,
		// other than the current one, that has the key.
		foreach(Transform t in _island.transform) {
			
			room r = t.gameObject.GetComponent<room>();
			
			if(r != null && r.transform != _room.transform && r.has_key(lk)){
				
				Debug.Log("ext check " + lk.ToString());
				
				// The room is activated and initialised before check(), so its objects are live
				// when they test the key.
				r.set_external(true);
				
				_island.gameObject.GetComponent<island>().activate_room(r.transform);
				r.initialize(false);
				external_room = r;
				
				r.on();
				// If the check changed something, a 1.5 s external freeze shows it, and Update's
				// countdown then calls unfreeze(), which turns the room off. If a freeze is
				// already running, freeze() does nothing and external_room stays set until that
				// freeze ends.
				if(r.check(false)) freeze(1.5f, true);
				else {
					// Nothing changed there: the room goes off again, as unfreeze() would do.
					r.off();
					_island.gameObject.GetComponent<island>().deactivate_room(r.transform);
					external_room = null;
				}
				
				break;
			}
		}
	}
	
	public void set_key(_keys k, bool t, bool chk = true) {
		
		// flip_night is always true, so the night key is inverted whatever t says.
		bool flip_night = true;

		// Night is stored further down, after the inversion; every other key is stored as given.
		if(k != _keys.night) _gamedata.set_key((int)k, t);
		
		room r = get_room();
		if(r != null) {

			// Every object of the current room hears the change and the room records it. A check
			// is booked only when chk is true and a room exists.
			super_class[] objs = r.get_objects();
			if(objs != null) {
				
				for(int i = 0; i < objs.Length; i++)
					objs[i].modified_key(k, t);
			}
			
			r.add_to_keys_changed_list(k);
			
			if(chk) book_check(k);
		}
		
		if(k == _keys.item_sword) get_player().wear_weapon(0);
		
		// Keys whose names start with room are never saved; enter() sets them false on every
		// entry.
		string ks = k.ToString();
		if(!ks.StartsWith("room")) _gamedata.plr_data.save_key(_gamedata.get_save_wrapper(), (int)k);
		
		// The end of the game is only booked here; end_dialog() carries it out.
		if(k == _keys.end_game) _gamedata.book_end_game = true;

		if(k == _keys.night) {

			// Night inverts the stored value and saves it, then uses the same door or stair choice
			// as die(), so enter() reloads the room and reads is_night again. Example: night off
			// becomes on, and the room is re-entered with night music and lights.
			_gamedata.set_key((int)k, get_key(_keys.night) ^ flip_night);
			_gamedata.plr_data.save_key(_gamedata.get_save_wrapper(), (int)k);
			respawning = true;

			if ((_room.respawn_door_stair == null && last_door_entered != null) || (_room.respawn_door_stair != null && _room.respawn_door_stair.gameObject.GetComponent<door> () != null))
				door_enter (_room.respawn_door_stair != null ? _room.respawn_door_stair.gameObject.GetComponent<door> () : last_door_entered);
			else if (last_stair_entered != null || (_room.respawn_door_stair != null && _room.respawn_door_stair.gameObject.GetComponent<stair> () != null))
				stair_enter (_room.respawn_door_stair != null ? _room.respawn_door_stair.gameObject.GetComponent<stair> () : last_stair_entered);
		}
	}

	public bool get_key(_keys k) { return _gamedata.key_is_on((int)k); }

	public void reset_key(_keys k) {

		// Clears the key without saving it or telling room objects, and resets only the current
		// room's levers that operate on it.
		_gamedata.set_key((int)k, false);
		
		lever[] _levers = _room.get_levers();
		
		if(_levers != null)
		for(int i = 0; i < _levers.Length; i++) if(_levers[i].operates_on_key == k) _levers[i].reset();	
	}
	
	// la funzione enter() : è così complessa perchè i livelli possono essere costituiti da più prefab,
	// e non sono direttamente caricabili dal resources (unity non consente la crezione di una cartella "resources" per ogni prefab
	// come "island_prefab" , ma solo una per progetto...)	

	public void enter() {
		
		// lk and ir describe the source end of an island link; for other transitions ir keeps its
		// defaults.
		_links lk = _links.none;
		island_ref ir = new island_ref();
		
		_gamedata.dialog_item_giver = null;
		
		// Moves the player under this object, out of the island hierarchy that may be destroyed
		// below.
		_player.transform.SetParent(transform);
		
		// Cleared before end_dialog(), so closing a dialog here never ends the game.
		_gamedata.book_end_game = false;
		
		end_dialog();
		
		dialog.gameObject.SetActive(false);
		dialog_giveme.gameObject.SetActive(false);
		dialog_info.gameObject.SetActive(false);

		float time_start = Time.realtimeSinceStartup;

		// respawning is passed on before enter() clears it; lives at zero or below are refilled.
		_player.initialize(respawning);
		if(_gamedata.plr_data.lives <= 0) _gamedata.plr_data.lives = _gamedata.plr_data.lives_max;

		island_ref pref_to_enter = null;

		// NEW stanza:
		if(_room != null) {
			// Items under the old room are destroyed, so collectibles dropped there by
			// release_collectible do not survive leaving it.
			_room.off();

			foreach(Transform t in  _room.transform) {
				item di = t.gameObject.GetComponent<item>();
				if(di != null) Destroy(di.gameObject);
			}
		}

		//BEGIN
		if(jump_to != null) {			// DICE DI SALTARE DA [_room --> nuovo small ring]
			// Both the jump and island-link cases clear _island. The block below only builds a
			// new island when _island is null.
			if (_island != null) Destroy (_island.gameObject);
			_island = null;

		} else if(island_door_to_enter_from != null) {

			// Records the source door's own index, room and island so the link table can match it
			// and return the other end.
			lk = island_door_to_enter_from.external_link;

			ir.ndoor = island_door_to_enter_from.get_id();
			ir.nroom = island_door_to_enter_from.get_room().get_id();
			ir.nstair = -1;
			ir.nisland = island_door_to_enter_from.get_room().get_island_id();
			
			if(_island != null) Destroy(_island.gameObject);
			
			_island = null;
			island_door_to_enter_from = null;
		
		} else if(island_stair_to_enter_from != null) {
			
			lk = island_stair_to_enter_from.external_link;
			
			ir.nstair = island_stair_to_enter_from.get_id();
			ir.nroom = island_stair_to_enter_from.get_room().get_id();
			ir.ndoor = -1;
			ir.nisland = island_stair_to_enter_from.get_room().get_island_id();
			
			if(_island != null) Destroy(_island.gameObject);
			
			_island = null;
			island_stair_to_enter_from = null;
		} else if(door_to_enter == null && stair_to_enter == null) {
			if(_island != null) Destroy(_island.gameObject); _island = null;
			
			pref_to_enter = get_reference(_gamedata.plr_data.reference);
			
			if(pref_to_enter == null) jump_to = island_jumps[(int)_jumps.JUMP_START];
			else {
				island_prefab = _game.get_game_parms().islands[pref_to_enter.nisland];
			}
		}
		
		int rm_to_enter = -1;
		int dr_to_enter = -1;		
		int sr_to_enter = -1;
		int isl_to_enter = -1;	// NEW island to enter :
		// END
		
		if(_island == null) {

			if(jump_to != null) {
				island_prefab = _game.get_game_parms().islands[jump_to.reference.nisland];
				dr_to_enter = jump_to.reference.ndoor;
				sr_to_enter = jump_to.reference.nstair;
				rm_to_enter = jump_to.reference.nroom;
				isl_to_enter = jump_to.reference.nisland;
			}
			
			// A link has two references. The one whose door or stair index, room and island equal
			// the source's is the near end, and the other gives the island prefab and indices to
			// enter.
			if(lk != _links.none) {
				Debug.Log(lk.ToString());
				
				Transform[] isl = _game.get_game_parms().islands;
				for(int i = 0; i < island_links.Length; i++) {
					island_link il = island_links[i];
					
					if(il.link != lk) continue;
					
					
					if(il.references[0].ndoor == ir.ndoor || il.references[0].nstair == ir.nstair) {
						if(il.references[0].nroom == ir.nroom && il.references[0].nisland == ir.nisland) {
							island_prefab = _game.get_game_parms().islands[il.references[1].nisland];
							dr_to_enter = il.references[1].ndoor; 
							sr_to_enter = il.references[1].nstair; 
							rm_to_enter = il.references[1].nroom;
							isl_to_enter = il.references[1].nisland;
							
							break;
						}
					}
					if(il.references[1].ndoor == ir.ndoor || il.references[1].nstair == ir.nstair) {
						if(il.references[1].nroom == ir.nroom && il.references[1].nisland == ir.nisland) {
							
							island_prefab = _game.get_game_parms().islands[il.references[0].nisland];
							dr_to_enter = il.references[0].ndoor;
							sr_to_enter = il.references[0].nstair;
							
							rm_to_enter = il.references[0].nroom;
							isl_to_enter = il.references[0].nisland;
							break;
						}
					}
				} 
			}


			// NEW island to enter : 
			for(int i = 0; i < _game.get_game_parms().islands.Length; i++) {
				if(island_prefab == _game.get_game_parms().islands[i]) { isl_to_enter = i; break; }
		 	}

			// The clone is placed at the prefab's local position and loses the (Clone) suffix, so
			// its name equals the prefab's; reference names and the saved island info use that
			// name.
			_island = Instantiate( island_prefab , new Vector3(0, 0, 0) , Quaternion.Euler(0, 0, 0)) as Transform;
			_island.localPosition = island_prefab.localPosition;
			
			_island.transform.SetParent(transform);
			_island.gameObject.name =  _island.gameObject.name.Replace("(Clone)" , string.Empty);
			
			_gamedata._island = _island.gameObject.GetComponent<island>();

			_island.gameObject.GetComponent<island>().initialize();

			// Jump and link targets are indices: a door index of 0 or more selects that door,
			// otherwise the stair index selects the stair.
			if(lk != _links.none || jump_to != null) {
				room[] rms = _island.gameObject.GetComponent<island>().get_rooms();
				door[] dors = rms[rm_to_enter].get_doors();
				stair[] stis = rms[rm_to_enter].get_stairs();
				Debug.Log("nr " + rm_to_enter + " nd " + dr_to_enter + " ns " + sr_to_enter);

				if(dr_to_enter >= 0) door_to_enter = dors[dr_to_enter];
				else stair_to_enter = stis[sr_to_enter];
			} else if(pref_to_enter != null) {
				
				// Saved-reference path: the door index wins over the stair index, and -1 marks the
				// one not in use.
				if(pref_to_enter.ndoor != -1) {
					
					room[] rms = _island.gameObject.GetComponent<island>().get_rooms();
					room rm = rms[pref_to_enter.nroom];
					if(rm != null) {
						
						door[] dors = rm.get_doors();
						door_to_enter = dors[pref_to_enter.ndoor];
					}
				} else if(pref_to_enter.nstair != -1) {
					
					room[] rms = _island.gameObject.GetComponent<island>().get_rooms();
					room rm = rms[pref_to_enter.nroom];
					if(rm != null) {
						stair_to_enter = rm.get_stairs()[pref_to_enter.nstair];
					}
				}
			}
		}
		
		// The room is the target's parent. If both are set, the stair's room wins; if neither is,
		// _room stays the previous room.
		if(door_to_enter != null) _room = door_to_enter.transform.parent.gameObject.GetComponent<room>();
		if(stair_to_enter != null) _room = stair_to_enter.transform.parent.gameObject.GetComponent<room>();
		
		_island.gameObject.GetComponent<island>().isolate_room(_room.transform);

		// The saved reference is the target's name id, the stair's if both are set, so
		// get_reference can rebuild the entry point on the next start.
		if(stair_to_enter != null) _gamedata.plr_data.reference = stair_to_enter.get_name_id();

		else if(door_to_enter != null) _gamedata.plr_data.reference = door_to_enter.get_name_id();

		_gamedata._game.log_event(_gamedata.plr_data.reference, "enter");
		_gamedata.plr_data.save_navigation(_gamedata.get_save_wrapper());

		if(_room != null) {

			_gamedata.current_room = _room.get_id();

			island_info[] infos = _game.get_island_infos();
			
			infos[_room.get_island_id()].visit_room(_room.get_id());
			infos[_room.get_island_id()].save(_gamedata.get_save_wrapper(), _island.gameObject.name, string.Empty);

			// Counts visited rooms on this island, including the one just marked. The first room
			// entered on an island counts 1 and shows the title and subtitle; the next new room
			// counts 2 and hides them.
			int rm_visited_room_num = 0;
			for(int i = 0; i < _island.gameObject.GetComponent<island>().get_rooms().Length; i++) {
				
				if(infos[_room.get_island_id()].get_visited_room(i)) rm_visited_room_num++;
					
			}
			
			if(rm_visited_room_num > 1)  get_hud().hide_island_name();
			else get_hud().show_island_name(_gamedata.get_string(_island.gameObject.GetComponent<island>().title), _gamedata.get_string(_island.gameObject.GetComponent<island>().subtitle));
			
			RectTransform r = _hud_map.gameObject.GetComponent<RectTransform>();
			float width = r.sizeDelta.x;
			float height = r.sizeDelta.y;
			width *= get_hud().gameObject.GetComponent<Canvas>().scaleFactor;
			height *= get_hud().gameObject.GetComponent<Canvas>().scaleFactor;
			
			Vector3 pos_map = _camera.gameObject.GetComponent<Camera>().ScreenToViewportPoint ( new Vector3(-width / 2, height / 2, 0.3f));
			float mn = pos_map.x;
			
			if(pos_map.y < mn) mn = pos_map.y;
			mn = Mathf.Abs(mn);
			mesh_map.transform.localScale = new Vector3(mn, mn, mn);
			
			// Children are gathered first and destroyed immediately, so the old mesh is gone
			// before generate_map fills mesh_map again.
			List<GameObject> children = new List<GameObject>();
			foreach(Transform t in mesh_map.transform) {
				children.Add(t.gameObject);
			}
			
			children.ForEach(child => {
				DestroyImmediate(child);
			});
			
			_mc = null;

			// Picks the first container on the room's floor whose BoxCollider bounds hold the
			// room's position; if none does, _mc stays null.
			map_container[] mps = _island.gameObject.GetComponentsInChildren<map_container>();
			foreach(map_container mp in mps) {
				
				if(mp.floor == _room.floor) {
					
					if(mp.gameObject.GetComponent<BoxCollider>().bounds.Contains(_room.transform.position)) {

						mp.generate_map(mesh_map, _island.gameObject.GetComponent<island>().get_rooms());
						_mc = mp;
						break;
					}
				}
			}
			
			// A room already in the ring changes nothing. A new one shifts the ring and resets the
			// killings of the room now in slot 0: visiting A, B, C and D in turn, C gives [A, B,
			// C] and resets A, and D gives [B, C, D] and resets B.
			bool room_in_ring_found = false;
			for(int i = 0; i < 3; i++) {
				
				if(rooms_ring[i] != null && rooms_ring[i].Equals(_room.name)) {
					
					room_in_ring_found = true;
					break;
				}
			}
			
			if(room_in_ring_found == false) {
				
				rooms_ring[0] = rooms_ring[1];
				rooms_ring[1] = rooms_ring[2];
				rooms_ring[2] = _room.name;
				
				room[] rms = _island.gameObject.GetComponent<island>().get_rooms();
				for(int i = 0; i < rms.Length; i++) {
					if(rms[i].name.Equals(rooms_ring[0])) {
						Debug.Log("resetting room " + rms[i].name);
						rms[i].reset_killings();
						break;
					}
				}
			}

			// Rooms flagged this way reset their killings on every entry, ring or not.
			if(_room.always_reset_local_killings) _room.reset_killings();

			_room.initialize(false);
			_room.on();

			// Cached for Update's ambient and fog choices until the next entry.
			is_night = get_key(_keys.night);

			// NEW MUSIC MAP track management - 	
			if(is_night) {
				// Music comes from the room, else the island. A room light for the current time of
				// day turns on and both island lights off; without one, the island's light for
				// that time is on and its other light off.
				if(_room.music_night != null) _gamedata.set_music(_room.music_night, true); else _gamedata.set_music(_island.gameObject.GetComponent<island>().music_night, true);

				if(_room.dirlight_night != null) {
					
					_room.dirlight_night.gameObject.SetActive(true);
					if(_room.dirlight != null) _room.dirlight.gameObject.SetActive(false);
					
					if(_island.GetComponent<island>().dirlight 			!= null) _island.GetComponent<island>().dirlight.gameObject.SetActive(false);
					if(_island.GetComponent<island>().dirlight_night 	!= null) _island.GetComponent<island>().dirlight_night.gameObject.SetActive(false);

				} else {
					
					if(_island.GetComponent<island>().dirlight 			!= null) _island.GetComponent<island>().dirlight.gameObject.SetActive(false);
					if(_island.GetComponent<island>().dirlight_night 	!= null) _island.GetComponent<island>().dirlight_night.gameObject.SetActive(true);
				}

			} else {

				if(_room.music != null) _gamedata.set_music(_room.music, true); else _gamedata.set_music(_island.gameObject.GetComponent<island>().music, true);

				if(_room.dirlight != null) {

					_room.dirlight.gameObject.SetActive(true);

					if(_room.dirlight_night != null) _room.dirlight_night.gameObject.SetActive(false);

					if(_island.GetComponent<island>().dirlight 			!= null) _island.GetComponent<island>().dirlight.gameObject.SetActive(false);
					if(_island.GetComponent<island>().dirlight_night 	!= null) _island.GetComponent<island>().dirlight_night.gameObject.SetActive(false);
					
				} else {
					
					if(_island.GetComponent<island>().dirlight 			!= null) _island.GetComponent<island>().dirlight.gameObject.SetActive(true);
					if(_island.GetComponent<island>().dirlight_night 	!= null) _island.GetComponent<island>().dirlight_night.gameObject.SetActive(false);
				}
			}


			_gamedata.set_music_volume(_room.music_volume);
			
			// Every key whose name starts with room is set false and a check booked, so room-local
			// state restarts on each entry. book_check overwrites, so check_key ends as the last
			// such key in enum order.
			for(int i = 0; i < (int)_keys.max; i++) {
				
				_keys key = (_keys)i;
				
				string ks = key.ToString();
				if(ks.StartsWith("room")) {
					set_key(key, false, true);
				}
			}

			// The resets above are dropped from the changed list, so it only records changes made
			// after the entry.
			_room.clear_keys_changed_list();
			
			if(door_to_enter != null) {
				
				// The door's release key is set true on entry; if it is none, book_check skips the
				// booking.
				set_key(door_to_enter.release_key_on_entering, true, true);
				
				_player.transform.position = door_to_enter.get_spawn_point();

				Vector3 rt = new Vector3(0, 0, 0);

				// Points the player along the line from the door to the spawn point. With the
				// spawn point straight along +z from the door, atan2 gives a quarter turn and the
				// yaw comes out at about 0, facing +z.
				rt.y = -Mathf.Atan2(_player.transform.position.z - door_to_enter.transform.position.z, _player.transform.position.x - door_to_enter.transform.position.x) * 57.32484f + 90;
				
				_player.transform.localRotation = Quaternion.Euler(rt);
				
				_player.enter_room_from_door();
			}

			if(stair_to_enter != null) {
				
				set_key(stair_to_enter.release_key_on_entering, true, true);
				
				_player.transform.position = stair_to_enter.get_spawn_point();

				Vector3 rt = new Vector3(0, 0, 0);
				rt.y = -Mathf.Atan2(_player.transform.position.z - stair_to_enter.transform.position.z, _player.transform.position.x - stair_to_enter.transform.position.x) * 57.32484f + 90;
				
				// On stairs the player takes the stair's own rotation.
				_player.transform.rotation = stair_to_enter.transform.rotation;
				
				_player.enter_room_from_stair();
			}
		}
		
		// Kept as respawn fallbacks and cleared so the next enter() does not reuse them.
		last_door_entered = door_to_enter;
		door_to_enter = null;

		last_stair_entered = stair_to_enter;
		stair_to_enter = null;

		jump_to = null;
		
		// The camera snaps to the player with no transition time.
		_camera.focus_on_target(_player.transform, 0.0f, true);

		float time_end = Time.realtimeSinceStartup;
		Debug.Log ("time spent " + (time_end - time_start));
		
		respawning = false;
		
		// A check booked during entry fires after 0.0125 s instead of waiting out its delay, and
		// runs as an entering check.
		if(check_time > 0) check_time = 0.0125f;
		
		check_entering = true;
		
		// Logs on every entry which parts of the island use keys in the two reported ranges.
		dungeon_keys_report(_island.gameObject.GetComponent<island>());
	}

	public void dungeon_keys_report(island _is) {

		// For key values 11 to 49 and 150 to 168, logs each room and room object that references
		// the key, naming the room's parent and the room; keys with no reference are not logged.
		room[] rms = _is.get_rooms();

		for(int k = 11; k < 50; k++) {

			string report = "-----Key-----\n" + ((_keys)k).ToString() + "\n---------------\n";
			bool show = false;

			for(int i = 0; i < rms.Length; i++) {
				
				room rm = rms[i];

				if(rm.references_key((_keys)k)) { 

					report += 	"room : "   + rm.transform.parent.gameObject.name + ">>" + rm.gameObject.name +
								"\n";
					
					show = true;
				}
				
				super_class[] objs = rm.get_objects();
				if(objs != null) {
					
					for(int j = 0; j < objs.Length; j++) {
						
						if(objs[j].references_key((_keys)k)) { 
							
							report += 	"entity : "  + objs[j].get_name_id() +
										"\n";
							
							show = true;
						}
					}
				}
			}

			if(show) Debug.Log(report);
		}
		
		for(int k = 150; k < 169; k++) {
			
			string report = "-----Key-----\n" + ((_keys)k).ToString() + "\n---------------\n";
			bool show = false;
			
			for(int i = 0; i < rms.Length; i++) {
				
				room rm = rms[i];
				
				if(rm.references_key((_keys)k)) { 
					
					report += 	"room : "   + rm.transform.parent.gameObject.name + ">>" + rm.gameObject.name +
						"\n";
					
					show = true;
				}
				
				super_class[] objs = rm.get_objects();
				if(objs != null) {
					
					for(int j = 0; j < objs.Length; j++) {
						
						if(objs[j].references_key((_keys)k)) { 
							
							report += 	"entity : "  + objs[j].get_name_id() +
								"\n";
							
							show = true;
						}
					}
				}
			}
			
			if(show) Debug.Log(report);
		}
	}
	
	public void release_collectible(ItemType type, Vector3 p, super_class uid = null, bool autocollect = false) {
		
		Debug.Log("releasing " + type.ToString());
		
		// Nothing is spawned when the game has no item for the type.
		item itm = _game.get_item((int)type);
		Transform tp = null;
		
		if(itm != null) tp = itm.transform;
		
		if(itm != null && tp != null) {
			
			Transform rel = Instantiate( tp, new Vector3(0, 0, 0), new Quaternion(0, 0, 0, 0)) as Transform;
			
			if(rel != null) {
				
				// A prefab without an item component is given one here.
				if(rel.gameObject.GetComponent<item>() == null) {
					
					rel.gameObject.AddComponent<item>();
					rel.gameObject.AddComponent<item>().type = type;
				}

				// Positioned before parenting, so p plus the prefab's offset is the world
				// position. SetParent keeps it, and parenting to the room means enter() destroys
				// the item when the room is left.
				rel.localPosition = p + tp.transform.localPosition;
				
				rel.transform.SetParent(_room.transform);
				
				rel.rotation = tp.rotation;
				rel.transform.localScale = tp.transform.localScale;

				rel.gameObject.GetComponent<item>().autocollect = autocollect;
				rel.gameObject.GetComponent<item>().set_explorer(this);
				rel.gameObject.GetComponent<item>().set_unique_id(uid);

				// Rechargeable items get a HUD counter that follows the item's transform on
				// screen, starting with the text 5.
				if(itm.rechargeable) {
					
					Transform pitm_num =  Instantiate( prefab_item_num, new Vector3(0, 0, 0), new Quaternion(0, 0, 0, 1)) as Transform; 
					pitm_num.SetParent(_hud.transform);
					pitm_num.gameObject.GetComponent<UnityEngine.UI.Text>().text = "5";
					pitm_num.gameObject.GetComponent<link_to_node>().pop(rel.transform, _camera.gameObject.GetComponent<Camera>(), _hud.gameObject.GetComponent<Canvas>(), transform);
					pitm_num.gameObject.GetComponent<link_to_node>().calc_pos();
					pitm_num.transform.localScale = prefab_item_num.transform.localScale;
				}
			}
		}
	}
	
	public void enter_inventory() {

		// Bit 2 (value 4) of tutorial_mask marks that the inventory has been opened, and it is saved once.
		if((_gamedata.plr_data.tutorial_mask & 4) == 0) {

			_gamedata.plr_data.tutorial_mask |= 4;
			_gamedata.plr_data.save_basic(_gamedata.get_save_wrapper());
		}

		// Works as a toggle. Any running freeze, including an external one, ends and the inventory
		// closes; otherwise a 500000 s freeze (about 5.8 days) holds the game until the next
		// toggle, and items, map and markers are refreshed.
		if(freezed > 0) {
			
			unfreeze();
			
			_hud.gameObject.GetComponent<hud>().inventory_off();
			_hud_map_overlays.gameObject.SetActive(false);
			
		} else {

			freeze(500000);
			_hud.gameObject.GetComponent<hud>().update_items(_game.get_items());
			_island.gameObject.GetComponent<island>().update_map(mesh_map, _room.floor);
			
			_hud.gameObject.GetComponent<hud>().inventory_on();
			_hud_map_overlays.gameObject.SetActive(true);
			update_map_overlays();
		}
	}

	public void update_map_overlays() {

		// Old markers go first; Destroy takes effect at the end of the frame.
		foreach(Transform t in _hud_map_overlays) Destroy(t.gameObject);

		// With no map container the overlay is left empty.
		if(_mc == null) return;

		Vector3 fsc = new Vector3(1, 1, 1);
		BoxCollider cl = _mc.gameObject.GetComponent<BoxCollider>();
			
		// Offsets are divided by the collider's larger horizontal side: a 40 by 20 collider gives
		// a factor of 1/40.
		float mx = 0;
		if(cl.size.x > mx) mx = cl.size.x;
		if(cl.size.z > mx) mx = cl.size.z;
			
		fsc = new Vector3(1.0f / mx, 1.0f / mx, 1.0f / mx);

		Matrix4x4 uv = new Matrix4x4();
		
		// A -90 degree turn about X maps the flattened offset (x, 0, z) to (x, z, 0), the plane of
		// the map mesh.
		uv.SetTRS(new Vector3(0, 0, 0), Quaternion.Euler(-90, 0, 0), new Vector3(1, 1 ,1));

		island_info[] _info = _gamedata._game.get_island_infos();

		room[] rms = _island.gameObject.GetComponent<island>().get_rooms();
		for(int i = 0; i < rms.Length; i++) {

			// NEW floors :
			if(rms[i].floor != _mc.floor) continue;

			// Only visited rooms on the map's floor get markers.
			if(_info[rms[i].get_island_id()].get_visited_room(rms[i].get_id()) == false) continue;
		
			if(rms[i].get_perimeter() != null) {
				
				map_info_point[] MIPs = rms[i].get_perimeter().gameObject.GetComponentsInChildren<map_info_point>();
				if(MIPs != null) {
					
					for(int j = 0; j < MIPs.Length; j++) {
						
						Vector3 dp = MIPs[j].transform.position;
						
						dp -= _mc.transform.position;
						
						dp -= _mc.gameObject.GetComponent<BoxCollider>().center;
						
						dp.y = 0;
						
						dp.Scale(fsc);
						
						dp =  uv.MultiplyVector(dp);

						float yaw = (MIPs[j].reference != null ? MIPs[j].reference.transform.rotation.eulerAngles.y : MIPs[j].transform.rotation.eulerAngles.y);
						
						// Map-local point to world, then to screen pixels.
						dp = mesh_map.TransformPoint(dp);

						Vector3 uv_d = _camera.gameObject.GetComponent<Camera>().WorldToScreenPoint(dp);
						Vector3 _pos;

						// Scale.
						float width = canvas.GetComponent<RectTransform>().sizeDelta.x;
						// The screen point becomes an offset from the canvas centre: on an 800
						// wide canvas, a point at three quarters of the screen width gives x = 600
						// - 400 = 200.
						float height = canvas.GetComponent<RectTransform>().sizeDelta.y;
						float scaleFactorWidth = uv_d.x / Screen.width;
						float scaleFactorheight = uv_d.y / Screen.height;
						
						_pos = new Vector3((width * scaleFactorWidth - width / 2), (scaleFactorheight * height - height / 2));

						Transform dim = Instantiate( map_door_prefab, dp, new Quaternion(0, 0, 0, 1)) as Transform;						
						dim.SetParent(_hud_map_overlays.transform);
						dim.localScale = new Vector3(1, 1, 1);
						// The local transform is reset after parenting; only anchoredPosition
						// places the marker.
						dim.localPosition = new Vector3(0, 0, 0);
						dim.localRotation = new Quaternion(0, 0, 0, 1);
						
						RectTransform _rsr = dim.gameObject.GetComponent<RectTransform>();
						_rsr.anchoredPosition = new Vector2(_pos.x , _pos.y );
						
						map_element me = dim.gameObject.GetComponent<map_element>();
						// idx 0 for a point with no door, 1 for a done door and 2 for a door not
						// done; markers outside the current room are set to hide.
						me.idx = 0;
		
						me.hide = rms[i] != _room ? true : false;
					
						if(MIPs[j].reference != null) {
							
							door d = MIPs[j].reference.gameObject.GetComponent<door>();
							
							if(d != null) {
								
								if(d.get_done()) me.idx = 1;  
								else me.idx = 2; 
							}
						}
					}
				}
			}
		}
	}

	public void button_click(int[] fn) {
		
		// Ignored during a white fade. fn[0] is the action: 10 selects the item in fn[1] and
		// closes the inventory, 100 toggles the inventory unless a dialog is open, and 101 toggles
		// it and then pauses.
		if(_gamedata.fade_white > 0) return;

		switch(fn[0]) {
		
		case 10:
			_game.change_item((ItemType)fn[1]);
			unfreeze();
			
			_hud.gameObject.GetComponent<hud>().inventory_off();
			_hud_map_overlays.gameObject.SetActive(false);
			
			break;
		
		case 100: if(!dialog_on) enter_inventory(); break;

		case 101: 
			enter_inventory();
			_game.change_state(eState.PAUSE);
			break;
		}
	}

	// ##############################################################
	//  Carica in memoria i dati degli island_link , e le loro
	// destinazioni , utilizzate da enter() : 
	// ##############################################################
	public void prepare_all_islands_references() {

		// Two passes over the island prefabs: the first counts doors and stairs, and the second
		// fills the array in the same order.
		Transform[] isl = _game.get_game_parms().islands;

		int island_ref_cnt = 0;

		for(int i = 0; i < isl.Length; i++) {

			island _is = isl[i].gameObject.GetComponent<island>();
			
			foreach(Transform t in _is.transform) {
				room rm = t.gameObject.GetComponent<room>();
				if(rm != null) {
					foreach(Transform t1 in t.transform) {
						
						door dr = t1.gameObject.GetComponent<door>();
						stair st = t1.gameObject.GetComponent<stair>();
						
						if(dr != null || st != null) {
							island_ref_cnt++;
						}
					}
				}
			}

		}

		all_references = new island_ref[island_ref_cnt];

		int k = 0;

		for(int i = 0; i < isl.Length; i++) {
			
			island _is = isl[i].gameObject.GetComponent<island>();
			
			// j counts only room children, and dn and sn count doors and stairs within a room, all
			// in transform order. enter() uses these numbers with get_rooms(), get_doors() and
			// get_stairs(), so they match only when those return children in the same order.
			int j = 0;
			
			foreach(Transform t in _is.transform) {
				room rm = t.gameObject.GetComponent<room>();
				if(rm != null) {
					
					int dn = 0;
					int sn = 0;
					
					foreach(Transform t1 in t.transform) {
						
						door dr = t1.gameObject.GetComponent<door>();
						stair st = t1.gameObject.GetComponent<stair>();
						
						if(dr != null || st != null) {
							
							all_references[k] = new island_ref();
							
							all_references[k].nisland = i;
							all_references[k].nroom = j;

							// ndoor is -1 for a stair and nstair is -1 for a door.
							all_references[k].ndoor = (st != null ? -1 : dn);
							all_references[k].nstair = (dr != null ? -1 : sn);
							
							// name_id joins island, room and child names with >>; get_reference
							// compares saved references against it.
							all_references[k].name_id = _is.gameObject.name + ">>" + t.gameObject.name + ">>" + t1.gameObject.name;

							k++;
						}
						
						if(dr != null) dn++;
						if(st != null) sn++;
					} 
					
					j++;
				}
			}
			
		}
	}

	public island_ref get_reference(string nm) {

		// Linear search for an exact name. A null or empty name means nothing is saved yet and is
		// only logged, while an unknown name is logged as an error; both return null, and enter()
		// then uses the JUMP_START jump.
		if(nm != null && nm.Length > 0) {
		
			for(int i = 0; i < all_references.Length; i++) {
				
				if(all_references[i].name_id.Equals(nm)) return all_references[i];
			}
		}

		if(nm != null && nm.Length > 0) Debug.LogError("Reference " + nm + " not found !!!"); 
		else Debug.Log("No Reference , first start , will use JUMP_START"); 

		return null;
	}

	public void check_disappear_onkey() {

		// Logs each room object on every island prefab that disappears on a key, with its
		// activation behaviour; nothing is changed.
		Transform[] isl = _game.get_game_parms().islands;
		
		for(int i = 0; i < isl.Length; i++) {
			
			island _is = isl[i].gameObject.GetComponent<island>();
			
			foreach(Transform t in _is.transform) {

				room rm = t.gameObject.GetComponent<room>();

				if(rm != null) {
				
					foreach(Transform t1 in t.transform) {

						super_class sc = t1.gameObject.GetComponent<super_class>();

						if(sc != null) {
							if(sc.Activation.disappear_on_key != _keys.none) {
								Debug.Log(_is.gameObject.name + " >> " + rm.gameObject.name + " >> " +	sc.gameObject.name + " disappear on key " +
								           sc.Activation.disappear_on_key.ToString() + " Actv " + sc.Activation.behaviour.ToString());
							}
						}
					}
				}
			}
		}
	}
	
	// NEW new_links:
	public void prepare_island_links() {

		Transform[] isl = _game.get_game_parms().islands;
		
		// First pass, for logging only: for each link value from 1, lists its doors and stairs and
		// reports more than two ends as an error.
		for(int i = 1; i < (int)_links.max; i++) {

			int prn_ctr = 0;
			
			for(int j = 0; j < isl.Length; j++) {
				
				island _is = isl[j].gameObject.GetComponent<island>();
				
				foreach(Transform t in _is.transform) {
					
					room rm = t.gameObject.GetComponent<room>();
					
					if(rm != null) {
						
						foreach(Transform t1 in t.transform) {
							
							door dr = t1.gameObject.GetComponent<door>();
							stair st = t1.gameObject.GetComponent<stair>();
							
							if(dr != null || st != null) {
								
								if(dr != null && (int)dr.external_link == i) {
									
									Debug.Log(	((_links)i).ToString()	+ "  :  " + 
									          	_is.gameObject.name 	+ ">>" + 
									          	rm.name 				+ ">>" +
									          	dr.name);
									
									prn_ctr++;
								}
								
								if(st != null && (int)st.external_link == i) {
									
									Debug.Log(	((_links)i).ToString()	+ "  :  " + 
									          	_is.gameObject.name 	+ ">>" + 
									          	rm.name 				+ ">>" +
									          	st.name);
									prn_ctr++;
								}
							}						
						}	
					}
				}
				
			}
			
			if(prn_ctr > 2) Debug.LogError("ATTENZIONE TROPPI " + ((_links)i).ToString());
		}

		///////////////////////////////
		
		// calcolare
		island_jumps = new island_jump[(int)_jumps.max];
		
		// Jump table: entry 0 keeps its defaults. For every other value, each door or stair with
		// that jump sets the reference, and a later match overwrites an earlier one, so the last
		// in island and transform order wins.
		for(int i = 0; i < island_jumps.Length; i++) {
			
			island_jumps[i] = new island_jump();
			
			if(i == 0) continue;
			
			for(int j = 0; j < isl.Length; j++) {
				
				island _is = isl[j].gameObject.GetComponent<island>();
				
				// k counts only room children, matching the room numbering in
				// prepare_all_islands_references.
				int k = 0;
				foreach(Transform t in _is.transform) {
					
					room rm = t.gameObject.GetComponent<room>();
					
					if(rm != null) {
						
						int n_door = 0;
						int n_stair = 0;
						
						foreach(Transform t1 in t.transform) {
							
							door dr = t1.gameObject.GetComponent<door>();
							stair st = t1.gameObject.GetComponent<stair>();
							
							if(dr != null || st != null) {
								
								if((dr != null && (int)dr.jump == i) || (st != null && (int)st.jump == i)) {
									
									island_jumps[i].reference.nroom = k;
									
									if(dr != null) {
										island_jumps[i].reference.ndoor = n_door;
										island_jumps[i].reference.nstair = -1;
									} else {
										island_jumps[i].reference.ndoor = -1;
										island_jumps[i].reference.nstair = n_stair;
									}
									
									island_jumps[i].reference.nisland = j;
									island_jumps[i].jump = (_jumps)i;
								}
								
								if(dr != null) n_door++;
								if(st != null) n_stair++;
							}
						}
						
						k++;
					}
				}
			}		
		}

		////////////////////////////////
		// Now...checking which other doors/stairs are linked with the doors found
		// and setting island_link object to reference them.
		island_links = new island_link[(int)_links.max];											

		// Link table: for each link value from 1, the first end in island order fills
		// references[0], and a search of the other islands fills references[1] with the partner.
		// That search skips references[0]'s island, so two ends on the same island are never
		// paired.
		for(int i = 0; i < island_links.Length; i++) {
		
			island_links[i] = new island_link();
			
			int ref_idx = 0;
			
			if(i == 0) continue;												
			
			island_links[i].link = (_links)i;
														
			for(int j = 0; j < isl.Length; j++) {
				
				island _is = isl[j].gameObject.GetComponent<island>();
				
				int k = 0;
				foreach(Transform t in _is.transform) {
					
					room rm = t.gameObject.GetComponent<room>();
					
					if(rm != null) {
						
						int n_door = 0;
						int n_stair = 0;
						
						foreach(Transform t1 in t.transform) {
							
							door dr = t1.gameObject.GetComponent<door>();
							stair st = t1.gameObject.GetComponent<stair>();
							
							if(dr != null || st != null) {
								
								if((dr != null && (int)dr.external_link == i) || (st != null && (int)st.external_link == i)) {
									
									// Leaves island_prefab on this island as a side effect.
									island_prefab = isl[j];
									
									island_links[i].references[ref_idx].nroom = k;
									
									if(dr != null) {
										island_links[i].references[ref_idx].ndoor = n_door;
										island_links[i].references[ref_idx].nstair = -1;
									} else {
										island_links[i].references[ref_idx].ndoor = -1;
										island_links[i].references[ref_idx].nstair = n_stair;
									}
									
									island_links[i].references[ref_idx].nisland = j;
									
									// ref_idx moves to 1, so the checks below test the partner
									// slot.
									ref_idx++;
									
									for(int l = 0; l < isl.Length; l++) {
										
										island __is = isl[l].gameObject.GetComponent<island>();
										
										if(l == island_links[i].references[0].nisland) continue;
										
										int m = 0;
										foreach(Transform tt in __is.transform) {
											
											room rrm = tt.gameObject.GetComponent<room>();
											
											if(rrm != null) {
												
												int o_doordoor = 0;
												int o_stairstair = 0;
												
												foreach(Transform ttt in tt.transform) {
													
													door ddr = ttt.gameObject.GetComponent<door>();
													stair sst = ttt.gameObject.GetComponent<stair>();
													
													if(ddr != null || sst != null) {
														
														if((ddr != null && (int)ddr.external_link == i) || (sst != null && (int)sst.external_link == i)) { 
															
															island_links[i].references[ref_idx].nroom = m;
															
															if(ddr != null) {
																island_links[i].references[ref_idx].ndoor = o_doordoor;
																island_links[i].references[ref_idx].nstair = -1;
															} else {
																island_links[i].references[ref_idx].ndoor = -1;
																island_links[i].references[ref_idx].nstair = o_stairstair;
															}
															island_links[i].references[ref_idx].nisland = l;
															
															break;
														}
														
														if(ddr != null) o_doordoor++;
														if(sst != null) o_stairstair++;
													} 
													
													// The child scan of each later room stops at once when references[ref_idx]
													// has a door or stair index. This relies on an
													// island_link starting its references with -1
													// fields, so a partner not yet found is
													// recognisable.
													if(island_links[i].references[ref_idx].ndoor != -1 || island_links[i].references[ref_idx].nstair != -1) break;
												}
												
												m++;
											}
										}
										
										// The partner search stops at the first other island where
										// the partner was found.
										if(island_links[i].references[ref_idx].nroom != -1) break;
									}
									
									break;
								}
								
								if(dr != null) n_door++;
								if(st != null) n_stair++;
							} 
							
							// Once the nested search has filled references[1], this ends the child scan
							// of each later room, and the test after the room loop ends the island scan, so
							// the first match in island order wins.
							if(island_links[i].references[ref_idx].ndoor != -1 || island_links[i].references[ref_idx].nstair != -1) break;
						}
						
						k++;
					}
				}
				
				// Once references[1] has a room, no further islands are scanned for this link.
				if(island_links[i].references[ref_idx].nroom != -1) break;
			}
			
			// Logged only when both ends were found.
			if(island_links[i].references[0].nisland != -1 && island_links[i].references[1].nisland != -1)
				Debug.Log("link " + ((_links)i).ToString() + "connects island " + 
				          island_links[i].references[0].nisland + " room " + 
				          island_links[i].references[0].nroom + " door "	+
				          island_links[i].references[0].ndoor + " stair "	+ 
				          island_links[i].references[0].nstair + " to  island " + 
				          island_links[i].references[1].nisland + " room " + 
				          island_links[i].references[1].nroom	+ " door "	+
				          island_links[i].references[1].ndoor + " stair " + 
				          island_links[i].references[1].nstair
				          );
		}
	}
}
