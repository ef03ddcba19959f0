using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Allocates a 16 by 16 room grid, 256 entries, left empty here.
/// </summary>
public class hud_map : MonoBehaviour {

	public Transform prefab_ui_room;
	
	private game_data _gamedata;
    
    private Image[] rooms;
     private int map_size = 16;
		
	// Use this for initialization
	void Start () 
	{
 		rooms = new Image[map_size*map_size];

     	_gamedata = game_data.Instance();
	}
	
	// Update is called once per frame
	void Update () 
	{
	}
}
