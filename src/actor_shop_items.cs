/*
 * Catalogue filled in the inspector: shop descriptors plus prefab arrays, of which actor indexes
 * weapons and shields.
 */
using UnityEngine;

public class actor_shop_items : MonoBehaviour 
{
	public shop_item_descriptor[]	store;
	public Transform[] 			characters;
	public Transform[] 			armours;
	public Transform[] 			shields;
	public Transform[] 			weapons;
	void Start () 
	{

	}
	
	void Update () 
	{
	
	}
}
