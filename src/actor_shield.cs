/*
 * Holds a shield's shop and behaviour data (magnet, never_loose, a duration defaulting to 5),
 * registers optional idle and shop clips on its legacy Animation, and plays clips by name.
 */
using UnityEngine;

public class actor_shield : MonoBehaviour 
{
	public shop_item_descriptor 	shop_item;
	public bool						has_magnet;
	public bool						never_loose;
	public AnimationClip 			idle_clip;
	public AnimationClip 			shop_clip;
	public float					duration_time	= 5.0f;

	Animation			anim;
	
	void Awake()
	{
	
		// Clips are added in Awake, so they exist before the Start methods of other objects run.
		Animation animation = GetComponent< Animation >();
		
		if( idle_clip != null )
		{
			animation.AddClip( idle_clip , "idle" );
		}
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
