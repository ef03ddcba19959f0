/*
 * Builds and runs an island made of room children. initialize numbers the rooms and moves loose
 * objects under the room whose perimeter holds them. It then pairs doors and stairs between rooms
 * and initializes each room with the island's parent as its explorer. The rooms array filled there
 * is used by the room toggles, get_room and update_map, so initialize must run before them.
 * update_map recolours a map whose children mirror that array, using visit data from game_data,
 * and Start removes the island unless it sits under an explorer.
 */
using UnityEngine;

[ExecuteInEditMode]
public class island : MonoBehaviour {
	[HideInInspector] public int id;
	public string name = "island";
	public string title = "str_beach_name";
	public string subtitle = "str_beach_subtitle";
	public door entrance_door;
	public camera_setup camera;
	public AudioClip music;
	public AudioClip music_night;
	public float music_volume = 1;
	public Light dirlight;
	public Light dirlight_night;
	public Color ambient_color;
	public Color ambient_color_night;
	public bool fog;
	public Color fogColor;
	public Color fogColor_night;
	public float fogStartDistance;
	public float fogEndDistance;
	
	/// <summary>
	/// Rooms in child order, filled by initialize and indexed by the id each room receives there.
	/// </summary>
	room[] rooms;
	int nrooms;
	private Transform map;
	private game_data _gamedata;
	naps_path perimeter;
	
	#region MAIN_METHODS
	// Use this for initialization
	public void initialize() {
		_gamedata=game_data.Instance();
		
		nrooms=0;
		// The first pass counts room children and gives each its running index as id, so the k-th
		// room gets id k. The second pass fills the array in the same child order, which keeps
		// every id equal to its array index.
		foreach (Transform r in transform) {
			room rm=r.gameObject.GetComponent<room>();
			if(rm!=null) {
				rm.set_id(nrooms);
				rm.set_island_id(id);
				nrooms++;
			}
		}
		rooms=new room[nrooms];
		int ii=0;
		foreach (Transform r in transform) {
			room rm=r.gameObject.GetComponent<room>();
			if(rm!=null)
				rooms[ii++]=rm;
		}
		
		// Parenting is fixed first, so loose objects, doors included, are already under their room
		// when link_doors walks room children.
		for(int i=0;i<rooms.Length;i++) {
			corrects_parenthood(rooms[i]);
		}
		
		link_doors();
		
		// Runs once reparenting and linking have settled each room's children.
		for(int i=0;i<rooms.Length;i++) {
			rooms[i].init_unique_ids();
		}
		
		for(int i=0;i<rooms.Length;i++) {
			// Each room gets the island's parent as explorer; Start destroys islands whose parent
			// has no explorer component.
			rooms[i].set_explorer(transform.parent);
			rooms[i].initialize(true);
		}
	}
	
	/// <summary>
	/// Pairs unlinked doors and stairs in different rooms whose GameObjects share a name, setting
	/// each side's link to the other's transform. For example, a door named d1 in room A and a
	/// stair named d1 in room B become each other's link. A second pass links the doors found
	/// inside each door_link's BoxCollider.
	/// </summary>
	void link_doors() {
		// Recorro todos las habitaciones
		foreach(room r in gameObject.GetComponentsInChildren(typeof(room))) {
			foreach(Transform child in r.transform) {
				door a=child.gameObject.GetComponent<door>();
				stair b=child.gameObject.GetComponent<stair>();
				
				string namea=string.Empty;
				string nameb=string.Empty;
				
				if((a!=null && a.linked_door==null) || (b!=null && b.linked_stair==null)) {
					if(a!=null)
						namea=a.gameObject.name;
					if(b!=null)
						namea=b.gameObject.name;
					
					foreach(room rr in gameObject.GetComponentsInChildren(typeof(room))) {
						if(rr!=r) {
							foreach(Transform cchild in rr.transform) {
								door aa=cchild.gameObject.GetComponent<door>();
								stair bb=cchild.gameObject.GetComponent<stair>();
				
								if((aa!=null && aa.linked_door==null) || (bb!=null && bb.linked_stair==null)) {
									if(aa!=null)
										nameb=aa.gameObject.name;
									if(bb!=null)
										nameb=bb.gameObject.name;
									if(namea.Equals(nameb)) {
										if(a!=null)
											a.linked_door=(aa!=null)?aa.transform:bb.transform;
										if(b!=null)
											b.linked_stair=(aa!=null)?aa.transform:bb.transform;
										if(aa!=null)
											aa.linked_door=(a!=null)?a.transform:b.transform;
										if(bb!=null)
											bb.linked_stair=(a!=null)?a.transform:b.transform;
										Debug.Log("linked "+r.gameObject.name+" >> "+namea+" to "+rr.gameObject.name+" >> "+nameb);
									}
								}
								
							}
						}
					}
				}
				
			}
		}
		
		// Coger todos los doors_junction y calcular en que habitacion estan metidos
		foreach (Transform child in transform) {
			door_link dl=child.gameObject.GetComponent<door_link>();
			if(dl!=null) {
				int fills=0;
				door[] doors=new door[2];
				
				foreach (Transform r in transform) {
					if(r.gameObject.GetComponent<room>()!=null) {
					
						foreach(Transform rchild in r.transform) {
							door d=rchild.gameObject.GetComponent<door>();
							// Only the first two doors found inside the box, in room and child
							// order, are kept, because fills stops growing at 2.
							if(d!=null && fills<2) 
							{
								Vector3 pos=d.transform.position;
								Bounds b=dl.gameObject.GetComponent<BoxCollider>().bounds;
								if(b.Contains(pos))
									doors[fills++]=d;
							}
						}
						// The pair is linked as soon as two doors are found, and fills is not
						// reset, so later rooms only link the same pair again.
						if(fills>=2) {
							doors[0].linked_door=doors[1].transform;
							doors[1].linked_door=doors[0].transform;
						}
					}
				}
				
			}
		}
	}
	
