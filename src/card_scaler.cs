/*
 * Sweeps the x scale along one sine cycle over a second, with negative values clamped to zero,
 * then waits four seconds and repeats.
 */
using UnityEngine;

public class card_scaler : MonoBehaviour {

	public float offset;
	private float timer;
	private float sz;
	private float pause;
	
	void Start () 
	{
		timer = 1.0f;
		pause = 0.0f;
	}
	
	void Update () 
	{
		if (pause>0.0f)
		{
			pause-=Time.deltaTime;
			if (pause <=0.0f)
			{
				timer = 1.0f;
				pause = 0.0f;
			}
		} else
		if (timer > 0.0f)
		{
			timer-=Time.deltaTime;
			sz = Mathf.Sin(offset + timer*6.28f);
			if (timer <=0.0f)
			{
				pause = 4.0f;
				timer = 0.0f;
			}
		}
		// The clamp holds x at zero during the cycle's negative half.
		if (sz<0.0f)
		{
			sz = 0.0f;
		}
		transform.localScale = new Vector3(sz,1.0f,1.0f);
	}
}
