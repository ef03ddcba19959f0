using UnityEngine;

public class propagate_collider : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}


	/// <summary>
	/// Hits may land on a child collider, so the enemy is looked up on this object first, then on
	/// its parent.
	/// </summary>
	void OnControllerColliderHit(ControllerColliderHit hit) {
		chasing_enemy enmy = gameObject.GetComponent<chasing_enemy>();

		if (enmy ==  null && transform.parent != null) {
			enmy = transform.parent.gameObject.GetComponent<chasing_enemy>();
		}

		if (enmy != null) {
			enmy.controller_hit(hit);
		}
	}
}
