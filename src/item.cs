/*
 * A pickup that waits until the player stands close, then attaches to the player, spins, rises
 * above them, credits the game and flies off before being destroyed. Update works as a phase
 * machine driven by four timers: inactive_time delays pickup, collecting_time lifts the item and
 * then credits it, wait_time pauses, and flying_time carries it away. collect starts the sequence,
 * and Start calls it at once when autocollect is set. speedup lets the player cut the pause short.
 */
using UnityEngine;
using UnityEngine.UI;

public class item : MonoBehaviour 
{
	[Header("Generic parameters")]
 	public ItemType type = ItemType.None;
 	public int quantity = 1; 
 	private float speed = 1.0f;
  	public bool check_terrain = false;
 	
	[Space(32)]
    [Header("Item parameters")]
	public _keys key = _keys.none;
	public Sprite icon = null;
	public bool hud_inventory = false;	
 	public bool rechargeable = false;
 	public bool npc_collectible = false;
 	public bool itm_collectible = false;
	public bool hide_in_dialog = false;
	public string on_collect_dialog = null;
	public string description_dialog = null;
	public Transform ammo_prefab;
	[HideInInspector]
	public bool locked = false;
	
	[HideInInspector]
	public bool autocollect = false;
	
	private float angle = 0;
	private float inactive_time = 0.5f; 
 	private explorer _explorer;
 	private game_data _gamedata;
 	
 	private float collecting_time = 0.0f;
 	
 	private float flying_time = 0.0f;
 	private Vector3 clt_origin;
 	
 	private Vector3 clt_dmp;
 	
 	private super_class uid = null;
 	
 	private float wait_time = 0.0f;
 	
 	
 	private bool collected = false;
 	 
  	public void set_unique_id(super_class _id)
    { 
  		uid = _id;
    }
  	
    public void set_explorer(explorer exp)
    {
    	_explorer = exp;
    }
	
	
	// Use this for initialization
	void Start () 
	{
		// The random start angle and a spin rate of 0.25 to 0.5 turns per second keep several
		// items from spinning in step.
		angle = Random.value*360.0f;
		speed = 0.25f+Random.value*0.25f;
		
		_gamedata = game_data.Instance();
		
		_explorer = _gamedata._explorer;
		
		inactive_time = 0.5f;
		
		// autocollect skips the pickup delay. collect relies on _explorer, which is set just
		// above.
		if(autocollect)
		{
			inactive_time = 0.0f;
			collect();
		}
	}
	 
	void Update () 
	{
		if(collected)
		{
			angle+=Time.deltaTime*360.0f*speed;
			
			Vector3 rot = transform.localEulerAngles;
			rot.y = angle;
			transform.localEulerAngles = rot;
		}
		
		// The phases are checked in this order: the pause, the inactive delay, the proximity check
		// before collection, and then the lift or flight animation.
		if(wait_time>0)
		{
			wait_time-=Time.deltaTime;
			
			if(wait_time<=0.0f)
			{
				// collecting_time is already spent by now, so the final branch takes the flying
				// path on later frames.
				flying_time=0.35f;
			}
		}
		else
		if(inactive_time>0)
		{
			inactive_time-=Time.deltaTime;
		}
		else 
		if(collecting_time <=0.0f && !collected)
		{
			player plr = _explorer.get_player();
			
			// Distance is measured on the XZ plane only, and height gets its own 1.5 unit check
			// below. An item at (1,0,1) with the player at (1.3,1,1.3) is about 0.42 apart in XZ
			// and 1 apart in height, so it is collected.
			float dist = Vector2.Distance(new Vector2(transform.position.x,transform.position.z),new Vector2(plr.transform.position.x,plr.transform.position.z) );
			
			if(_explorer.get_player().is_alive() && dist<0.5f)
			{
				if(Mathf.Abs(transform.position.y - plr.transform.position.y)<1.5f)
					collect();
			}
		}
		else
		{
			// collect has reparented the item to the player, so the targets (0,2.75,0) and (0,8,0)
			// are local offsets above the player.
			Vector3 dst = transform.localPosition;
			
			if(flying_time>0.0f)
			{
				// The flight stops while a dialog is on, which keeps the item in place during a
				// collect dialog.
				if(!_gamedata._explorer.get_dialog_on())
				{
					Vector3 aux =  new Vector3(0,8.0f,0);
 					dst.x = Mathf.SmoothDamp(dst.x, aux.x, ref clt_dmp.x, 0.25f,500);
					dst.y = Mathf.SmoothDamp(dst.y, aux.y, ref clt_dmp.y, 0.25f,500);
					dst.z = Mathf.SmoothDamp(dst.z, aux.z, ref clt_dmp.z, 0.25f,500);
					transform.localPosition = dst;
					
					flying_time-=Time.deltaTime;
					if(flying_time<=0.0f)
					{
						// Destroy takes effect at the end of the frame, so the lines after it
						// still run. They clear the instance reference and switch the unique
						// object off unless the item was auto-collected.
						Destroy(this.gameObject);
						if(uid!=null)
						{
							uid._instance=null;
							if(!autocollect)
								uid.off();
						}
					}
 				}
			}
			else
			if(collecting_time>0.0f)
 			{
				Vector3 aux = new Vector3(0,2.75f,0);
    				
				dst.x = Mathf.SmoothDamp(dst.x, aux.x, ref clt_dmp.x, 0.25f,500);
				dst.y = Mathf.SmoothDamp(dst.y, aux.y, ref clt_dmp.y, 0.25f,500);
				dst.z = Mathf.SmoothDamp(dst.z, aux.z, ref clt_dmp.z, 0.25f,500);
				transform.localPosition = dst;
					
 				collecting_time-=Time.deltaTime;
				if(collecting_time <=0.0f)
				{
					if(uid!=null)
						uid.done();
					
					// The item is credited only once, when collecting_time crosses zero. A 0.5
					// second pause then comes before the flight.
					wait_time = 0.5f;
 					
					_explorer.get_game().collectible_collect((int)type, quantity, key);
				}
			}
			
		}
			
		
	}
	
	/// <summary>
	/// Skips the remaining wait and starts the flight, only if already collected (and credited)
	/// and not yet flying.
	/// </summary>
	public void speedup()
	{
		if(on_collect_dialog!=null &&  on_collect_dialog.Length>0)
		{
			_explorer.get_player().start_collect_dialog(this);
 		}
		
		if(flying_time<=0 && collected && collecting_time<=0)
		{
			wait_time = 0.0f;
			flying_time = 0.35f;
 		}
	}
	
	public void collect()
	{
		// Setting collected also stops the proximity check from calling collect again.
		collecting_time = 0.35f;
		flying_time = 0.0f;
 		collected = true;
		
		if(uid!=null)
		{
			container cnt = uid.gameObject.GetComponent<container>();
			if(cnt!=null)
			{
				// When the unique-id object carries a container, the container's key is switched
				// on through the explorer.
				_explorer.set_key(cnt.operates_on_key,true,true);
 			}
  		}
   		
		_explorer.get_player().push_current_collectible(this);
		
   		// Once reparented, the item follows the player. The damp velocities are reset so
   		// SmoothDamp starts from rest.
   		transform.SetParent(_explorer.get_player().transform);
		clt_origin = transform.localPosition;
		clt_dmp = new Vector3(0,0,0);
		
		if(on_collect_dialog!=null &&  on_collect_dialog.Length>0)
			_explorer.get_player().start_collect_dialog(this);
  	}
	
}
