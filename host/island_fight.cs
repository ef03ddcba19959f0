// isola_fight: the sword, enemies, turrets, damage, falls and zones (JOBS.md 8), reached from isola_a's door_fight.
// The player walks in from door_back to (0,0,-3.5), facing north: the sword lies at the feet; a
// lever to the south-west and a brush to the south-east; west a Slow zone, then a Fall zone; north-west
// a Hit zone; north a Camera zone, an Ice zone and the room's north edge (a long drop); north-east an
// enemy; east a turret. A death here respawns at door_respawn on the west wall. In the north-west
// corner stair_pit (the action button climbs it) and on the west wall door_pit lead to room_pit,
// which has no respawn door: a death there, off its edges, respawns at the door or stair it was
// entered by.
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
        r.respawn_door_stair = make_door("door_respawn", r.transform, new Vector3(-5.5f, 0, 4), 90).transform;

        item sword = add<item>(go("itm_sword", r.transform));
        sword.type = ItemType.Itm_Sword;
        sword.key = _keys.item_sword;
        sword.transform.position = new Vector3(0, 0, -3.5f);

        lever l = place<lever>(r, "lever", new Vector3(-0.9f, 0, -4.2f), 0, bank(ref parms.levers, fight_lever()));
        l.operates_on_key = _keys.extra_2;
        place<brush>(r, "brush", new Vector3(0.9f, 0, -4.2f), 0, bank(ref parms.brushes, fight_brush()));

        chasing_enemy e = place<chasing_enemy>(r, "enemy", new Vector3(3.5f, 0, 3), 0, bank(ref parms.enemies, fight_enemy()));
        e.lives = 2;
        e.contains = ItemType.CoinA;
        e.activate_key = _keys.extra_1;
        place<dungeon_object>(r, "turret", new Vector3(5, 1, -3.5f), 0, bank(ref parms.objects, fight_turret()));

        fight_zone("zone_slow", r, ZoneType.Slow, new Vector3(-3, 0, -3.5f), new Vector3(2, 1, 2));
        fight_zone("zone_fall", r, ZoneType.Fall, new Vector3(-5.2f, 0, -3.5f), new Vector3(1.2f, 1, 2));
        fight_zone("zone_hit", r, ZoneType.Hit, new Vector3(-3.5f, 0, 1), new Vector3(1.2f, 1, 1.2f));
        zone cam = fight_zone("zone_camera", r, ZoneType.Camera, new Vector3(0, 0, -1), new Vector3(3, 1, 2));
        cam.camera_settings.offset_distance = 2;
        cam.camera_settings.offset_height = 12;
        fight_zone("zone_ice", r, ZoneType.Ice, new Vector3(0, 0, 2), new Vector3(3, 1, 2)).weight = 0.9f;
        room pit = make_room("room_pit", io.transform, 30);
        int steps = bank(ref parms.stairs, stair_trigger());
        make_stair("stair_pit", r.transform, new Vector3(-3, 0, 5.5f), 180, steps);
        make_stair("stair_pit", pit.transform, new Vector3(30, 0, -5.5f), 0, steps);
        make_door("door_pit", r.transform, new Vector3(-5.5f, 0, -1), 90);
        make_door("door_pit", pit.transform, new Vector3(30, 0, 5.5f), 180);
        // the minimap's box lies under the floor, out of the way of bullets (a box around the rooms
        // would stop them where they start)
        map(io, new Vector3(15, -0.5f, 0), new Vector3(50, 1, 20));
        return prefab(io);
    }

    // A zone with no prefab: its own trigger, half a metre high so bullets fly over it.
    static zone fight_zone(string name, room r, ZoneType type, Vector3 position, Vector3 size)
    {
        GameObject g = go(name, r.transform);
        g.transform.position = position;
        zone z = add<zone>(g);
        z.type = type;
        z.prefab_idx = -1;
        BoxCollider b = g.AddComponent<BoxCollider>();
        b.isTrigger = true;
        b.center = new Vector3(0, 0.25f, 0);
        b.size = new Vector3(size.x, 0.5f, size.z);
        return z;
    }

    static Transform fight_lever()
    {
        GameObject g = go("lever");
        BoxCollider b = g.AddComponent<BoxCollider>();
        b.center = new Vector3(0, 0.5f, 0);
        b.size = new Vector3(0.3f, 1, 0.3f);
        return prefab(g);
    }

    static Transform fight_brush()
    {
        GameObject g = go("brush");
        add<brush_info>(g);
        return prefab(g);
    }

    // A chasing enemy: its controller, a trigger that tells it touches the player, its settings and
    // an Animator whose AttackExit holds the hit window (a spider's attack leaves AttackEnter at once).
    static Transform fight_enemy()
    {
        GameObject g = go("spider");
        CharacterController cc = g.AddComponent<CharacterController>();
        cc.center = new Vector3(0, 0.5f, 0);
        cc.radius = 0.4f;
        cc.height = 1;
        SphereCollider touch = g.AddComponent<SphereCollider>();
        touch.isTrigger = true;
        touch.center = new Vector3(0, 0.5f, 0);
        touch.radius = 0.9f;
        enemy_info info = add<enemy_info>(g);
        info.type = enemy_info.EnemyType.spider;
        info.life = 1;
        info.respawn_time = 2;
        info.killed_stay_time = 0.5f;
        info.walk_range = 2;
        info.chase_range = 3.5f;
        info.attack_distance = 1.4f;
        info.attack_rate = 0.1f;
        info.attack_angle_range = 90;
        info.follow_player = true;
        Animator a = g.AddComponent<Animator>();
        a.add_state("Idle", 1, true);
        a.add_state("Activate", 0.5f, false);
        a.add_state("AttackEnter", 0.2f, false);
        a.add_state("AttackExit", 0.6f, false, events(anim_cmd.Hit, 40, 70));
        a.add_state("Hit", 0.3f, false);
        a.add_state("Respawn", 0.5f, false);
        a.add_state("Die", 1, false);
        a.add_transition("AttackEnter", "AttackExit");
        foreach (string st in new[] { "Activate", "AttackExit", "Hit", "Respawn" })
            a.add_transition(st, "Idle");
        return prefab(g);
    }

    // An automatic_arc turret on a pillar, with its bullet.
    static Transform fight_turret()
    {
        GameObject b = go("bullet");
        bullet bl = add<bullet>(b);
        bl.speed = 5;
        bl.life = 1.2f;
        SphereCollider bs = b.AddComponent<SphereCollider>();
        bs.isTrigger = true;
        bs.radius = 0.15f;
        GameObject g = go("turret");
        BoxCollider pillar = g.AddComponent<BoxCollider>();
        pillar.center = new Vector3(0, -0.5f, 0);
        pillar.size = new Vector3(0.8f, 2, 0.8f);
        object_info info = add<object_info>(g);
        info.type = object_info.ObjectType.automatic_arc;
        info.activation_range = 3.5f;
        info.rotation_speed = 180;
        info.follow_damp = 0.1f;
        info.shoot_time = 1;
        info.hit_player = false;
        info.bullet_prefab = prefab(b);
        return prefab(g);
    }
}
