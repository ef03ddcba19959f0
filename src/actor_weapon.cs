/*
 * Holds one weapon's tuning and shop data, registers its optional clips on the legacy Animation
 * under the names idle, thrown and shop, and plays them by name. Awake also measures how far the
 * weapon sits above the nearest surface below it. actor calls disable_collision to switch off the
 * colliders on copies attached to a character.
 */
using UnityEngine;

public class actor_weapon : MonoBehaviour 
{
	public shop_item_descriptor 	shop_item;
	public float					speed	= 1.0f;
	public int						damage	= 1;
	public AnimationClip 			idle_clip;
	public AnimationClip 			shop_clip;
	public AnimationClip			thrown_clip;
	public Transform				prefab_hit;
	game		_game;
	public bool 					has_magnet;
	public bool						never_loose;
	
	
	float		game_speed;
	bool		thrown;
	
	game_data		_gamedata;

	bool			collided;

	float			ground_distance;

	float			angle;
	
	void Awake()
	{
		_gamedata	= game_data.Instance();
		Animation animation = GetComponent< Animation >();
		
		if( idle_clip != null )
		{
			animation.AddClip( idle_clip , "idle" );
		}
		
		if( thrown_clip != null )
		{
			animation.AddClip( thrown_clip , "thrown" );
		}
		
		if( shop_clip != null )
		{
			animation.AddClip( shop_clip , "shop" );
		}
		

	    GameObject _GAME = GameObject.Find( "game" );
    	if( _GAME )
	    {
	    	_game = _GAME.GetComponent< game >();
	    }
	    
	    // Casts 50 units straight down, skips its own collider and keeps the smallest vertical gap
	    // under 1.0; with no closer hit, ground_distance stays 1.0. Example: hits 0.3 and 0.8
	    // below give 0.3.
	    Ray ray = new Ray( transform.position , new Vector3( 0.0f , -1.0f , 0.0f ) );
	    RaycastHit[] hits = Physics.RaycastAll( ray , 50.0f );
	    
	    bool hit	= false;
	    float min_dy	= 1.0f;
	    float ys	= 0.0f;
	    for( int i = 0; i < hits.Length; i++ )
	    {
			RaycastHit hit_info = hits[ i ];
			
			if( hit_info.collider.transform == transform ) continue;
			
			if(  Mathf.Abs( hit_info.point.y - transform.position.y ) < min_dy ) 
			{
	    		min_dy = Mathf.Abs( hit_info.point.y - transform.position.y );
	    		ys = hit_info.point.y;
			}
		}

		ground_distance 	= min_dy;	    
	}
	
    public void disable_collision( Transform t )
    {
		// Recurses through every child, so colliders anywhere in the hierarchy are disabled while
		// staying attached.
		Collider[] cols = t.gameObject.GetComponents< Collider >();
		foreach( Collider c in cols )
		{
			c.enabled = false;
		}

		for( int i = 0; i < t.childCount; i++ )
		{
			disable_collision( t.GetChild( i ) );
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
	
	void OnCollisionEnter( Collision col )
	{
	
	}
	
}
