using UnityEngine;

/// <summary>
/// Info point. Its dialog is shown elsewhere, and end_dialog releases the item and key once.
/// </summary>
public class info : super_class  {

	[Header("Info parameters")]
	[Space(32)]

	public string dialog;						// main dialog
	public Sprite image;
	// InfoObject Activation performs the action of releasing item I AM SO DUMB LMAO.
	public ItemType release_item = ItemType.None;
	public _keys release_key;
	
	private float dmp_angle = 0f;
	
	public info() {}
	
	// Force close
	public void end_dialog()
	{
		// This guard makes the release happen only once. Without memorize, the done flag is not
		// saved, so the release repeats after a reload.
		if (get_done() == false)
		{
			// Release item, could be empty and denotes empty.
			if (release_item != ItemType.None)
				_explorer.release_collectible(release_item, transform.position, null);

			// Release phantom keys.
			_explorer.set_key(release_key, true);

			// Mark as done.
			set_done(true);

			// Close object when reading dialog.
			if (memorize)
				save();
		}
	}

	public string get_dialogs()
	{
		return _gamedata.get_dialog(dialog);
	}

	// MANDATORY OVERWRITE OF VIRTUALS, DONT DO NOTHING IF YOU USE IT RAW!
	
	// Init called at prepare.


	public override void initialize(bool soft = false)
	{
		if (!initialized)
		{
			initialized = true;

			// THIS BLOCK RUNS ONLY ONCE.
			instantiate();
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
