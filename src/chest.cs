using UnityEngine;
using UnityEngine.UI;

public class chest : super_class {
	chest_info ch_info;

	bool opened;

	//////////////////////////////////////////////////////////////
	public override bool _references_key(_keys k){
		_gamedata = game_data.Instance();
		// An item whose id equals the contents value matches only when its key is k; no item found
		// means no match.
		item i = _gamedata._game.get_item((int) contains);
		if (i != null && i.key == k){
			return true;
		}

		return false;

	}

	//////////////////////////////////////////////////////////////
	override public void initialize(bool soft = false){
		if (! initialized){
			initialized = true;

				instantiate();
			
			ch_info = _instance.gameObject.GetComponent<chest_info>();

		}

		post_initialize(soft);
		
		// A remembered, already opened chest starts in stop so the opening is not replayed.
		if (memorize && get_done()){
			_state_machine.set_initial_state((int) state.stop);
		}
				
	}

	//////////////////////////////////////////////////////////////
	internal override void state_idle_update(){
		// A chest marked done while idling goes straight to stop.
		if (memorize && get_done()){

			_state_machine.change_state((int) state.stop, 0);
		}
 
	}

	//////////////////////////////////////////////////////////////
	internal override void state_appear_update(){
		if (memorize && get_done()){

			_state_machine.change_state((int) state.stop, 0);
		}
	}

	//////////////////////////////////////////////////////////////
	internal override void state_open_enter(){
		hint_off();

		// release collectable
		ItemType collectible = ch_info.default_contains;
		if (contains != ItemType.None){
			collectible = contains;
		}

		// Random and None drop nothing, and the get_done check before done() makes the contents
		// drop only once.
		if (collectible != ItemType.Random && collectible != ItemType.None && ! get_done()){
			Debug.Log("releasing collectible");
			_gamedata._explorer.release_collectible(collectible, _instance.transform.position);
		}

		done();
	}

	//////////////////////////////////////////////////////////////
	void Update(){
		if (hint_debug != null){
			Text t = hint_debug.transform.GetChild(0).gameObject.GetComponent<Text>();
			t.text = get_done().ToString() + " " + ((state) _state_machine.get_state()).ToString();			
		}

		if (animsbank != null){
			animsbank.update();
		}

		// Every animation state is put back to normal speed each frame.
		if (animation != null){
			foreach (AnimationState anim in animation){
				anim.speed = 1f;
			
			}
		}

		_state_machine.update(Time.deltaTime);
		_update();
	}

	/// <summary>
	/// A chest that was never instantiated has no saved state to clear.
	/// </summary>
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
