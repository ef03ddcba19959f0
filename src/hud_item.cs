using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds references to one inventory slot's widgets for other code to fill in.
/// </summary>
public class hud_item : MonoBehaviour 
{
	public Text value;
 	public Transform image;
 	public Transform info;
 	public Transform check;
 	
	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
		
	}
}
