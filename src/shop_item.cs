/*
 * Runs one expandable row of a shop list from a shop_item_descriptor. init finds the row's child
 * objects by name, hides them, and then shows the short buttons, prices, halo and icon that fit
 * the descriptor and whether the item is already bought. Update animates extend_time toward 1 when
 * unfolded and toward 0 when folded, and sizes the row from it. Clicks are queued through
 * add_button_clicked, and LateUpdate sends one of them per frame to button_click, which broadcasts
 * to receiver. init must run before Update or LateUpdate; Start calls it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Xml.Serialization;

public class shop_item : MonoBehaviour
{
	/// <summary>
	/// Sent with the button_set and fold_all messages.
	/// </summary>
	public int _id;

	/// <summary>
	/// -1 takes the icon from descriptor.icon; any other value indexes icons directly.
	/// </summary>
	public int override_icon = -1;
	public Sprite[] icons;
	/// <summary>
	/// Indexed by descriptor.background - 1, so background 1 uses backs[0]; background 0 hides the
	/// row's Image instead.
	/// </summary>
	public Sprite[] backs;
	public shop_item_descriptor descriptor;

	private int action_id;
	private Text title_big;
	private Text title;
	private Text short_desc;
	private Text long_desc;

	private Transform completion_panel;

	/// <summary>
	/// Starts true so that the fold() at the end of init gets past its check, hides the
	/// expanded-only parts and leaves this false.
	/// </summary>
	private bool unfolded = true;

	/// <summary>
	/// Indices into pressed_buttons sorted by priority, with -1 for an empty slot; LateUpdate
	/// refills it and then clears it every frame.
	/// </summary>
	private int[] btns;

	private Transform discount;
	private Transform buy;
	private Transform buy_short;
	private Transform get;
	private Transform get_short;
	private Transform skip;
	private Transform skip_short;
	private Transform set_short;
	private Transform icn;
	private Transform halo_icn;
	private Transform halo_title;
	private Transform price;
	private Transform coins_price;
	private Transform coll_price;
	private Transform daily_price;
	private Vector2 pos;
	/// <summary>
	/// 0 when folded and 1 when fully open; Update scales the extra height by it.
	/// </summary>
	private float extend_time = 0;

	private float item_size = 100;

	private bool _button_over;

	private game_data _gamedata;
	private game _game;

	public Transform receiver;

	/// <summary>
	/// Buttons reported during the current frame, up to four slots; LateUpdate empties it.
	/// </summary>
	private canvas_button[] pressed_buttons;
	private int num_pressed_buttons;

	private RectTransform _rtt;

	/// <summary>
	/// Only queues the button; nothing runs until LateUpdate picks one.
	/// </summary>
	public void add_button_clicked( canvas_button _btn )
	{
		pressed_buttons[num_pressed_buttons++] = _btn;
	}

	public void set_size( float s )
	{
		item_size = s;
	}

	public float get_size()
	{
		return item_size;
	}

	public bool get_unfolded()
	{
		return unfolded;
	}

	/// <summary>
	/// Consumable items keep their buy controls so they can be bought again; other items switch to
	/// the halo and lose their price and buy buttons.
	/// </summary>
	public void bought()
	{
		if( descriptor != null && descriptor.consumable )
			return;

		halo_icn.gameObject.SetActive( true );
		price.gameObject.SetActive( false );
		buy.gameObject.SetActive( false );
		buy_short.gameObject.SetActive( false );
		set_short.gameObject.SetActive( false );
	}

	public void get_off()
	{
		get.gameObject.SetActive( false );
		get_short.gameObject.SetActive( false );
		coins_price.gameObject.SetActive( false );
		coll_price.gameObject.SetActive( false );
		daily_price.gameObject.SetActive( false );
	}

	/// <summary>
	/// Marks the task complete and redraws the bar, so the text reads, for example, 5 / 5.
	/// </summary>
	public void skip_off()
	{
		skip.gameObject.SetActive( false );
		skip_short.gameObject.SetActive( false );
		coins_price.gameObject.SetActive( false );
		coll_price.gameObject.SetActive( false );
		daily_price.gameObject.SetActive( false );

		descriptor.completion_percentage = 1;
		descriptor.completion_done = descriptor.completion_tobedone;
		update_completion();
	}

	public float get_extend_time()
	{
		return extend_time;
	}

	/// <summary>
	/// The extra height given to the discount banner.
	/// </summary>
	public float get_offset()
	{
		return descriptor.discounted ? 50 : 0;
	}

	/// <summary>
	/// Example: item_size 100, discounted, extend_time 0.5 gives 100 + 50 + 50 = 200.
	/// </summary>
	public float get_extension()
	{
		return item_size + (descriptor.discounted ? 50 : 0) + extend_time * item_size;
	}

	/// <summary>
	/// Does nothing when descriptor.completion is false. Otherwise the bar is scaled to p and moved
	/// to width/2 * p; width 200 and p 0.25 give scale 0.25 at x = 100 - 100 * 0.75 = 25.
	/// </summary>
	public void update_completion()
	{
		if( descriptor.completion )
		{
			short_desc.gameObject.SetActive( false );
			completion_panel.gameObject.SetActive( true );

			float p = descriptor.completion_percentage;
			RectTransform bar_rtt = completion_panel.transform.FindChild( "timer" ).gameObject.GetComponent<RectTransform>();

			bar_rtt.localScale = new Vector3( p, 1.0f, 1.0f);
			bar_rtt.anchoredPosition3D = new Vector3( bar_rtt.sizeDelta.x / 2.0f - (bar_rtt.sizeDelta.x / 2.0f) * (1.0f - p), 0, 0);

			completion_panel.transform.FindChild( "txt" ).gameObject.GetComponent<Text>().text = descriptor.completion_done.ToString() + " / " + descriptor.completion_tobedone.ToString();

		}

	}

	public void mini_folded()
	{
	}

	public void mini_unfolded()
	{
	}

	public void init()
	{
		
		btns = new int[ 5 ];
		for( int i = 0; i < 5; i++ )
		{
			btns[ i ] = -1;
		}

		_gamedata = game_data.Instance();
		_rtt = GetComponent<RectTransform>();

		// _game stays null when no object named "game" exists.
		GameObject g = GameObject.Find( "game" );
		if( g )
		{
			_game = g.GetComponent<game>();
		}

		// Four slots, so at most four clicks can be queued between LateUpdate calls.
		pressed_buttons = new canvas_button[ 4 ];
		num_pressed_buttons = 0;
		pos = _rtt.anchoredPosition;

		discount = transform.FindChild( "discount" );
		discount.gameObject.SetActive( false );
		if( descriptor.discounted )
		{
			discount.transform.FindChild( "txt" ).gameObject.GetComponent<Text>().text = descriptor.discount_amount;
			discount.transform.FindChild( "timer" ).transform.FindChild( "txt" ).gameObject.GetComponent<Text>().text = "00:00:00";

			// Shown here for as long as the descriptor stays discounted; Update hides it after that.
			if( !discount.gameObject.activeSelf )
				discount.gameObject.SetActive( true );
		}

		title = transform.FindChild( "title" ).gameObject.GetComponent<Text>();
		title_big = transform.FindChild( "title_big" ).gameObject.GetComponent<Text>();
		short_desc = transform.FindChild( "short_description" ).gameObject.GetComponent<Text>();
		long_desc = transform.FindChild( "long_description" ).gameObject.GetComponent<Text>();

		completion_panel = transform.FindChild( "completion" );

		//btns 
		buy = transform.FindChild( "buy" );
		buy_short = transform.FindChild( "buy_short" );
		get = transform.FindChild( "get" );
		get_short = transform.FindChild( "get_short" );
		set_short = transform.FindChild( "set_short" );
		skip = transform.FindChild( "skip" );
		skip_short = transform.FindChild( "skip_short" );
		//left icon
		icn = transform.FindChild( "icon" );
		//halo
		halo_icn = transform.FindChild( "halo_icn" );
		halo_title = transform.FindChild( "halo_title" );
		//buy button
		price = transform.FindChild( "price" );//coins
		coins_price = transform.FindChild( "coins_price" );//coins
		coll_price = transform.FindChild( "coll_price" );//collectibles
		daily_price = transform.FindChild( "daily_price" );//daily
		
		completion_panel.gameObject.SetActive( false );
		buy.gameObject.SetActive( false );
		buy_short.gameObject.SetActive( false );
		set_short.gameObject.SetActive( false );
		get.gameObject.SetActive( false );
		get_short.gameObject.SetActive( false );
		skip.gameObject.SetActive( false );
		skip_short.gameObject.SetActive( false );
		halo_icn.gameObject.SetActive( false );
		halo_title.gameObject.SetActive( false );
		coll_price.gameObject.SetActive( false );
		daily_price.gameObject.SetActive( false );
		transform.FindChild( "armour_info" ).gameObject.SetActive( false );
		transform.FindChild( "weapon_info" ).gameObject.SetActive( false );
		transform.FindChild( "shield_info" ).gameObject.SetActive( false );
		transform.FindChild( "owl_info" ).gameObject.SetActive( false );
		transform.FindChild( "char_info" ).gameObject.SetActive( false );

		get.gameObject.GetComponent<canvas_button>().camera = gameObject.GetComponent<canvas_button>().camera;
		get_short.gameObject.GetComponent<canvas_button>().camera = gameObject.GetComponent<canvas_button>().camera;

		//BUY_BUTTONS
		buy.gameObject.GetComponent<canvas_button>().camera = gameObject.GetComponent<canvas_button>().camera;
		buy_short.gameObject.GetComponent<canvas_button>().camera = gameObject.GetComponent<canvas_button>().camera;
		//SKIP_BUTTONS///
		skip.gameObject.GetComponent<canvas_button>().camera = gameObject.GetComponent<canvas_button>().camera;
		skip_short.gameObject.GetComponent<canvas_button>().camera = gameObject.GetComponent<canvas_button>().camera;
		/////////////////

		bool bought = _gamedata.plr_data.check_bought( descriptor.sku_id );

		if( descriptor != null )
		{
			// Items with a non-empty sku but no positive sku_id use the descriptor's own bought
			// flag instead of the player record.
			if( descriptor.sku != null && descriptor.sku.Length > 0 && descriptor.sku_id <= 0 )
			{
				bought = descriptor.bought;
			}

			// Picks at most one short button. A skippable item gets skip while unfinished. A
			// buy_short item gets set when bought and buy when not. Otherwise a finished,
			// undeployed prize gets get.
			if( descriptor.coins_price > 0 || bought )
			{
				if( descriptor.skippable )
				{
					if( descriptor.completion_percentage < 1 )
					{
						skip_short.gameObject.SetActive( true );
					}
				}
				else if( descriptor.buy_short )
				{
					if( bought )
					{
						set_short.gameObject.SetActive( true );
						buy_short.gameObject.SetActive( false );
					}
					else
					{
						set_short.gameObject.SetActive( false );
						buy_short.gameObject.SetActive( true );
					}
				}
				else if( descriptor.prize && !descriptor.deployed && descriptor.completion_percentage >= 1 )
				{
					get_short.gameObject.SetActive( true );
				}
			}

			////////
			title.text = descriptor.title;
			title_big.text = descriptor.title;
			short_desc.text = descriptor.short_description;
			long_desc.text = descriptor.long_description;

			if( !descriptor.title_only )
			{
				// Rows with no long description, or with an sku, have nothing to unfold to, so
				// buy_short is shown for unbought items with no collectible or daily price.
				if( long_desc.text == null || long_desc.text.Length <= 0 || ( descriptor.sku != null && descriptor.sku.Length > 0 ) )
				{
					if( !descriptor.prize && !bought && descriptor.collectible_price <= 0 && descriptor.daily_price <= 0 )
						buy_short.gameObject.SetActive( true );
				}
			}

			update_completion();
			price.gameObject.GetComponent<Text>().text = descriptor.price.ToString();

			if( !descriptor.deployed )
				coins_price.gameObject.GetComponent<Text>().text = descriptor.coins_price.ToString();
		}

		// Title-only rows keep just the big title; otherwise the big title is hidden and the
		// regular title is used.
		if( descriptor.title_only )
		{
			buy.gameObject.SetActive( false );
			short_desc.gameObject.SetActive( false );
			long_desc.gameObject.SetActive( false );
			title.gameObject.SetActive( false );
			icn.gameObject.SetActive( false );
			price.gameObject.SetActive( false );
			coins_price.gameObject.SetActive( false );
			coll_price.gameObject.SetActive( false );
			daily_price.gameObject.SetActive( false );
		}
		else
		{
			title_big.gameObject.SetActive( false );
		}

		if( descriptor.background == 0 )
		{
			gameObject.GetComponent<Image>().enabled = false;
		}
		else
		{
			gameObject.GetComponent<Image>().sprite = backs[ descriptor.background - 1 ];
		}

		if( override_icon != -1)
			icn.gameObject.GetComponent<Image>().sprite = icons[override_icon];
		else
			icn.gameObject.GetComponent<Image>().sprite = icons[descriptor.icon];

		// Both prices are hidden first and then shown only for unbought items. Coin prices are
		// also hidden for deployed items and for skippable items that are already complete.
		price.gameObject.SetActive( false );
		coins_price.gameObject.SetActive( false );
		if( !bought && descriptor.price != null )
		{
			price.gameObject.SetActive( true );
		}
		if( !bought && !descriptor.deployed && descriptor.coins_price > 0 )
		{
			if( !descriptor.skippable || descriptor.completion_percentage < 1 )
				coins_price.gameObject.SetActive( true );
		}

		// The halo marks items that are deployed, complete, or bought through an sku.
		if( descriptor.deployed || descriptor.completion_percentage >= 1 ||
			( bought && descriptor.sku != null && descriptor.sku.Length > 0 ) )
		{
			halo_icn.gameObject.SetActive( true );
		}

		fold();
	}

	void Start()
	{
		init();
	}

	/// <summary>
	/// Only hides the expanded-only buttons. The short buttons come back in Update once the fold
	/// animation reaches 0.
	/// </summary>
	public void fold()
	{
		if( unfolded )
		{
			long_desc.gameObject.SetActive( false );
			buy.gameObject.SetActive( false );
			skip.gameObject.SetActive( false );
			get.gameObject.SetActive( false );
			unfolded = false;
		}
	}

	/// <summary>
	/// Rows with no long description never unfold. Short skip and get buttons are hidden while
	/// open, and Update shows the full-size ones when the animation ends.
	/// </summary>
	public void unfold()
	{
		if( long_desc.text == null || long_desc.text.Length <= 0 )
		{
			return;
		}

		if( descriptor.skippable )
		{
			if( descriptor.completion_percentage < 1 )
			{
				skip.gameObject.SetActive( false );
				skip_short.gameObject.SetActive( false );
			}
		}
		else if( descriptor.prize )
		{
			if( descriptor.completion_percentage >= 1 )
			{
				get.gameObject.SetActive( false );
				get_short.gameObject.SetActive( false );
			}
		}

		// buy_short rows never set unfolded, so they never grow.
		if( descriptor.buy_short == false )
			unfolded = true;
	}

	/// <summary>
	/// Handles one queued click per frame. Buttons are sorted by priority 0 to 3, keeping click
	/// order within a priority, and only the first is sent. Buttons with another priority are never
	/// sent.
	/// </summary>
	void LateUpdate()
	{
		_button_over = false;



		if( num_pressed_buttons > 0 )
		{
			int[] final_function_id = new int[4];
			canvas_button _b_selected = null;

			int _other_selected = 0;
			for( int currentPriority = 0; currentPriority < 4; currentPriority++ )
			{
				for( int i = 0; i < num_pressed_buttons; i++ )
				{
					if( pressed_buttons[i].priority == currentPriority )
					{
						btns[_other_selected++] = i;
					}
				}
			}


			// Only btns[0] is used, so only the lowest-priority button is dispatched, together
			// with its data value.
			for( int i = 0; i < 1; i++ )
			{
				if( btns[i] == -1 )
					continue;

				_b_selected = pressed_buttons[btns[i]];

				if( _b_selected != null )
				{
					final_function_id[0] = _b_selected.function_id;
					final_function_id[1] = _b_selected.data;
					button_click( final_function_id );
				}
			}
		}

		// The queue is cleared even when nothing was dispatched, so clicks never carry over to the
		// next frame.
		num_pressed_buttons = 0;
		//Reset this list of pressed buttons.
		for( int i = 0; i < 5; i++ )
		{
			btns[i] = -1;
		}

		if( descriptor.deployed || descriptor.completion_percentage >= 1 )
		{
			halo_icn.gameObject.SetActive( true );
		}

		// Spins the halo at 15 degrees per second of real time, so a time scale of 0 does not stop
		// it.
		halo_icn.transform.localRotation = Quaternion.Euler( 0, 0, Time.realtimeSinceStartup * 15 );


	}

	void Update()
	{
		if( descriptor != null && descriptor.deployed )
		{
			gameObject.GetComponent<Image>().color = new Color( 1, 1, 1, 0.5f );
		}
		// A bought_update flag set on the descriptor is consumed once here and applied through
		// bought().
		if( descriptor.bought_update )
		{
			descriptor.bought_update = false;
			bought();
		}

		if( unfolded )
		{
			// At a rate of 4 per second the row opens in about 0.25 s. The full-size buttons and
			// the long description appear only when it reaches 1.
			if( extend_time < 1 )
			{
				extend_time += Time.deltaTime * 4;
				
				if( extend_time >= 1 )
				{
					extend_time = 1;

					if( long_desc.text != null && long_desc.text.Length > 0 )
					{
						long_desc.gameObject.SetActive( true );
					}

					if( descriptor.skippable )
					{
						if( descriptor.completion_percentage < 1 )
						{
							skip.gameObject.SetActive( true );
						}
					}
					else if( descriptor.prize )
					{
						if( !descriptor.deployed && descriptor.completion_percentage >= 1 )
						{
							get.gameObject.SetActive( true );
						}
					}
					else if( descriptor.coins_price > 0 )
						buy.gameObject.SetActive( true );
				}
			}
		}
		else if( extend_time > 0 ) 
		{
			// When the row is fully closed, the short get and skip buttons shown before unfolding
			// come back.
			extend_time -= Time.deltaTime * 4;
			if( extend_time <= 0 )
			{
				extend_time = 0;
				if( !descriptor.deployed && descriptor.prize && descriptor.completion_percentage >= 1 )
				{
					get_short.gameObject.SetActive( true );
				}
				if( descriptor.skippable )
				{
					if( descriptor.completion_percentage < 1 )
					{
						skip_short.gameObject.SetActive( true );
					}
				}
			}
		}

		// The banner disappears once the descriptor stops being discounted.
		if( discount.gameObject.activeSelf && !descriptor.discounted )
			discount.gameObject.SetActive( false );
		//Update item extension
		Vector2 _tmpSize = _rtt.sizeDelta; 
		// The row height leaves out the discount offset; get_extension adds that offset
		// separately.
		_tmpSize.y = item_size + extend_time * item_size;
		_rtt.sizeDelta = _tmpSize;
		////////////////////////////
	}

	public void button_over() 
	{
	}


	/// <summary>
	/// Title-only rows ignore all clicks. fn[0] selects the action: 10000 toggles the legend, 100
	/// to 103 send get, buy, set or skip to receiver, and 0 toggles the row.
	/// </summary>
	public void button_click( int[] fn )
	{
		if( descriptor != null && !descriptor.title_only )
		{
			switch( fn[0] )
			{
			case 10000://legenda
			{
				receiver.gameObject.BroadcastMessage( "legenda_show_hide" );
			}
				break;
			case 100:
			{
				// After a get, the row hides its get buttons and coin price right away.
				receiver.gameObject.BroadcastMessage( "button_get", transform );

				get_short.gameObject.SetActive( false );
				get.gameObject.SetActive( false );
				coins_price.gameObject.SetActive( false );
			}
			break;
			case 101:
			{
				receiver.gameObject.BroadcastMessage( "button_buy", transform );
			}
			break;
			case 102:
			{
				receiver.gameObject.BroadcastMessage( "button_set", _id );

			}
			break;
			case 103:
			{
				receiver.gameObject.BroadcastMessage( "button_skip", transform );
			}
			break;
			case 0:
			{
				if( descriptor.buy_short == false )
				{
					// fold_all goes to the parent and all its children before this row toggles its
					// own state.
					transform.parent.BroadcastMessage( "fold_all", _id );
					if( unfolded ) 
						fold();
					else		
						unfold();
				}
			}
			break;
			}
		}
	}
}
