using UnityEngine;

public class ptc_kill : MonoBehaviour {

	ParticleSystem ptc;
	float tm = 10;

	// Use this for initialization
	void Start () {
	
		ptc = gameObject.GetComponent<ParticleSystem>();
	}
	
	// Update is called once per frame
	void Update () {
	
		tm -= Time.deltaTime;

		// Destruction waits ten seconds, and only if a particle system was found.
		if (ptc && tm <= 0.0f) {
			Destroy(gameObject);
		}
	}
}
