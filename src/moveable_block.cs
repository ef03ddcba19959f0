/*
 * A block pushed one step along an axis. push checks for obstacles and requires the target point
 * to lie inside one of this object's trigger boxes. Update then slides the instance over one
 * second, destroying carryables it overlaps, and saves the end position when memorize_position is
 * set. Between pushes, a CharacterController, if present, pulls the block down. initialize places
 * it at its origin or at the saved position.
 */
using UnityEngine;

//--------------------------------------------------
// Permite activar/desactivar elementos (decorados)
// de la escena
// Las instances contendran un Collider para poder ser
// interactuadas
//--------------------------------------------------
public class moveable_block : super_class {
	private float push_time;
	private Vector3 push_axis;
	private Vector3 last_pos;
	private moveable_info mov_info;
	private CharacterController controller;
	
	#region MAIN_METHODS
	public Transform get_real_transform() {
		return _instance;
	}
	public _group get_group() {
		return mov_info.group;
	}
	public void instance_reset() {
		if(_instance==null) return;
		last_pos=local_origin;
		_instance.transform.localPosition=last_pos;
		
		crash_carriables();
	}
	
	public bool get_pushing() {
		if(push_time>0) return true;
		return false;
	}
	//--------------------------------------------------------------------
	// Inicializa el elemento y lo prepara para su uso
	//--------------------------------------------------------------------
	public override void initialize(bool soft=false) {
		// Introducimos una instance en la escena
		if(!initialized) {
			initialized=true;
			
			instantiate();
			
			mov_info=_instance.gameObject.GetComponent<moveable_info>();
			
			last_pos=local_origin;
		}
		
		post_initialize(soft);
		
		// Fijamos los parámetros
		instance_reset();
		
		controller=_instance.gameObject.GetComponent<CharacterController>();
		
		// Fijamos los parámetros del guardado (si se deben restaurar)
		if(memorize_position) {
			load_position();
			last_pos=loaded_pos;
			_instance.transform.localPosition=last_pos;
			
			crash_carriables();
		}
	}//
	
	/// <summary>
	/// Same displacement Update adds to last_pos, as (x, z). While idle it returns the full last
	/// push axis, or zero before any push.
	/// </summary>
	public Vector2 get_offset() {
		return new Vector2(push_axis.x*(1f-push_time),push_axis.z*(1f-push_time));
	}
	
	public bool push(Vector3 axis) {
		// Casts a ray 0.9 long from half a unit above the block along axis. Any hit other than the
		// block's instance or this holder rejects the push.
		Vector3 o=_instance.transform.position;
		o.y+=0.5f;
		Ray r=new Ray(o,axis);

		foreach(RaycastHit h in Physics.RaycastAll(r,0.9f)) {
			if(h.collider.transform!=_instance.transform && h.collider.transform!=transform) {
				Debug.Log("obstacle "+h.collider.gameObject.name);
				return false;
			}
		}
		
		// The target point, one axis length away, must lie inside a trigger BoxCollider on this
		// object, so those triggers mark where the block may go.
		Vector3 pushpoint=_instance.transform.position+axis;
		bool inside=false;
		
		Component[] bx=gameObject.GetComponents(typeof(BoxCollider));
		foreach(BoxCollider bb in bx) {
			if(bb.isTrigger) {
				if(bb.bounds.Contains(pushpoint)) {
					inside=true;
					break;
				}
			}
		}
		
		if(!inside) return false;
		
		if(mov_info.push_sound!=null) {
			_instance.gameObject.GetComponent<AudioSource>().PlayOneShot(mov_info.push_sound);
		}

		// push_time counts down from 1 second, and last_pos is where the slide starts.
		push_axis=axis;
		push_time=1;
		last_pos=_instance.transform.localPosition;

		return true;
	}

	/// <summary>
	/// Destroys each active carryable of the explorer's current room whose half-unit box around its
	/// instance position overlaps the block's collider. Null entries and ones without an instance
	/// are skipped.
	/// </summary>
	void crash_carriables() {
		BoxCollider bc=_instance.gameObject.GetComponent<BoxCollider>();
		carryable[] c=_explorer.get_room().get_carriables();
		if(c!=null) {
			Bounds bounds=new Bounds();
			for(int i=0;i<c.Length;i++) {
				if(c[i]==null) continue;
				if(c[i]._instance==null) continue;
				if(!c[i].gameObject.activeSelf) continue;
				
				bounds.center=c[i]._instance.transform.position;
				bounds.size=new Vector3(0.5f,0.5f,0.5f);
				if(bc.bounds.Intersects(bounds)) {
					c[i].destroy();
				}
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
		if(push_time>0) {
			crash_carriables();

			// push_time is lowered before the position is computed and clamped to 0 on the last
			// step, so the final frame puts the block exactly at last_pos plus axis. For example,
			// with axis (1,0,0) after 0.25 s, push_time is 0.75 and the block sits 0.25 along x
			// from last_pos.
			push_time-=Time.deltaTime;
			if(push_time<=0) {
				if(memorize_position) {
					save_position();
				}
				push_time=0;
				if(mov_info.stop_sound!=null) {
					_instance.gameObject.GetComponent<AudioSource>().PlayOneShot(mov_info.stop_sound);
				}
			}

			Vector3 pos=last_pos;
			pos.x+=push_axis.x*(1f-push_time);
			pos.z+=push_axis.z*(1f-push_time);

			_instance.transform.localPosition=pos;
			
			if(controller!=null) {
				controller.Move(new Vector3(0,0,0));
			}
		}
		else {
			if(controller!=null) {
				// When not pushing, the controller is moved down 15 units per second.
				Vector3 pos=new Vector3(0,-15f*Time.deltaTime,0);
				controller.Move(pos);
			}
		}
	}//
	#endregion
}//
