/*
 * Runs states identified by integers, each with optional enter, update and exit delegates held in
 * arrays. Callers call init, register each state with set_state, then call update every frame. The
 * first update enters the initial state. change_state runs the old state's exit and then the new
 * state's enter. A per-state timer and an optional delayed change are both advanced in update.
 */
using UnityEngine;

public class state_machine
{
	// State ids, matching game_state.
	public const int ID_NONE = 0;
	public const int ID_FRONT = 1;
	public const int ID_EXPLORE = 2;
	public const int ID_QUESTIONS = 3;
	public const int ID_AR = 5;
	public const int ID_QUIT = 8;
	public const int ID_SLOTS = 9;
	public const int ID_CONFIRM = 10;
	public const int ID_THE_END = 11;

	public delegate void state_enter();
	public delegate void state_exit();
	public delegate void state_update();

	private int initial_state;
	
	private int current_state;
	private int prev_state;
	
	/// <summary>
	/// Seconds left before the pending delayed change fires; 0 or less means none is pending.
	/// </summary>
	private float delay;
	private int delay_next_state;
	private float delay_next_timer;

	private bool initialized = false;

	/// <summary>
	/// Countdown set on entering a state; it is lowered only while that state's update delegate
	/// exists.
	/// </summary>
	private float timer;
	
	public state_exit[] state_exit_methods;

	public state_update[] state_update_methods;

	public state_enter[] state_enter_methods;

	/// <summary>
	/// Clears the current state, so the next update enters the initial state again without running
	/// an exit.
	/// </summary>
	public void reset()
	{
		current_state = prev_state = -1;
		initialized = false;
	}

	public void set_initial_state( int st )
	{ 
		initial_state = st;
	}

	public void set_state( int st, state_enter ent, state_update upd, state_exit ext )
	{
		// st must be below the num_states given to init.
		state_enter_methods[st] = ent;
		state_update_methods[st] = upd;
		state_exit_methods[st] = ext;
	}

	public float get_timer()
	{
		return timer; 
	}

	public int get_state()
	{
		return current_state;
	}

	public int get_prev_state()
	{
		return prev_state;
	}

	public void change_state_delayed( int next_state, float dltime, float time = 0 )
	{
		// A delay of zero or less cancels any pending delayed change and switches at once;
		// otherwise it replaces any pending delayed change.
		if( dltime <= 0 )
		{
			delay = 0;
			change_state( next_state, time );
		}
		else
		{
			delay_next_state = next_state;
			delay_next_timer = time;
			delay = dltime;
		}
	}
		
		
	public void change_state( int next_state, float time = 0 )
	{
		// prev_state is overwritten even when the change does not take effect.
		prev_state = current_state;

		if( prev_state != -1 )
		{
			if( state_exit_methods != null && prev_state < state_exit_methods.Length )
			{
				// Changing to the current state runs neither exit nor enter and leaves the timer
				// as it was.
				if( prev_state != next_state )
				{
					if( state_exit_methods[ prev_state ] != null )
					{
						state_exit_methods[ prev_state ]();
					}
				}
			}
		}

		if( next_state != -1 )
		{
			if( state_enter_methods != null 
				&& prev_state != next_state 
				&& next_state < state_enter_methods.Length )
			{
				if( state_enter_methods[ next_state ] != null )
				{
					state_enter_methods[ next_state ]();
					
					// current_state and timer change only when next_state has an enter delegate.
					current_state = next_state;

					timer = time;
				}
			}	
		}
	}

	public void init( int init_state, int num_states  )
	{
		state_enter_methods = new state_enter[ num_states ];
		state_exit_methods = new state_exit[ num_states ];
		state_update_methods = new state_update[ num_states ];
		
		initial_state = init_state;
		
		current_state = prev_state = -1;
		initialized = false;
	}

	public void start()
	{

	}

	void Start() 
	{

	}

	public void initialize()
	{
		if( initialized == false )
		{
			change_state( initial_state, 0 );

			initialized = true;
		}
	}

	public void update( float dt )
	{
		initialize();
		
		if( dt > 0.0f && initialized && current_state != -1 )
		{
			if( state_update_methods != null && current_state < state_update_methods.Length )
			{
				if( state_update_methods[current_state] != null )
				{
					state_update_methods[current_state]();

					// Decremented only while positive, so it can end slightly below zero.
					if( timer > 0 )
						timer -= dt;
				}
			}
		}

		// dt of 0 or less pauses both state updates and the delay. A delayed change fires after
		// the current state's update in the frame the delay crosses zero; for example, 0.5 with dt
		// 0.2 fires on the third update.
		if( dt > 0.0f && delay > 0 )
		{
			delay -= dt;

			if( delay <= 0 )
			{
				change_state( delay_next_state, delay_next_timer );
			}
		}
	}

}
