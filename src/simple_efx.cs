/*
 * Plays a timeline of effect events counted in 30-per-second frames. Each event spawns its prefab
 * and plays its sound once its frame time is reached. When frames is positive, the timeline loops.
 * Nothing advances while game_data is missing or its life_time_delta is not positive.
 */
using UnityEngine;

public class simple_efx : MonoBehaviour 
{
	public efx_event[] events;
	public float frames;
	/// <summary>
	/// Elapsed time in seconds, not frames; it is compared against frame counts divided by 30.
	/// </summary>
	private float frame;

	private AudioSource audio_source;

	private game_data _gamedata;

	void Start()
	{
		// An AudioSource already on the object is used; one is added only when none exists.
		audio_source = gameObject.GetComponent<AudioSource>();
		if( audio_source == null )
			audio_source = gameObject.AddComponent<AudioSource>();
		
		_gamedata = game_data.Instance();
	}

	void Update()
	{
		if( _gamedata != null && _gamedata.life_time_delta > 0)
		{
			for( int i = 0; i < events.Length; i++ )
			{
				efx_event e = events[i];
				if( e.internal_done == true )
					continue;

				// The check runs before time is added, so an event at frame 0 fires on the first
				// active Update.
				if( frame >= e.frame / 30.0f )
				{
					if( e.prefab != null )
					{
						Transform e_tr = Instantiate( e.prefab, new Vector3( 0,0,0 ), Quaternion.Euler( 0,0,0 ) ) as Transform;
						if( e.parent == null )
						{
							// With no parent, the effect is placed at this object's world
							// position; with a parent, at the parent's local origin.
							e_tr.transform.position = this.transform.position;
						}
						else
						{
							e_tr.transform.SetParent( e.parent );
							e_tr.transform.localPosition = new Vector3( 0, 0, 0 );
						}
						e_tr.transform.localRotation = Quaternion.Euler( 0, 0, 0 );
					}

					if( e.sound != null )
					{
						// Pitch is randomized between 0.9 and 1.1.
						play_sound( e.sound, 1, false, 0.9f + Random.value * 0.2f );
					}

					e.internal_done = true;
				}
			}

			frame += Time.deltaTime;  

			if( frames > 0 )
			{
				// Example: frames 60 is a 2 s loop. A frame of 2.05 resets every event and wraps
				// to 0.05.
				if( frame >= frames / 30.0f )
				{
					for( int i = 0; i < events.Length; i++ )
					{
						events[i].internal_done = false;
					}
					frame = frame % ( frames / 30.0f );
				}
			}
		}
	}

	public void play_sound( AudioClip clip, float v = 1, bool loop = false, float pitch = 1.0f )
	{
		// A zero or negative volume becomes 0.01.
		if( v <= 0 )
			v = 0.01f;
		
		if( clip != null && audio_source != null )
		{
			// Volume, loop and pitch are set before PlayOneShot starts.
			audio_source.volume = v;
			audio_source.loop = loop;
			audio_source.pitch = pitch;
			audio_source.PlayOneShot( clip );
		}    
	}
}
