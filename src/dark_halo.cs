/*
 * Jitters the scale around 1.1 on each axis by at most 0.05, and sets the eye overlay to black
 * with alpha 1 - light, so light 1 leaves it clear.
 */
using UnityEngine;
using UnityEngine.UI;

public class dark_halo : MonoBehaviour {
	
	public RawImage eye;
	public float light;
	
	void Start ()
	{
	
	}
	
	void Update ()
	{
		float x,y;
		
		x = Mathf.Sin(Time.realtimeSinceStartup*15.0f)*0.05f * Mathf.Cos(Time.realtimeSinceStartup*13.0f)+1.1f;
		y = Mathf.Cos(Time.realtimeSinceStartup*11.7f)*0.05f * Mathf.Sin(Time.realtimeSinceStartup*21.0f)+1.1f;
		
		transform.localScale = new Vector3(x,y,1.0f);
		
		eye.color = new Color(0.0f,0.0f,0.0f,1.0f-light);
	}
}
