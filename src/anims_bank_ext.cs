/*
 * Plays legacy Animation clips where each AnimType entry holds lists of clips for enter, idle and
 * exit stages. Play finds the first entry of the requested type whose chosen stage has clips,
 * picks one slot, starts its clip and makes it current. update, called each frame after
 * initialize, runs the same event clock as anims_bank against that slot: it tracks the hit window,
 * fires effects and sounds once, and wraps or reports the end of the clip.
 */
using UnityEngine;


[System.Serializable]
public class anim_info_ext{
	/// <summary>
	/// Several entries may share a type; Play falls through to the next one when a stage is empty.
	/// </summary>
	public anims_bank_ext.AnimType type;
	public anim_slot[] enter;
	public anim_slot[] idle;
	public anim_slot[] exit;
}

public class anims_bank_ext : MonoBehaviour {
	
	public anim_info_ext[] anim_infos;
	
	public enum AnimState{
		enter,
		idle,
		exit
	}
	
	public enum AnimType{
		Open,
		Close,
		Appear,
		Disappear,
		Activate,
		Deactivate,
		Idle,
		Stop,
		Active,
		Attack,
		AttackEnter,
		AttackIdle,
		AttackExit,
		Hide,
		HideEnter,
		HideIdle,
		HideExit,
		Hit,
		Killed,
		Poke,
		Walk,
		Null
	}
	
	private AnimType current_anim_info = AnimType.Null;		//current anim playing
	
	public delegate void EndAnimDelegate(AnimType t, Transform caller);
	private EndAnimDelegate EndAnimEventCall;
	
	private float frame;							//anim frame (absolute time)
	
	private Animation animation;					//embedded animation
	
	/// <summary>
	/// Slot chosen by the last successful Play; update reads its events and clip.
	/// </summary>
	private anim_slot current_anim_slot;
	
	private AudioSource audio_source;
	
	private bool hit_enabled;
	
	private bool hit_done;
	
	public void initialize(){
		
		animation = gameObject.GetComponent<Animation>();
		
		audio_source = gameObject.GetComponent<AudioSource>();
		if(audio_source==null){
			audio_source = gameObject.AddComponent<AudioSource>();
		}
		
	}
	
	public bool get_hit_done(){
		return hit_done; 
	}
	
	public void set_hit_done(bool b){
		hit_done = b;
	}
	
	public bool get_hit_enabled(){
		return hit_enabled;
	}
	
	public AnimType get_current_anim_info(){
		return current_anim_info;
	}
	
	public void update(){
		
		if(current_anim_info != AnimType.Null){
			
			for(int i=0;i<current_anim_slot.events.Length;++i){
				efx_event e = current_anim_slot.events[i];
				// Only events with a window set hit_enabled, and the last such event in the array
				// decides.
				if(e.hit_time_range.magnitude > 0){
					
					float normalizedTime = frame/current_anim_slot.clip.length;
					
					if(normalizedTime >= e.hit_time_range.x && normalizedTime <= e.hit_time_range.y){

						hit_enabled = true;
					}else{
						hit_enabled = false;
					}
				}
				
				
				if(e.internal_done == true)
					continue;
				
				if(frame >= e.frame/30.0f){
					
					if(e.prefab!=null){
						Transform t = Object.Instantiate(e.prefab,new Vector3(0,0,0),Quaternion.Euler(0,0,0)) as Transform;
						if(e.parent == null){
							t.transform.position = transform.position;
						}else{
							t.transform.SetParent(e.parent);
							t.transform.localPosition = new Vector3(0,0,0);
						}
						// Unlike anims_bank, the effect gets identity local rotation rather than
						// the prefab's rotation, and sounds are never looped.
						t.transform.localRotation = Quaternion.Euler(0,0,0);
					}
					
					if(e.sound!=null){
						play_sound(e.sound,1,false,0.9f + Random.value*0.2f);
					}
					
					e.internal_done = true;
				}
			}
			
			if(animation!=null){
				foreach (AnimationState state in animation) {
					if(state.clip == current_anim_slot.clip){
						// Past the clip length, a non-looping clip reports its end on every
						// update; a looping one drops whole cycles, and its events stay done after
						// the first.
						if(frame >= state.length){
							hit_done = false;
							if(state.clip.wrapMode != WrapMode.Loop){
								EndAnimEvent(current_anim_info,transform);
							}else{
								frame -= Mathf.Floor(frame/state.length) * state.length;
							}
						}
						break;
					}
				}
			}
			
			
			
			
		}
		
		frame += Time.deltaTime;
	} 
	
	public void SetEndAnimFunction(EndAnimDelegate f){
		EndAnimEventCall = f;
	}
	
	private void EndAnimEvent(AnimType t, Transform caller){
		if(EndAnimEventCall!=null){
			EndAnimEventCall(t,caller);
		}
	}
	
	public void play_sound(AudioClip clip, float v = 1f, bool loop = false, float pitch=1.0f) {
		if(v<=0.0f) v=0.01f;
		if(clip != null && audio_source != null) {
			audio_source.volume = v;
			audio_source.loop = loop;
			audio_source.pitch = pitch;
			audio_source.PlayOneShot(clip);
		}
	}
	
	
	public void reset(){
		current_anim_info = AnimType.Null;
		frame = 0;
		if(animation != null)
			animation.Stop();
	}
	
	public void Play(AnimType a, AnimState st = AnimState.enter, int slot = -1){
		hit_done = false;
		hit_enabled = false;
		
		if(anim_infos!=null){
			// Entries are scanned in array order, and the loop stops after the first one that
			// yields a slot.
			for(int i=0;i<anim_infos.Length;++i){
				if(anim_infos[i].type == a){
					int n = 0;
					anim_slot anims = null;
					switch(st){
						case AnimState.enter:
						if(anim_infos[i].enter!=null && anim_infos[i].enter.Length>0){
							// With slot -1 the index is random: three clips and Random.value 0.7
							// give floor(2.1) = 2.
							if(slot == -1){
								// Random.value can reach 1, so the index wraps back to 0.
								n = Mathf.FloorToInt(Random.value * anim_infos[i].enter.Length) % anim_infos[i].enter.Length;
							}
							anims = anim_infos[i].enter[n];
						}
						break;
						case AnimState.idle:
						if(anim_infos[i].idle!=null && anim_infos[i].idle.Length>0){
							if(slot == -1){
								n = Mathf.FloorToInt( Random.value * anim_infos[i].idle.Length) % anim_infos[i].idle.Length;
							}
							anims = anim_infos[i].idle[n];
						}
						break;
						case AnimState.exit:
						if(anim_infos[i].exit!=null && anim_infos[i].exit.Length>0){
							if(slot == -1){
								n = Mathf.FloorToInt(Random.value * anim_infos[i].exit.Length) % anim_infos[i].exit.Length;
							}
							anims = anim_infos[i].exit[n];
						}
						break;
					}
					// A missing or empty stage leaves anims null and the search moves on. If
					// nothing matches, the current slot and type stay as they were, though the hit
					// flags were already reset.
					if(anims==null)
						continue;
					
					// A slot without a clip still becomes current, so its events run on the timer
					// alone.
					if(anims.clip != null){
						animation = gameObject.GetComponent<Animation>();
						animation.Rewind();
						animation.Play(anims.clip.name);
						animation.wrapMode = anims.clip.wrapMode;
					}
					
					current_anim_slot = anims;
					current_anim_info = a;
					
					frame = 0;
					
					for(int e=0;e<anims.events.Length;++e){
						efx_event efx= anims.events[e];
						efx.internal_done = false;
					}
					
					break;
				}
			}
		}
	}
	
}
