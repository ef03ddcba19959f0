using UnityEngine;

public class map_element : MonoBehaviour {

	[HideInInspector] public int idx;
	public bool hide = false;	

	public Sprite[] sprites;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		
		// A hidden element is drawn at half transparency; idx must be a valid index into sprites.
		if (hide) {
			gameObject.GetComponent<UnityEngine.UI.Image>().color = new Color(1,1,1,.5f);
		} else {
			gameObject.GetComponent<UnityEngine.UI.Image>().color = new Color(1,1,1,1);
		}
		gameObject.GetComponent<UnityEngine.UI.Image>().sprite = sprites[idx];
	}
}
