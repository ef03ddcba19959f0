/*
 * A switch bound to one explorer key: operate flips the key, and the state machine follows the key
 * rather than the local flag, going active when it reads true and idle when it reads false.
 * touch_once allows a single operation until reset or the next initialize. Update drives
 * animations, the state machine and _update each frame.
 */
using UnityEngine;

//--------------------------------------------------
// Permite activar/desactivar elementos (decorados)
// de la escena
// Las instances contendran un Collider para poder ser
// interactuadas
//--------------------------------------------------
public class lever : super_class {
	//interface
	[Header("Lever parameters")][Space (32)]
	public _keys operates_on_key;
	public bool touch_once=false;
	[HideInInspector] public bool touched=false;
	
	private bool state=false;
	
	public override bool _references_key(_keys k) {
		if(operates_on_key==k) return true;
		return false;
	}
	
	#region MAIN_METHODS
	//--------------------------------------------------------------------
	// Resetea el elemento
	//--------------------------------------------------------------------
	public void reset() {
		state=false;
		touched=false;
		idle();
		
		if(animsbank!=null)
			animsbank.Play(anims_bank.AnimType.Idle,anims_bank.AnimState.enter,0);
	}
	//--------------------------------------------------------------------
	// Inicializa el elemento y lo prepara para su uso
	//--------------------------------------------------------------------
	public override void initialize(bool soft=false) {
		// Introducimos una instance en la escena
		if(!initialized) {
			initialized=true;
			
			instantiate();
		}
		
		post_initialize(soft);
		
		// Fijamos los parámetros del prefab
		_instance.transform.localScale=_prefab.localScale;
		// State is re-read from the key on each initialize, so the lever reflects a key set
		// elsewhere.
		state=_explorer.get_key(operates_on_key);
		touched=false;
	}//
	
	public void operate() {
		// With touch_once set, only the first call after reset or initialize changes the key.
		if(touch_once && touched) return;
		
		touched=true;
		state^=true;
		// Writing the key is what moves the state machine, since both state updates poll it.
		_explorer.set_key(operates_on_key,state,true);
	}
	
	// Update is called once per frame
	void Update () {
		if(hint_debug!=null) 
			hint_debug.transform.GetChild(0).gameObject.GetComponent<UnityEngine.UI.Text>().text=((super_class.state)_state_machine.get_state()).ToString()+" "+animsbank.get_current_anim_info();
		
		if(animsbank!=null)
			animsbank.update();
		
		_state_machine.update(Time.deltaTime);
		_update();
	}//
	#endregion
	
	#region STATE_MACHINE
	internal override void state_idle_update() {
		state=_explorer.get_key(operates_on_key);
		if(state) activate(false);
	}
	
	internal override void state_active_update() {
		state=_explorer.get_key(operates_on_key);
		if(!state)
			idle();
	}
	#endregion
	
	/// <summary>
	/// When the Activate animation ends, the Active animation is started.
	/// </summary>
	internal override void end_anim(anims_bank.AnimType t,Transform caller) {
			switch(t) {
				case anims_bank.AnimType.Activate:
					animsbank.Play(anims_bank.AnimType.Active,anims_bank.AnimState.enter,0);
					break;
			}
	}
}//
