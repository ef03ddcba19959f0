/*
 * Orbit camera. A press-and-drag sets a target angle and height, relative to where the press
 * began. Both values are eased with SmoothDamp. The camera is placed offset_distance from the
 * target at that angle, and it looks at a smoothed point near the target.
 */
using UnityEngine;

public class sea_game : MonoBehaviour {

	public Camera camera;         
	public Transform target;
	Transform next_target;
	public float offset_distance;
	public float offset_height;
	public float offset_angle;

	public Vector3 look_offset;

	public float damp_factor = 0.1f;
	
	Vector3 dmp = new Vector3(0,0,0);
	Vector3 dmp_tgt = new Vector3(0,0,0);
	private Vector3 target_position;

	Vector3 c_offset = new Vector3(0,0,0);
	Vector3 c_dmp = new Vector3(0,0,0);

	input input_class;
	Vector2 start_drag;

	Vector2 start_angle;
	
	bool pressed = false;
	float height;
	float target_height;
	float dmp_height;
	float start_height;
	
	Vector2 angle = new Vector2(0,0);
	Vector2 target_angle = new Vector2(0,0);
	Vector2 dmp_angle = new Vector2(0,0);

	// Use this for initialization
	void Start () {
	
		input_class = gameObject.GetComponent<input>();
	

		enter();
	}

	public void enter() {
		// Both positions start at local z -300. This makes the camera begin on top of the target
		// before smoothing spreads them apart.
		target.transform.localPosition = new Vector3(0,0,-300);
		camera.transform.localPosition = new Vector3(0,0,-300);
	}

	// Update is called once per frame
	void Update () {
		
		if (input_class.get_click(0)) {
			Vector2 pt = input_class.get_click_pos();
			Vector2 drag = new Vector2(0,0);
			// The first pressed frame records the starting angle, height and pointer position. It
			// also zeroes the angle velocity, so a new drag does not carry over earlier momentum.
			if (!pressed) {
				start_height = target_height;
				start_angle = target_angle;
				start_drag = pt;
				dmp_angle = new Vector2(0,0);

			}
			else {
				drag = pt - start_drag;

				// The drag is measured from the press point as a fraction of the screen. A drag
				// across the full width turns the camera 90 degrees, so half the width adds 45. A
				// drag down the full height raises target_height by 4, clamped to between -2 and
				// 2.
				drag.x /= Screen.width;
				drag.y /= Screen.height;
				
				drag.x *= 90;

				
				target_angle = start_angle + drag;

				
				target_height = start_height - drag.y * 4;
				target_height = Mathf.Clamp(target_height, -2, 2);

			}


			pressed = true;
		}
		else {
			pressed = false;
		}

		
		angle.x = Mathf.SmoothDamp(angle.x, target_angle.x, ref dmp_angle.x, damp_factor, 500);
		angle.y = Mathf.SmoothDamp(angle.y, target_angle.y, ref dmp_angle.y, damp_factor, 500);

		offset_angle = angle.x;
		
		height = Mathf.SmoothDamp(height, target_height, ref dmp_height , damp_factor, 500);
		// The camera sits 2 units above the target, plus the eased drag height, which gives a
		// range of 0 to 4.
		offset_height = 2 + height;
		
		
		if (camera != null) {
			
			Vector3 offset;
			Vector3 lp;


			// At angle 0 the offset is (0, height, -distance), which is behind the target along z.
			// At 90 degrees it is (-distance, height, 0).
			offset = new Vector3(Mathf.Sin(offset_angle * (3.14f / 180)) * -offset_distance, offset_height, Mathf.Cos(offset_angle * (3.14f / 180)) * -offset_distance);
			lp = target.transform.position + offset;


			Vector3 c_world;

			float c_angle = (target.transform.localRotation.eulerAngles.y )* (3.14f / 180) + 3.14f;
			// c_distance is 0, so c_world is zero and c_offset eases toward zero at a tenth of the
			// normal rate.
			float c_distance = 0;
			c_world = new Vector3(Mathf.Sin(c_angle) * c_distance, 0, Mathf.Cos(c_angle) * c_distance);

			c_offset.x = Mathf.SmoothDamp(c_offset.x, c_world.x, ref c_dmp.x, damp_factor * 10, 500);
			c_offset.y = Mathf.SmoothDamp(c_offset.y, c_world.y, ref c_dmp.y, damp_factor * 10, 500);
			c_offset.z = Mathf.SmoothDamp(c_offset.z, c_world.z, ref c_dmp.z, damp_factor * 10, 500);
			
			
			Vector3 cam_pos = camera.transform.localPosition;
			
			cam_pos.x = Mathf.SmoothDamp(cam_pos.x, lp.x, ref dmp.x,   damp_factor, 500);
			cam_pos.y = Mathf.SmoothDamp(cam_pos.y, lp.y, ref dmp.y,   damp_factor, 500);
			cam_pos.z = Mathf.SmoothDamp(cam_pos.z, lp.z, ref dmp.z,   damp_factor, 500);
			


			camera.transform.localPosition = cam_pos;
			
			lp = target.position + c_offset;
			
			// Quaternion.EulerAngles takes radians, which is why the angle is converted first.
			// look_offset is turned with the orbit, so the point looked at moves with the camera.
			Quaternion rot = Quaternion.EulerAngles(0,offset_angle * (3.14f / 180),0);
			Matrix4x4 m = Matrix4x4.TRS(new Vector3(0,0,0), rot, new Vector3(1,1,1));
			
			lp += m.MultiplyPoint(look_offset);
			
			
			
			target_position.x = Mathf.SmoothDamp(target_position.x, lp.x, ref dmp_tgt.x, damp_factor, 500);
			target_position.y = Mathf.SmoothDamp(target_position.y, lp.y, ref dmp_tgt.y, damp_factor, 500);
			target_position.z = Mathf.SmoothDamp(target_position.z, lp.z, ref dmp_tgt.z, damp_factor, 500);
			
			camera.transform.LookAt(target_position);
			
		}
	}
}
