/*
 * Links two locations: references always starts with two fresh island_ref entries, one for each
 * end.
 */
using UnityEngine;

public class island_link {

	public island_ref[] references;
	public _links link;
	
	public island_link()
	{
		references = new island_ref[2];
		references[0] = new island_ref();
		references[1] = new island_ref();
	}
}
