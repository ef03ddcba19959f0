/*
 * Attaches equipment models to named mount transforms inside a character's hierarchy. Start
 * resolves the game, the game_data singleton and the parameters, finds the mounts through
 * search_dummies, then wears a weapon and a shield depending on the dress flag and the saved wear
 * flags. The setters for weapon index, dress and initial animation therefore only affect Start if
 * they are called before it runs. Each wear call destroys the previous instance before it spawns a
 * new one under its mount. When the parent is a player, the call records the instance there and
 * sets the matching wear flag in game_data.
 */
using UnityEngine;

public class actor : MonoBehaviour {
	public Transform 	prefab_lamp;
	public Transform 	prefab_shovel;
	public int 			id;

	bool				shop;
	bool				dress;

	/// <summary>
	/// Live instances spawned by this component; each is destroyed before its replacement is made.
	/// </summary>
	Transform 			sword;
	Transform 			sword_rest;
	Transform 		 	shield;

	/// <summary>
	/// Mount transforms found by name in search_dummies; each stays null when the hierarchy has no
	/// matching name.
	/// </summary>
	Transform 			sword_dummy;
	Transform 			shield_dummy;
	Transform 			sword_rest_dummy;

	game			 	_game;
	game_data		 	_gamedata;
	public parameters	parms;

	int					current_shield;
	int 				current_weapon;

	bool				_book_wear_weapon;
	bool				_book_wear_shield;

	string init_anim = string.Empty;
	
	public void play_anim( string _s )
	{
		// Uses the Animator component, while the other actor_ scripts play clips on a legacy
		// Animation.
		var animator = GetComponent<Animator>();
		animator.Play( _s );
	}

	public void set_init_anim( string _s )
	{
		init_anim = _s;
	}
	
	public void set_shield( int sh )
	{
		current_shield = sh;
	}
	
	/// <summary>
	/// A negative index makes wear_weapon remove both sword instances without spawning new ones;
	/// any other value indexes actor_shop_items.weapons.
	/// </summary>
	public void set_weapon( int wp )
	{
		current_weapon = wp;
	}

	public void set_shop( bool _d )
	{
		shop 	= _d;
	}
	
	public void set_dress( bool _d )
	{
		dress 	= _d;
	}

	void Start () 
	{
	    GameObject _GAME = GameObject.Find( "game" );
	    if( _GAME != null )
	    {
		    _game = _GAME.GetComponent< game >();
	    }
		
		_gamedata = game_data.Instance();
		
		if( _game != null )
		{
			// parms stays null when no object named game exists, and wear_weapon reads the weapon
			// prefabs through it.
			parms = _game.get_parms();
		}
		search_dummies();
		Transform[] trans = gameObject.GetComponentsInChildren<Transform>();

		// Dressing always re-wears the weapon and ignores game_data.wear_weapon; otherwise the
		// saved flags decide which items come back.
		if( dress )
		{
			// The lantern keeps whatever is on the shield mount; any other current item clears it
			// first.
			if( _gamedata.plr_data.current_item != (int)ItemType.Itm_Lantern )
			{
				wear_nothing();
			}
			wear_weapon();
		}
		else 
		{
			if( _gamedata.wear_shield )
			{
				wear_shield();
			}

			if( _gamedata.wear_weapon )
			{
				wear_weapon();
			}
		}


		if( init_anim.Length > 0 )
		{
			var animator = GetComponent<Animator>();
			animator.Play( init_anim );
		}

    }
    
    /// <summary>
    /// Booking defers the wear to the next Update, which clears the flag after one call, so booking
    /// twice in a frame still wears once.
    /// </summary>
    public void book_wear_weapon()
    {
    	_book_wear_weapon = true;
    }
    
    public void book_wear_shield()
    {
    	_book_wear_shield = true;
    }
    
    public void search_dummies() 
    {
		// GetComponentsInChildren includes this object and walks depth-first, so the first
		// matching name in that order wins; names match only in all-lowercase or all-uppercase
		// form, and the mount's own mesh is hidden.
		Transform[] trans = gameObject.GetComponentsInChildren<Transform>();
		sword_dummy = null;
		foreach( Transform t in trans )
		{
			if( t.name.Equals( "sword" ) || t.name.Equals( "SWORD" )  )
			{
				sword_dummy = t;
				sword_dummy.gameObject.GetComponent<MeshRenderer>().enabled = false;
				break;
			}
		}

		sword_rest_dummy = null;
		foreach( Transform t in trans )
		{
			if( t.name.Equals( "weapon_sword" ) || t.name.Equals( "WEAPON_SWORD" )  )
			{
				sword_rest_dummy = t;
				sword_rest_dummy.gameObject.GetComponent<MeshRenderer>().enabled = false;
				break;
			}
		}

		shield_dummy = null;
		foreach( Transform t in trans )
		{
			if( t.name.Equals( "shield" ) || t.name.Equals( "SHIELD" ) )
			{
				shield_dummy = t;
				shield_dummy.gameObject.GetComponent<MeshRenderer>().enabled = false;
				break;
			}
		}
    }

    public void wear_nothing()
    {
    	wear_prefab( null );
    }

    public void wear_lamp()
    {
        wear_prefab( prefab_lamp );
    }

