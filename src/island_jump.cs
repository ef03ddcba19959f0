/*
 * Pairs one island_ref location with a _jumps value; the constructor creates the ref so it starts
 * non-null.
 */
using UnityEngine;

public class island_jump {

	public island_ref reference;
	public _jumps jump;
	
	public island_jump()
	{
		reference = new island_ref();
	}
}
