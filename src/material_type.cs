/*
 * Lists surface material kinds, valued from unknown at 0 to stone at 8.
 */
using UnityEngine;

public enum material_type 
{
	unknown,
	peat,
	grass,
	water,
	wood,
	metal,
	sand,
	ice,//7,

	stone,
}
