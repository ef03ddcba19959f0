/*
 * Fires timed particle and sound effects while an animation state plays. extra_efx_event describes
 * one effect with a time window, a command, a particle and a sound. anim_extra holds an event list
 * between start and end, and update, fed the current AnimatorStateInfo, spawns each event's effect
 * once the clip time passes its start. get_hit_command reports whether the current time lies
 * inside any Hit window. The Unity Update is empty, so nothing happens unless start and update are
 * called.
 */
using UnityEngine;


[System.Serializable]
public class extra_efx_event_particle
{
	public Transform	prefab;
	public Transform	parent;
	public string		node_parent;
	public Vector3		offset;
	public Vector3		rotation;
	public bool			tremble;
}

[System.Serializable]
public class extra_efx_event_sound
{
	public AudioClip	sound;
	public bool			loop_sound;
}

[System.Serializable]
public class extra_efx_event {
	/// <summary>
	/// anim_extra reads the times as seconds of the clip (clip length times normalized time);
	/// anim_extra_state_machine reads them as percentages of the clip.
	/// </summary>
	[MinMaxRangeAttribute(0,100)]
	public MinMaxRange				time_range;
	public anim_cmd 				command;
	public int 						command_parameter;
	public extra_efx_event_particle	efx;
	public extra_efx_event_sound	sound;
	
	/// <summary>
	/// Set once an event has fired; start clears it so the effect can fire again on the next run.
	/// </summary>
	internal bool					internal_done;
}

[System.Serializable]
public class extra_anim_info
{
	public extra_efx_event[] 	events;
}

public class anim_extra : MonoBehaviour {
	extra_anim_info 	extra;
	GameObject			actor;
	AudioSource			audio_source;
	
	/// <summary>
	/// Clip time in seconds from the last update call; get_hit_command reads this stored value.
	/// </summary>
	float				time;
	
	void Start () 
	{

	}
	
	void Update () 
	{
	
	}
	
	/// <summary>
	/// True when any Hit event's window contains time, with both ends inclusive; false when no info
	/// is active or no Hit window matches.
	/// </summary>
	public bool get_hit_command()
	{
		bool b = false;
		if( extra != null )
		{
			for( int i = 0; i < extra.events.Length; i++ )
			{
				extra_efx_event ev = extra.events[ i ];
					
				if( ev.command != anim_cmd.Hit ) continue;
				if( time >= ev.time_range.rangeStart && time <= ev.time_range.rangeEnd )
				{
					b = true;
				}
			}
		}
		return b;
	}
	
	public void end()
	{
		extra = null;
	}
	
	public void start( extra_anim_info _ex , GameObject _actor )
	{
		time			= 0.0f;
	
		extra			= _ex;
		this.actor		= _actor;
		if( this.actor != null )
		{
			audio_source = this.actor.gameObject.GetComponent< AudioSource >();
		}
		
		if( extra != null )
		{
			for( int i = 0; i < extra.events.Length; i++ )
			{
				extra_efx_event ev = extra.events[ i ];
				
				ev.internal_done = false;
				
				// Resolves node_parent by name among all children, inactive ones included, and
				// takes the first match; the Transform found is stored on the event itself, so
				// later starts with the same info skip the search.
				if( ev.efx.parent == null && ev.efx.node_parent != null )
				{
					Component[] children =  gameObject.GetComponentsInChildren( typeof( Transform ) , true );
					foreach( Transform child in children )
					{
						if( child.gameObject.name == ev.efx.node_parent )
						{
							ev.efx.parent = child;
							
							break;
						}
					}
				}
			}
		}
	}
	
	public void update( AnimatorStateInfo stateInfo )
	{
		if( extra == null || actor == null ) return;
		
		// Seconds into the clip: a length of 2 s at normalizedTime 0.5 gives 1.0, which fires
		// every pending event whose rangeStart is 1.0 or less. rangeEnd isn't checked here, and a
		// looping state past normalizedTime 1 keeps time growing.
		time = stateInfo.length * stateInfo.normalizedTime;
		for( int i = 0; i < extra.events.Length; i++ )
		{
			extra_efx_event ev = extra.events[ i ];
			
			if( ev.internal_done ) continue;
			
			if( time >= ev.time_range.rangeStart )
			{
				if( ev.efx.prefab != null )
				{
					/* Lanzar la particula */
					Transform trans = Instantiate( ev.efx.prefab , new Vector3( 0.0f , 0.0f , 0.0f ) , 
					 										Quaternion.Euler( 0.0f , 0.0f , 0.0f ) ) as Transform;
					// Without a parent the particle is placed at this object's world position;
					// with one it is attached at the parent's origin.
					if( ev.efx.parent == null )
					{
						trans.transform.position = transform.position;
					}
					else
					{
						trans.transform.SetParent( ev.efx.parent );
						trans.transform.localPosition = new Vector3( 0.0f , 0.0f , 0.0f );
					}
					trans.transform.localRotation = Quaternion.Euler( 0.0f , 0.0f , 0.0f );
				}
				
				if( ev.sound.sound != null )
				{
					// Pitch is randomised between 0.9 and 1.1.
					play_sound( ev.sound.sound , 1.0f , false , 0.90f + Random.value * 0.2f );
				}
	
				
				ev.internal_done = true;
			}
		}
	}
	
	public void play_sound( AudioClip clip , float v = 1 , bool loop = false , float pitch = 1.0f )
	{
		// Volume is floored at 0.01, and volume, loop and pitch are set on the actor's AudioSource
		// after the clip has started.
		if( v <= 0.0f ) v = 0.01f;
		if( clip != null && audio_source != null )
		{
			audio_source.PlayOneShot( clip );
			audio_source.volume = v;
			audio_source.loop = loop;
			audio_source.pitch = pitch;
		}
	}
}
