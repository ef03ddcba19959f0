/*
 * Drives timed gameplay events from an Animator state. On entry it resets its clocks and event
 * flags and resolves effect parents by name under the actor. On each update it turns the state's
 * normalized time into a progress value and fires each event once, when progress passes the
 * event's start percentage. On exit it switches hit, break and invulnerable off. Results reach the
 * character only through the command delegates, which a script assigns together with actor before
 * the state runs; any delegate left null is skipped.
 */
using UnityEngine;

public class anim_extra_state_machine : StateMachineBehaviour{

	[HideInInspector] public GameObject actor;

	public extra_anim_info extra;
	public bool loop;

	[HideInInspector]
	public HitCommandDelegate HitCommand;

	[HideInInspector]
	public BreakCommandDelegate BreakCommand;

	[HideInInspector]
	public StepCommandDelegate StepCommand;

	[HideInInspector]
	public ActionCommandDelegate ActionCommand;

	[HideInInspector]
	public InvulnerableCommandDelegate InvulnerableCommand;

	public OnEnterDelegate EnterDelegate;

	[HideInInspector]
	public OnExitDelegate ExitDelegate;

	[HideInInspector]
	public OnUpdateDelegate UpdateDelegate;

	private AudioSource audio_source;

	private float time;
	/// <summary>
	/// time is the last normalizedTime seen; _time is progress built from the differences between
	/// updates and is wrapped only when loop is set.
	/// </summary>
	private float _time;

	private int this_state;

	public delegate void BreakCommandDelegate(bool _b,float t);
	public delegate void HitCommandDelegate(bool _b);
	public delegate void InvulnerableCommandDelegate(bool _b);

	public delegate void ActionCommandDelegate(int act);

	public delegate void StepCommandDelegate(int ft);


	public delegate void OnEnterDelegate(AnimatorStateInfo st);
	public delegate void OnExitDelegate(AnimatorStateInfo st);
	public delegate void OnUpdateDelegate(AnimatorStateInfo st);

	//OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex){
		
		time = 0;
		_time = 0;

		this_state = stateInfo.fullPathHash;

		if(actor!=null){
			audio_source = actor.gameObject.GetComponent<AudioSource>();	
		}
		
		if(extra!=null && actor!=null){

			for(int it=0;it<extra.events.Length;++it){
				extra_efx_event e = extra.events[it];
				e.internal_done = false;

				// The lookup runs only while no parent is set: it scans every Transform under the
				// actor, inactive ones included, and stores the first whose GameObject name equals
				// node_parent. With no match, parent stays null and effects spawn at the actor's
				// position.
				if( e.efx.parent==null && e.efx.node_parent!=null){
					Component[] c = actor.GetComponentsInChildren(typeof(Transform),true);
					foreach(Transform tc in c){
						if(tc.gameObject.name == e.efx.node_parent){
							e.efx.parent = tc;
							break;
						}
					}
				}
			} 
		}

