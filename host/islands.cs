// The islands of game_parameters.islands, as their prefabs would hold them: isola_a where a new
// game begins, joined to isola_b and to the islands of the other exploration jobs by external links.
using UnityEngine;

public static partial class scenes
{
    // ---------------- the island ----------------
    // room_a, where a new game begins at door_start (JUMP_START), holds the hub doors to the job
    // islands and door_ab to room_b. room_b holds a key on the floor, the locked door_bc to room_c
    // (where the portal key lies), the stair up to room_up on floor 1 and door_cove, used with the
    // action button, to isola_b.
    static Transform build_island()
    {
        GameObject io = new_island("isola_a");
        room a = make_room("room_a", io.transform, 0);
        room b = make_room("room_b", io.transform, 30);
        room c = make_room("room_c", io.transform, 60);
        room up = make_room("room_up", io.transform, 90, 4);
        up.floor = 1;
        make_door("door_start", a.transform, new Vector3(0, 0, -5), 0).jump = _jumps.JUMP_START;
        make_door("door_ab", a.transform, new Vector3(5.5f, 0, -2), -90);
        // the doors to the islands of the other exploration jobs
        make_door("door_things", a.transform, new Vector3(-5.5f, 0, -2), 90).external_link = _links.LINK_C;
        make_door("door_fight", a.transform, new Vector3(-3, 0, 5.5f), 180).external_link = _links.LINK_D;
        make_door("door_puzzles", a.transform, new Vector3(3, 0, 5.5f), 180).external_link = _links.LINK_E;
        make_door("door_ab", b.transform, new Vector3(24.5f, 0, 0), 90);
        door locked = make_door("door_bc", b.transform, new Vector3(30, 0, 5.5f), 180);
        locked.need_key = true;
        locked.memorize = true;
        locked.on_closed_dialog = "dlg_door_locked";
        locked.prefab_idx = bank(ref parms.doors, locked_door_prefab());
        door cove = make_door("door_cove", b.transform, new Vector3(30, 0, -5.5f), 0);
        cove.external_link = _links.LINK_A;
        cove.need_click = true;
        int steps = bank(ref parms.stairs, stair_trigger());
        make_stair("stair_up", b.transform, new Vector3(35.5f, 0, 0), -90, steps);
        make_door("door_bc", c.transform, new Vector3(54.5f, 0, 0), 90);
        make_stair("stair_up", up.transform, new Vector3(84.5f, 4, 0), 90, steps);
        GameObject key = go("key", b.transform);
        key.transform.position = new Vector3(26.5f, 0.5f, -3);
        add<item>(key).type = ItemType.Key;
        GameObject portal_key = go("portal_key", c.transform);
        portal_key.transform.position = new Vector3(58, 0.5f, 0);
        item pk = add<item>(portal_key);
        pk.type = ItemType.ExtraKey_1;
        pk.key = _keys.extra_1;
        foreach (room r in new[] { a, b, c, up }) walls(r);
        map(io, new Vector3(30, 0, 0), new Vector3(80, 10, 20));
        map(io, new Vector3(90, 4, 0), new Vector3(20, 10, 20)).floor = 1;
        return prefab(io);
    }

    // isola_b, reached from isola_a's door_cove; the player arrives at door_back (JUMP_B).
    static Transform build_island_b()
    {
        GameObject io = new_island("isola_b");
        io.GetComponent<island>().title = "str_cove_name";
        io.GetComponent<island>().subtitle = "str_cove_subtitle";
        room r = make_room("room_b1", io.transform, 0);
        door back = make_door("door_back", r.transform, new Vector3(0, 0, -5.5f), 0);
        back.external_link = _links.LINK_A;
        back.jump = _jumps.JUMP_B;
        walls(r);
        map(io, new Vector3(0, 0, 0), new Vector3(20, 10, 20));
        return prefab(io);
    }

    // A door that a closed solid panel blocks until it opens; its trigger lies behind the panel.
    static Transform locked_door_prefab()
    {
        GameObject d = go("door_locked");
        BoxCollider trigger = d.AddComponent<BoxCollider>();
        trigger.isTrigger = true;
        trigger.center = new Vector3(0, 1, -0.3f);
        trigger.size = new Vector3(2, 2, 0.4f);
        BoxCollider panel = d.AddComponent<BoxCollider>();
        panel.center = new Vector3(0, 1, 0.1f);
        panel.size = new Vector3(2, 2, 0.2f);
        return prefab(d);
    }

