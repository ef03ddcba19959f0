/*
 * A location reference in which every index starts at -1, which stands for not assigned.
 */
using UnityEngine;

public class island_ref {
	
	public string name_id;
	public int nroom = -1;
	public int ndoor = -1;
	public int nstair = -1;
	public int nisland = -1;
}
