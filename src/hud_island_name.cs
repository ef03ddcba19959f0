/*
 * Shows an island title, a bar and a subtitle that fade in and out once, then deactivates its own
 * object. show sets the fade timer to 1 and makes all three elements transparent, and Update
 * drives their alpha from the timer as it runs down.
 */
using UnityEngine;
using UnityEngine.UI;

public class hud_island_name : MonoBehaviour {

	public Text title;
	public RawImage bar;
	public Text subtitle;
	
	private float timer;
	
	// Use this for initialization
	void Start () {
	}
	
	public void show(string t, string s)
	{
		timer=1.0f;
		title.text = t;
		subtitle.text = s;
		
		Color c; 
		c = title.color;
		c.a = 0.0f;
		title.color = c;
		c = bar.color;
		c.a = 0.0f;
		bar.color = c;
		c = subtitle.color;
		c.a = 0.0f;
		subtitle.color = c;
	}
	
	public void hide()
	{
		this.gameObject.SetActive(false);
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(timer>0.0f)
		{
			// The timer drops by deltaTime/6 each frame, so the fade lasts about six seconds:
			// alpha is near 0 at timer 1, reaches 1 at timer 0.5, and returns near 0 at the end.
			float val = Mathf.Sin(timer*3.14f);
			Color c;
			c = title.color;
			c.a = val;
			title.color = c;
			c = bar.color;
			c.a = val;
			bar.color = c;
			c = subtitle.color;
			c.a = val;
			subtitle.color = c;
			timer-=Time.deltaTime/6.0f;
			
			if(timer<=0.0f)
				hide();
		}
	}
}
