using UnityEngine;

public class sgumming : MonoBehaviour {

	Vector3 s;
	float rand_offset;

	// Use this for initialization
	void Start () {
		s = transform.localScale;
		// A random phase keeps objects sharing this script from pulsing in step.
		rand_offset = Random.value * 1000;
	}
	
	// Update is called once per frame
	void Update () {
		// Real time keeps the pulse going while timeScale is zero; scale swings by 0.1 either way
		// around the start size.
		float f = Mathf.Sin( Time.realtimeSinceStartup * 5 + rand_offset) * 0.1f;
		transform.localScale = new Vector3 (s.x + f, s.y + f, s.z + f);
	}
}
