// isola_things: pickups, chests, NPCs, info points, containers and the end (JOBS.md 7, 11), reached from isola_a's door_things.
using UnityEngine;

public static partial class scenes
{
    static Transform things_island()
    {
        GameObject io = new_island("isola_things");
        room r = make_room("room_things", io.transform, 0);
        door back = make_door("door_back", r.transform, new Vector3(0, 0, -5.5f), 0);
        back.external_link = _links.LINK_C;
        back.jump = _jumps.JUMP_C;
        map(io, new Vector3(0, 0, 0), new Vector3(20, 10, 20));
        return prefab(io);
    }
}
