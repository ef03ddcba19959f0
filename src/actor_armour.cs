/*
 * Holds an armour piece's shop data and magnet flag, registers an optional shop clip under the
 * name "shop" on its legacy Animation, and plays clips by name.
 */
using UnityEngine;

public class actor_armour : MonoBehaviour 
{
	public shop_item_descriptor 	shop_item;
	public AnimationClip 			shop_clip;
	public bool 					has_magnet;
	
	void Start ()
	{
		Animation animation = GetComponent< Animation >();
		if( shop_clip != null )
		{
			animation.AddClip( shop_clip , "shop" );
		}
	}

	public void play_anim( string name )
	{
		Animation animation = GetComponent< Animation >();
		
		animation.Play( name );
	}

	void Update () 
	{

	}
}
