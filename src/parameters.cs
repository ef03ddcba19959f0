using UnityEngine;

public class parameters : MonoBehaviour {

	/// <summary>
	/// Swipe thresholds, split into screen fractions and centimetre variants for horizontal and
	/// vertical swipes.
	/// </summary>
	public float player_swipe_h_threshold = 0.075f;
	public float player_swipe_v_threshold = 0.125f;
	public float player_swipe_h_threshold_cm = 0.5f;
	public float player_swipe_v_threshold_cm = 0.5f;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
