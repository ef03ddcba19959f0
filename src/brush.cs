/*
 * A destructible object built on super_class. initialize spawns the instance and reads its
 * brush_info. destroy releases the contained item, deactivates this object, and spawns the destroy
 * effect and sound. _references_key reports whether the contained item unlocks a given key.
 */
using System;
using UnityEngine;

public class brush : super_class
{
    // external
    private brush_info br_info;

    // ovveride functions

    public override bool _references_key(_keys k)
    {
        // _gamedata is refreshed from the singleton on each call, then contains is looked up as an
        // item index.
        _gamedata = game_data.Instance();

        item i = _gamedata._game.get_item((int)contains);
        if (i != null && i.key == k)
            return true;
        return false;
    }

    public override void initialize(bool soft = false)
    {
        if (initialized == false)
        {
            initialized = true;

            instantiate();

            br_info = _instance.gameObject.GetComponent<brush_info>();
        }

        post_initialize(soft);
    }

    // public functions

    public void destroy()
    {
        // An explicit contains overrides the prefab default. Random spawns on every destroy, and
        // None spawns nothing.
        ItemType c = br_info.default_contains;
        if (contains != ItemType.None)
            c = contains;

        // Both branches make the same call, so any value other than None releases a collectible,
        // and named items also drop on every destroy because no done flag is checked.
        if (c != ItemType.Random && c != ItemType.None)
        {
            _gamedata._explorer.release_collectible(c, _instance.position, null, true);
        }
        else if (c == ItemType.Random)
        {
            _gamedata._explorer.release_collectible(c, _instance.position, null, true);
        }
        // The object is deactivated before the effect spawns; its transform still gives the
        // position the effect uses.
        gameObject.SetActive(false);

        {
            // spawn destroy efx
            if (br_info != null && br_info.prefab_destroy_efx != null)
            {
                // The effect is created at the world origin, then moved to this object's position
                // with the prefab's own rotation.
                Transform efx = Instantiate(br_info.prefab_destroy_efx, new Vector3(0.0f, 0.0f, 0.0f), Quaternion.Euler(0.0f, 0.0f, 0.0f)) as Transform;
                efx.transform.position = transform.position;
                efx.transform.rotation = br_info.prefab_destroy_efx.transform.rotation;
                _gamedata._game.play_sound(br_info.destroy_snd);
            }
        }
    }

    // base functions

    private void Update()
    {
    }
}
