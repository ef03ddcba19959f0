// isola_puzzles: the items and the puzzles (JOBS.md 9), reached from isola_a's door_puzzles.
// One room: west of the door the items lie in a row (walking west picks them all up) up to a kerb,
// with a brush at the kerb, the bow's target past it, the shovel zone, the bomb wall and its lever
// and the braziers; north the pot and the night lever; east the block, the ground switches and the
// key-driven objects.
using UnityEngine;

public static partial class scenes
{
    static Transform puzzles_island()
    {
        GameObject io = new_island("isola_puzzles");
        room r = make_room("room_puzzles", io.transform, 0);
        door back = make_door("door_back", r.transform, new Vector3(0, 0, -5.5f), 0);
        back.external_link = _links.LINK_E;
        back.jump = _jumps.JUMP_E;
        box(go("floor_wide", r.transform), new Vector3(-2.5f, -0.5f, 6), new Vector3(35, 1, 30), false);
        // flat, so the arrows, bombs and thrown pots flying over the floor do not meet it
        map(io, new Vector3(-2.5f, 0, 6), new Vector3(35, 0, 30));

        // the items, with their ammo
        item bow = add_item("itm_bow", ItemType.Itm_Bow, _keys.item_bow, true);
        bow.rechargeable = true;
        GameObject arrow_prefab = go("arrow");
        arrow a = add<arrow>(arrow_prefab);
        a.speed = 10;
        a.life = 2;
        a.prefab_explode = prefab(go("arrow_explosion"));
        bow.ammo_prefab = prefab(arrow_prefab);
        item bombs = add_item("itm_bomb", ItemType.Itm_Bomb, _keys.item_bombs, true);
        bombs.rechargeable = true;
        GameObject bomb_prefab = go("bomb");
        bomb bm = add<bomb>(bomb_prefab);
        bm.prefab_explode = prefab(go("bomb_explosion"));
        bm.explosion_radius = 0.3f;
        bombs.ammo_prefab = prefab(bomb_prefab);
        add_item("itm_shovel", ItemType.Itm_Shovel, _keys.item_shovel, true);
        add_item("itm_lantern", ItemType.Itm_Lantern, _keys.item_lantern, true);
        add_item("arrows", ItemType.Arrows, _keys.none, false);
        add_item("bombs", ItemType.Bombs, _keys.none, false);
        // two metres apart, along the walk west
        ItemType[] row = { ItemType.Itm_Bow, ItemType.Arrows, ItemType.Itm_Bomb, ItemType.Bombs, ItemType.Itm_Shovel, ItemType.Itm_Lantern, ItemType.Itm_Sword };
        for (int i = 0; i < row.Length; i++)
        {
            item src = System.Array.Find(parms.items, x => x.type == row[i]);
            GameObject g = go("lying_" + src.name, r.transform);
            g.transform.position = new Vector3(-1.5f - 2 * i, 0, -3.5f);
            item it = add<item>(g);
            it.type = src.type;
            it.key = src.key;
            it.quantity = src.type == ItemType.Arrows || src.type == ItemType.Bombs ? 3 : 1;
        }

        // west: the kerb that stops the walk, the bow's target, the shovel zone, the bomb wall and lever,
        // braziers (one goes out after 3 s), a brush
        box(go("kerb", r.transform), new Vector3(-15.5f, 0.25f, -3.5f), new Vector3(1, 0.5f, 3), false);
        box(go("target", r.transform), new Vector3(-19, 1, -3.5f), new Vector3(1, 2, 1), false);
        zone z = place<zone>(r, "shovel_zone", new Vector3(-14.6f, 0, -1.5f), 0, bank(ref parms.zones, thing("zone_shovel", new Vector3(0, 0.5f, 0), new Vector3(2, 1, 2), true)));
        z.type = ZoneType.Shovel;
        z.contains = ItemType.CoinA;
        z.release_key = _keys.room_5;
        dungeon_object wall = place<dungeon_object>(r, "wall_bomb", new Vector3(-15.5f, 0, 0), 0, bank(ref parms.objects, block_prefab("wall", true)));
        wall.activate_key = _keys.room_3;
        place<lever>(r, "lever_bomb", new Vector3(-14.6f, 0, 0.6f), 0, bank(ref parms.levers, thing("lever", new Vector3(0, 0.5f, 0), new Vector3(0.4f, 1, 0.4f), false))).operates_on_key = _keys.room_2;
        Transform brazier_prefab = thing("brazier", new Vector3(0, 0.5f, 0), new Vector3(0.6f, 1, 0.6f), false);
        add<object_info>(brazier_prefab.gameObject);
        place<brazier>(r, "brazier_a", new Vector3(-14.6f, 0, -5.6f), 0, bank(ref parms.braziers, brazier_prefab)).activate_key = _keys.room_9;
        brazier timed = place<brazier>(r, "brazier_b", new Vector3(-12.8f, 0, -4.9f), 0, bank(ref parms.braziers, brazier_prefab));
        timed.activate_key = _keys.room_10;
        timed.time = 3;
        GameObject brush_prefab = go("brush");
        add<brush_info>(brush_prefab).prefab_destroy_efx = prefab(go("brush_cut"));
        place<brush>(r, "brush", new Vector3(-14.6f, 0, -3.5f), 0, bank(ref parms.brushes, prefab(brush_prefab))).contains = ItemType.CoinA;

        // north: the pot, and the lever of the night key it is thrown at
        Transform pot_prefab = go("pot").transform;
        CapsuleCollider cap = pot_prefab.gameObject.AddComponent<CapsuleCollider>();
        cap.isTrigger = true;
        cap.radius = 0.3f;
        cap.height = 0.6f;
        cap.center = new Vector3(0, 0.3f, 0);
        add<carryable_info>(pot_prefab.gameObject).launchable = true;
        place<carryable>(r, "pot", new Vector3(0, 0, 1), 0, bank(ref parms.carryables, prefab(pot_prefab.gameObject))).contains = ItemType.CoinA;
        place<lever>(r, "lever_night", new Vector3(0, 0, 6), 0, bank(ref parms.levers, thing("lever_tall", new Vector3(0, 1.5f, 0), new Vector3(0.6f, 3, 0.6f), false))).operates_on_key = _keys.night;

        // east: the block and the switch of its group it is pushed onto, the player's switch, the key-driven objects
        Transform block_p = thing("block", new Vector3(0, 0.5f, 0), new Vector3(1, 1, 1), false);
        block_p.gameObject.AddComponent<AudioSource>();
        moveable_info mi = add<moveable_info>(block_p.gameObject);
        mi.group = _group.Group_A;
        mi.push_sound = clip("snd_push");
        mi.stop_sound = clip("snd_push_stop");
        moveable_block mb = place<moveable_block>(r, "block", new Vector3(2.5f, 0, -3.5f), 0, bank(ref parms.moveables, block_p));
        box(mb.gameObject, new Vector3(0.75f, 0.5f, 0), new Vector3(2.5f, 1, 1), true);
        Transform switch_prefab = thing("switch", new Vector3(0, 0.05f, 0), new Vector3(1, 0.1f, 1), true);
        add<switch_info>(switch_prefab.gameObject);
        Transform switch_a = thing("switch_a", new Vector3(0, 0.05f, 0), new Vector3(1, 0.1f, 1), true);
        add<switch_info>(switch_a.gameObject).group = _group.Group_A;
        place<ground_switch>(r, "switch_block", new Vector3(3.5f, 0, -3.5f), 0, bank(ref parms.switches, switch_a)).operates_on_key = _keys.room_7;
        place<ground_switch>(r, "switch_step", new Vector3(2.5f, 0, -1.5f), 0, bank(ref parms.switches, switch_prefab)).operates_on_key = _keys.room_6;
        keyed("gate", r, new Vector3(-18, 0, 3), super_class.ActivationType.Open, _keys.room_2);
        keyed("rock", r, new Vector3(-18, 0, -1.5f), super_class.ActivationType.None).Activation.disappear_on_key = _keys.room_5;
        keyed("pillar", r, new Vector3(5, 0, -1.5f), super_class.ActivationType.Appear, _keys.room_6);
        Transform lamp_p = thing("lamp_post", new Vector3(0, 1, 0), new Vector3(0.4f, 2, 0.4f), false);
        add<object_info>(lamp_p.gameObject).brazier_ignore_for_lighting = true;
        brazier lamp = place<brazier>(r, "lamp_post", new Vector3(6, 0, -5), 0, bank(ref parms.braziers, lamp_p));
        lamp.activate_key = _keys.room_8;
        lamp.Activation.behaviour = super_class.ActivationType.Activate;
        lamp.Activation.key_activators = new[] { new super_class.key_behaviour { key = _keys.room_7 } };
        keyed("order_gate", r, new Vector3(5, 0, 2), super_class.ActivationType.Open, _keys.room_7, _keys.room_6).Activation.exact_order = true;
        return prefab(io);
    }