	/// <summary>
	/// Moves under _r each island child that is neither room nor door_link, and each non-door_link
	/// child of any room, when its position lies inside _r's perimeter in the XZ plane. Map
	/// containers and the perimeter object are skipped. Counting and filling use the same filters
	/// so the array size matches, and collecting first keeps SetParent from changing the hierarchy
	/// while it is being enumerated.
	/// </summary>
	void corrects_parenthood(room _r) {
		Transform[] pending_childs;
		int n_pending=0;
		naps_path rp=_r.get_perimeter();
		
		foreach (Transform r in transform) {
			room tr=r.gameObject.GetComponent<room>();
			door_link jr=r.gameObject.GetComponent<door_link>();
			
			if(r.gameObject.GetComponent<map_container>()!=null)
				continue;
			
			if(r==rp.transform)
				continue;
			
			if (tr==null && jr==null) {
				n_pending++;
			}
			else if(tr!=null) {
				
				foreach(Transform child in r) {
					door_link jrch=child.gameObject.GetComponent<door_link>();
					if(jrch==null) {
						n_pending++;
					}
				}
			}
		}
		if(n_pending>0) {
			pending_childs=new Transform[n_pending];
			int ii=0;
			foreach (Transform r in transform) {
				room tr=r.gameObject.GetComponent<room>();
				door_link jr=r.gameObject.GetComponent<door_link>();
				
				if(r.gameObject.GetComponent<map_container>()!=null)
					continue;
			
				if(r==rp.transform)
					continue;
				
				if (tr==null && jr==null) {
					pending_childs[ii++]=r;
				}
				if(tr!=null) {
					
					foreach(Transform child in r) {
						door_link jrch=child.gameObject.GetComponent<door_link>();
						if(jrch==null) {
							pending_childs[ii++]=child;
						}
					}
				}
			}
			for(int i=0;i<pending_childs.Length;i++) {
				// Objects already under _r stay put; a child of another room moves to _r when it
				// lies inside _r's perimeter.
				if(pending_childs[i].transform.parent!=_r.transform) {
					if(rp!=null && rp.is_point_inside_xz(pending_childs[i].transform.position)) {
						Debug.Log("parenting "+pending_childs[i].gameObject.name+" to : "+_r.gameObject.name+" - previous : "+((pending_childs[i].transform.parent!=null)?pending_childs[i].transform.parent.gameObject.name:"none"));
						pending_childs[i].SetParent(_r.transform);
					}
				}
			}
		}
	}
	
	void Start() {
		if(transform.parent==null || transform.parent.gameObject.GetComponent<explorer>()==null) {
			Destroy(gameObject);
			return;
		}
	}//
	
	// Update is called once per frame
	void Update () {
	}
	#endregion
	
	public void activate_room(Transform r) {
		r.gameObject.SetActive(true);
	}
	public void deactivate_room(Transform r) {
		r.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Deactivates every room, then reactivates only r.
	/// </summary>
	public void isolate_room(Transform r) {
		for(int i=0;i<rooms.Length;++i)
			rooms[i].gameObject.SetActive(false);
		r.gameObject.SetActive(true);
	}
	
	public Transform get_room(int id) {
		return rooms[id].transform;
	}
	public room[] get_rooms() {
		return rooms;
	}
	
	// Atualiza el estado del mapa atendiendo a las habitaciones visitadas
	public void update_map(Transform map,int flr) {
		island_info[] iinfos=_gamedata._game.get_island_infos();
		// Map child i stands for room i, so nothing changes unless the counts match. Each child
		// shows only if its room is on floor flr. Material slot 0 takes map_materials 0 when the
		// room is unvisited and 1 when visited, and 2 for the current room, which wins because it
		// is checked last.
		if(map.childCount==rooms.Length) {
			for(int i=0;i<rooms.Length;i++) {
				if(rooms[i].floor==flr)
					map.GetChild(i).gameObject.SetActive(true);
				else
					map.GetChild(i).gameObject.SetActive(false);
				
				Material[] m=new Material[2];
				m[0]=_gamedata.game_params.map_materials[0];
				if(!iinfos[rooms[i].get_island_id()].get_visited_room(rooms[i].get_id())) {
					m[0]=_gamedata.map_materials[0];
				}
				else {
					m[0]=_gamedata.map_materials[1];
				}
				if(rooms[i].get_id()==_gamedata.current_room) {
					m[0]=_gamedata.map_materials[2];
				}
				map.GetChild(i).gameObject.GetComponent<MeshRenderer>().materials=m;
			}
		}
	}
}
