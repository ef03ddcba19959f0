using UnityEngine;

public class prize_disappear : MonoBehaviour {

	private float timer;
	public float time = 5;



	// Use this for initialization
	void Start () {
	}

	/// <summary>
	/// Runs on every activation, so a pooled prize gets a fresh countdown and a restarted burst
	/// each time it is shown again.
	/// </summary>
	void OnEnable() {
		timer = time;
		transform.FindChild("boom").gameObject.GetComponent<ParticleSystem>().Clear();
		transform.FindChild("boom").gameObject.GetComponent<ParticleSystem>().Play();
	}
	
	// Update is called once per frame
	void Update () {
		// A timer already at or below zero stops counting, so a time of zero or less leaves the
		// prize active.
		if (timer > 0) {
			timer -= Time.deltaTime;
			if (timer <= 0) {
				gameObject.SetActive(false);
			}
		}

	}
}
