/*
 * Plays clips on a legacy Animation component and runs per-clip effect events against its own
 * clock. initialize copies the named anim_info fields into an array indexed by AnimType and finds
 * or adds an AudioSource. Play starts a clip, zeroes the clock and clears event flags. update,
 * called by the owner each frame, fires due events, tracks the hit window, and either wraps the
 * clock for looping clips or reports the end through the delegate given to SetEndAnimFunction. The
 * needed order is initialize, then Play, then update.
 */
using UnityEngine;


[System.Serializable]
public class efx_event{
	/// <summary>
	/// Event time in frames; update divides it by 30, so frame 15 fires 0.5 seconds into the clip.
	/// </summary>
	public float frame;
	public Transform prefab;
	public Transform parent;
	public bool tremble;
	public AudioClip sound;
	public bool loop_sound;
	/// <summary>
	/// x and y bound the hit window as fractions of clip length; a zero vector means the event has
	/// no window.
	/// </summary>
	public Vector2 hit_time_range;

	/// <summary>
	/// Set once the event fires and cleared by Play, so each play fires it once.
	/// </summary>
	internal bool internal_done;
}

[System.Serializable]
public class anim_slot{
	public AnimationClip clip;
	public efx_event[] events;
}

[System.Serializable]
public class anim_info{
	public AnimationClip clip;
	public efx_event[] events;
}

public class anims_bank : MonoBehaviour {

	public enum AnimState{
		enter,
		idle,
		exit
	}

	public anim_info open;
	public anim_info close;
	public anim_info activate;
	public anim_info deactivate;
	public anim_info appear;
	public anim_info disappear;
	public anim_info idle;
	public anim_info stop;
	public anim_info active;
	public anim_info walk;
	public anim_info attack;
	public anim_info hide;
	public anim_info attack_enter;
	public anim_info attack_idle;
	public anim_info attack_exit;
	public anim_info hide_enter;	
	public anim_info hide_idle;	
	public anim_info hide_exit;	
	public anim_info hit;
	public anim_info killed;
	public anim_info opened;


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
		Opened,
		Walk,
		Null
	}

	private AnimType current_anim_info = AnimType.Null;		//current anim playing

	public delegate void EndAnimDelegate(AnimType t,Transform caller);
	private EndAnimDelegate EndAnimEventCall;

	/// <summary>
	/// Seconds since Play, advanced by update.
	/// </summary>
	private float frame;							//anim frame (absolute time)
	
	private Animation animation;					//embedded animation

	private anim_info[] anim_infos;					//all animations

	private AudioSource audio_source;

	private bool hit_enabled;

	private bool hit_done;




	public void initialize(){

		animation = gameObject.GetComponent<Animation>();
		// Null doubles as the count of real types, so the array has no slot for it.
		anim_infos = new anim_info[(int)AnimType.Null];
		anim_infos[(int)AnimType.Open] = open;
		anim_infos[(int)AnimType.Close] = close;
		anim_infos[(int)AnimType.Activate] = activate;
		anim_infos[(int)AnimType.Deactivate] = deactivate;
		anim_infos[(int)AnimType.Appear] = appear;
		anim_infos[(int)AnimType.Disappear] = disappear;
		anim_infos[(int)AnimType.Idle] = idle;
		anim_infos[(int)AnimType.Stop] = stop;
		anim_infos[(int)AnimType.Active] = active;
		anim_infos[(int)AnimType.Attack] = attack;
		anim_infos[(int)AnimType.AttackEnter] = attack_enter;
		anim_infos[(int)AnimType.AttackIdle] = attack_idle;
		anim_infos[(int)AnimType.AttackExit] = attack_exit;
		anim_infos[(int)AnimType.Hide] = hide;
		anim_infos[(int)AnimType.HideEnter] = hide_enter;
		anim_infos[(int)AnimType.HideIdle] = hide_idle;
		anim_infos[(int)AnimType.HideExit] = hide_exit;
		anim_infos[(int)AnimType.Hit] = hit;
		anim_infos[(int)AnimType.Killed] = killed;
		anim_infos[(int)AnimType.Walk] = walk;
		anim_infos[(int)AnimType.Opened] = opened;

		// An AudioSource already on the object is used; one is added only when none exists.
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

			for(int i=0;i<anim_infos[(int)current_anim_info].events.Length;++i){
				efx_event e = anim_infos[(int)current_anim_info].events[i];
				// Only events with a window touch hit_enabled, and each overwrites it, so with
				// several windows the last event in the array decides. Example: clip 2 s and frame
				// 0.6 give 0.3, inside a window of (0.25, 0.5).
				if(e.hit_time_range.magnitude > 0){

					float normalizedTime = frame/anim_infos[(int)current_anim_info].clip.length;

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
						t.transform.rotation = e.prefab.rotation;
					}

					if(e.sound!=null){
						play_sound(e.sound,1,e.loop_sound,0.9f + Random.value*0.2f);
					}

					e.internal_done = true;
				}
			}

			if(animation!=null){
				// Once the clock passes the clip's length, a non-looping clip reports its end on
				// this and every later update until Play or reset changes the state. A looping
				// clip drops whole cycles instead: length 2 and frame 4.5 give 0.5. Done flags are
				// not cleared on wrap, so events fire only in the first cycle.
				foreach (AnimationState state in animation) {
					if(state.clip == anim_infos[(int)current_anim_info].clip){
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

		// The clock advances even when no animation is set.
		frame += Time.deltaTime;
	} 

	public void SetEndAnimFunction(EndAnimDelegate f){
		EndAnimEventCall = f;
	}

	private void EndAnimEvent(AnimType t,Transform caller){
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
			// A looping sound replaces the source's clip and plays continuously; other sounds use
			// PlayOneShot and can overlap.
			if(loop){
				audio_source.clip = clip;
				audio_source.Play();
			}else{
				audio_source.PlayOneShot(clip);
			}
		}
	}


	public void reset(){
		current_anim_info = AnimType.Null;
		frame = 0;
		if(animation != null)
			animation.Stop();
	}

	public void Play(AnimType a, AnimState st = AnimState.enter, int slot = 0 ){
		hit_done = false;
		hit_enabled = false;

		if(anim_infos!=null && a!=AnimType.Null){
			if(anim_infos[(int)a].clip!=null){

				animation = gameObject.GetComponent<Animation>();
				animation.Rewind();

				//single animation
				if(anim_infos[(int)a].clip != null){
					// The clip plays only if the Animation component holds one of the same name;
					// wrapMode is copied from the asset so the component loops the same way.
					AnimationClip _clip = animation.GetClip(anim_infos[(int)a].clip.name);
					if(_clip != null){
						animation.Play(anim_infos[(int)a].clip.name);
						animation.wrapMode = anim_infos[(int)a].clip.wrapMode;
					}
				}

			}
		}

		// Type and clock are set even when no clip was started, so update still fires the events
		// on the timer.
		current_anim_info = a;
		frame = 0;

		if(anim_infos!=null && a!=AnimType.Null)
		for(int i=0;i<anim_infos[(int)current_anim_info].events.Length;++i){
			efx_event e = anim_infos[(int)current_anim_info].events[i];
			e.internal_done = false;
		}
	}

}
