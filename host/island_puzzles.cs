// isola_puzzles: the items and the puzzles (JOBS.md 9), reached from isola_a's door_puzzles.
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
        map(io, new Vector3(0, 0, 0), new Vector3(20, 10, 20));
        return prefab(io);
    }
}