		if(EnterDelegate!=null){
			EnterDelegate(stateInfo);
		}
	}

    // OnStateUpdate is called on each Update frame between OnStateEnter and OnStateExit
    override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex){

    	// The hash stored on entry is compared here, so an update carrying another state's hash
    	// does nothing.
    	if(this_state != stateInfo.fullPathHash)
    		return;//error!

    	AnimatorClipInfo[] clips = animator.GetCurrentAnimatorClipInfo(layerIndex);
    	float l = clips.Length > 0 ? clips[0].clip.length : 0;
		// Progress grows by the change since the last update, so normalizedTime going from 0.9 to
		// 1.05 adds 0.15.
		_time += stateInfo.normalizedTime - time;

		
		time = stateInfo.normalizedTime;

		// With loop set, passing 1 clears every done flag and keeps the fraction (1.3 becomes
		// 0.3), so events fire again next cycle; without loop, no event runs again during this
		// visit.
		if(loop && _time>=1.0f ){

			if(extra!=null)
			for(int it=0;it<extra.events.Length;++it){
				extra.events[it].internal_done = false;
			}

			_time -= (Mathf.Floor(_time) );

		}

		if(extra!=null && _time<1.0f){

			for(int it=0;it<extra.events.Length;++it){

				extra_efx_event e = extra.events[it];

				// These flags mark an event started on this update, so its end check below cannot
				// switch the same command off in the same frame.
				bool hit_l = false;


				bool invulne_l = false;

				bool break_l = false;

				bool action_l = false;     


				// Range values are percentages: rangeStart 25 fires once _time reaches 0.25.
				if(!e.internal_done && _time >= e.time_range.rangeStart/100){
					if(e.command == anim_cmd.Step && StepCommand!=null){
						StepCommand(e.command_parameter);
					}


					if(e.command == anim_cmd.BreakAnim){
						if(BreakCommand!=null){
							BreakCommand(true,_time);
						}
						break_l = true;
					}

					if(e.command == anim_cmd.Hit){
						if(HitCommand!=null){
							HitCommand(true);
						}
						hit_l = true;
					}

					if(e.command == anim_cmd.Invulnerable){
						if(InvulnerableCommand!=null){
							InvulnerableCommand(true);
						}
						invulne_l = true;
					}
					if(e.command == anim_cmd.Action){
						if(ActionCommand!=null){
							ActionCommand(e.command_parameter);
						}
						action_l = true;
					}

					if(e.efx.prefab!=null){
						Transform t = Object.Instantiate(e.efx.prefab,new Vector3(0,0,0),Quaternion.Euler(0,0,0)) as Transform;
						// Without a parent the effect uses the actor's position and the prefab's
						// rotation; with one it is attached using the stored local offset and
						// Euler rotation.
						if(e.efx.parent == null){
							t.transform.position = actor.transform.position;
							t.transform.rotation = e.efx.prefab.rotation;
						}else{
							t.transform.SetParent(e.efx.parent);
							t.transform.localPosition = e.efx.offset;
							t.transform.localRotation = Quaternion.Euler(e.efx.rotation);
						}
					}

					if(e.sound.sound!=null){
						play_sound(e.sound.sound,1,false,0.9f + Random.value*0.2f);
					}

					e.internal_done = true;
				}
						

				// The off calls are not latched; once _time passes rangeEnd they are sent on every
				// update until _time reaches 1.
				if(!hit_l && _time >= e.time_range.rangeEnd/100 && e.command == anim_cmd.Hit){
					if(HitCommand!=null)
						HitCommand(false);
				}

				if(!invulne_l && _time >= e.time_range.rangeEnd/100 && e.command == anim_cmd.Invulnerable){
					if(InvulnerableCommand!=null)
						InvulnerableCommand(false);
				}

				if(!break_l && _time >= e.time_range.rangeEnd/100 && e.command == anim_cmd.BreakAnim){
					if(BreakCommand!=null)
						BreakCommand(false,_time);
				}

			}
		}

		if(UpdateDelegate!=null){
			UpdateDelegate(stateInfo);
		}
    }


    // OnStateExit is called when a transition ends and the state machine finishes evaluating this state
	override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex){

        // Sending off on exit covers events whose rangeEnd was never reached, for instance when
        // the state is left early. This and the flag reset happen only when actor is set.
        if(actor!=null){
        	if(HitCommand!=null)
        		HitCommand(false);
        	if(BreakCommand!=null)
        		BreakCommand(false,_time);
        	if(InvulnerableCommand!=null)
        		InvulnerableCommand(false);

			if(extra!=null)
			for(int it=0;it<extra.events.Length;++it){
				extra_efx_event e = extra.events[it];
				e.internal_done = false;
			} 
        }

		_time = 0;

		if(ExitDelegate!=null){
			ExitDelegate(stateInfo);
		}

    }

	public void play_sound(AudioClip clip, float v = 1f, bool loop = false, float pitch=1.0f) {
		// Volume is floored at 0.01, and nothing plays until OnStateEnter has found an AudioSource
		// on the actor.
		if(v<=0.0f) v=0.01f;
		if(clip != null && audio_source != null) {
			audio_source.volume = v;
			audio_source.loop = loop;
			audio_source.pitch = pitch;
			audio_source.PlayOneShot(clip);
		}
	}
}
