/*
 * Builds and scrolls a vertical list of shop rows. shop_item_descriptor is the serializable record
 * for one entry, and init turns an array of them into shop_item rows instantiated from prefab_item
 * under this canvas. Update follows a press-and-drag from the input component and turns it into a
 * clamped target_offset, which offset follows at once unless the list is locked. LateUpdate then
 * stacks the rows downward from offset, using each row's size, extension and own offset.
 */
using UnityEngine;

using UnityEngine.UI;

/// <summary>
/// Constructor defaults are background 1, coins_price 0 and an empty price string; consumable also
/// defaults to true.
/// </summary>
[System.Serializable]

public class shop_item_descriptor
{
	public string 	sku;
	public string 	title;
	public string	short_description;
	public string	long_description;
	public float	units;
	public int		icon;
	
	public int		sku_id;
	public float 	coins_price;
	public string 	price;
	public float	daily_price;
	public float	collectible_price;
	public ItemType	collectible_type;
	public int 		background;
	
	public bool		title_only;
	
	public int		done;
	public int		todo;
	
	public bool 	completion;
	public bool		skippable;
	public bool		buy_short;
	public bool		prize;


	public bool		discounted;
	public string	discount_amount;
	public System.TimeSpan discount_time;

	public bool		deployed;
	public bool		consumable	= true;
	public float	completion_percentage;
	public int		completion_done;
	public int		completion_tobedone;

	public bool		owned;

	public bool		bought;
	public bool		bought_update;
	public int skudisc_id;
	
	public shop_item_descriptor()
	{
		background	= 1;
		coins_price = 0.0f;
		price		= string.Empty;
	}
}

public class actor_shop : MonoBehaviour {
	public bool 		locked;
    public Transform    prefab_item;
    public Camera		camera;
    
    /// <summary>
    /// offset is the list's current top y, target_offset is where the drag moves it, and
    /// initial_offset is the upper scroll limit.
    /// </summary>
    public float 		offset;
    float				offset_dmp;
    float				target_offset;
    float				initial_offset;
    
    shop_item[]			items;
    RectTransform[]		items_rect;
    
    input				input_class;
    
    bool 				pressed;
    Vector2				drag_start;
    float				drag_time;
    float				drag_offset_start;
    
    /// <summary>
    /// Visible height used for the lower scroll limit: the height of the clip child minus 100, left
    /// unchanged when init finds no clip child.
    /// </summary>
    float 				clip_size;
    
    game_data			_gamedata;
	
	public shop_item[] get_items()
	{
		return items;
	}
    
	/* Creamos los elementos de la lista para las acciones */	
    public void init( shop_item_descriptor[] descriptors , Transform rcvr = null )
    {
    	// A null or empty array leaves any existing rows in place.
    	if( descriptors == null || descriptors.Length <= 0 )
		{
			return;
		}
		
    	// Re-initialising destroys the objects of the previous rows first.
    	if( items != null )
    	{
    		for( int i = 0; i < items.Length; i++ )
			{
				Destroy( items[ i ].gameObject );
			}
			items = null;
		}
    	
    	items_rect	= new RectTransform[ descriptors.Length ];
    	items 		= new shop_item[ descriptors.Length ];
    	
    	/* creacion e inicialización de los elementos de la lista */
    	for( int i = 0; i < items.Length; i++ )
		{
			items[ i ] = new shop_item();
		}
		
		
		for( int i = 0; i < items.Length; i++ )
		{
            Transform item_object = Instantiate( prefab_item , new Vector3( 0.0f , 0.0f , 0.0f ) , 
                    								new Quaternion( 0.0f , 0.0f , 0.0f , 1.0f ) ) as Transform;
			// Each row stays inactive while its canvas, camera, descriptor, receiver and id are
			// wired, and is activated only at the end of its iteration.
			item_object.gameObject.SetActive( false );
			
			item_object.transform.parent = transform;
			
			RectTransform item_transform = item_object.GetComponent< RectTransform >();
			
			/* Position */
			Vector2			pos			= item_transform.anchoredPosition;
			
			item_transform.transform.localScale = new Vector3( 1.0f , 1.0f , 1.0f );
			
			items[ i ] = ( item_object.gameObject.GetComponent< shop_item >() );
			
			item_object.gameObject.GetComponent< canvas_button >().canvas = gameObject.GetComponent< Canvas >();
			item_object.gameObject.GetComponent< canvas_button >().camera = camera;
			
			items_rect[ i ] = items[ i ].gameObject.GetComponent< RectTransform >();
			items[ i ].descriptor = descriptors[ i ];
			// Rows report to rcvr when one is given and to this list otherwise; _id is the row's
			// index in descriptors.
			items[ i ].receiver = ( rcvr != null ) ? rcvr : transform;
			items[ i ].init();
			items[ i ]._id = i;
			
			item_object.gameObject.SetActive( true );
		}
		
		Transform clip_trans = transform.FindChild( "clip" );
		if( clip_trans != null )
		{
			RectTransform clip_rect_trans = clip_trans.GetComponent< RectTransform >();

			clip_size = Mathf.Abs( clip_rect_trans.sizeDelta.y );
			clip_size -= 100.0f;
		}
		
		
    	/* Posicion incial de actor_shop para que se pinten las actions */
		if( !locked )
		{
			RectTransform shop_rect_trans = transform.GetComponent< RectTransform >();
			offset = target_offset = initial_offset = 0.0f;
		}
    }
    
