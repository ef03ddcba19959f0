/*
 * Rocks a boat about each axis with sine waves and moves it along its heading; engine scales the
 * wave clock, the rocking and the speed, so 0 freezes both.
 */
using UnityEngine;

public class float_boat : MonoBehaviour {

	public float direction , engine;

	public Vector3 speed;

	public Vector3 angle;

	public float velocity = 1;

	Vector3 r;

	float t = 0;

	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {

		t += Time.deltaTime * engine;

		r.x = Mathf.Sin( t * speed.x ) * angle.x * engine;
		r.y = Mathf.Sin( t * speed.y ) * angle.y * engine;
		r.z = Mathf.Sin( t * speed.z ) * angle.z * engine;

		// The heading sets the yaw, turned half a turn.
		r.y += direction + 180;

		transform.localRotation = Quaternion.Euler(r);

		Vector3 v;

		// 0.01744444 converts degrees to radians; direction 0 moves along +z and 90 along +x.
		v.x = Mathf.Sin(direction * 0.01744444f) * engine * velocity;
		v.y = 0;
		v.z = Mathf.Cos(direction * 0.01744444f) * engine * velocity;

		Vector3 p = transform.localPosition;
		p += v * Time.deltaTime;
		transform.localPosition = p;

	}
}
