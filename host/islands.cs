// The islands of game_parameters.islands, as their prefabs would hold them: isola_a where a new
// game begins, joined to isola_b and to the islands of the other exploration jobs by external links.
using UnityEngine;

public static partial class scenes
{
    // ---------------- the island ----------------
    // Two rooms joined by the doors named door_ab; door_start (JUMP_START) is where a new game
    // begins.
    static Transform build_island()
    {
        GameObject io = new_island("isola_a");
        room a = make_room("room_a", io.transform, 0);
        room b = make_room("room_b", io.transform, 30);
        make_door("door_start", a.transform, new Vector3(0, 0, -5), 0).jump = _jumps.JUMP_START;
        make_door("door_ab", a.transform, new Vector3(5, 0, 0), -90);
        make_door("door_ab", b.transform, new Vector3(25, 0, 0), 90);
        // the doors to the islands of the other exploration jobs
        make_door("door_things", a.transform, new Vector3(-5.5f, 0, 0), 90).external_link = _links.LINK_C;
        make_door("door_fight", a.transform, new Vector3(-3, 0, 5.5f), 180).external_link = _links.LINK_D;
        make_door("door_puzzles", a.transform, new Vector3(3, 0, 5.5f), 180).external_link = _links.LINK_E;
        map(io, new Vector3(15, 0, 0), new Vector3(50, 10, 20));
        return prefab(io);
    }

    static Transform build_island_b()
    {
        GameObject io = new_island("isola_b");
        make_room("room_b1", io.transform, 0);
        map(io, new Vector3(0, 0, 0), new Vector3(20, 10, 20));
        return prefab(io);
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
    static void map(GameObject island, Vector3 center, Vector3 size)
    {
        GameObject mc = go("map", island.transform);
        add<map_container>(mc);
        BoxCollider mb = mc.AddComponent<BoxCollider>();
        mb.isTrigger = true;
        mb.center = center;
        mb.size = size;
        // each door's marker on the minimap, on its room's perimeter
        foreach (door d in island.GetComponentsInChildren<door>())
        {
            GameObject mp = go("marker_" + d.name, d.transform.parent.FindChild("perimeter"));
            mp.transform.position = d.transform.position;
            add<map_info_point>(mp).reference = d.transform;
        }
    }

    static room make_room(string name, Transform island, float x)
    {
        GameObject ro = go(name, island);
        ro.transform.localPosition = new Vector3(x, 0, 0);
        room r = add<room>(ro);
        GameObject per = go("perimeter", ro.transform);
        add<naps_path>(per);
        for (int i = 0; i < 4; i++)
        {
            GameObject p = go("p" + i, per.transform);
            add<naps_path_point>(p);
            p.transform.position = new Vector3(x + (i == 1 || i == 2 ? 6 : -6), 0, i < 2 ? -6 : 6);
        }
        GameObject floor = go("floor", ro.transform);
        BoxCollider fc = floor.AddComponent<BoxCollider>();
        fc.center = new Vector3(0, -0.5f, 0);
        fc.size = new Vector3(12, 1, 12);
        return r;
    }

    static door make_door(string name, Transform room, Vector3 position, float yaw)
    {
        GameObject d = go(name, room);
        d.transform.position = position;
        d.transform.rotation = Quaternion.Euler(0, yaw, 0);
        return add<door>(d);
    }
}