    public void wear_prefab( Transform prfb )
    {
    	// Mounts are searched again on every call, so the shield mount reflects the current
    	// hierarchy.
    	search_dummies();
    	
    	player plr = null;
		
		if( transform.parent != null )
		{
			plr = transform.parent.gameObject.GetComponent< player >();
		}
		
		// The old shield is removed even when prfb is null, which is how wear_nothing clears the
		// mount; with no shield mount nothing new is spawned.
		if( shield != null )
		{
			Destroy( shield.gameObject );
		}
		shield = null;
		
		if( prfb == null )
		{
			return;
		}
    	
    	Debug.Log( "wearing " + prfb.gameObject.name );
        if( shield_dummy != null )
        {
            shield = Instantiate( prfb , shield_dummy.transform.position 
                        , Quaternion.Euler( 0.0f , 0.0f , 0.0f ) ) as Transform;
            shield.parent = shield_dummy.transform;
            shield.transform.localPosition  = new Vector3( 0.0f , 0.0f , 0.0f );
            // Local rotation copies the prefab asset's own rotation, so each item's authored tilt
            // carries over onto the mount.
            shield.transform.localRotation  = prfb.rotation;
            shield.transform.localScale     = new Vector3( 1.0f , 1.0f , 1.0f );
            
			// The shield is recorded and marked worn in game_data only when the parent is a
			// player; otherwise the flag is left as it was.
			if( plr != null && _gamedata != null )
			{
				plr.attached_shield = shield;

				_gamedata.wear_shield = true;
			}

        }
    }

    public void wear_shovel()
    {
        wear_prefab( prefab_shovel );
    }

    /// <summary>
    /// Always wears the first entry of actor_shop_items.shields, reached through game_data's game
    /// reference rather than parms.
    /// </summary>
    public void wear_shield()
    {
		if( _gamedata != null )
		{
			wear_prefab( _gamedata._game.get_parms().gameObject.GetComponent< actor_shop_items>().shields[0] );
		}
    }

    public void wear_weapon()
    {
    	player plr 		= null;
    	ar_jack ar_plr 	= null;
		
		/* Unarmed ? Get the sword off */
    	if( sword != null )
		{
			Destroy( sword.gameObject );
		}
    	sword = null;
		
		if( transform.parent != null )
		{
			plr = transform.parent.gameObject.GetComponent< player >();
		}
		
		/* Drawn sword */ 
        if( current_weapon >= 0 && sword_dummy != null )
        {
            // The drawn and holstered copies come from the same weapons entry; both get their
            // actor_weapon disabled and every collider in their hierarchy switched off.
            sword = Instantiate( parms.gameObject.GetComponent< actor_shop_items>().weapons[ current_weapon ]
                                , sword_dummy.transform.position 
                                , Quaternion.Euler( 0.0f , 0.0f , 0.0f ) ) as Transform;
            sword.parent = sword_dummy.transform;
            sword.transform.localPosition  	= new Vector3( 0.0f , 0.0f , 0.0f );
            sword.transform.localRotation  	= Quaternion.Euler( 0.0f , 0.0f , 0.0f );
            sword.gameObject.GetComponent<actor_weapon>().enabled 	= false;
            sword.transform.localScale     	= new Vector3( 1.0f , 1.0f , 1.0f );
            
			/* disable collision */
			sword.gameObject.GetComponent<actor_weapon>().disable_collision( sword );
			
			// A player on the parent and an ar_jack on this object both receive the drawn sword,
			// but only when a parent exists.
			if( transform.parent != null )
			{
				
				if( plr != null )
				{
					plr.attached_sword = sword;

					_gamedata.wear_weapon = true;
				}

				ar_plr = gameObject.GetComponent< ar_jack >();
				if( ar_plr != null )
				{
					ar_plr.attached_sword = sword;

					_gamedata.wear_weapon = true;
				}

			}
        }
		
		
		
		/* holstered sword */

    	/* Unarmed ? Get the resting sword off */
    	if( sword_rest != null )
		{
			Destroy( sword_rest.gameObject );
		}
    	sword_rest = null;

		// The holstered copy goes on the weapon_sword mount and is recorded only when the parent
		// is a player.
		if( current_weapon >= 0 && sword_rest_dummy != null )
        {
            sword_rest = Instantiate( parms.gameObject.GetComponent< actor_shop_items>().weapons[ current_weapon ]
                                , sword_rest_dummy.transform.position 
                                , Quaternion.Euler( 0.0f , 0.0f , 0.0f ) ) as Transform;
            sword_rest.parent = sword_rest_dummy.transform;
            sword_rest.transform.localPosition  	= new Vector3( 0.0f , 0.0f , 0.0f );
            sword_rest.transform.localRotation  	= Quaternion.Euler( 0.0f , 0.0f , 0.0f );
            sword_rest.gameObject.GetComponent<actor_weapon>().enabled 	= false;
            sword_rest.transform.localScale     	= new Vector3( 1.0f , 1.0f , 1.0f );
            
			/* disable collision */
			sword_rest.gameObject.GetComponent<actor_weapon>().disable_collision( sword_rest );

			if( transform.parent != null )
			{
				if( plr != null )
				{
					plr.attached_sword_rest = sword_rest;

					_gamedata.wear_weapon = true;
				}
			}
        }
    }
    
    /// <summary>
    /// Like wear_nothing, but it doesn't search the mounts again.
    /// </summary>
    public void no_shield()
    {
    	if( shield != null )
		{
			Destroy( shield.gameObject );
		}
    	shield = null;
    }

    void Update () 
	{
	    if( _book_wear_weapon )
	    {
	    	Debug.Log("wearing booked weapon");
	    	wear_weapon();
	    	_book_wear_weapon = false;
	    }
	    
	    if( _book_wear_shield )
	    {
	    	wear_shield();
	    	_book_wear_shield = false;
	    }
    }
}
