using UnityEngine;

/// <summary>
/// Hint settings holder only; it has no runtime behaviour.
/// </summary>
public class default_parameters : MonoBehaviour {

	public _hint_type show_hint;
	public Vector2 hint_offset_2d;
	public Vector3 hint_offset_3d;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