    void Start () 
    {
		_gamedata = game_data.Instance();
		input_class = gameObject.GetComponent< input >();
    }
    
    void fold_all( int _exclude )
    {
    	// Folds every row except _exclude; an out-of-range _exclude folds them all.
    	for( int i = 0; i < items.Length; i++ )
    	{
    		if( i == _exclude ) continue;
    		items[ i ].fold();
    	}
    }
    
	/* Acciones para arrastrar la lista */
    void Update () 
	{
		/* ¿ has sido pulsado? */
		Vector2 click_pos = input_class.get_click_pos();
		// The first pressed frame captures the start point, resets the drag timer and stores the
		// offset; later frames measure from these values.
		if( input_class.get_click( 0 ) ) 
		{
			if( !pressed )
			{
				drag_start 	= click_pos;
				_gamedata.drag_time 	= 0.0f;
				drag_offset_start = offset;
				pressed = true;
			}
			else
			{
				/* Mantenido el click */
				if( !locked )
				{
					float scale_factor = gameObject.GetComponent< Canvas >().scaleFactor;

					// Screen movement is divided by the canvas scale factor to give canvas units.
					// Example: start offset 0, pointer moves 200 pixels up at scale 2, target 100.
					target_offset	= ( click_pos.y - drag_start.y ) / scale_factor + drag_offset_start;
					
					if( target_offset < initial_offset ) 
					{
						/* Limitación por arriba */
						target_offset = initial_offset;
					}
					float final_offset = 0.0f;
					for( int i = 0; items != null && i < items.Length; i++ )
					{
						final_offset += items[ i ].get_extension();
					}
					// The lower limit is the total row extension minus the clip height and
					// |initial_offset|. Example: extensions 600, clip 300, initial 0 give 300. It
					// is applied after the upper limit, so with rows totalling 200 the target ends
					// at -100.
					final_offset = final_offset - ( clip_size + Mathf.Abs( initial_offset ) );
					if( target_offset > final_offset )
					{
						/* Limitación por abajo */
						target_offset = final_offset;
					}
				}
			}
			// game_data.drag_time counts the seconds the press has been held; only a new press
			// resets it.
			_gamedata.drag_time	+= Time.deltaTime;
		}
		else
		{
			pressed = false;
		}
		
		if( !locked )
		{
			// offset jumps straight to target_offset, with no easing.
			offset = target_offset;
		}
    }
    
    /// <summary>
    /// Only logs the id.
    /// </summary>
    public void button_action( int _id )
    {
    	Debug.Log( "btn " + _id.ToString() );
    }

	void LateUpdate()
	{
		// Running top y for the next row: it starts at offset and drops by each row's extension
		// plus a 2-unit gap. Example: offset 0, extensions 100 and 150 put the rows at 0 and -102,
		// and the next one at -254.
		float ext_offset = offset;

		if( items != null && items_rect != null )
		{
			for( int i = 0; i < items.Length; i++ )
			{
				Vector2 pos = items_rect[ i ].anchoredPosition;
				
				pos.x = 0.0f;
				pos.y = ext_offset;
				
				/* compensacion de diferencia por estar centrados */
				pos.y += ( -items[ i ].get_size() / 2.0f ) * items[ i ].get_extend_time();
				
				/* ofset del node que se ha pulsado ( desplegado ) */
				pos.y -= items[ i ].get_offset();
				
				items_rect[ i ].anchoredPosition3D = new Vector3( pos.x , pos.y , 0.0f );


				ext_offset -= ( 2.0f );
				ext_offset -= items[ i ].get_extension();
			}
		}
		
	}

}
