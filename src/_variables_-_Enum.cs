/*
 * Declares enums for interaction hints, numbered links and jumps, islands, progress keys, groups
 * and path-following modes; several close with a max member one past the last value.
 */
using UnityEngine;




public enum _hint_type : int
{
	none	= 0x00,

    open    = 0x01,
    click   = 0x02,
    push    = 0x03,
    talk    = 0x04,
    grab    = 0x05,

    max
}

public enum _links : int 
{
	none=0,
	/// <summary>
	/// LINK_A through LINK_Z take values 1 to 26, so max is 27.
	/// </summary>
	LINK_A,
	LINK_B,
	LINK_C,
	LINK_D,
	LINK_E,
	LINK_F,
	LINK_G,
	LINK_H,
	LINK_I,
	LINK_J,
	LINK_K,
	LINK_L,
	LINK_M,
	LINK_N,
	LINK_O,
	LINK_P,
	LINK_Q,
	LINK_R,
	LINK_S,
	LINK_T,
	LINK_U,
	LINK_V,
	LINK_W,
	LINK_X,
	LINK_Y,
	LINK_Z,

	max

}

public enum _jumps : int 
{
	none=0,
	JUMP_A,
	JUMP_B,
	JUMP_C,
	JUMP_D,
	JUMP_E,
	JUMP_F,
	JUMP_G,
	JUMP_H,
	JUMP_I,
	JUMP_J,
	JUMP_K,
	JUMP_L,
	JUMP_M,
	JUMP_N,
	JUMP_O,
	JUMP_P,
	JUMP_Q,
	JUMP_R,
	JUMP_S,
	JUMP_T,
	JUMP_U,
	JUMP_V,
	/// <summary>
	/// JUMP_Z follows JUMP_V straight away, so JUMP_Z is 23 and JUMP_START 24.
	/// </summary>
	JUMP_Z,

	JUMP_START,

	max

}


public enum _islands : int 
{
	Isola_A = 0,
	Isola_B,
	Isola_C,
}

public enum _keys : int 
{
	none = 0,

    /// <summary>
    /// Keys fall in fixed ranges: rooms 1-10, dungeons 11-50, named flags 100-104, extras 150-169,
    /// bosses 180-188, items 200-206.
    /// </summary>
    room_1 = 1, room_2, room_3, room_4, room_5, room_6, room_7, room_8, room_9, room_10,

    dungeon_1 = 11, dungeon_2, dungeon_3, dungeon_4, dungeon_5, dungeon_6, dungeon_7, dungeon_8, dungeon_9, dungeon_10,
			dungeon_11, dungeon_12, dungeon_13, dungeon_14, dungeon_15, dungeon_16, dungeon_17, dungeon_18, dungeon_19, dungeon_20,
			dungeon_21, dungeon_22, dungeon_23, dungeon_24, dungeon_25, dungeon_26, dungeon_27, dungeon_28, dungeon_29, dungeon_30,
			dungeon_31, dungeon_32, dungeon_33, dungeon_34, dungeon_35, dungeon_36, dungeon_37, dungeon_38, dungeon_39, dungeon_40,

    plants_infestation = 100,
    plants_help,
    free_girl,
    disappear_girl,
    fornace,

    extra_1 = 150, extra_2, extra_3, extra_4, extra_5, extra_6, extra_7, extra_8, extra_9, extra_10,
		    extra_11, extra_12, extra_13, extra_14, extra_15, extra_16, extra_17, extra_18, extra_19, extra_20,

    boss_1 = 180, boss_2, boss_3, boss_4, boss_5, boss_6, boss_7, boss_8, boss_9,

    item_empty = 199,

    /// <summary>
    /// Item order here differs from ItemType, where bow precedes bombs and lantern precedes shovel,
    /// so mapping between them needs per-member matching rather than an offset.
    /// </summary>
    item_sword = 200, item_shield, item_bombs, item_bow, item_shovel, item_lantern, item_mandolino,
    
	end_game = 249,
    night,
    max
};



public enum _group : int 
{
	none = 0x00,

	Group_A,
	Group_B,
	Group_C,
	Group_D,
	Group_E,
}


public enum _path_mode : int
{
	/// <summary>
	/// test_path reads these: Once stops at the end, Loop wraps around, PingPong reverses
	/// direction.
	/// </summary>
	Once=0,
	Loop,
	PingPong,
}
