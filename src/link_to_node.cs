/*
 * Keeps a UI element positioned over a world object. pop stores the target, camera and canvas.
 * LateUpdate, which runs after objects have moved, projects the target plus offset3d to the screen
 * and turns that into an anchored position on the canvas, plus offset2d. With autodestroy on, the
 * element destroys itself when the target is gone or inactive, or lies behind the camera's near
 * plane.
 */
using UnityEngine;
using UnityEngine.UI;

public class link_to_node : MonoBehaviour 
{
 	public Vector2 offset2d;
 	public Vector3 offset3d;
 	
	private Transform attach_node ;
	private RectTransform rtt;
	private Canvas canvas = null;
 	private Camera camera;
 	private bool autodestroy;
	
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update ()
   {
   	
   }
   
   public Transform get_attached_node()
   {
   		return attach_node;
   }
   
   public void LateUpdate() 
   {
	
		if(autodestroy)
		if((attach_node == null ||  !attach_node.gameObject.activeSelf))
		{
			 Destroy(this.gameObject);
		}
  		
  		calc_pos();
  }
  
  
 
  public void pop(Transform atch ,Camera cam , Canvas cnv , Transform rcvr  ,int id=0 , int data=0 , bool _autodestroy=true)
  {
  	
  	// pop must be called before the first LateUpdate, because calc_pos reads canvas and camera
  	// without checks.
  	autodestroy = _autodestroy;
  	attach_node = atch;
   	canvas = cnv;
    	this.camera = cam;
  }
  
  
  public void calc_pos()
  {
   	if(attach_node!=null)
	{
		RectTransform rtt = this.gameObject.GetComponent<RectTransform>() ;
  		Vector3 anchoredPos;
  		
  		float w = canvas.GetComponent<RectTransform>().sizeDelta.x;
		float h = canvas.GetComponent<RectTransform>().sizeDelta.y;
  			
		Vector3 wp;
 		
 		wp = attach_node.transform.position ;
		wp +=offset3d; 
		Vector3 vpPos = camera.WorldToScreenPoint(wp); 
		
		if(autodestroy)
  		if(vpPos.z <= camera.nearClipPlane)
		{
 			Destroy(this.gameObject);
  		}
  
 		float px = (vpPos.x/Screen.width);
 		float py = (vpPos.y/Screen.height);
 		   
 		// The screen point becomes a fraction of the screen, then canvas units centred on zero. On
 		// an 800x600 canvas, the screen centre gives px = py = 0.5 and (0,0), and the right edge
 		// gives x = 400.
 		anchoredPos = new Vector3((w*px)-(w/2.0f),(py*h)-(h/2.0f));
 		
  		rtt.anchoredPosition = new Vector2(anchoredPos.x+offset2d.x,anchoredPos.y+offset2d.y);
   	}
  }
}
