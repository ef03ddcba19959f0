/*
 * Drives the in-game HUD canvas. Start builds fixed pools of inventory slots and one debug row per
 * named key, and update_items fills those pools from the game's item list using key state and
 * collected counts. button_click dispatches on a numeric code to open or close the item
 * description, toggle the map, save, or show and hide the debug panels. inventory_on and
 * inventory_off swap the gameplay HUD for the inventory and set items_in or stuff_in to 1. Update
 * then decays these values to 0 and slides the panels by their sine. Start fills g_keys, which
 * update_items and update_keys_page read.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class hud : MonoBehaviour {
    public Transform prefab_memtest;
    public Transform prefab_coltest;
    public Transform prefab_keytest;
    public Transform prefab_jumptest;
    public Transform prefab_item;
    public Transform prefab_weapon;
    public Transform prefab_collectible;
    public Transform btn_inventory;
    public Transform inventory;
    public Transform inventory_weapons;
    public Transform inventory_items;
    public Transform inventory_collectibles;
    public Transform inventory_map;
    public Text map_name;
    public Text map_floor;
    public Transform btn_map;
    public Transform btn_inv;
    public Transform lifebar;
    public Transform coins;
    public Transform keys;
    public Transform tutorial;
    public Transform joypad;
    public Transform joypad_btn_menu;
    public Transform item_pnl;
    public Transform mesh_map;    
    public Transform camera;
    public Transform joypad_item;
    public Transform joypad_lever;
    public hud_island_name island_name;
    
    public Transform dbg_mems;
    public Transform dbg_keys;
    public Transform dbg_collectibles;
    public Transform dbg_jumps;
    public Transform dbg_save;

    public Text hud_map_name;
    public Text hud_map_floor;
    
    public Transform hud_item_description;
    
    /// <summary>
    /// One keytest row per named _keys value, in enum order. update_keys_page shows them 20 at a
    /// time.
    /// </summary>
    private keytest[] g_keys;
    /// <summary>
    /// Filled by set_debug_collectibles, with one row for each item that is npc_collectible or
    /// rechargeable.
    /// </summary>
    private coltest[] g_cols;
    /// <summary>
    /// Filled by set_debug_jumps, with one row for each island jump other than _jumps.none.
    /// </summary>
    private jumptest[] g_jumps;
    /// <summary>
    /// Pools of 10 slots each, created once in Start. update_items hides every slot and re-shows
    /// only the ones it fills.
    /// </summary>
    private Transform[] weapons;
    private Transform[] items;
    private Transform[] collectibles;

    private game_data _gamedata;
    private explorer _explorer;
    /// <summary>
    /// Slide amounts for the inventory panels (items_in) and for coins, keys and joypad (stuff_in).
    /// Each is set to 1 and decayed to 0 by Update.
    /// </summary>
    private float items_in;
    private float stuff_in;
    /// <summary>
    /// Index of the first key row that update_keys_page shows.
    /// </summary>
    private int cur_keys_offset;
    /// <summary>
    /// Map state flipped by button_click code 1. It starts false, so the first press calls map_on.
    /// </summary>
    private bool map_status;

    private void Start() {
        _gamedata = game_data.Instance();
        // The explorer is read from this object's parent, so the HUD must sit under the object
        // that carries explorer for _explorer calls to work.
        _explorer = transform.parent.gameObject.GetComponent<explorer>();

        collectibles = new Transform[10];
        for(int ff=0;ff<collectibles.Length;ff++) {
            Transform g = Instantiate(prefab_collectible, new Vector3(0,0,0), new Quaternion(0,0,0,0)) as Transform;
            collectibles[ff] = g;
            g.SetParent(inventory_collectibles.transform);
            g.transform.localScale = new Vector3(1,1,1);
            // Instantiation passes an all-zero quaternion, so after parenting the rotation is
            // reset to identity (0,0,0,1) and the scale to 1.
            g.transform.localRotation = new Quaternion(0,0,0,1);
            g.transform.FindChild("itm").gameObject.GetComponent<canvas_button>().canvas = gameObject.GetComponent<Canvas>();
            g.transform.FindChild("itm").gameObject.GetComponent<canvas_button>().camera = camera.gameObject.GetComponent<Camera>();
        }
        
        items = new Transform[10];
        for(int jj=0;jj<items.Length;jj++) {
            Transform g = Instantiate(prefab_item, new Vector3(0,0,0), new Quaternion(0,0,0,0)) as Transform;
            items[jj] = g;
            g.SetParent(inventory_items.transform);
            items[jj].transform.FindChild("wpn").gameObject.GetComponent<canvas_button>().canvas = gameObject.GetComponent<Canvas>();
            items[jj].transform.FindChild("wpn").gameObject.GetComponent<canvas_button>().camera = camera.gameObject.GetComponent<Camera>();
            g.transform.localScale = new Vector3(1,1,1);
            g.transform.localRotation = new Quaternion(0,0,0,1);
        }

        weapons = new Transform[10];
        for(int kk=0;kk<weapons.Length;kk++) {
            Transform g = Instantiate(prefab_weapon, new Vector3(0,0,0), new Quaternion(0,0,0,0)) as Transform;
            weapons[kk] = g;
            g.SetParent(inventory_weapons.transform);
            weapons[kk].transform.FindChild("wpn").gameObject.GetComponent<canvas_button>().canvas = gameObject.GetComponent<Canvas>();
            weapons[kk].transform.FindChild("wpn").gameObject.GetComponent<canvas_button>().camera = camera.gameObject.GetComponent<Camera>();
            g.transform.localScale = new Vector3(1,1,1);
            g.transform.localRotation = new Quaternion(0,0,0,1);
        }
        
        dbg_save.gameObject.GetComponent<canvas_button>().camera = camera.gameObject.GetComponent<Camera>();

        // Counts the named values of _keys from 1 to 250. Enum.ToString returns just the digits
        // for a value with no named member, so such values equal j.ToString() and are skipped. If
        // only 1, 2 and 5 were named, hkeys would be 3.
        int hkeys = 0;        
        for(int j=1;j<251;j++) {
            _keys k = (_keys)j;
            if(k.ToString()!=null && k.ToString().Length>0)
            {
                if(k.ToString().Equals(j.ToString())) {
                    continue;
                }
                hkeys++;
            }
        }

        if(hkeys > 0) {
            int nx = 0;
            int cny = 0;
            float y = 0;
            float x = 0;
            g_keys = new keytest[hkeys];
            // The second pass repeats the same test, so g_keys gets exactly hkeys entries and row
            // nx belongs to the nx-th named key.
            for(int i=1;i<251;i++) {
                _keys k = (_keys)i;
                if(k.ToString()!=null && k.ToString().Length>0) {
                    if(k.ToString().Equals(i.ToString())) {
                        continue;
                    }
                    Transform row = Instantiate(prefab_keytest, new Vector3(0,0,0), new Quaternion(0,0,0,0)) as Transform;
                    row.transform.SetParent(dbg_keys.transform);
                    RectTransform rt = row.GetComponent<RectTransform>();
                    Vector2 pos = rt.anchoredPosition;
                    rt.transform.localScale = new Vector3(1,1,1);
                    row.transform.FindChild("btn").gameObject.GetComponent<canvas_button>().canvas = gameObject.GetComponent<Canvas>();
                    row.transform.FindChild("btn").gameObject.GetComponent<canvas_button>().camera = camera.gameObject.GetComponent<Camera>();
                    row.transform.FindChild("btn_add").gameObject.GetComponent<canvas_button>().canvas = gameObject.GetComponent<Canvas>();
                    row.transform.FindChild("btn_add").gameObject.GetComponent<canvas_button>().camera = camera.gameObject.GetComponent<Camera>();
                    pos.x = x;
                    pos.y = y;
                    // Rows stack downward 30 units apart from y = 0. update_keys_page depends on
                    // this spacing when it shifts the panel.
                    y += -30;
                    rt.anchoredPosition3D = new Vector3(pos.x,pos.y,0);
                    g_keys[nx] = row.gameObject.GetComponent<keytest>();
                    g_keys[nx].operates_on_key = k;
                    nx++;
                    cny++;
                }
            }
        } 
        
        // The debug panels start hidden; button_click code 30 toggles them.
        dbg_collectibles.gameObject.SetActive(false);        
        dbg_jumps.gameObject.SetActive(false);
        dbg_keys.gameObject.SetActive(false);
        dbg_save.gameObject.SetActive(false);
    }
    
    /// <summary>
    /// Counts matching items first so g_cols is sized exactly, then stacks one coltest row per
    /// npc_collectible or rechargeable item, 30 units apart from y = 0. Each row keeps its item's
    /// type. When no item matches, g_cols is left unassigned.
    /// </summary>
    public void set_debug_collectibles(item[] _items) {
        int hcol = 0;
        float y = 0;
        float x = 0;
        for(int i=0;i<_items.Length;i++) {
            if(_items[i].npc_collectible || _items[i].rechargeable) {
                hcol++;
            }
        }
        
        if(hcol > 0) {
            int nx = 0;
            y = 0;
            g_cols = new coltest[hcol];
            for(int i=0;i<_items.Length;i++) {
                if(_items[i].npc_collectible || _items[i].rechargeable) {
                    Transform col = Instantiate(prefab_coltest, new Vector3(0,0,0), new Quaternion(0,0,0,0)) as Transform;
                    col.transform.SetParent(dbg_collectibles.transform);
                    RectTransform rt = col.GetComponent<RectTransform>();
                    Vector2 pos = rt.anchoredPosition;
                    rt.transform.localScale = new Vector3(1,1,1);
                    col.transform.FindChild("btn_add").gameObject.GetComponent<canvas_button>().canvas = gameObject.GetComponent<Canvas>();
                    col.transform.FindChild("btn_add").gameObject.GetComponent<canvas_button>().camera = camera.gameObject.GetComponent<Camera>();
                    col.transform.FindChild("btn_sub").gameObject.GetComponent<canvas_button>().canvas = gameObject.GetComponent<Canvas>();
                    col.transform.FindChild("btn_sub").gameObject.GetComponent<canvas_button>().camera = camera.gameObject.GetComponent<Camera>();
                    pos.x = x;
                    pos.y = y;
                    y += -30;
                    rt.anchoredPosition3D = new Vector3(pos.x,pos.y,0);
                    g_cols[nx] = col.gameObject.GetComponent<coltest>();
                    g_cols[nx].type = _items[i].type;
                    nx++;
                }
            }
        }       
    }
    
    /// <summary>
    /// Activates the island name panel before passing both strings to its show.
    /// </summary>
    public void show_island_name(string t,string s) {
        island_name.gameObject.SetActive(true);
        island_name.show(t,s);
    }
    
    public void hide_island_name() {
        island_name.hide();
    }
    
    /// <summary>
    /// Builds one jumptest row for each island jump that is not _jumps.none, 60 units apart. Each
    /// row's button carries the jump's enum value as its data, and the row keeps the jump itself.
    /// </summary>
    public void set_debug_jumps() {
        island_jump[] jumps = _explorer.get_jumps();
        int hjumps = 0;
        for(int j=0;j<jumps.Length;j++) {
            if(jumps[j].jump!=_jumps.none) {
                hjumps++;
            }
        }
        
        if(hjumps > 0) {
            int nj = 0;
            float y = 0;
            float x = 0;
            g_jumps = new jumptest[hjumps];
            for(int j=0;j<jumps.Length;j++) {
                if(jumps[j].jump!=_jumps.none) {
                    Transform jump = Instantiate(prefab_jumptest, new Vector3(0,0,0), new Quaternion(0,0,0,0)) as Transform;
                    jump.transform.SetParent(dbg_jumps.transform);
                    RectTransform rt = jump.GetComponent<RectTransform>();
                    Vector2 pos = rt.anchoredPosition;
                    rt.transform.localScale = new Vector3(1,1,1);
                    jump.gameObject.GetComponent<canvas_button>().canvas = gameObject.GetComponent<Canvas>();
                    jump.gameObject.GetComponent<canvas_button>().camera = camera.gameObject.GetComponent<Camera>();
                    jump.gameObject.GetComponent<canvas_button>().data = (int)jumps[j].jump;
                    pos.x = x;
                    pos.y = y;
                    y += -60;
                    rt.anchoredPosition3D = new Vector3(pos.x,pos.y,0);
                    g_jumps[nj] = jump.gameObject.GetComponent<jumptest>();
                    g_jumps[nj].jump = jumps[j].jump;
                    nj++;
                }
            }
        }                    
    }

    /// <summary>
    /// Re-lays out three pools from the item list, all limited to hud_inventory entries. The item
    /// row holds itm_collectible entries whose key the explorer has and has on, with a count above
    /// 0. The collectible column holds npc_collectible entries with a count above 0 and shows that
    /// count. The weapon column holds the remaining entries whose key is on. Each section hides all
    /// its slots, counts entries to center on, then fills slots from index 0.
    /// </summary>
    public void update_items(item[] itms) {
	    if(items!=null) {
		    int nitems = 0;
		    for(int i=0;i<items.Length;i++) {
                items[i].gameObject.SetActive(false);
		    }

            for(int i=0;i<itms.Length;i++) {
                // Counts the entries the fill loop shows, npc collectibles left out as it does.
                if(_gamedata._explorer.get_key(itms[i].key) && _gamedata.plr_data.collectibles_count[(int)itms[i].type] > 0 && itms[i].hud_inventory && itms[i].itm_collectible && !itms[i].npc_collectible) {
                    nitems++;
                }
            }
            int itm = 0;
            for(int i=0;i<itms.Length;i++) {
                if(itms[i].hud_inventory && itms[i].itm_collectible) {
                    if(_gamedata._explorer.get_key(itms[i].key)) {
                        if(itms[i].npc_collectible) {
                            continue;
                        }
                        if(!_gamedata.key_is_on((int)itms[i].key)) {
                            continue;
                        }
                        if(_gamedata.plr_data.collectibles_count[(int)itms[i].type] <= 0) {
                            continue;
                        }
                        // The slot is fetched after the skip checks: a skipped entry takes none.
                        hud_item hi = items[itm].gameObject.GetComponent<hud_item>();
                        if(itms[i].icon!=null) {
                            hi.image.gameObject.GetComponent<Image>().sprite = itms[i].icon;
                        }
                        // Item slot buttons get this HUD as receiver, while weapon slot buttons
                        // get the explorer. In both, data is the item type.
                        hi.image.gameObject.GetComponent<canvas_button>().receiver = transform;
                        hi.image.gameObject.GetComponent<canvas_button>().data = (int)itms[i].type;
                        RectTransform rt = items[itm].gameObject.GetComponent<RectTransform>();
                        // nitems centers the row: with nitems = 3, slots land at x = 100, 0 and
                        // -100; with nitems = 2, at 50 and -50.
                        rt.anchoredPosition3D = new Vector3(-50 + (nitems/2.0f*100) - itm*100,0,0);
                        items[itm].gameObject.SetActive(true);
                        itm++;
                    }
                }
            }
        }

	    if(collectibles!=null) {
		    int nitems = 0;
		    for(int i=0;i<collectibles.Length;i++) {
                collectibles[i].gameObject.SetActive(false);
		    }

            for(int i=0;i<itms.Length;i++) {
                if(_gamedata.plr_data.collectibles_count[(int)itms[i].type] <= 0) {
                    continue;
                }
                if(itms[i].hud_inventory && itms[i].npc_collectible) {
                    nitems++;
                }                
            }
            int itm = 0;
            for(int i=0;i<itms.Length;i++) {
                if(itms[i].hud_inventory && itms[i].npc_collectible) {
                    if(_gamedata.plr_data.collectibles_count[(int)itms[i].type] > 0) {
                        hud_collectible hi = collectibles[itm].gameObject.GetComponent<hud_collectible>();
                        if(itms[i].icon!=null) {
                            hi.image.gameObject.GetComponent<Image>().sprite = itms[i].icon;
                        }
                        hi.info.gameObject.SetActive(true);
                        hi.value.text = _gamedata.plr_data.collectibles_count[(int)itms[i].type].ToString();
                        RectTransform rt = collectibles[itm].gameObject.GetComponent<RectTransform>();
                        // Same centering, but vertical: nitems = 2 puts the slots at y = 50 and
                        // -50.
                        rt.anchoredPosition3D = new Vector3(0,-50 + (nitems/2.0f*100) - itm*100,0);
                        collectibles[itm].gameObject.SetActive(true);
                        itm++;
                    }
                }
            }
        }

	    if(weapons!=null) {
		    int nitems = 0;
		    for(int i=0;i<weapons.Length;i++) {
                weapons[i].gameObject.SetActive(false);
		    }

            for(int i=0;i<itms.Length;i++) {
                if(!_gamedata.key_is_on((int)itms[i].key)) {
                    continue;
                }
                if(itms[i].hud_inventory && !itms[i].npc_collectible && !itms[i].itm_collectible) {
                    nitems++;
                }
            }

            // Passes each rechargeable item to the first debug key row whose operates_on_key
            // equals the item's key. Items with no matching row are passed over.
            for(int i=0;i<itms.Length;i++) {
                if(itms[i].rechargeable) {
                    for(int j=0;j<g_keys.Length;j++) {
                        if(g_keys[j].operates_on_key==itms[i].key) {
                            g_keys[j].associate_item(itms[i]);
                            break;
                        }
                    }
                }
            }

            // The joypad item button is cleared first and is re-shown below only when the current
            // item has a weapon slot here and an icon.
            joypad_item.gameObject.GetComponent<Image>().sprite = null;
            joypad_item.gameObject.SetActive(false);
            
            int itm = 0;
            for(int i=0;i<itms.Length;i++) {
                if(itms[i].hud_inventory) {
                    if(itms[i].npc_collectible || itms[i].itm_collectible) {
                        continue;
                    }
                    if(!_gamedata.key_is_on((int)itms[i].key)) {
                        continue;
                    }
                	hud_item hi = weapons[itm].gameObject.GetComponent<hud_item>();
                    if(itms[i].icon!=null) {
                        hi.image.gameObject.GetComponent<Image>().sprite = itms[i].icon;
                    }
                    hi.check.gameObject.SetActive(false);
                    
                    // Rechargeable weapons show their remaining count, except while a dialog is
                    // open.
                    if(itms[i].rechargeable 
                        && !_gamedata._explorer.get_dialog_on()) {
                        hi.info.gameObject.SetActive(true);
                        hi.value.text = _gamedata.plr_data.collectibles_count[(int)itms[i].type].ToString();
                    }
                    else {
                        hi.info.gameObject.SetActive(false);
                    }
                    // Only the current item's slot gets the check mark and lends its icon to the
                    // joypad button.
                    if((int)itms[i].type==_gamedata.plr_data.current_item) {
                        hi.check.gameObject.SetActive(true);
                        if(itms[i].icon!=null) {
                            joypad_item.gameObject.GetComponent<Image>().sprite = itms[i].icon;
                            joypad_item.gameObject.SetActive(true);
                        }
                        else {
                            joypad_item.gameObject.SetActive(false);
                        }
                    }
                    hi.image.gameObject.GetComponent<canvas_button>().receiver = _explorer.transform;
                    hi.image.gameObject.GetComponent<canvas_button>().data = (int)itms[i].type;
                    RectTransform rt = weapons[itm].gameObject.GetComponent<RectTransform>();
                    // Uses the same vertical centering as the collectible column.
                    rt.anchoredPosition3D = new Vector3(0,-50 + (nitems/2.0f*100) - itm*100,0);
                    weapons[itm].gameObject.SetActive(true);
                    itm++;
                }
            }
	    }
    }
    
    /// <summary>
    /// Rebuilds the item's description as rich text: plain text is black and each quoted span is
    /// red. Nothing happens when get_item returns null.
    /// </summary>
    public void item_description_on(int type) {
        bool b = true;
        item itm = _gamedata._game.get_item(type);
        if(itm!=null) {
            string text = _gamedata.get_dialog(itm.description_dialog);
            string nt = "<color=#000000ff>";
            bool wasinside = false;
            // For the text Use the "key" now, the opening quote closes the black span and opens a
            // red one. The closing quote is written in red and then black is reopened, so both
            // quotes and the word key are red. An unmatched quote leaves the rest red until the
            // final closing tag.
            foreach(char c in text) {
                // 8220 and 8221 are the code points of the left and right curly double quotes, so
                // all three quote forms toggle the color.
                if(c=='"' || c==8220 || c == 8221) {
                    wasinside ^= b;
                    if(wasinside) {
                        nt+="</color><color=#ff0000ff>";
                    }
                    else {
                        nt+=c;
                        nt+="</color><color=#000000ff>";
                        continue;
                    }
                }
                nt+=c;
            }
            nt+="</color>";            
            hud_item_description.transform.FindChild("description").transform.FindChild("text").gameObject.GetComponent<Text>().text = nt;
            hud_item_description.transform.FindChild("itm").gameObject.GetComponent<Image>().sprite = itm.icon;
            hud_item_description.gameObject.SetActive(true);            
        }
    }
    
    public void item_description_off() {
        hud_item_description.gameObject.SetActive(false);
    }
  
    /// <summary>
    /// fn[0] selects the action. Only code 20 reads fn[1], as the item type to describe, and codes
    /// with no case do nothing.
    /// </summary>
    public void button_click(int[] fn) {
        bool b = true;
        switch(fn[0]) {
            case 21:
                item_description_off();
                break;                
            case 20:
                if(hud_item_description.gameObject.activeSelf) {
                    item_description_off();
                }
                else {
                    item_description_on(fn[1]);
                }
                break;
            case 1:
                // Flips the map state on each press.
                map_status ^= b;
                if(map_status) {
                    map_on();
                }
                else {
                    map_off();
                }
                break;
            case 3:
                _gamedata.plr_data.save(_gamedata.get_save_wrapper());
                break;
            case 30:
                // All four debug panels follow the current state of dbg_keys. Both pages are then
                // refreshed, which also re-runs update_items through update_keys_page.
                if(dbg_keys.gameObject.activeSelf) {
                    dbg_collectibles.gameObject.SetActive(false);
                    dbg_jumps.gameObject.SetActive(false);
                    dbg_keys.gameObject.SetActive(false);
                    dbg_save.gameObject.SetActive(false);
                }
                else {
                    dbg_collectibles.gameObject.SetActive(true);
                    dbg_jumps.gameObject.SetActive(true);
                    dbg_keys.gameObject.SetActive(true);
                    dbg_save.gameObject.SetActive(true);
                }
                update_keys_page();
                update_collectibles_page();
                break;                
        }
    }

    /// <summary>
    /// Shows only the first 20 collectible rows, as update_keys_page does for the keys, with the
    /// panel at y = -80.
    /// </summary>
    private void update_collectibles_page() {
        int above_cols = 20;
        for(int j=0;j<g_cols.Length;j++) {
            g_cols[j].gameObject.SetActive(j<above_cols);
        }

        RectTransform rt = dbg_collectibles.gameObject.GetComponent<RectTransform>();
        Vector3 pos  = rt.anchoredPosition3D;
        rt.anchoredPosition3D = new Vector3(pos.x,-80,0);
    }

    /// <summary>
    /// Shows key rows cur_keys_offset through cur_keys_offset + 19, stopping at the end of g_keys,
    /// and moves the panel up 30 units per skipped row to match the row spacing from Start. With
    /// offset 20, rows 20 to 39 show and the panel sits at y = 520, so row 20, at -600 inside it,
    /// lands at -80 as row 0 does at offset 0.
    /// </summary>
    private void update_keys_page() {
        int above_keys = 20;
        for(int j=0;j<g_keys.Length;j++) {
            g_keys[j].gameObject.SetActive(false);
        }
        for(int j=cur_keys_offset;j<cur_keys_offset+above_keys;j++) {
            if(j>=g_keys.Length) {
                break;
            }
            g_keys[j].gameObject.SetActive(true);
        }

        RectTransform rt = dbg_keys.gameObject.GetComponent<RectTransform>();
        Vector3 pos  = rt.anchoredPosition3D;
        rt.anchoredPosition3D = new Vector3(pos.x,-80 + cur_keys_offset*30,0);

        // Refreshing the items also repeats the pairing of rechargeable items with key rows.
        update_items(_gamedata._game.get_items());
    }
    
    /// <summary>
    /// Hides the touch controls and the inventory button; respawn shows the same three again.
    /// </summary>
    public void dead() {
        joypad.gameObject.SetActive(false);
        joypad_lever.gameObject.SetActive(false);
        btn_inventory.gameObject.SetActive(false);
    }
    
    public void respawn() {
        joypad.gameObject.SetActive(true);
        joypad_lever.gameObject.SetActive(true);
        btn_inventory.gameObject.SetActive(true);
    }
    
    /// <summary>
    /// Each frame, decays both slide amounts and places the panels from their sine. It also keeps
    /// the current item's count panel up to date and hides the menu button while a dialog is open.
    /// </summary>
    private void Update() {
        if(items_in>0) {
            // At 5 per second, a value set to 1 reaches 0 after 0.2 seconds and is clamped there.
            items_in -= Time.deltaTime*5;
            if(items_in<0) {
                items_in=0;
            }
        }

        if(stuff_in>0) {
            stuff_in -= Time.deltaTime*5;
            if(stuff_in<0) {
                stuff_in=0;
            }
        }

        // At items_in = 1, sin(1) is about 0.84. Weapons start near x = 6 and slide to -120,
        // collectibles mirror them from near -6 to 120, and the item row drops from about y = 21
        // to -80.
        RectTransform rt = inventory_weapons.gameObject.GetComponent<RectTransform>();
        rt.anchoredPosition3D = new Vector3(-120+Mathf.Sin(items_in)*150,0,0);

        rt = inventory_collectibles.gameObject.GetComponent<RectTransform>();
        rt.anchoredPosition3D = new Vector3(120+Mathf.Sin(items_in)*-150,0,0);

        rt = inventory_items.gameObject.GetComponent<RectTransform>();
        rt.anchoredPosition3D = new Vector3(0,-80-Mathf.Sin(items_in)*-120,0);
        
        // At stuff_in = 1, coins and keys start near x = 81 and the joypad near x = 168. They ease
        // back to x = -45 and 0 as stuff_in reaches 0.
        rt = coins.gameObject.GetComponent<RectTransform>();
        rt.anchoredPosition3D = new Vector3(Mathf.Sin(stuff_in)*150-45,-45,0);

        rt = keys.gameObject.GetComponent<RectTransform>();
        rt.anchoredPosition3D = new Vector3(Mathf.Sin(stuff_in)*150-45,-120,0);

        rt = joypad.gameObject.GetComponent<RectTransform>();
        rt.anchoredPosition3D = new Vector3(Mathf.Sin(stuff_in)*200,0,0);

        // The item panel appears only while the current item is rechargeable, and its count text
        // is rewritten every frame.
        item curitem = _gamedata._game.get_item(_gamedata.plr_data.current_item);
        if(curitem!=null && curitem.rechargeable){
            if(!item_pnl.gameObject.activeSelf) {
                item_pnl.gameObject.SetActive(true);
            }
            item_pnl.transform.GetChild(0).gameObject.GetComponent<Text>().text = _gamedata.plr_data.collectibles_count[(int)curitem.type].ToString();
        }
        else if(item_pnl.gameObject.activeSelf) {
            item_pnl.gameObject.SetActive(false);
        }

        if(_explorer.get_dialog_on()) {
            joypad_btn_menu.gameObject.SetActive(false);
        }
        else {
            joypad_btn_menu.gameObject.SetActive(true);
        }
    }
    
    /// <summary>
    /// The map over the game: the island's rooms and door markers as the inventory shows them,
    /// with the island's name and the floor.
    /// </summary>
    public void map_on() {
        // The map is redrawn for the floor of the explorer's current room before it is shown.
        _explorer.get_island().update_map(mesh_map, _explorer.get_room().floor);
        mesh_map.gameObject.SetActive(true);
        inventory_map.gameObject.SetActive(true);
        hud_map_name.text = _gamedata.get_string(_explorer.get_island().title);
        hud_map_floor.text = _gamedata.get_string("str_floor") + " " + _explorer.get_room().floor.ToString();
        hud_map_name.gameObject.SetActive(true);
        hud_map_floor.gameObject.SetActive(true);
        _explorer.get_hud_map_overlays().gameObject.SetActive(true);
        _explorer.update_map_overlays();
    }
    
    /// <summary>
    /// Hides everything map_on shows.
    /// </summary>
    public void map_off() {
        mesh_map.gameObject.SetActive(false);
        inventory_map.gameObject.SetActive(false);
        hud_map_name.gameObject.SetActive(false);
        hud_map_floor.gameObject.SetActive(false);
        _explorer.get_hud_map_overlays().gameObject.SetActive(false);
    }
    
    public bool get_inventory_on() {
        return inventory.gameObject.activeSelf;
    }
    
    /// <summary>
    /// Closes any item description and returns from the inventory to the gameplay HUD, reversing
    /// inventory_on. Setting stuff_in to 1 makes Update slide coins, keys and joypad back in.
    /// </summary>
    public void inventory_off() {
        item_description_off();
        mesh_map.gameObject.SetActive(false);
        inventory_map.gameObject.SetActive(false);
        inventory_collectibles.gameObject.SetActive(false);
        lifebar.gameObject.SetActive(true);
        coins.gameObject.SetActive(true);
        keys.gameObject.SetActive(true);
        joypad.gameObject.SetActive(true);
        joypad_lever.gameObject.SetActive(true);
        tutorial.gameObject.SetActive(true);
        inventory.gameObject.SetActive(false);
        stuff_in = 1;
    }
    
    /// <summary>
    /// Hides the gameplay HUD and shows the inventory with the island map. It fills its own name
    /// and floor labels (map_name and map_floor, not the hud_map_ texts that map_on uses). Setting
    /// items_in to 1 makes Update slide the inventory panels into place.
    /// </summary>
    public void inventory_on() {
        item_description_off();
        mesh_map.gameObject.SetActive(true);
        inventory_map.gameObject.SetActive(true);
        map_name.text = _gamedata.get_string(_gamedata._explorer.get_island().title);
        map_floor.text= _gamedata.get_string("str_floor") + " " + _gamedata._explorer.get_room().floor.ToString();
        inventory_collectibles.gameObject.SetActive(true);
        lifebar.gameObject.SetActive(false);
        coins.gameObject.SetActive(false);
        keys.gameObject.SetActive(false);
        joypad.gameObject.SetActive(false);
        joypad_lever.gameObject.SetActive(false);
        tutorial.gameObject.SetActive(false);
        inventory.gameObject.SetActive(true);
        items_in = 1f;
    }

}
