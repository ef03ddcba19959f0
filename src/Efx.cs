using UnityEngine;

/// <summary>
/// Visual effect. It only instantiates its prefab at the prefab's scale and runs the shared update.
/// </summary>
public class efx : super_class  {
	
	public efx() {}

	public override void initialize(bool soft = false)
	{
		if (!initialized)
		{
			initialized = true;
			
			// THIS BLOCK RUNS ONLY ONCE.
			instantiate();
			// Keeps the prefab's scale on the spawned instance.
			_instance.transform.localScale 	= get_prefab().transform.localScale;
		}

		// AND ANY OTHER THAT THE CHILD HAVE.
		post_initialize(soft);
	}

	// MAIN FUNCTIONS FOR EVERY STATE

	// LIFETIME EVENTS
	void Update()
	{
		// GENERIC UPDATE
		_update();
	}
}
