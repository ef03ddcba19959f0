/*
 * Plain data holder for a shop descriptor, a list of skin models and a naked model.
 */
using UnityEngine;

public class actor_character : MonoBehaviour {
	public shop_item_descriptor 	shop_item;
	public Transform[]				skins;
	public Transform				naked;
	
	void Start () 
	{

	}
	
	void Update () 
	{
	
	}
}
