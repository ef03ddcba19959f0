/*
 * A falling object, driven by the shared super_class lifecycle, that fixes its position in the
 * world on first initialization and ignores collisions with the player. If it is remembered as
 * done, it switches itself off in initialize and whenever it is turned on. Every frame its
 * CharacterController moves down by the game's life_time_delta, and instance_reset clears and
 * saves its remembered state.
 */
using UnityEngine;

public class container : super_class {
	[Header("Container parameters")]
    [Space(32f)]
    public _keys operates_on_key;
	CharacterController controller;
	public container(){
	}
	//////////////////////////////////////////////////////////////
	override public void initialize(bool soft = false){
		if (! initialized){
			initialized = true;
				// Runs once per object, while post_initialize below runs on every call, including
				// soft ones.
				instantiate();
			
		}
		post_initialize(soft);
		controller = gameObject.GetComponent<CharacterController>();
		if (controller != null && controller.gameObject.activeSelf && _explorer.get_player() != null){
			Physics.IgnoreCollision(controller, _explorer.get_player().GetComponent<CharacterController>(), true);
		}

		if (_instance != null){
			item i = _instance.gameObject.GetComponent<item>();
			if (i != null){
				// Gives the item on the instance an id taken from this container.
				i.set_unique_id(this);
			}
		}

		if (memorize && get_done()){
			off();
		}

	}
	//////////////////////////////////////////////////////////////
	public override void _off(){

	}
	//////////////////////////////////////////////////////////////
	public override void _on(){
		if (memorize && get_done()){
			// Turning on a remembered, finished container only turns it off again, so it stays
			// hidden.
			off();
		}
	}
	void Start(){

	}
	//////////////////////////////////////////////////////////////
	// Update is called once per frame
	void Update(){
		if (controller != null){
			// Collision with the player, when one exists, is ignored again every frame.
			if (_explorer.get_player() != null)
				Physics.IgnoreCollision(controller, _explorer.get_player().GetComponent<CharacterController>(), true);
			// A fixed downward step per frame; with a life_time_delta of 0.02 the controller tries
			// to drop 0.02 units and stops where it collides.
			Vector3 dir = new Vector3(0f, -1f * _gamedata.life_time_delta, 0f);
			controller.Move(dir);	
		}

	}

	public void instance_reset(){
		// we don't have to do this for every instance!
		if (_instance == null){
			return;
		}

		if (memorize){
			set_done(false);
			save();
		}
	}


}
