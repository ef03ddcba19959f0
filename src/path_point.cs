using UnityEngine;

public class path_point : MonoBehaviour {



	/// <summary>
	/// Same fields as naps_path_point, without the editor redraw.
	/// </summary>
	public bool look_at_player;
	public float pause = 1.0f;

	// Use this for initialization
	void Start () {
		
	}
	
	
	// Update is called once per frame
	void Update () {
		
	}
}
