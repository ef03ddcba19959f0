// isola_things: pickups, chests, NPCs, info points, containers and the end (JOBS.md 7, 11), reached from isola_a's door_things.
using UnityEngine;

public static partial class scenes
{
    // One room: the player comes in at (0, 0, -3.5) facing +z. The pickups lie 1.6 m apart on the
    // row z = -3.5 (the big heart and sword on the right, the heart, coin and key on the left), so
    // that one is credited before the next is picked up (item.speedup). The chests stand
    // ahead, the info point and the container to the sides, and the three NPCs at the far end.
    static Transform things_island()
    {
        GameObject io = new_island("isola_things");
        room r = make_room("room_things", io.transform, 0);
        door back = make_door("door_back", r.transform, new Vector3(0, 0, -5.5f), 0);
        back.external_link = _links.LINK_C;
        back.jump = _jumps.JUMP_C;

        add_item("itm_mandolin", ItemType.Itm_Mandolino, _keys.item_mandolino, true);
        add_item("shell", ItemType.Clt_1, _keys.none, true);
        add_item("coins", ItemType.Coins, _keys.none, false);
        pickup(r, "big_heart", ItemType.BigHeart, _keys.none, 1, new Vector3(1.5f, 0, -3.5f));
        pickup(r, "sword", ItemType.Itm_Sword, _keys.item_sword, 1, new Vector3(3.1f, 0, -3.5f));
        pickup(r, "heart", ItemType.Heart, _keys.none, 1, new Vector3(-1.4f, 0, -3.5f));
        pickup(r, "coin", ItemType.CoinA, _keys.none, 5, new Vector3(-3, 0, -3.5f));
        pickup(r, "key", ItemType.Key, _keys.none, 1, new Vector3(-4.6f, 0, -3.5f));
        pickup(r, "shell", ItemType.Clt_1, _keys.none, 1, new Vector3(4.5f, 0, -1)).operates_on_key = _keys.extra_12;

        // chests: one holds a key and is remembered, the other is left at its default content
        GameObject cp = go("chest");
        add<chest_info>(cp).default_contains = ItemType.CoinA;
        int chest_idx = bank(ref parms.chests, prefab(cp));
        chest own = place<chest>(r, "chest_own", new Vector3(3.5f, 0, -2.5f), -90, chest_idx);
        own.contains = ItemType.Key;
        own.memorize = true;
        place<chest>(r, "chest_default", new Vector3(0, 0, -1.5f), 180, chest_idx);

        // the info point: a sign whose trigger box the player's action sweep hits
        GameObject ip = go("sign");
        BoxCollider ib = ip.AddComponent<BoxCollider>();
        ib.isTrigger = true;
        ib.center = new Vector3(0, 1, 0);
        ib.size = new Vector3(1, 2, 1);
        info sign = place<info>(r, "info_sign", new Vector3(-4.5f, 0, -1), 90, bank(ref parms.infos, prefab(ip)));
        sign.dialog = "dlg_things_sign";
        sign.release_item = ItemType.CoinA;
        sign.release_key = _keys.extra_11;
        sign.memorize = true;

        // the NPCs face -z, towards the player coming from the door
        GameObject np = go("villager");
        npc_info ni = add<npc_info>(np);
        ni.walk_range = 0;
        ni.voices = new AudioClip[] { clip("voice_villager") };
        np.AddComponent<AudioSource>();
        Animator an = np.AddComponent<Animator>();
        an.add_state("Idle", 1, true);
        an.add_state("Talk", 1, true);
        int npc_idx = bank(ref parms.npcs, prefab(np));
        npc talk = place<npc>(r, "npc_talk", new Vector3(-3, 0, 1.5f), 180, npc_idx);
        talk.dialog = "dlg_things_talk";
        npc trade = place<npc>(r, "npc_trade", new Vector3(0, 0, 1.5f), 180, npc_idx);
        trade.dialog = "dlg_things_ask";
        trade.dialog_noitem = "dlg_things_noitem";
        trade.dialog_yesitem = "dlg_things_yesitem";
        trade.dialog_given = "dlg_things_given";
        trade.give_me_item = ItemType.Coins;
        trade.quantity = 15;
        trade.release_item = ItemType.Itm_Mandolino;
        trade.memorize = true;
        npc end = place<npc>(r, "npc_end", new Vector3(3, 0, 1.5f), 180, npc_idx);
        end.dialog = "dlg_end_game";
        end.release_key = _keys.end_game;
        end.dialog_given = "dlg_end_game";
        map(io, new Vector3(0, 0, 0), new Vector3(20, 10, 20));
        return prefab(io);
    }

    // A pickup lying in the room: a container whose prefab is the item.
    static container pickup(room r, string name, ItemType type, _keys key, int quantity, Vector3 position)
    {
        GameObject g = go(name);
        item i = add<item>(g);
        i.type = type;
        i.key = key;
        i.quantity = quantity;
        i.icon = sprite;
        return place<container>(r, name, position, 0, bank(ref parms.containeds, prefab(g)));
    }
}
