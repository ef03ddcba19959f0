/*
 * Runs a 3D shop screen where pages 1 to 5 show armours, shields, weapons, nothing and characters,
 * taken from the actor_shop_items lists. enter() rebuilds the environment, the detail card and the
 * per-page arrays, then set_page_items lays the current page out on a carousel. set_indices aligns
 * the page's selected index with the player's saved choice, and generate_character rebuilds or
 * re-equips the preview model. Each frame, Update bobs the items and reads the pointer. A press on
 * the carousel collider scrolls it and snaps to an item, a press elsewhere turns the preview, and
 * a click on a gray marker selects that item. current_page, previous_page and the arrays indexed
 * by page tie these steps together.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


public class shop: MonoBehaviour {

	public AudioClip jafar;
	public Camera camera;
	public Transform prefab_shop_env;
	public Transform prefab_shop_item;
	public Transform item_shadow_prefab;
	public Transform item_current_gray_prefab;
	public Sprite[] icons;
	
	game _game;
	input input_class;
	float man_dmp = 0;
	/// <summary>
	/// Seconds left before the jafar clip plays once; enter resets it to .5, so the clip plays
	/// again on every entry.
	/// </summary>
	float welcome_wait = .5f;
		
	Transform _man;
	Transform _shop_env;
	Transform _shop_mini;
	Image _shop_mini_icon;
	Transform _shop_mini_buttons;
	Text _shop_mini_title;
	Transform _items;
	Transform _current;
    game_data _gamedata;
    parameters parms;

    Vector3 drag_start;
    float drag_time;
    float drag_offset_start;
    float drag_angle_start;
    float man_angle;
    float target_angle;
    float angle_dmp;
    /// <summary>
    /// offset, index, offset_dmp and target_offset are sized 6 in enter and indexed directly by the
    /// page number 1 to 5, so each page keeps its own scroll position and selection.
    /// </summary>
    float[] offset;
    int[] index;
    float[] offset_dmp;
    float[] target_offset;
    /// <summary>
    /// Base position and random phase of each carousel slot, used by the idle sway in Update.
    /// </summary>
    Vector3[] start_positions;
    float[] start_angles;

	/// <summary>
	/// items, grays and descriptors are filled by slot number in set_page_items and hold up to 100
	/// entries, so a page list must not be longer.
	/// </summary>
	Transform[] items;
    Transform[] grays;
	Transform legenda;
    Transform btn_ar;
	shop_item_descriptor[] descriptors;
	int items_count = 0;
	Vector2 swipe;
	Vector2 prev_pos;
	bool pressed = false;
	int drag_key = 1;
	bool swiped = false;
	Transform canvas;
	Transform ar_canvas;
    RectTransform area_characters;
    RectTransform area_items;


    float item_index = 0;
    float character_index = 0;
	
	Transform chr;

	/// <summary>
	/// Makes the first Update after enter refresh the detail card once.
	/// </summary>
	bool _first_update;
	shop_item _shop_item;
	float swipe_time;
	actor_shop_items shop_items;
	
	/// <summary>
	/// Call this before the shop updates: Update reads _items, input_class, parms and the offset
	/// arrays that are set here.
	/// </summary>
	public void enter() {
		welcome_wait = .5f;
		_first_update = true;
		_man = transform.FindChild("_man_");
		_items = transform.FindChild("items");
		_current = _items.transform.FindChild("selected");
		_gamedata = game_data.Instance();
		_game = GameObject.Find("game").GetComponent<game>();
		input_class = gameObject.GetComponent<input>();
        parms = _game.get_parms();
		camera.gameObject.SetActive(true);
		
		canvas = transform.FindChild("canvas");
        ar_canvas = transform.FindChild("ar_canvas");
        btn_ar = canvas.transform.FindChild("btn_ar");
		legenda = canvas.transform.FindChild("legenda");
		_shop_mini = canvas.transform.FindChild("shop_mini");
		_shop_mini_buttons = _shop_mini.transform.FindChild("buttons");
		_shop_mini_icon = _shop_mini.transform.FindChild("icon").gameObject.GetComponent<Image>();
		_shop_mini_title = _shop_mini.transform.FindChild("title").gameObject.GetComponent<Text>();
		_shop_mini_buttons.gameObject.SetActive(false);

        
		// The old environment and card are destroyed first so that repeated entries don't stack
		// copies.
		if(_shop_env != null) {
			Destroy(_shop_env.gameObject);
			_shop_env = null;
		}
		

		// The clone is reparented under the shop, then given the prefab's local pose.
		_shop_env = Instantiate(prefab_shop_env, prefab_shop_env.transform.localPosition, new Quaternion(0,0,0,1)) as Transform;
		_shop_env.transform.parent = transform;		
		_shop_env.transform.localPosition = prefab_shop_env.transform.localPosition;
		_shop_env.transform.localRotation = prefab_shop_env.transform.localRotation;



		if(_shop_item != null) {
			Destroy(_shop_item.gameObject);
			_shop_item = null;
		}
		
		Transform card = Instantiate(prefab_shop_item, new Vector3(0,0,0), new Quaternion(0,0,0,1)) as Transform;
		card.gameObject.SetActive(false);
		card.transform.parent = canvas.transform;

		RectTransform card_rect = card.GetComponent<RectTransform>();

		Vector2 card_anchored_position = card_rect.anchoredPosition;

		// The card is anchored to the top-right corner and centred 220 units left of it and 130
		// units below it.
		card_rect.anchorMin = new Vector2(1,1);
		card_rect.anchorMax = new Vector2(1,1);
		card_rect.pivot = new Vector2(.5f, .5f);
		card_rect.transform.localScale = new Vector3(1,1,1);

		card_rect.anchoredPosition = new Vector2(-220f, -130f);
  
        card.gameObject.GetComponent<canvas_button>().canvas = null;
        card.gameObject.GetComponent<canvas_button>().camera = null;

		_shop_item = card.gameObject.GetComponent<shop_item>();
		_shop_item.set_size(140);
        // This default descriptor only lasts until update_shop_item_descriptor runs on the first
        // Update.
        descriptor = new shop_item_descriptor();
        descriptor.coins_price = 15000;
        descriptor.title = "pippo";
        descriptor.short_description = "item";
        descriptor.long_description = "this item blah blah";
        _shop_item.descriptor = descriptor;
		_shop_item.init();
		_shop_item._id = 0;
		_shop_item.receiver = transform;
		_shop_item.gameObject.SetActive(true);

		start_positions = new Vector3[100];
		start_angles = new float[100];
        items = new Transform[100];
        grays = new Transform[100];
		descriptors = new shop_item_descriptor[100];


		offset = new float[6];
		index = new int[6];
		offset_dmp = new float[6];
		target_offset = new float[6];

		// Because previous_page differs from current_page, generate_character builds a fresh
		// preview model. set_page_items already calls set_indices and generate_character, so both
		// run twice on entry.
		previous_page = 0;
		current_page = 1;

		shop_items = parms.gameObject.GetComponent<actor_shop_items>();
		clear_items();
		set_page_items();
		generate_character();
		set_indices();
	}
			


	
	/// <summary>
	/// Folds the mini panel, but only when it is showing.
	/// </summary>
	public void close() {
		if(_shop_mini != null) {
			if(_shop_mini.gameObject.activeSelf) {
				_shop_mini.gameObject.GetComponent<short_shop_item>().fold();
			}
		}
	}	
	

	void Start()
	{
	}

	public void button_buy_charge(int _id)
	{
	}

	public void button_buy(Transform caller)
	{
	}

	public void button_set(int _id)
	{
	}
	
	public void fold_all(int _exclude)
	{
	}

	/// <summary>
	/// Builds the preview model and equips it for the current page. It rebuilds the model when the
	/// page changes, and on pages 1 and 5, where the skin or the character itself is what is being
	/// chosen; on pages 2 and 3 only the shield or weapon is swapped. For example, scrolling from
	/// shield 0 to shield 1 on page 2 keeps chr, calls set_shield(1) and plays shop_shield.
	/// </summary>
	void generate_character()
	{
		
		int _id = index[current_page];

		// The character comes from the carousel only on page 5; every other page uses the saved
		// character.
		if(current_page != 5) {		
			 _id = _gamedata.plr_data.current_character;
		}

		if(current_page != previous_page || current_page == 1 || current_page == 5) {
		
			actor_character model = parms.gameObject.GetComponent<actor_shop_items>().characters[_id].gameObject.GetComponent<actor_character>();
			
			if(chr != null) {
				Destroy(chr.gameObject);
				chr = null;
			}
			
			// The armour comes from the carousel only on page 1. Page 5 ignores armour_id and uses
			// the naked model.
			int armour_id = index[current_page];
			if(current_page != 1) {		
				 armour_id = _gamedata.plr_data.current_armour;
			}
			
			
			chr = Instantiate(
								(current_page == 5)?model.naked:model.skins[armour_id], 
								new Vector3(0,0,0), 
								Quaternion.Euler(0,180,0)
							) as Transform;
		}


		int shield_id = _gamedata.plr_data.current_shield;
		if(current_page == 2) {
			shield_id = index[current_page];
		}

		int weapon_id = _gamedata.plr_data.current_weapon;
		if(current_page == 3) {
			weapon_id = index[current_page];
		}
		
		if(current_page == 5) {
			chr.gameObject.GetComponent<actor>().set_dress(false);
		}

		chr.gameObject.GetComponent<actor>().set_shield(shield_id);
		chr.gameObject.GetComponent<actor>().set_weapon(weapon_id);
		chr.gameObject.GetComponent<actor>().set_shop(true);


		// A move within the same page replays the show animation, while a first visit sets it as
		// the initial animation below.
		if(current_page == previous_page) {
			if(current_page == 2) {
				chr.gameObject.GetComponent<actor>().wear_shield();
				chr.gameObject.GetComponent<actor>().play_anim("shop_shield");
			}
			if(current_page == 3) {
				chr.gameObject.GetComponent<actor>().wear_weapon();
				chr.gameObject.GetComponent<actor>().play_anim("shop_sword");
			}
		}
		
		if(current_page != previous_page || current_page == 1 || current_page == 5) {
			switch(current_page) {
				case 1:
					chr.gameObject.GetComponent<actor>().set_init_anim("shop_armour");
					break;
				case 2:
					chr.gameObject.GetComponent<actor>().set_init_anim("shop_shield");
					break;
				case 3:
				case 4:
					chr.gameObject.GetComponent<actor>().set_init_anim("shop_sword");
					break;
				case 5:
					chr.gameObject.GetComponent<actor>().set_init_anim("shop_naked");
					break;
			}
		
			chr.transform.parent = _man;
			chr.transform.localPosition = new Vector3(0,0,0);
			chr.transform.localRotation = Quaternion.Euler(0,0,0);
			chr.name = "character";
		}

		// This must stay last, because the next call compares the page against this value.
		previous_page = current_page;
	}
	
	void assign_current_id(int _id) { // it is called when user clicks on
		// Page 4 has no case, so a click there changes no saved choice.
		switch(current_page) {
			case 1:
				_gamedata.plr_data.current_armour = _id;
				break;
			case 2:
				_gamedata.plr_data.current_shield = _id;
				break;
			case 3:
				_gamedata.plr_data.current_weapon = _id;
				break;
			case 5:
				_gamedata.plr_data.current_character = _id;
				break;
		}
	}
	/// <summary>
	/// Unity's Destroy takes effect at the end of the frame, so childCount doesn't shrink during
	/// the loop and every child is visited. The "selected" marker is kept.
	/// </summary>
	void clear_items() {
		for(int i=0; i<_items.childCount; i++) {
			Transform child = _items.GetChild(i);
			if(child.name.Contains("selected")) {
				continue;
			}
			Destroy(child.gameObject);
		}
	}
	/// <summary>
	/// Copies the saved choice for the page into index and moves the selected marker onto that
	/// slot, in front of it at z -0.1. Saved armour 2 gives x = -0.4 + 2*0.4 = 0.4, and
	/// target_offset -0.4 puts _items at x -0.2 once Update eases in. Page 4 leaves index and the
	/// marker unchanged.
	/// </summary>
	void set_indices() {
		
		legenda.gameObject.SetActive(false);

		switch(current_page) {
			case 1:
				index[current_page] = _gamedata.plr_data.current_armour;
				_current.transform.localPosition = new Vector3(-0.4f + _gamedata.plr_data.current_armour * 0.4f,0,-0.1f);
			break;
			case 2:
				index[current_page] = _gamedata.plr_data.current_shield;
				_current.transform.localPosition = new Vector3(-0.4f + _gamedata.plr_data.current_shield * 0.4f,0,-0.1f);
			break;
			case 3:
				index[current_page] = _gamedata.plr_data.current_weapon;
				_current.transform.localPosition = new Vector3(-0.4f + _gamedata.plr_data.current_weapon * 0.4f,0,-0.1f);
			break;
			case 4:
			break;
			case 5:
				index[current_page] = _gamedata.plr_data.current_character;
				_current.transform.localPosition = new Vector3(-0.4f + _gamedata.plr_data.current_character * 0.4f,0,-0.1f);
				_shop_mini.gameObject.GetComponent<short_shop_item>().alert = false;
			break;
		}
		_shop_mini.gameObject.GetComponent<short_shop_item>().fold();
		target_offset[current_page] = -(index[current_page] * 0.2f);
		update_shop_item_descriptor();
	}

	/// <summary>
	/// Needs set_page_items to have filled descriptors and items at the selected index. On page 4
	/// this reads whatever the previous page left there.
	/// </summary>
	void update_shop_item_descriptor() {
		legenda.gameObject.SetActive(false);
		_shop_item.descriptor = descriptors[index[current_page]];

		if(_shop_item.descriptor.sku != null && _shop_item.descriptor.sku.Length > 0) {
		}


		// The icon number is the page plus 8, so page 1 uses icon 9.
		_shop_item.override_icon = 8 + current_page;
		_shop_item.init();
		_shop_item._id = index[current_page];

		Transform weapon_info = _shop_item.transform.FindChild("weapon_info");
		Transform shield_info = _shop_item.transform.FindChild("shield_info");
		Transform armour_info = _shop_item.transform.FindChild("armour_info");
		Transform owl_info = _shop_item.transform.FindChild("owl_info");
		Transform char_info = _shop_item.transform.FindChild("char_info");

		// Every info panel is hidden first, then only the one for the page is shown; pages 4 and 5
		// show none.
		armour_info.gameObject.SetActive(false);
		weapon_info.gameObject.SetActive(false);
		shield_info.gameObject.SetActive(false);
		owl_info.gameObject.SetActive(false);
		char_info.gameObject.SetActive(false);

		Transform item = items[index[current_page]];
		actor_weapon weapon = item.gameObject.GetComponent<actor_weapon>();
		actor_shield shield = item.gameObject.GetComponent<actor_shield>();
		actor_armour armour = item.gameObject.GetComponent<actor_armour>();

		switch(current_page) {	
			case 5:
			break;
			
			case 1:
				armour_info.gameObject.SetActive(true);
				if(armour != null) {
					armour_info.transform.FindChild("magnet").gameObject.SetActive(armour.has_magnet?true:false);
				}
			break;
		
			case 3:
				weapon_info.gameObject.SetActive(true);
				if(weapon != null) {
					weapon_info.transform.FindChild("magnet").gameObject.SetActive(weapon.has_magnet?true:false);
					weapon_info.transform.FindChild("neverloose").gameObject.SetActive(weapon.never_loose?true:false);
					weapon_info.transform.FindChild("power/text").gameObject.GetComponent<Text>().text = weapon.damage.ToString();
				}
			break;
			case 2:
				shield_info.gameObject.SetActive(true);
				if(shield != null) {
					shield_info.transform.FindChild("magnet").gameObject.SetActive(shield.has_magnet?true:false);
					shield_info.transform.FindChild("neverloose").gameObject.SetActive(shield.never_loose?true:false);
					shield_info.transform.FindChild("duration/text").gameObject.GetComponent<Text>().text = shield.duration_time.ToString();
				}
			break;
		}
	}
	
	public void mini_folded() {
		if(current_page == 1) {
		}
	}
	
	/// <summary>
	/// On page 1 this turns on the renderer of every preview child whose name contains "Wings".
	/// Each such child needs a SkinnedMeshRenderer, or the access throws.
	/// </summary>
	public void mini_unfolded() {
		if(current_page == 1) {
			Transform[] children = chr.GetComponentsInChildren<Transform>();
			foreach(Transform child in children) {
				if(child.name.Contains("Wings")) {
					child.gameObject.GetComponent<SkinnedMeshRenderer>().enabled = true;
				}
			}
		}
	}
	
	/// <summary>
	/// Lays out one carousel slot per entry of the page list, with model, shadow and "owned" gray
	/// marker, and fills descriptors by the same index. Page 4 leaves target null: it has no items,
	/// and the arrays keep their old contents.
	/// </summary>
	void set_page_items() {
		Transform[] target = null;
		// The mini panel is shown for every page except 5, which hides it below.
		_shop_mini.gameObject.SetActive(true);
		switch(current_page) {
			case 1:
				target = shop_items.armours;
				_shop_mini_icon.sprite = icons[1];
				break;
			case 2:
				target = shop_items.shields;
				_shop_mini_icon.sprite = icons[2];
				break;
			case 3:
				target = shop_items.weapons;
				_shop_mini_icon.sprite = icons[3];
			break;
			case 4:
			break;
			case 5:
			target = shop_items.characters;
			
				_shop_mini.gameObject.SetActive(false);
			break;
		}


		items_count = 0;
		if(target != null) {
			for(int i=0; i<target.Length; i++) {
				Transform item = null;
                Vector3 localscale = new Vector3(1, 1, 1);
                if (current_page == 4) {
                    localscale = new Vector3(1.5f, 1.5f, 1.5f);
                }

				// Characters are shown naked and unarmed, with their wings hidden. Idle starts at
				// a random point so the models don't move in step.
				if(current_page == 5) {
					_gamedata.wear_shield = false;
					_gamedata.wear_weapon = false;

					actor_character model = target[i].gameObject.GetComponent<actor_character>();
					
					item = Instantiate(model.naked, new Vector3(0,0,0), Quaternion.Euler(0,180,0)) as Transform;
					item.gameObject.GetComponent<actor>().set_dress(false);
					item.gameObject.GetComponent<actor>().set_shop(true);
					localscale = new Vector3(0.75f,0.75f,0.75f);

					
					Transform[] children = item.GetComponentsInChildren<Transform>();
					foreach(Transform child in children) {
						if(child.name.Contains("Wings")) {
							child.gameObject.GetComponent<SkinnedMeshRenderer>().enabled = false;
						}
					}

					Animator anim = item.GetComponent<Animator>();
					anim.Play("Idle", -1, Random.value);

					Animation anim2 = item.gameObject.GetComponent<Animation>();
					if(anim2 != null) {
						foreach(AnimationState state in anim2) {
								// Speed ranges from .75 to 1.25 and the start time from 0 to 4
								// seconds.
								state.speed = .75f + Random.value * .5f;
								state.time = Random.value * 4;
						}
					}

				}
				else {
					item = Instantiate(target[i],	new Vector3(-0.4f + i * 0.4f, 0,0), new Quaternion(0,0,0,1)) as Transform;
				}
				item.transform.parent = _items.transform;
				// Slot i sits at x = -0.4 + 0.4*i, so slot 0 is at -0.4 and slot 3 at 0.8. These
				// match the marker positions in set_indices.
				item.transform.localPosition = new Vector3(-0.4f + i * 0.4f,0,0);
				item.transform.localRotation = new Quaternion(0,0,0,1);
                item.transform.localScale = localscale;

				Animation anim3 = item.gameObject.GetComponent<Animation>();

				if(anim3 != null) {
					AnimationClip clip = anim3.GetClip("shop");
					if(clip != null) {
						anim3.Play("shop");
					}
					foreach(AnimationState state in anim3) {
						state.speed = .75f + Random.value * .5f;
						state.time = Random.value * 4;
					}
				}

				// The shadow sits on the same slot, 0.05 below the item.
				Transform item_shadow = Instantiate(item_shadow_prefab,	new Vector3(-0.4f + i * 0.4f, 0f, 0f), new Quaternion(0,0,0,1)) as Transform;
				item_shadow.transform.parent = _items.transform;
				item_shadow.transform.localPosition = new Vector3(-0.4f + i * 0.4f, -0.05f, 0f);
				item_shadow.transform.localRotation = item_shadow_prefab.localRotation;
				item_shadow.transform.localScale = item_shadow_prefab.localScale;


				actor_weapon weapon = item.gameObject.GetComponent<actor_weapon>();
				actor_shield shield = item.gameObject.GetComponent<actor_shield>();
				actor_armour armour = item.gameObject.GetComponent<actor_armour>();
				// The character component is read from the list prefab, not from the spawned
				// instance.
				actor_character character = target[i].gameObject.GetComponent<actor_character>();

                // gray_id stores the slot number, so a click on this marker in Update maps back to
                // item i. z -0.099 places it just in front of the item.
                Transform item_gray = Instantiate(item_current_gray_prefab, new Vector3(0, 0, 0), new Quaternion(0, 0, 0, 1)) as Transform;
                item_gray.gameObject.GetComponent<gray_id>()._id = i;
                item_gray.transform.parent = _items.transform;
                item_gray.transform.localPosition = new Vector3(-0.4f + i * 0.4f, 0, -0.099f);
                item_gray.transform.localRotation = item_current_gray_prefab.localRotation;
                item_gray.transform.localScale = item_current_gray_prefab.localScale;

				// If several components are present, the last match wins. If none matches,
				// descriptors[i] keeps whatever it held before.
				if(weapon != null) {

					weapon.enabled = false;
					descriptors[i] = weapon.shop_item;

				}
				
				if(shield != null) {

					shield.enabled = false;

					// Shields are raised 0.125, and start_positions records this raised spot.
					item.transform.localPosition = new Vector3(-0.4f + i * 0.4f,0.125f,0);
					descriptors[i] = shield.shop_item;
				}
				
				if(armour != null) {

						armour.enabled = false;

						descriptors[i] = armour.shop_item;
				}
				if(character != null) {

						descriptors[i] = character.shop_item;
				}



				// An empty sku falls back to the instance name. The sku must read "id_" followed
				// by an integer: "id_12" gives sku_id 12, and any other text makes int.Parse
				// throw.
				if(descriptors[i].sku == null || descriptors[i].sku.Length <= 0) {
					descriptors[i].sku = item.gameObject.name;
				}

				if(descriptors[i].sku != null && descriptors[i].sku.Length > 0) {
					string subval = descriptors[i].sku.Replace("id_", string.Empty);
					descriptors[i].sku_id = int.Parse(subval);
				}

				// The gray marker stays visible only for items the player has bought.
				if(!_gamedata.plr_data.check_bought(descriptors[i].sku_id)){
					item_gray.gameObject.SetActive(false);
				}

				descriptors[i].buy_short = true;

				items[i] = item.transform;
                grays[i] = item_gray.transform;
				
				start_positions[i] = item.transform.localPosition;
				start_angles[i] = Random.value * 360;
			}
			
		// This is set only after the loop, so items_count stays 0 on page 4.
		items_count = target.Length;
		}
		
		set_indices();
		generate_character();
	}
	
	public void legenda_show_hide() {
		if(legenda.gameObject.activeSelf) {
			legenda.gameObject.SetActive(false);
		}
		else {
			legenda.gameObject.SetActive(true);
		}
	}
	
	
	/// <summary>
	/// Ignores every click while fade_white is above 0. fn[0] picks the action: 10000 toggles the
	/// legend, and 1 to 5 clear and rebuild that page. fn must have at least one element.
	/// </summary>
	public void button_click(int[] fn) {
		
		if(_gamedata.fade_white > 0) {
			return;
		}

		switch(fn[0]) {
			case 10000: // shop help
				legenda_show_hide();
			break;

			case 1:
				clear_items();
				current_page = 1;
				set_page_items();
			break;
			
			case 2:
				clear_items();
				current_page = 2;
				set_page_items();
			break;

			case 3:
				clear_items();
				current_page = 3;
				set_page_items();
			break;

			case 4:
				clear_items();
				current_page = 4;
				set_page_items();
			break;

			case 5:
				clear_items();
				current_page = 5;
				set_page_items();
			break;

			case 99:
			break;
		}
	}


    /// <summary>
    /// The card's default descriptor, set in enter.
    /// </summary>
    shop_item_descriptor descriptor;
				
	/// <summary>
	/// Stays 0 until enter sets page 1.
	/// </summary>
	int current_page = 0;			
	int previous_page = 0;
	
	void Update() {

		if(welcome_wait > 0) {
			welcome_wait -= Time.deltaTime;
			if(welcome_wait <= 0) {
				gameObject.GetComponent<AudioSource>().PlayOneShot(jafar);
			}
		}

		if(_first_update) {
			update_shop_item_descriptor();
			_first_update = false;
			

		}

		// The carousel's x is 0.2 plus this page's scroll offset.
		Vector3 p = _items.transform.localPosition;
		p.x = 0.2f + offset[current_page];
		_items.transform.localPosition = p;
		
		for(int i =0; i<items_count; i++) {
			Transform item = items[i];
			// Each item sways up to 10 degrees of yaw and bobs up to 0.025 above its start
			// position. The random phase keeps the items out of step.
			item.transform.localRotation = Quaternion.Euler(0,Mathf.Sin(Time.realtimeSinceStartup + start_angles[i])*10,0);
			Vector3 pos = start_positions[i];
			pos.y += Mathf.Abs(Mathf.Sin(Time.realtimeSinceStartup/1.75f + start_angles[i])*0.025f);
			item.transform.localPosition = pos;
		}
		
		// allow_swipe is set here and in the threshold branches below, but nothing reads it.
		Vector2 allow_swipe = new Vector2(parms.player_swipe_h_threshold, parms.player_swipe_v_threshold);

		Camera camera = this.camera;
		// The click is projected to the carousel's depth, so drag distances are measured in world
		// x units.
		Vector3 p_point = camera.WorldToScreenPoint(_items.transform.position);
		Vector2 pos2 = input_class.get_click_pos();
		Vector3 point = camera.ScreenToWorldPoint(new Vector3(pos2.x, pos2.y, p_point.z - camera.nearClipPlane));
        Ray ray = camera.ScreenPointToRay(new Vector3(pos2.x, pos2.y, 100));
				RaycastHit hit;
		BoxCollider collider = _items.GetComponent<BoxCollider>();
		
		int key = 1;
		
		// key 1 means a drag rotates the preview man, key 2 means a drag scrolls the carousel, and
		// key 0 means a gray marker was clicked and the drag is cancelled. drag_key keeps the key
		// of the press for the whole drag, wherever the pointer goes.
		if(collider.Raycast(ray, out hit, 10)) {
			// Over the carousel, the hit point is used instead of the projected point.
			point = hit.point;
			key = 2;
		}

		if(input_class.get_click(0)) {
			if(!pressed) {
				drag_start = point;
				_gamedata.drag_time = 0;
				switch(key) {
					case 1:
						// The preview angle is stored in turns, so the drag can add world x to it
						// directly.
						drag_angle_start = man_angle/360;
					break;
						
					case 2:
						drag_offset_start = offset[current_page];
						// Setting the target to the current offset stops any easing that is still
						// running.
						target_offset[current_page] = offset[current_page];
					break;
				}
				
				pressed = true;
				drag_key = key;
				prev_pos = pos2;
				
				swipe = new Vector2(0,0);
				swiped = false;
				swipe_time = 0f;
				// Checks children whose names contain "current". A hit selects that slot,
				// realigns, rebuilds the preview and clears pressed. The key was already copied
				// into drag_key, so the next held frame starts a new press instead of continuing
				// this one.
				for(int i =0; i<_items.childCount; i++) {
                    Transform child = _items.GetChild(i);

                    if (!child.name.Contains("current"))
                        continue;




                    RaycastHit targetHit;
                    SphereCollider collider_item = child.GetComponent<SphereCollider>();

                    if (collider_item != null)
                        if (collider_item.Raycast(ray, out targetHit, 10)) {

                            int gray_id = child.gameObject.GetComponent<gray_id>()._id;
                            assign_current_id(gray_id);
							set_indices();
							generate_character();
                            key = 0;
                            pressed = false;
                            break;
                        }


                    }
			}
			else {
				swipe_time += Time.deltaTime;
				// Sums the pointer movement in pixels since the press, measured as the previous
				// position minus the current one.
				swipe.x += prev_pos.x - pos2.x;
				swipe.y += prev_pos.y - pos2.y;
				prev_pos = pos2;
				
				switch(drag_key) {
					case 1:
						// A drag of 0.25 world units to the right from angle 0 gives 0.25 turns,
						// which is 90 degrees. The preview's yaw is then set to -90.
						target_angle = point.x - drag_start.x + drag_angle_start;
						man_angle = target_angle*360;	
						angle_dmp = 0;
					break;
					
					case 2:
						target_offset[current_page] = point.x - drag_start.x + drag_offset_start;
						// While held, the carousel follows the finger directly, and the damping
						// velocity is reset.
						offset[current_page] = target_offset[current_page];
						offset_dmp[current_page] = 0;						
					break;
				}
				
				if(!swiped) {
					
					// The swipe is scaled to a fraction of the screen, then to centimetres: a 1080
					// px width at 432 dpi is 2.5 inches, or 6.35 cm. With dpi 0 the float division
					// gives infinity, but that value is only used when dpi isn't 0.
					Vector2 sp = swipe;
					sp.x /= Screen.width;
					sp.y /= Screen.height;
					
					float w = Screen.width/Screen.dpi * (float)2.54;		
					float h = Screen.height/Screen.dpi * (float)2.54;
					
					if(Screen.dpi != 0) {
						sp.x *= w;
						sp.y *= h;
					
						allow_swipe = new Vector2(parms.player_swipe_h_threshold_cm, parms.player_swipe_v_threshold_cm);
					}
					else {
						allow_swipe = new Vector2(parms.player_swipe_h_threshold, parms.player_swipe_v_threshold);
					}
				}
			}
		}
		else {
			if(pressed) {
				if(!swiped) {

					switch(drag_key) {
						case 1:
						break;
														
						case 2:
							// Page 4 has no items to snap to.
							if(items_count <= 0) break;

							int previous_index = index[current_page];

							// Drags of .1 or less keep the old index. Otherwise the index is the
							// floor of -target/.2, plus one for a leftward drag. Dragging from 0
							// to -0.25 gives floor(1.25) = 1, plus 1, so slot 2. Dragging right
							// from -0.4 to -0.25 gives 1.
							if(Mathf.Abs(offset[current_page] - drag_offset_start) > .1f) {
								index[current_page] = Mathf.FloorToInt(-target_offset[current_page]/.2f);

								if(offset[current_page] < drag_offset_start) {
									index[current_page] ++;
								}
							}
							


							// Keeps the index within the page's items.
							index[current_page] = Mathf.Clamp(index[current_page], 0, items_count - 1);
							
							// The preview is rebuilt only when the selection moved.
							if(index[current_page] != previous_index) {
								generate_character();	
							}

							update_shop_item_descriptor();

							// The target snaps to the chosen slot, and the easing below carries
							// the carousel there.
							target_offset[current_page] = -(index[current_page] * .2f);
						break;
					}
				}
			}
		
			pressed = false;
			
			swipe = new Vector2(0,0);
			swiped = false;

			// Every frame without a press, the offset eases toward the target with a smooth time
			// of .125 seconds and a maximum speed of 500.
			offset[current_page] = Mathf.SmoothDamp(offset[current_page], target_offset[current_page], ref offset_dmp[current_page], .125f, 500);
		}
		
		_man.transform.localRotation = Quaternion.Euler(0, -man_angle, 0);
    }

}
