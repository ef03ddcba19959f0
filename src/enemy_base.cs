using UnityEngine;

/// <summary>
/// Base type for enemies; it adds nothing beyond super_class yet.
/// </summary>
public class enemy_base : super_class {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
