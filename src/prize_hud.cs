/*
 * Fades a UI Image and the Text on its first child along sin(timer·π) while timer runs from 1 to
 * 0, then destroys the object. Plain notices last 4 seconds; after set_given(true) they last 2
 * seconds, are dimmer and blink.
 */
using UnityEngine;
using UnityEngine.UI;


public class prize_hud : MonoBehaviour {

	private float frame = 0;
	private bool given = false;
	private float timer = 1;

	public void set_given(bool b) {
		given = b;
	}

	void Start () {
		timer = 1.0f;


		float alph = Mathf.Sin(timer * 3.14f);
		if (given) {
			alph = alph / 8;
		}

		gameObject.GetComponent<Image>().color = new Color(1, 1, 1, alph);
		transform.GetChild(0).gameObject.GetComponent<Text>().color = new Color(1, 1, 1, alph);

	}
	
	// Update is called once per frame
	void Update () {
		// frame advances 60 per second whatever the frame rate, so the blink below is dark for 8
		// of every 16 sixtieths of a second.
		frame += Time.deltaTime * 60;

		if (timer > 0) {
			if (given) {
				timer -= Time.deltaTime /2;
			}
			else {
				timer -= Time.deltaTime / 4 ;
			}
			if (timer <= 0) {
				Destroy(gameObject);
				return;
			}
		}

		float alph = Mathf.Sin(timer * 3.14f);
		if (given) {
			alph = alph / 4;
			if ((int)frame % 16 < 8) {
				alph = 0;
			}
		
		}

		gameObject.GetComponent<Image>().color = new Color(1, 1, 1, alph);
		transform.GetChild(0).gameObject.GetComponent<Text>().color = new Color(1, 1, 1, alph);

		RectTransform rt = gameObject.GetComponent<RectTransform>();

		// cos(timer·π) is about 0 at timer 0.5 and 1 at timer 0, so in the second half the notice
		// drifts up at a speed rising toward 50 units per second.
		if (timer <= 0.5f) {
			Vector3 pos = rt.anchoredPosition3D;
			pos.y += Mathf.Cos(timer * 2 * 1.57f) * 50 * Time.deltaTime;
			rt.anchoredPosition3D = pos;
		}
	}


}
