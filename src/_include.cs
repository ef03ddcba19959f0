/*
 * Declares shared enums for game flow, player states, animation commands, AR target kinds and zone
 * types, plus test_path, a MonoBehaviour that moves its first child along a naps_path found among
 * its children. Start picks the path once, and Update then places the child between two
 * consecutive path points each frame. Update also waits out per-point pauses and applies the
 * path_mode rule whenever the position runs past either end of the current segment.
 */
using UnityEngine;
using System;


public enum game_state
{
    none    = 0,
    front,
    explorer,
    questions,
    shop,
    ar,
    sea,
    map,
    quit,
    slots,
    confirm,
    the_end,

    /// <summary>
    /// Sits after the_end, so it equals the number of real states, 12.
    /// </summary>
    max
};




public enum player_state : int
{
    play            = 0,
    freeze,
    dead,
    dialog,
    dialog_info,
    doorin,
    doorout,
    stairout,
    stairin,
    fall,
    falling,

    /// <summary>
    /// Equals 11, the count of states before it.
    /// </summary>
    max

}


public enum anim_cmd
{
    none,
    Hit,
    BreakAnim,
    Step,
    Action,
    Invulnerable
};


public enum ar_tgt_type : int
{
    nave        = 0,
    teschio,
    timone,
    scrigno,
};



public enum ZoneType : int
{
    Hit         = 0,
    Fall,
    Slow,
    Ice,
    Water,
    Wind,
    Push,
    Shovel,
    Camera,
};


internal class empty_type
{
}


public class test_path : MonoBehaviour
{
	/// <summary>
	/// Direction flag; PingPong flips it at each end, and a negative speed inverts its meaning.
	/// </summary>
	public bool verse = false;
	public _path_mode path_mode = _path_mode.Once;
	public float speed = 3;
	int current_path_point=0;
	/// <summary>
	/// current_segment_pos is the fraction, 0 to 1, travelled from current_path_point toward the
	/// next point.
	/// </summary>
	float current_segment_pos=0, path_pause_timer=0;
	naps_path		path;


	void Start () 
	{
		// Takes the first child carrying a naps_path; without one, Update does nothing.
		foreach(Transform t in transform)
		{
			naps_path p = t.gameObject.GetComponent<naps_path>();
			if (p != null)
			{
				path = p;
				break;
			}
		}
		path_pause_timer	= 0;
		current_path_point = 0;
		current_segment_pos = 0;
	}
	
	void Update()
	{
		if (path != null && path.get_n_points() > 0)
		{
			Vector3 p0 = path.get_point(current_path_point),
				p1 = path.get_point(current_path_point+1),
				w = (p1-p0),
				pos = p0 + w*current_segment_pos;
			transform.GetChild(0).position = pos;
			if (path_pause_timer>0)
				path_pause_timer -= Time.deltaTime;
			else
			{
				// Converts speed into segment fraction per second: a 6-unit segment at speed 3
				// gives 0.5 per second, so the segment takes 2 seconds.
				float step = (1/(w.magnitude/Mathf.Abs(speed))) * Time.deltaTime;

				// Moves backward when verse is set with positive speed, or unset with zero or
				// negative speed.
				bool path_re = speed>0 ? verse : verse==false;
				
				if (path_re==false)
				{
					current_segment_pos += step;
					

					if (current_segment_pos>=1)
					{
						switch(path_mode)
						{
							case _path_mode.Loop :
								// Subtracting 1 keeps the overshoot, so 1.2 continues at 0.2 on
								// the next segment.
								current_segment_pos--;
								current_path_point = (current_path_point+1) % path.get_n_points();
								path_pause_timer = path.get_point_info(current_path_point).pause;
								break;
							case _path_mode.Once :
								// Advances only while a following segment exists; the last segment
								// starts at point n-2.
								if (current_path_point<path.get_n_points()-2)
								{
									++current_path_point;
									current_segment_pos--;
									path_pause_timer = path.get_point_info(current_path_point).pause;
								}
								else
									current_segment_pos = 1;
								break;
							case _path_mode.PingPong :
								if (current_path_point<path.get_n_points()-2)
								{
									++current_path_point;
									current_segment_pos--;
									path_pause_timer = path.get_point_info(current_path_point).pause;
								}
								else
								{
									current_segment_pos = 1;
									verse = verse==false;
								}
								break;
						}
					}
				}
				else
				{
					current_segment_pos -= step;
					
					if (current_segment_pos<=0)
					{
						switch(path_mode)
						{
							case _path_mode.Loop :
								current_segment_pos++;
								current_path_point--;
								if (current_path_point<0)
									current_path_point+=path.get_n_points();
								path_pause_timer = path.get_point_info(current_path_point).pause;
								break;
							case _path_mode.Once :
								if (current_path_point>0)
								{
									--current_path_point;
									current_segment_pos++;
									path_pause_timer = path.get_point_info(current_path_point).pause;
								}
								else
									current_segment_pos = 0;
								break;
							case _path_mode.PingPong :
								if (current_path_point>0)
								{
									--current_path_point;
									current_segment_pos++;
									path_pause_timer = path.get_point_info(current_path_point).pause;
								}
								else
								{
									current_segment_pos = 0;
									verse = verse==false;
								}
								break;
						}
					}
				}
				
			}


		}
	}
}
