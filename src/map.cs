/*
 * Pans an instantiated map prefab and its water plane by dragging, and picks an island with a
 * double tap. On the first frame of a press Update raycasts for island colliders, then either
 * follows the drag or glides toward the island. Every frame it eases offset toward target_offset
 * and applies it to both transforms. A double tap on an island broadcasts go_island to receiver
 * and sets selected_island, which stops all press handling until enter resets it.
 */
using UnityEngine;

public class map : MonoBehaviour {
	
	public Camera camera;

	//3D references
	public Sprite[] icons;
	public 	Transform prefab_map;
	public Transform water;
	public Transform receiver;
	Vector3 new_position;
	Vector3 old_position;
	int over_island = -1;
	int selected_island = -1;
	float dbl_click_time;
	Vector3 island_pos;
	Transform _map;
	input input_class;
	game_data _gamedata;

	void Start () {

		_gamedata = game_data.Instance();

		input_class = gameObject.GetComponent<input>();


		if (_map!=null) { Destroy(_map.gameObject); _map = null; } 
		_map = Instantiate(prefab_map,new Vector3(800,0,0),Quaternion.Euler(0,0,0)) as Transform;
		_map.transform.SetParent(this.transform);

		enter();

	}

	public void enter () {
		if (_gamedata == null) return;


		
		over_island = -1;
		selected_island = -1;

	}

	Vector3 drag_start;
	float drag_time;
	Vector3 drag_offset_start;
	Vector3 drag_speed;
	float drgspd;
	float drag_speed_decrease;
	
	float inactive_time;
	float time_back;
	Vector3 offset;
	Vector3 target_offset;
	Vector3 initial_target_offset;
	Vector3 initial_offset;
	
	Vector3 offspd;
	
	Vector2 swipe;
	Vector2 prev_pos;
	bool pressed;
	bool swiped;




	void LateUpdate () {
	}

	void Update () {
	
		Vector2 click_pos = input_class.get_click_pos();
		Vector3 p = camera.WorldToViewportPoint(transform.position);
		// Projects the pointer onto the world at the depth of this object, so drag distances are
		// in world units.
		Vector3 c = camera.ScreenToWorldPoint(new Vector3(click_pos.x, click_pos.y, p.z));

		if (inactive_time>0) inactive_time-=Time.deltaTime;

		if (dbl_click_time>0) dbl_click_time-=Time.deltaTime;


		if (selected_island == -1) {
			if (input_class.get_click(0) && (inactive_time<=0)) {
				if (!pressed) {
					_gamedata.drag_time = 0;
					over_island = -1;
					check_collisions();	
					// dbl_click_time is still positive only if the previous press began less than
					// 0.5 s ago, which makes this press the second tap.
					if (over_island != -1 && dbl_click_time>0) {
						selected_island = over_island;
						receiver.BroadcastMessage("go_island",selected_island);
					}
					dbl_click_time = 0.5f;
					pressed = true;
					if (over_island == -1) {
						time_back = 0;
						drag_start = c;
						drag_offset_start = offset; target_offset = offset;
						initial_target_offset = target_offset;
					} else {
						offspd = new Vector3(0,0,0);
						target_offset = -island_pos;
					}
				} else {
					prev_pos = click_pos;
					if (over_island == -1) {
						// The target follows the pointer's travel since the press began: dragging
						// 3 units along x from an offset x of 1 gives a target x of 4.
						target_offset.z = c.z-drag_start.z+drag_offset_start.z;
						target_offset.x = c.x-drag_start.x+drag_offset_start.x;
						drag_speed = target_offset-initial_target_offset;
						drgspd = 0;
					}

				}

			} else {

				if (pressed && (!swiped) && (over_island == -1)) {
					drag_speed_decrease = 1;
					drag_speed*=1.1f;
				}
				pressed = false;
				swipe = new Vector2(0,0);
				swiped = false;

			}
		}

		if (over_island == -1) {
			offset.x = Mathf.SmoothDamp(offset.x, target_offset.x,ref offspd.x,0.125f,500);
			offset.z = Mathf.SmoothDamp(offset.z, target_offset.z,ref offspd.z,0.125f,500);
		} else {
			// The one-second smooth time, against 0.125 s while dragging, makes the glide to an
			// island slower than drag-following.
			offset.x = Mathf.SmoothDamp(offset.x, target_offset.x,ref offspd.x,1,500);
			offset.z = Mathf.SmoothDamp(offset.z, target_offset.z,ref offspd.z,1,500);
		}

		_map.transform.localPosition = offset;

		water.transform.localPosition = offset;
	}


	void check_collisions () {

		Vector2 click_pos = input_class.get_click_pos();
		Ray ray = camera.ScreenPointToRay(new Vector3(click_pos.x,click_pos.y,0.1f));

		RaycastHit[] hits;
		hits = Physics.RaycastAll(ray, 500);
		int i = 0;
		while (i < hits.Length) {
			
			RaycastHit hit = hits[i];
			
			// Takes the first hit in the array whose collider name contains isl and records its
			// local position.
			if (hit.collider.name.Contains("isl")) { 
				over_island = 0; 
				island_pos = hit.collider.transform.localPosition;
				Debug.Log(hit.collider.name);
				break; }
			
			
			i++;
		}

	}
	
	public void button_over () { 
		

	}
	
	public void button_click (int[] fn) {

		if (_gamedata.fade_white>0) return;
		if (inactive_time>0) return;

	}
	



}
