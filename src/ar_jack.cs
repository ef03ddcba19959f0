/*
 * Turns a character toward an opponent and detects sword clashes during the animation's hit
 * windows. Start registers hit_enable and break_anim_enable with every anim_extra_state_machine on
 * the Animator, so the animation states open and close the window. Update picks a target and turns
 * smoothly toward it. While the window is open and no clash has happened yet, it compares the
 * centers of both swords' sphere colliders and spawns sparks and a sound on contact.
 */
using UnityEngine;

public class ar_jack : MonoBehaviour {

	public Transform[] targets;

	private AudioSource audio_source;

	private float dmp_angle;

	private bool break_anim_enabled;
	private bool hit_enabled;
	private bool hit_done;

	public Transform attached_sword;

	game_data _gamedata;

	// Use this for initialization
	void Start () {
		_gamedata = game_data.Instance();
		gameObject.GetComponent<actor>().no_shield();
		audio_source = null;
		if(gameObject.GetComponent<AudioSource>()==null){
			audio_source = gameObject.AddComponent<AudioSource>();
		}
		// Whether found or just added, the object's AudioSource is used.
		audio_source = gameObject.GetComponent<AudioSource>();
		
		Animator anim = GetComponent<Animator>();
		var registeredEventCallbacks = anim.GetBehaviours<anim_extra_state_machine>();
		for (int i = 0; i < registeredEventCallbacks.Length; i++)
		{
			registeredEventCallbacks[i].actor = gameObject;

			registeredEventCallbacks[i].HitCommand = hit_enable;
			registeredEventCallbacks[i].BreakCommand = break_anim_enable;
		}
	}

	public void break_anim_enable(bool _b ,float t){
		break_anim_enabled = _b;
	}


	/// <summary>
	/// Opening a window clears hit_done, so each window allows one clash.
	/// </summary>
	public void hit_enable(bool _b){
		if(_b==true){
			hit_done = false;
		}
		hit_enabled = _b;
	}


	// Update is called once per frame
	void Update () {

		SphereCollider collider1 = null;
		SphereCollider collider2 = null;
		if(attached_sword!=null)
			collider1 = attached_sword.gameObject.GetComponent<SphereCollider>();

		Transform target = null;

		if(targets!=null){
			for(int i=0;i<targets.Length;++i){
				// The last non-null entry other than this object wins.
				if(targets[i]!=null && targets[i] != transform){
					target = targets[i];
				}
			}
		}

		if(target != null){

			// Yaw comes from the x/z offset plus 90 degrees, so an opponent straight along +x
			// gives 90. The parent's yaw is added because the result is written as a local
			// rotation, which needs a parent.
			float angle = Mathf.Atan2(target.position.z - transform.position.z,target.position.x - transform.position.x)*Mathf.Rad2Deg + 90;
			Vector3 localRot = transform.localRotation.eulerAngles;
			angle += transform.parent.rotation.eulerAngles.y;
			localRot.y = Mathf.SmoothDampAngle(localRot.y,angle,ref dmp_angle,0.25f,500);

			transform.localRotation = Quaternion.Euler(localRot);

			if(hit_enabled && !hit_done)
			{
				// The target must carry ar_jack.
				ar_jack _ar = target.gameObject.GetComponent<ar_jack>();
				if(_ar.attached_sword!=null)
					collider2 = _ar.attached_sword.gameObject.GetComponent<SphereCollider>();

				if(collider1!=null && collider2!=null)
				{

					Vector3 c1 = attached_sword.transform.TransformPoint(collider1.center);
					Vector3 c2 = _ar.attached_sword.transform.TransformPoint(collider2.center);
					// The contact radius is half this sword's x scale: with scale 0.4, the centers
					// must be closer than 0.2.
					float r = collider1.transform.lossyScale.x/2;

					float d = Vector3.Distance(c1,c2);
					if(d < r){

						Transform hit_efx =  UnityEngine.Object.Instantiate(_gamedata._game.ptc_sparkles,(c1+c2)/2,new Quaternion(0,0,0,1)) as Transform;
						hit_efx.transform.localScale = new Vector3(50 + Random.value*50,50 + Random.value*50,50 + Random.value*50);
						play_sound(_gamedata.game_params.snd_hit_sword);

						// Further clashes are blocked until the next window opens.
						hit_done = true;

						((GameObject.Find("bracelet").gameObject).GetComponent<bracelet>()).voice_off_timer--;
					}
				}
			}

		}

	}






	public void play_sound(AudioClip clip, float v = 1f, bool loop = false, float pitch=1.0f) {
		if(v<=0.0f) v=0.01f;
		if(clip != null && audio_source != null) {
			audio_source.PlayOneShot(clip);
			audio_source.volume = v;
			audio_source.loop = loop;
			audio_source.pitch = pitch;
		}
	}

}
