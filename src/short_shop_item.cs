/*
 * Runs a compact shop row that grows from 60 to 240 units when unfolded and shows a panel of three
 * buy buttons at full height. fold and unfold call init themselves if it has not run yet, so they
 * can be called before Start. Each toggle notifies receiver and refreshes the alert dot on the
 * icon.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Xml.Serialization;

public class short_shop_item : MonoBehaviour
{
	public bool alert;
	public int _id;
	
	public Sprite[] backs;
	public Sprite[] icons;

	private Text title;

	private Transform buttons;
	private Transform[] buy;
	private Transform icn;
	private Transform[] coins_price;
	private Vector2 pos;
	private float extend_time = 0;

	/// <summary>
	/// Starts false; the fold() at the end of init hides the buttons panel.
	/// </summary>
	private bool unfolded = false;

	private float item_size = 60;
	private float item_large_size = 240;

	private game_data _gamedata;


	public Transform receiver;

	private bool initialized = false;

	public float get_size()
	{
		return item_size;
	}

	public bool get_unfolded()
	{
		return unfolded;
	}

	public float get_extend_time()
	{
		return extend_time;
	}

	public float get_extension()
	{
		// The height Update gives the row: from the base size up to item_large_size.
		return item_size + extend_time * ( item_large_size - item_size );
	}

	/// <summary>
	/// Finds the three buy buttons and their coin prices under the "buttons" child, indexed a, b, c
	/// as 0, 1, 2.
	/// </summary>
	public void init()
	{
		_gamedata = game_data.Instance();

		title = transform.FindChild( "title" ).gameObject.GetComponent<Text>(); 

		buy = new Transform[ 3 ];
		coins_price = new Transform[ 3 ];

		//btns 
		buttons = transform.FindChild( "buttons" );
		buy[ 0 ] = buttons.transform.FindChild( "buy_short_a" );
		buy[ 1 ] = buttons.transform.FindChild( "buy_short_b" );
		buy[ 2 ] = buttons.transform.FindChild( "buy_short_c" );
		//left icon
		icn = transform.FindChild( "icon" );

		//buy button
		coins_price[ 0 ] = buttons.transform.FindChild( "coins_price_a" ); //coins
		coins_price[ 1 ] = buttons.transform.FindChild( "coins_price_b" ); //coins
		coins_price[ 2 ] = buttons.transform.FindChild( "coins_price_c" ); //coins

		initialized = true;

		fold();
	}

	void Start()
	{
		// The resting position saved here is the reference Update offsets from every frame.
		RectTransform rtt = GetComponent<RectTransform>(); 
		pos = rtt.anchoredPosition;
		init();
	}

	public void alert_off()
	{
		alert = false;
		icn.transform.FindChild( "dot" ).gameObject.SetActive( false );
	}

	public void fold()
	{
		if( !initialized )
			init();
		
		if( buttons != null )
			buttons.gameObject.SetActive( false );

		unfolded = false;

		// The message is sent only while receiver is active.
		if( receiver != null && receiver.gameObject.activeSelf )
			receiver.SendMessage( "mini_folded" );

		if( alert == true )
		{
			icn.transform.FindChild( "dot" ).gameObject.SetActive( true );
		}
		else
		{
			icn.transform.FindChild( "dot" ).gameObject.SetActive( false );
		}
	}

	public void unfold()
	{
		if( !initialized )
			init();
		
		unfolded = true;

		if( receiver != null && receiver.gameObject.activeSelf )
			receiver.SendMessage( "mini_unfolded" );

		if( alert == true )
		{
			icn.transform.FindChild( "dot" ).gameObject.SetActive( true );
		}
		else
		{
			icn.transform.FindChild( "dot" ).gameObject.SetActive( false );
		}
	}
		
	void Update()
	{
		if( unfolded )
		{
			if( extend_time < 1 )
			{
				// Opens at a rate of 8 per second (about 0.125 s) but closes at 4 (about 0.25 s).
				extend_time += Time.deltaTime * 8;
				
				if( extend_time >= 1 )
				{
					// Kept at 1: the height stops at item_large_size, and a refold drops below 1 at once.
					extend_time = 1;
					buttons.gameObject.SetActive( true );
				}
			}
		}
		else if( extend_time > 0 ) 
		{
			extend_time -= Time.deltaTime * 4;

			if( extend_time <= 0 )
			{
				extend_time = 0;
			}
		}

		//Update item extension
		RectTransform rtt = GetComponent<RectTransform>(); 
		Vector2 _tmpSize = rtt.sizeDelta; 
		
		_tmpSize.y = item_size + extend_time * ( item_large_size - item_size );
		// Example: extend_time 0.5 gives a height of 60 + 0.5 * 180 = 150, with y set to pos.y -
		// 75.
		rtt.anchoredPosition = new Vector2( pos.x, pos.y - _tmpSize.y / 2 );
		rtt.sizeDelta = _tmpSize;
		////////////////////////////
	}

	/// <summary>
	/// Codes 200 to 202 all send button_buy_charge with fn[1] as the argument; 0 toggles the row.
	/// </summary>
	public void button_click( int[] fn )
	{
		switch( fn[0] )
		{
		case 200:
		case 201:
		case 202:
		{
			receiver.gameObject.BroadcastMessage( "button_buy_charge", fn[1] );
		}
		break;
		
		case 0:
			if( unfolded ) 
				fold();
			else		
				unfold();
			break;
		}
	}
}