    static BoxCollider box(GameObject g, Vector3 center, Vector3 size, bool trigger)
    {
        BoxCollider b = g.AddComponent<BoxCollider>();
        b.center = center;
        b.size = size;
        b.isTrigger = trigger;
        return b;
    }

    // A prefab of one box collider.
    static Transform thing(string name, Vector3 center, Vector3 size, bool trigger)
    {
        GameObject g = go(name);
        box(g, center, size, trigger);
        return prefab(g);
    }

    // A dungeon object's prefab: a box with its object_info (type none: it stands still).
    static Transform block_prefab(string name, bool bombable)
    {
        Transform t = thing(name, new Vector3(0, 1, 0), new Vector3(1, 2, 1), false);
        object_info oi = add<object_info>(t.gameObject);
        oi.bombable = bombable;
        oi.hit_player = false;
        return t;
    }

    // A standing object driven by its keys (all On).
    static dungeon_object keyed(string name, room r, Vector3 position, super_class.ActivationType behaviour, params _keys[] keys)
    {
        dungeon_object o = place<dungeon_object>(r, name, position, 0, bank(ref parms.objects, block_prefab(name, false)));
        o.Activation.behaviour = behaviour;
        o.Activation.key_activators = System.Array.ConvertAll(keys, k => new super_class.key_behaviour { key = k });
        return o;
    }
}
