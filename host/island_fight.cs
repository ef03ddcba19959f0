// isola_fight: the sword, enemies, turrets, damage, falls and zones (JOBS.md 8), reached from isola_a's door_fight.
using UnityEngine;

public static partial class scenes
{
    static Transform fight_island()
    {
        GameObject io = new_island("isola_fight");
        room r = make_room("room_fight", io.transform, 0);
        door back = make_door("door_back", r.transform, new Vector3(0, 0, -5.5f), 0);
        back.external_link = _links.LINK_D;
        back.jump = _jumps.JUMP_D;
        map(io, new Vector3(0, 0, 0), new Vector3(20, 10, 20));
        return prefab(io);
    }
}
