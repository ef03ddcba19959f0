/*
 * Circles the camera around target at its starting distance and height, always looking at target
 * plus offset.
 */
using UnityEngine;

public class lookat_cam : MonoBehaviour {

	public Transform target;
	public Vector3 offset;
	
	private float radius;
	private Vector3 eye;
	private float angle;
	
	public float speed =5; 
	
	
	// Use this for initialization
	void Start () {
	
		// Radius is the full 3D distance, but it is applied only in XZ while y stays at the
		// starting height.
		radius = Vector3.Distance(transform.position,target.transform.position);
		eye = transform.position;
		angle = 0.0f;
	}

	// Update is called once per frame
	void Update () {
	
		Vector3 new_pos = eye;

		new_pos.x = target.position.x+Mathf.Sin(angle)*radius;
		new_pos.z = target.position.z+Mathf.Cos(angle)*radius;
		
		
		transform.position = new_pos;
		
		Vector3 eye_target = target.position;
		
		eye_target+=offset;
		
		transform.LookAt(eye_target,new Vector3(0,1.0f,0)); 
		
		
		
		// angle feeds Sin and Cos, so speed is in radians per second. The default of 5 gives about
		// 0.8 turns per second.
		angle+=speed*Time.deltaTime;
	
	}
}