    // The walls round a room's floor, with a gap at each door on its edge that is walked through.
    static void walls(room r)
    {
        Vector3 o = r.transform.position;
        for (int side = 0; side < 4; side++)
        {
            bool along_x = side < 2;
            float edge = side % 2 == 0 ? -6.5f : 6.5f;
            var gaps = new System.Collections.Generic.List<float> { -6 };
            foreach (Transform t in r.transform)
            {
                if (t.GetComponent<door>() == null || t.GetComponent<door>().need_click) continue;
                Vector3 l = t.position - o;
                if (Mathf.Abs((along_x ? l.z : l.x) - edge) < 1.5f) gaps.Add(along_x ? l.x : l.z);
            }
            gaps.Sort();
            gaps.Add(6);
            for (int i = 0; i + 1 < gaps.Count; i++)
            {
                float from = gaps[i] + (i == 0 ? -1 : 1), to = gaps[i + 1] - (i + 2 == gaps.Count ? -1 : 1);
                if (to <= from) continue;
                GameObject w = go("wall", r.transform);
                w.transform.position = o + (along_x ? new Vector3((from + to) / 2, 0, edge) : new Vector3(edge, 0, (from + to) / 2));
                BoxCollider b = w.AddComponent<BoxCollider>();
                b.center = new Vector3(0, 1.5f, 0);
                b.size = along_x ? new Vector3(to - from, 3, 1) : new Vector3(1, 3, to - from);
            }
        }
    }

    static GameObject new_island(string name)
    {
        GameObject io = go(name);
        island isl = add<island>(io);
        isl.music = clip("music_island");
        isl.music_night = clip("music_island_night");
        isl.ambient_color = new Color(0.5f, 0.5f, 0.5f, 1);
        isl.ambient_color_night = new Color(0.2f, 0.2f, 0.4f, 1);
        return io;
    }

    // The island's map_container: the box the minimap shows.
    static map_container map(GameObject island, Vector3 center, Vector3 size)
    {
        GameObject mc = go("map", island.transform);
        map_container m = add<map_container>(mc);
        BoxCollider mb = mc.AddComponent<BoxCollider>();
        mb.isTrigger = true;
        mb.center = center;
        mb.size = size;
        // each door's marker on the minimap, on its room's perimeter
        foreach (door d in island.GetComponentsInChildren<door>())
        {
            if (!new Bounds(center, size).Contains(d.transform.position)) continue;
            GameObject mp = go("marker_" + d.name, d.transform.parent.FindChild("perimeter"));
            mp.transform.position = d.transform.position;
            add<map_info_point>(mp).reference = d.transform;
        }
        return m;
    }

    static room make_room(string name, Transform island, float x, float y = 0)
    {
        GameObject ro = go(name, island);
        ro.transform.localPosition = new Vector3(x, y, 0);
        room r = add<room>(ro);
        GameObject per = go("perimeter", ro.transform);
        add<naps_path>(per);
        for (int i = 0; i < 4; i++)
        {
            GameObject p = go("p" + i, per.transform);
            add<naps_path_point>(p);
            p.transform.position = new Vector3(x + (i == 1 || i == 2 ? 6 : -6), y, i < 2 ? -6 : 6);
        }
        GameObject floor = go("floor", ro.transform);
        BoxCollider fc = floor.AddComponent<BoxCollider>();
        fc.center = new Vector3(0, -0.5f, 0);
        fc.size = new Vector3(12, 1, 12);
        return r;
    }

    // A thing of a room: a direct child at that place, turned by yaw, built from prefab bank entry idx.
    static T place<T>(room r, string name, Vector3 position, float yaw, int idx) where T : super_class
    {
        GameObject g = go(name, r.transform);
        g.transform.position = position;
        g.transform.rotation = Quaternion.Euler(0, yaw, 0);
        T t = add<T>(g);
        t.prefab_idx = idx;
        return t;
    }

    static door make_door(string name, Transform room, Vector3 position, float yaw)
    {
        GameObject d = go(name, room);
        d.transform.position = position;
        d.transform.rotation = Quaternion.Euler(0, yaw, 0);
        return add<door>(d);
    }

    static stair make_stair(string name, Transform room, Vector3 position, float yaw, int prefab_idx)
    {
        GameObject d = go(name, room);
        d.transform.position = position;
        d.transform.rotation = Quaternion.Euler(0, yaw, 0);
        stair s = add<stair>(d);
        s.prefab_idx = prefab_idx;
        return s;
    }

    // A stair's prefab: the trigger in front of its foot where the action button climbs it.
    static Transform stair_trigger()
    {
        GameObject s = go("stair_steps");
        BoxCollider trigger = s.AddComponent<BoxCollider>();
        trigger.isTrigger = true;
        trigger.center = new Vector3(0, 1, 0.5f);
        trigger.size = new Vector3(2, 2, 1);
        return prefab(s);
    }
}
