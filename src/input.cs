/*
 * Gives a single click query and click position for both mouse and touch, reading the mouse on any
 * platform other than Android and iPhone.
 */
using UnityEngine;
using UnityEngine.UI;

public class input: MonoBehaviour 
{
 	Vector2 last_touch;
	
	// Use this for initialization
	void Start () 
	{
 	}
	
	// Update is called once per frame
	void Update () {
	
 	} 
 

	public bool get_click(int btn)
	{
		if(Application.platform!=RuntimePlatform.Android && Application.platform!=RuntimePlatform.IPhonePlayer)
			return Input.GetMouseButton(btn);
 		else
			return Input.touchCount>0;
	}
	
	public Vector2 get_click_pos()
	{
 		if(Application.platform!=RuntimePlatform.Android && Application.platform!=RuntimePlatform.IPhonePlayer)
		{
 			last_touch.x = Input.mousePosition.x;
			last_touch.y = Input.mousePosition.y;
		}
		else if(Input.touchCount>0)
		{
 			last_touch.x = Input.touches[0].position.x;
			last_touch.y = Input.touches[0].position.y;
 		}	
 		
 		// With no touch the stored position is returned, so after a release the last point is
 		// kept. It is zero before the first touch.
 		return last_touch;
	}
	
	
}
