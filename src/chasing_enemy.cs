/*
 * Runs one enemy through a state machine of idle, walk, attack, hide, appear, respawning and
 * killed states, reading its tuning from an enemy_info component on the instantiated object. Each
 * frame Update measures distance and bearing to the player, tints materials after a hit, steps the
 * state machine with a delta that drops to zero during dialog, then applies the move vector the
 * states built through the CharacterController, or directly when there is none. Walking follows a
 * naps_path child when it has more than two points; otherwise the enemy wanders or chases a target
 * point kept within walk range of origin. When life reaches zero, the killed state either respawns
 * the instance or disables the object and sets activate_key. Enemies with generate_childs spawn
 * new chasing_enemy objects at "gp" marker positions while hiding and track the used points in a
 * bitmask, which each child clears when it dies.
 */
using UnityEngine;

public class chasing_enemy : super_class
{
	// comportamientos genericos para enemigos

	[Space(32f)]
	[Header("Chasing Enemy parameters")]
	public	_keys						activate_key=_keys.none; // esta key se activara cuando el enemigo muera, sirve para los puzzles con las zonas de respawn

	/// <summary>
	/// When false, the final death sets killed_locally, so later initialize and _post_initialize
	/// calls keep the enemy off.
	/// </summary>
	public bool							always_reset_local_killing=false;
	/// <summary>
	/// Chooses how current_path_point advances each time a path point is reached or its pause ends.
	/// </summary>
	public _path_mode                   path_mode = _path_mode.Loop;

	/// <summary>
	/// Number of deaths before the enemy is switched off for good; copied into _lives by
	/// initialize.
	/// </summary>
	public
	int									lives=1;

	/// <summary>
	/// Set from outside; check_collision damages the player only while this and hit_enabled are
	/// both true.
	/// </summary>
	[HideInInspector]
	public
	bool								colliding_with_player=false;
	
	

	/// <summary>
	/// Null when the instance has no CharacterController; Update then moves the transform directly
	/// and ignores gravity.
	/// </summary>
	CharacterController					controller;
	Rigidbody							rbody;




	// aparicion desde puntos de generacion
	int									generation_idx=-1;

	/// <summary>
	/// The enemy that spawned this one; state_killed_enter frees its generation point bit.
	/// </summary>
	chasing_enemy						generator;

	
	/// <summary>
	/// Shared SmoothDampAngle velocity used by every yaw turn in this class.
	/// </summary>
	float								dmp_angle;

	enemy_info							en_info;
	
	/// <summary>
	/// Remaining whole deaths, decremented once per completed killed state.
	/// </summary>
	float								_lives;
	/// <summary>
	/// Current movement speed, re-rolled in state_walk_enter as 1 to 2 times walk_speed or
	/// chase_speed.
	/// </summary>
	float								_speed;
	float								_range;
	/// <summary>
	/// Countdown to the next bullet fired in the hide state.
	/// </summary>
	float								fire_time;
	/// <summary>
	/// Set to 1 by a damaging hit and decayed to 0 over enemy_impact_time seconds; while above 0 it
	/// blocks AI, warnings and push-back, and scales the hit tint.
	/// </summary>
	float								hit_time;
	/// <summary>
	/// Alternates 0 and 1 on each damaging hit and is sent to the animator "hit" float to pick a
	/// hit variant.
	/// </summary>
	int									hit_num;
	float								life;

	naps_path							path;
	/// <summary>
	/// Index of the path point being walked to; current_path_verse is the PingPong direction (0
	/// forward, 1 backward).
	/// </summary>
	int									current_path_point=0;
	int									current_path_verse=0;
	/// <summary>
	/// Seconds left to wait at the reached path point; walking resumes when it runs out.
	/// </summary>
	float								path_pause_timer=0f;
	
	/// <summary>
	/// Raised when the next path point should be chosen; consumed once by state_walk_update.
	/// </summary>
	bool								next_path_point=false;

	/// <summary>
	/// The ht_ fields hold full-path hashes of "Base Layer" animator states, compared against
	/// GetCurrentAnimatorStateInfo(0).fullPathHash.
	/// </summary>
	int	ht_idle;

	int	ht_appear;

	int	ht_block;
	int	ht_activate;
	

	int	ht_walk;

	int	ht_attack_enter;
	int	ht_attack_idle;
	int	ht_attack_exit;
	int	ht_fall;
	int	ht_respawn;
	int	ht_hit;

	/// <summary>
	/// True when the player is within attack distance and angle and not occluded, as last computed
	/// by the walk or idle check.
	/// </summary>
	bool							plr_attackable;

	/// <summary>
	/// Attack cooldown; it only counts down while the player is attackable, and an attack starts
	/// once it reaches 0.
	/// </summary>
	float							attack_wait_time=0f;

	// generacion de childs
	float							generate_wait_time=0f;
	
	/// <summary>
	/// 0 or 1; a value of 1 adds 0.66 to the animator "walk" float, selecting a different blend
	/// region.
	/// </summary>
	int								idle_type=0;

	/// <summary>
	/// Phase counter (0 to 2) of the cactus_a teleport attack.
	/// </summary>
	int								attack_state=0; // interno para algunos ataques

	/// <summary>
	/// hit_enabled opens a damage window driven by animator behaviours; hit_done limits that window
	/// to one hit on the player.
	/// </summary>
	bool							hit_enabled=false;
	bool							hit_done=false;

	bool							invulnerable_enabled=false;

	/// <summary>
	/// Positions saved when a cactus_a attack starts: it jumps to the player's position and later
	/// returns.
	/// </summary>
	Vector3							save_player_pos;
	Vector3							save_enemy_pos;

	/// <summary>
	/// Knock-back strength: set to 1 by a hit and decayed by 2 per second once hit_time reaches 0;
	/// push_back_angle is the player's yaw at the moment of the hit.
	/// </summary>
	float							push_back=0f;
	float							push_back_angle;

	/// <summary>
	/// Up to 8 renderer materials whose _HitColor is set every frame.
	/// </summary>
	Material []						material;
	/// <summary>
	/// World positions of child transforms named "gp...", where children are spawned.
	/// </summary>
	Vector3[]						generation_points=null;
	/// <summary>
	/// While warned, walk targets warn_target and the walk timer does not expire; arriving within
	/// 0.5 units clears it.
	/// </summary>
	bool							warned=false;
	Vector3							warn_target;
	
	bool							armour_active=false;
	
	/// <summary>
	/// Damaging hits taken; reaching hits_before_hide sends the enemy to hide, and leaving hide
	/// resets it.
	/// </summary>
	int								hits=0;


	/// <summary>
	/// generated_childs counts spawns in the current hide phase; generated_alive_childs is
	/// recounted every Update; current_gen_point rotates the starting point of the spawn search.
	/// </summary>
	int 							generated_childs=0;	
	int								generated_alive_childs=0;
	int								current_gen_point=0;
	
	/// <summary>
	/// 4 words of 16 bits give 64 point flags: point idx uses bit idx&amp;15 of word idx&gt;&gt;4,
	/// so idx 18 is bit 2 of word 1.
	/// </summary>
	ushort[]						generation_points_mask;
	/// <summary>
	/// Once set, a bobo keeps heading for the player instead of wandering.
	/// </summary>
	bool							bobo_chase_forever=false;

	/// <summary>
	/// Bobo idle wandering: target yaw, seconds left in the current turn, and degrees per second of
	/// that turn.
	/// </summary>
	float							bobo_random_angle;
	float							bobo_rotation_time;
	float							bobo_rotation_delta;

	
	/// <summary>
	/// Set when the player becomes attackable; it quarters the idle and walk timers and makes walk
	/// ignore the path. Cleared when the vertical gap to the player reaches 1.5.
	/// </summary>
	bool							chase_forever=false;

	/// <summary>
	/// Fixed slots for spawned children, sized to generate_childs.
	/// </summary>
	Transform[]						mychilds=null;

	player							plr;
	/// <summary>
	/// Player geometry recomputed at the start of each Update; angle_to_player is the yaw that
	/// faces the player.
	/// </summary>
	Vector3							axis_with_player;
	float							distance_to_player;
	float							y_distance_to_player;
	float							angle_to_player;
	/// <summary>
	/// Point that ai() steers toward.
	/// </summary>
	Vector3							target_point;
	/// <summary>
	/// Time spent blocked by walls or the range limit before a new target is picked.
	/// </summary>
	float							wall_time;
	/// <summary>
	/// 0 to 1, damped toward 1 while walking and toward 0 in idle or during path pauses; it scales
	/// ai() movement and the animator "walk" float.
	/// </summary>
	float							walk_factor;
	float							walk_factor_target;
	float							walk_dmp;
	Animator						animator;
	Vector3							move;

	/// <summary>
	/// Renderer arrays capped at 8 entries each, with their used counts.
	/// </summary>
	MeshRenderer[]					_mr;
	int								num_mr;
	SkinnedMeshRenderer[]			_smr;
	int								num_smr;
	int								num_mtl;

	public chasing_enemy()
	{
	}

	/// <summary>
	/// Reports whether key k is the one this enemy sets on its final death.
	/// </summary>
	public override bool _references_key(_keys k)
	{
		if (activate_key==k)
			return true;
			
		return false;	
	}

	/// <summary>
	/// Clears the saved done flag and the local kill and resets activate_key to false; does nothing
	/// before the instance exists.
	/// </summary>
	public void instance_reset()
	{
		if (_instance==null)
			return;
			

		if (memorize)
		{
			set_done(false);
			save();
		}

		killed_locally=false;
		
		

		if (activate_key!=_keys.none)
		{
			_explorer.set_key(activate_key,false);
		}
	}

	/// <summary>
	/// Sends the enemy walking toward target, as long as it is not hidden or respawning, recoiling,
	/// playing Fall or Hit, nearly dead, set as not warnable, or farther from target than
	/// walk_range.
	/// </summary>
	public void warn(Vector3 target)
	{
		if (_state_machine.get_state()==(int)state.hide || _state_machine.get_state()==(int)state.respawning)
			return;

		AnimatorStateInfo anim_s = animator.GetCurrentAnimatorStateInfo(0);

		if (hit_time>0f)
			return;

		if (anim_s.fullPathHash == ht_fall)
			return;

		if (anim_s.fullPathHash == ht_hit)
			return;

		// Any life below 1 is treated as dead for warnings, even though hit() only kills at 0.
		if (life<1f)
			return;

		if (en_info==null)
			return;
			
		if (_instance==null)
			return;
			
		if (!en_info.warnable)
			return;

		if (Vector3.Distance (_instance.position,target)>=en_info.walk_range)
			return;

		Debug.Log("warning "+en_info.type.ToString());

		warned=true;
		warn_target=target;
		target_point=warn_target;
		// state_walk_enter reads warned and overrides its own target choice with warn_target.
		_state_machine.change_state((int)state.walk,0f);
	}

	/// <summary>
	/// Returns false to keep the enemy off when it was killed locally or its memorized done flag is
	/// set.
	/// </summary>
	public override bool _post_initialize(bool soft = false)
	{
		if (killed_locally)
			return false;
			
		if (memorize)
		{
			if (get_done())
				return false;
		}

		return true;
	}

	/// <summary>
	/// Called by the spawning enemy right after _initialize; it stores the link used by
	/// kill_generated and plays the respawn animation.
	/// </summary>
	public
	void	generated(chasing_enemy ch, int idx)
	{
		generator=ch;
		generation_idx=idx;
		animator.Play(ht_respawn);
	}

	/// <summary>
	/// Animator state names must carry the "Base Layer." prefix because they are compared against
	/// fullPathHash. Each anim_extra_state_machine behaviour then gets this enemy's hit,
	/// invulnerability and action callbacks.
	/// </summary>
	public void	initialize_animator()
	{
		if(_instance!=null)
		{
			animator = _instance.gameObject.GetComponent<Animator>();
			
			ht_idle = Animator.StringToHash("Base Layer.Idle");
			ht_appear = Animator.StringToHash("Base Layer.Appear");
			
			ht_activate = Animator.StringToHash("Base Layer.Activate");
			ht_block = Animator.StringToHash("Base Layer.Block");
			
			ht_walk = Animator.StringToHash("Base Layer.Walk");
			ht_fall = Animator.StringToHash("Base Layer.Fall");
			ht_hit = Animator.StringToHash("Base Layer.Hit");
			
			ht_attack_enter = Animator.StringToHash("Base Layer.AttackEnter");
			ht_attack_idle = Animator.StringToHash("Base Layer.AttackIdle");
			ht_attack_exit = Animator.StringToHash("Base Layer.AttackExit");
			
			ht_respawn = Animator.StringToHash("Base Layer.Respawn");
		}
		anim_extra_state_machine [] behs;
		
		behs= animator.GetBehaviours<anim_extra_state_machine>();
		
		for(int j=0;j<behs.Length;j++)
		{
			behs[j].actor=_instance.gameObject;
			behs[j].HitCommand=new anim_extra_state_machine.HitCommandDelegate(hit_enable);
			behs[j].InvulnerableCommand=new anim_extra_state_machine.InvulnerableCommandDelegate(invulnerable_enable);
			behs[j].ActionCommand=new anim_extra_state_machine.ActionCommandDelegate(action);
		}
	}

	/// <summary>
	/// Every call destroys children from a previous run. Only the first call collects "gp" points,
	/// instantiates the actor, caches its components, finds a path and sizes the child slots. Every
	/// call then resets the state machine, gathers renderer materials, returns to origin, revives,
	/// and switches off if done or killed locally.
	/// </summary>
	public override void	initialize(bool soft=false)
	{
		generation_points_mask=new ushort[4];
		generated_alive_childs=0;
		generated_childs=0;
		generate_wait_time=0f;

		if (mychilds!=null)
		{
			for(int j=0;j<mychilds.Length;j++)
			{
				if (mychilds[j]!=null)
				{
					Destroy(mychilds[j].transform.gameObject);
					
					mychilds[j]=null;
				}
			}
		}


		if (!initialized)
		{
			// Two passes over the children: the first counts "gp" markers to size the array, the
			// second stores their world positions and destroys the markers.
			int ngen=0;
			foreach (Transform t in this.gameObject.GetComponentsInChildren<Transform>())
			{
				if (t.name.StartsWith("gp")==true)
				{
					ngen++;
				}
			}

			if (ngen>0)
			{
				generation_points=new Vector3[ngen];

				ngen=0;
				foreach (Transform t in this.gameObject.GetComponentsInChildren<Transform>())
				{
					if (t.name.StartsWith("gp")==true)
					{
						generation_points[ngen++]=t.transform.position;
					
						Destroy(t.gameObject);	
					}
				}

			}
		

			initialized=true;
			
			// The instance must exist before en_info and the components below are read from it.
			instantiate();
		
			en_info=_instance.gameObject.GetComponent<enemy_info>();
			
		
			_speed=en_info.walk_speed;
			_range=en_info.walk_range;
		
			controller=_instance.gameObject.GetComponent<CharacterController>();
			rbody=_instance.gameObject.GetComponent<Rigidbody>();


			initialize_animator();
		
		
		

			// The first direct child carrying a naps_path is used; any others are ignored.
			foreach (Transform t in transform)
			{
				naps_path p=t.gameObject.GetComponent<naps_path>();
			
				if (p!=null)
				{
					path=p;
					break;
				}
			}
		

			plr=_room.get_player();
			// Random starting hit variant, 0 or 1.
			hit_num=(Random.value>0.5f)?1:0;

			if (en_info.generate_childs>0)
			{
				mychilds=new Transform	[en_info.generate_childs];
			}
		}

		post_initialize(soft);
		
	


		
		// Killed and hide states disable the controller, so it is enabled again here.
		if (controller!=null)
			controller.enabled=true;
			
			
		_state_machine.reset();
		
		num_mtl=0;
		material = new Material[8];
		
		// luces rojas
		if (_instance!=null)
		{
			
			_mr=new MeshRenderer[8];
			num_mr=0;
			_smr=new SkinnedMeshRenderer[8];
			num_smr=0;
			
			MeshRenderer	r=_instance.gameObject.GetComponent<MeshRenderer>();
			
			
			
			// If the root has a MeshRenderer, its children are not searched.
			if(r!=null) // single mesh actor
			{
				
				_mr[num_mr++]=r;
			}
			else
			{
				// en caso de que este el fx por separado
				for(int i=0;i<_instance.transform.childCount;i++)
				{
					r= _instance.transform.GetChild (i).gameObject.GetComponent<MeshRenderer>();
					
					if(r!=null)
					{
						_mr[num_mr++]=r;
					}
				}
			}
			
			
			
			
			SkinnedMeshRenderer	sr=_instance.gameObject.GetComponent<SkinnedMeshRenderer>();
			
			if(sr!=null) // single mesh actor
			{
				_smr[num_smr++]=sr;
			}
			else
			{
				for(int i=0;i<_instance.transform.childCount;i++)
				{
					sr= _instance.transform.GetChild (i).gameObject.GetComponent<SkinnedMeshRenderer>();
					
					if(sr!=null)
					{
						_smr[num_smr++]=sr;
					}
				}
			}
			
			for(int i=0;i<num_mr;i++)			
			{
				// Renderer.material returns a material instance owned by that renderer, so the hit
				// tint affects only this enemy.
				material[num_mtl++]=_mr[i].material;
			}
			
			for(int i=0;i<num_smr;i++)
			{
				material[num_mtl++]=_smr[i].material;
			}
			
			// Places the actor back at origin with identity rotation.
			_instance.transform.position=origin;
			_instance.transform.localRotation=new Quaternion(0f,0f,0f,1f);
			
			
			
		}

	
		_lives=lives;

		revive();

		// Tentacle box colliders stay off outside the attack state.
		if (en_info.type==enemy_info.EnemyType.tentacle)
		{
			BoxCollider[] b_cs=_instance.transform.GetComponents<BoxCollider>();

			for(int i=0;i<b_cs.Length;i++)			
			{
				b_cs[i].enabled=false;
			}

		}


		if (memorize)
		{
			if (get_done())
			{
				Debug.Log("deactivating "+this.gameObject.name);
				off();
			}
		}

		if(killed_locally)
		{
			Debug.Log("was killed ");
			off();
		}
			
		
		if (_instance.gameObject.activeSelf)
		{
			
			animator=_instance.gameObject.GetComponent<Animator>();
		
			if (animator!=null)
			{
				animator.Play("Activate");
			}
		}	
	}
	
	/// <summary>
	/// Resets combat, chase and path state and restores full life. Cooldowns are randomized:
	/// attack_rate 2 gives 2 to 2.6 seconds, and fire_rate 2 gives 2 to 3 seconds.
	/// </summary>
	void	revive()
	{
		invulnerable_enabled=false;
		armour_active=false;
		idle_type=0;
		bobo_chase_forever=false;
		chase_forever=false;


		generated_childs=0;
		generated_alive_childs=0;
		
		life=en_info.life;
		
		attack_wait_time= en_info.attack_rate+Random.value*en_info.attack_rate*0.3f;
		fire_time=en_info.fire_rate+Random.value*en_info.fire_rate*0.5f;
		colliding_with_player=false;
		current_path_point=0;
		current_path_verse=0;
		path_pause_timer=0f;
		next_path_point=false;
		
		
	}


	void 	Start()
	{
		
	}
	
	public
	CharacterController	get_controller()
	{
		return controller;
	}
	
	/// <summary>
	/// On activation, an enemy whose memorized done flag is set is switched straight off.
	/// </summary>
	public override void	_on()
	{
		if (memorize)
		{
			if (get_done())
			{
				Debug.Log("deactivating "+this.gameObject.name);
				off();	
			}
		}
		
	}
	
	
	/// <summary>
	/// Picks the walk target and speed. Wandering ends after 3.5 to 7 seconds. Following a path
	/// sets the timer to 0, so walking never times out. Within chase_range the target is the player
	/// at 1 to 2 times chase_speed; otherwise it is a point 6 units ahead within ±5 degrees.
	/// </summary>
	internal override void state_walk_enter ()
	{
		wall_time=0f;

		timer=3.5f+Random.value*3.5f;

		_speed=(1f+Random.value*1f)*en_info.walk_speed;


		if (path!=null && path.get_n_points ()>2 && !chase_forever)
			timer=0f;

		if (distance_to_player<en_info.chase_range || bobo_chase_forever || chase_forever)
		{
			if (en_info.type==enemy_info.EnemyType.bobo )
			{
				bobo_chase_forever=true;
			}
			target_point=plr.transform.position;
			_speed=(1f+Random.value*1f)*en_info.chase_speed;
		}
		else
		{
			float a= (_instance.transform.rotation).eulerAngles.y+(-1f+2f*Random.value)*5f;
			
			// Yaw 0 gives (0,0,6) along +z, and yaw 90 gives about (6,0,0).
			Vector3 px=new Vector3(Mathf.Sin(a*Mathf.Deg2Rad)*6f,0f,Mathf.Cos(a*Mathf.Deg2Rad)*6f);
			
			target_point=_instance.position+px;
		}

		if (warned)
		{
			target_point=warn_target;
			
		}


		if (chase_forever)
			timer/=4f;



		// Walking reuses the Idle animator state; the "walk" float blends motion in.
		animator.Play(ht_idle);


	}
	
	/// <summary>
	/// Does nothing while Fall, Activate or Block is playing, while game time is stopped, or while
	/// recoiling from a hit.
	/// </summary>
	internal override void state_walk_update ()
	{	
		AnimatorStateInfo a=animator.GetCurrentAnimatorStateInfo(0);
		
		if (a.fullPathHash == ht_fall)
		{
			return;
		}
		
		if (a.fullPathHash == ht_activate)
		{
			return;
		}

		if (a.fullPathHash == ht_block)
		{
			return;
		}
		
		
		
		if (_gamedata.life_time_delta<=0f)
			return;
		
		if (hit_time>0f)
			return;


		if (path_pause_timer<=0f)
		{
			walk_factor=Mathf.SmoothDamp(walk_factor, 1f, ref walk_dmp, 0.125f, 500f);
		}
		else
		{
			walk_factor=Mathf.SmoothDamp(walk_factor, 0f, ref walk_dmp, 0.125f, 500f);

		}

		// With a path of more than two points and no forced chase, the enemy follows the path;
		// otherwise ai() steers to target_point.
		if (path!=null && path.get_n_points ()>2 && !chase_forever)
		{
			path_ai();
			
			
			if (path_pause_timer>0f)
			{
				path_pause_timer-=_gamedata.life_time_delta;

				if (path_pause_timer<=0f)
				{
					next_path_point=true;
				}
				
			}
			
			
			
			if (next_path_point)
			{
				// With 4 points, Loop goes 3 to 0 and Once stays on 3. PingPong moving forward
				// from 3 reaches 4, flips direction and clamps to 2; moving back from 0 reaches
				// -1, flips and clamps to 1, so no end point is visited twice in a row.
				switch (path_mode)
				{
				case _path_mode.Loop:
					{
						current_path_point++;
						current_path_point%=path.get_n_points ();
						next_path_point=false;

					} break;

				case _path_mode.Once:
					{
						if (current_path_point<path.get_n_points ()-1)
						{
							current_path_point++;
						}
						
						next_path_point=false;

					} break;



				case _path_mode.PingPong:
					{
						if (current_path_verse == 0)
						{
							current_path_point++;

							if (current_path_point >= path.get_n_points())
							{
								current_path_verse ^= 1;
								current_path_point = Mathf.Clamp(current_path_point - 2, 0, path.get_n_points() - 1);
							}
						}
						else
						{
							current_path_point--;

							if (current_path_point < 0)
							{
								current_path_verse ^= 1;
								current_path_point = Mathf.Clamp(current_path_point + 2, 0, path.get_n_points() - 1);
							}
						}


						next_path_point = false;

					} break;
				}






			}
			
			
			walk_attack_check();



			

			
		}
		else
		{
			ai();
			walk_attack_check();
		
		}
		



		
		
	}
	

	
	internal override void state_walk_exit ()
	{
		animator.Play("Idle");
	}
	

	/// <summary>
	/// Decides whether a non-bobo enemy may attack: the player must be within attack_distance,
	/// within half of attack_angle_range of its facing (0 or less means any angle), and not
	/// occluded. Mouse enemies never attack. When the walk timer expires, the enemy goes to attack
	/// or idle; this does not happen while warned. Armour enemies drop to idle beyond
	/// attack_exit_distance.
	/// </summary>
	void					walk_attack_check()
	{
		// chequear si el enemigo puede coger al jugador
		

		bool occlusion_cond=false;

		if (en_info.check_occlusion)
		{
			occlusion_cond=check_occluded_view();	
		}

		if (en_info.type!=enemy_info.EnemyType.bobo)
		{
			plr_attackable=false;
				
			// Signed gap between the player's bearing and the enemy's facing; bearing 100 and
			// facing 80 give -20, inside a 60-degree range whose half is 30.
			float an=Mathf.DeltaAngle(angle_to_player,_instance.transform.rotation.eulerAngles.y);

			bool dist_cond=false;
			
			if (distance_to_player<=en_info.attack_distance)
				dist_cond=true;
			else
				dist_cond=false;


			if (dist_cond)
			{
				if ( en_info.attack_angle_range<=0f || Mathf.Abs(an)<en_info.attack_angle_range/2f)
				{
					plr_attackable=true;
				}
			}

			if (en_info.check_occlusion && occlusion_cond)
			{
				plr_attackable=false;
			}


			if (plr_attackable && attack_wait_time>0f)
			{
				attack_wait_time-=Time.deltaTime;
				
			}
			
			// The cooldown above has already ticked for mouse enemies before this override.
			if (en_info.type==enemy_info.EnemyType.mouse)
			{
				plr_attackable=false;
			}
			
			
			
			
			if (plr_attackable)
			{
				chase_forever=true;
			}
			

			
			if (plr_attackable && attack_wait_time<=0f)
			{
				_state_machine.change_state((int)state.attack,0f);
			}
			else
			{
				if (!warned)
				{
					if (timer>0f)
					{
						timer-=_gamedata.life_time_delta;
						
						if (timer<=0f)
						{
							// change state
							if (plr_attackable) 
							{
								_state_machine.change_state((int)state.attack,0f);
							}
							else
							{
								_state_machine.change_state((int)state.idle,0f);
							}
						}	
					}
				}
			}


			if (en_info.type==enemy_info.EnemyType.armour && distance_to_player>=en_info.attack_exit_distance)
			{
				armour_active=false;
				_state_machine.change_state((int)state.idle,0f);
			}
		}
	}
	
	
	
	/// <summary>
	/// Tentacles turn on their attack colliders. The cooldown is re-rolled and walking stops. Every
	/// type except tentacle snaps to face the player. cactus_b plays AttackB and charges the
	/// player's current position for 3 seconds. cactus_a turns off its controller and sphere
	/// collider and saves both positions before its teleport.
	/// </summary>
	internal override void state_attack_enter ()
	{
		if (en_info.type==enemy_info.EnemyType.tentacle)
		{
			BoxCollider[] b_cs=_instance.transform.GetComponents<BoxCollider>();
			
			for(int i=0;i<b_cs.Length;i++)			
			{
				b_cs[i].enabled=true;
			}
			
		}
		
		
		attack_wait_time= en_info.attack_rate+Random.value*en_info.attack_rate*0.3f;
		
		
		walk_factor=0f;
		walk_dmp=0f;
		
		timer=0f;
		attack_state=0;

		
		if (en_info.type!=enemy_info.EnemyType.tentacle)
		{
			// rotar a jugador
			
			Vector3 rot;
			
			Quaternion quat;

			quat=_instance.transform.rotation;
			
			rot=quat.eulerAngles;
			
			
			rot.y=angle_to_player;
		
			_instance.transform.rotation=Quaternion.Euler(rot);
		}
		
		
		switch (en_info.type)
		{
		
		case enemy_info.EnemyType.cactus_b:
			animator.Play("AttackB");
			
			timer=3f;

			
			target_point=plr.transform.position;
			break;
			
		default:
			animator.Play("AttackEnter");
			break;
		}
		
		
		switch (en_info.type)
		{
		case enemy_info.EnemyType.cactus_a:
			timer=0.5f+Random.value*1.5f;
			save_enemy_pos=_instance.transform.position;
			save_player_pos=plr.transform.position;
			
			if (controller!=null)			
				controller.enabled=false;
			
			_instance.gameObject.GetComponent<SphereCollider>().enabled=false;
			
			break;
			
		default:
			break;
			
		}
	}

	

	
	/// <summary>
	/// The listed types request idle on their first attack update, so their attack is effectively
	/// the animation started on entry.
	/// </summary>
	internal override void state_attack_update ()
	{
		bool occlusion_cond=false;
		
		if (en_info.check_occlusion)
		{
			occlusion_cond=check_occluded_view();	
		}

		if (en_info.hits_before_hide>0 && hits>=en_info.hits_before_hide)
		{
			_state_machine.change_state((int)state.hide,0f);
		}

		switch (en_info.type)
		{
		case enemy_info.EnemyType.plant:
		case enemy_info.EnemyType.spider: 
		case enemy_info.EnemyType.croc:
		case enemy_info.EnemyType.lizard:
		case enemy_info.EnemyType.ghost:
		case enemy_info.EnemyType.armour:
		case enemy_info.EnemyType.spider_child:
			_state_machine.change_state((int)state.idle,0f);
			break;
			
		case enemy_info.EnemyType.cactus_b:
			walk_factor=Mathf.SmoothDamp(walk_factor, 1f, ref walk_dmp, 0.125f, 500f);
			
			break;
			
		}
		
		
		// cactus_a runs in phases on timer expiry. Phase 0, after 0.5 to 2 seconds, moves to the
		// saved player position. Phase 1, 0.5 seconds later, replays the attack. Phase 2, 2
		// seconds later, restores colliders and position and goes idle. Other types with a timer,
		// such as cactus_b, go idle when it expires.
		if (timer>0f)
		{
			timer-=_gamedata.life_time_delta;
			if (timer<=0f)
			{
				if (en_info.type==enemy_info.EnemyType.cactus_a)
				{
					switch (attack_state)
					{
					case 0:
						_instance.transform.position=save_player_pos;
						timer=0.5f;
						if (ht_attack_exit!=-1)	animator.Play(ht_attack_exit);
						
						break;
					case 1:
						animator.Play(ht_attack_enter);
						
						timer=2;
						break;
						
					case 2:
						
						if(controller!=null)			
							controller.enabled=true;
						_instance.gameObject.GetComponent<SphereCollider>().enabled=true;
						
						_instance.transform.position=save_enemy_pos;
						_state_machine.change_state((int)state.idle,0f);
						if (ht_attack_exit!=-1)	animator.Play(ht_attack_exit);
						break;
					}
					attack_state++;
				}
				else
				{
					_state_machine.change_state((int)state.idle,0f);
				}
				
				
			}
		}
		
		
		
		
		Vector3 rot=_instance.transform.rotation.eulerAngles;
		
		
		// debug recta al plr
		
		Vector3 d=_instance.transform.position-target_point;
		
		// Yaw of the vector from target to enemy: a target 1 unit in -z gives d=(0,0,1) and ang 0,
		// so facing the target uses ang+180.
		float ang= -Mathf.Atan2 (d.z, d.x) * Mathf.Rad2Deg + 90f;
		
		
		switch (en_info.type)
		{
		// Turret-like behaviour: turns toward the player, leaves when the player is close or
		// occluded, and plays Shoot whenever aimed within half the angle range and off cooldown.
		case enemy_info.EnemyType.hide:
			
			d=_instance.transform.position-plr.transform.position;
			ang= -Mathf.Atan2 (d.z, d.x) * Mathf.Rad2Deg + 90f;
			
			rot.y=Mathf.SmoothDampAngle(rot.y,ang+180f,ref dmp_angle, en_info.rot_damping, 500);
			_instance.transform.rotation=Quaternion.Euler(rot);
			

			if (distance_to_player<=en_info.attack_distance || (en_info.check_occlusion && occlusion_cond) )
			{
				_state_machine.change_state((int)state.idle,0f);
			}

			
			float an=Mathf.DeltaAngle(angle_to_player,_instance.transform.rotation.eulerAngles.y);
			
			
			if (Mathf.Abs(an)< en_info.attack_angle_range/2f && attack_wait_time<=0f)
			{
				animator.Play("Shoot");
				attack_wait_time=en_info.attack_rate+Random.value*en_info.attack_rate*0.3f;
				
			}
			
			break;
			
		}
		
		
		if (attack_wait_time>0f)
		{
			attack_wait_time-=Time.deltaTime*1f;
		}
		
		
		switch (en_info.type)
		{
		// The cactus_b charge aborts if the enemy is more than 30 degrees off its target;
		// otherwise it keeps turning and moves at chase_speed scaled by walk_factor.
		case enemy_info.EnemyType.cactus_b:
			
			
			
			if (Mathf.Abs(Mathf.DeltaAngle(rot.y,ang+180f))>30f)
			{
				_state_machine.change_state((int)state.idle,0f);
			}
			
			
			rot.y=Mathf.SmoothDampAngle(rot.y,ang+180f,ref dmp_angle, en_info.rot_damping, 500);
			
			
			_instance.transform.rotation=Quaternion.Euler(rot);
			
			
			
			
			
			// The forward step along yaw ang+180. 0.017444445 is used as the degree-to-radian
			// factor, slightly below Mathf.Deg2Rad.
			move=new Vector3(Mathf.Sin(-ang*0.017444445f),0f,-Mathf.Cos(-ang*0.017444445f));
			
			move*=en_info.chase_speed*_gamedata.life_time_delta*walk_factor;
			
			break;
		}
		
		
		if (en_info.type==enemy_info.EnemyType.tentacle )
		{
			if (distance_to_player>=en_info.attack_exit_distance)
			{
				_state_machine.change_state((int)state.idle,0f);
			}
		}
		
		
		
	}

	

	
	/// <summary>
	/// Turns off tentacle colliders, plays the exit animation, and re-rolls the cooldown so the
	/// next attack waits a fresh interval.
	/// </summary>
	internal override void state_attack_exit ()
	{
		if (en_info.type==enemy_info.EnemyType.tentacle)
		{
			BoxCollider[] b_cs=_instance.transform.GetComponents<BoxCollider>();
			
			for(int i=0;i<b_cs.Length;i++)			
			{
				b_cs[i].enabled=false;
			}
		}
		
		
		switch (en_info.type)
		{
		case enemy_info.EnemyType.cactus_b:
			animator.Play(ht_idle);
			break;
			
		default:
			if (ht_attack_exit!=-1)	animator.Play(ht_attack_exit);
			break;
		}
		
		attack_wait_time= en_info.attack_rate+Random.value*en_info.attack_rate*0.3f;
	}

	/// <summary>
	/// Clears the occupancy bit of a generation point; idx 18 clears bit 2 of word 1.
	/// </summary>
	void		kill_generated(int idx)
	{
		generation_points_mask[(idx>>4)]&=(ushort)(~(1<<(idx&15)));
	}


	/// <summary>
	/// While hiding, the enemy fires bullets from 3.5 units above itself toward the player and
	/// turns to face them. It leaves when every spawned child is gone, or when the player is beyond
	/// attack_exit_distance and no more than half of generate_childs are alive. With 5 children,
	/// the integer half is 2.
	/// </summary>
	internal override void state_hide_update ()
	{
		// si el child de generacion deja de estar vivo, volver a estado normal
		
		
		if(fire_time>0f)
		{
			fire_time-=_gamedata.life_time_delta;
		}

		if (en_info.prefab_bullet!=null)
		{
			if (fire_time<=0f)
			{
				Transform bullet=(Transform)Instantiate(en_info.prefab_bullet, new Vector3(0f,0f,0f),new Quaternion(0,0,0,0));

				bullet.SetParent (_room.transform);

				Vector3 h=_instance.transform.position;

				h.y+=3.5f;


				bullet.position=h;
			
				bullet.transform.forward=(_explorer.get_player().transform.position-h).normalized;

				bullet.localScale=new Vector3(1f,1f,1f);

				bullet.GetComponent<bullet>().set_launcher(_instance.transform);
				
				fire_time=en_info.fire_rate+Random.value*en_info.fire_rate*0.5f;
			}
		}

		
		Vector3 rot=_instance.transform.rotation.eulerAngles;
		
		
		rot.y=Mathf.SmoothDampAngle(rot.y,angle_to_player,ref dmp_angle,en_info.rot_damping,500);
		_instance.transform.rotation=Quaternion.Euler(rot);
		
		
		// && binds tighter than ||, so this is two separate exit conditions.
		if (generated_childs>0 && generated_alive_childs<=0 || 
		    distance_to_player>=en_info.attack_exit_distance && generated_alive_childs<=en_info.generate_childs/2 )
		{
			
			hits=0;

			generated_childs=0;
			
			generate_wait_time=0f;
			// si no hay childs salimos
			_state_machine.change_state((int)state.idle,0f);
			
			return;
		}
		
		
		
		if (generate_wait_time>0f)
		{
			generate_wait_time-=_gamedata.life_time_delta;
			
			// añadir a la lista de generacion
			if (generate_wait_time<=0f)
			{
				
				// A spawn is attempted only while fewer than generate_childs have been made in
				// this phase.
				if (generated_childs<en_info.generate_childs)
				{
					int freeslot=find_free_slot();
					
					int gen_point=-1;
					
					// Without generation points no child is made, and gen_point stays -1.
					if (freeslot!=-1 && generation_points!=null)
					{
						// The GameObject is created before a point is found.
						GameObject newobj=new GameObject();
						newobj.AddComponent<chasing_enemy>();
						
						for(int i=0;i<generation_points.Length;i++)
						{	
							// The search starts at the rotating offset: with 3 points and
							// current_gen_point 4, it checks 1, 2, then 0. A usable point has its
							// bit clear and is more than 1.5 units from the player.
							gen_point=(i+current_gen_point)%generation_points.Length;
							
							
							if ((generation_points_mask[(gen_point>>4)]&(ushort)(1<<(gen_point&15)))==0 &&
							    Vector3.Distance(plr.transform.position, generation_points[gen_point])>1.5f)
							{
								break;	
							}
						}
						
						
						if (gen_point!=-1)
						{
							generation_points_mask[(gen_point>>4)]|=(ushort)(1<<(gen_point&15));
							
							newobj.transform.position=generation_points[gen_point];
							
							current_gen_point++;
							
							newobj.transform.rotation=new Quaternion(0f,0f,0f,1f);
							
							newobj.transform.localScale=new Vector3(1f,1f,1f);
							
							newobj.transform.SetParent(_explorer.get_room().transform);
							
							newobj.gameObject.GetComponent<chasing_enemy>().Activation = new act_behaviour();
							
							newobj.gameObject.GetComponent<chasing_enemy>().prefab_idx= en_info.child_prefab_idx;
							
							newobj.gameObject.GetComponent<chasing_enemy>().set_explorer(_explorer);
							
							
							// _initialize must run before generated(), which uses the animator set
							// up during initialization.
							newobj.gameObject.GetComponent<chasing_enemy>()._initialize(false);
							
							
							
							newobj.gameObject.GetComponent<chasing_enemy>().generated(this,gen_point);
							
							generated_childs++;
							
							mychilds[freeslot]=newobj.transform;
						}
					}
					
					if(gen_point!=-1)
					{
						// Next spawn delay is child_generation_rate times 1 to 1.3.
						generate_wait_time= en_info.child_generation_rate*(1f+Random.value*0.3f);
						
					}
					
					
					
				}
			}
		}
		
	}
	
	/// <summary>
	/// Returns the first empty slot, or the first slot whose child object is inactive after
	/// destroying that child; returns -1 when every slot holds an active child. mychilds must have
	/// been allocated.
	/// </summary>
	int	find_free_slot()
	{
		for(int j=0;j<mychilds.Length;j++)
		{
			if (mychilds[j]==null)
				return j;
			
			if (mychilds[j]!=null && mychilds[j].gameObject.activeSelf==false)
			{
				Debug.Log("delete and recreate");
				Destroy(mychilds[j].gameObject);
				mychilds[j]=null;
				return j;
			}
		}

		return -1;
	}
	


	
	/// <summary>
	/// Bullets start after a full fire_rate and child spawns after one generation interval; the
	/// controller is disabled so the enemy stays put.
	/// </summary>
	internal override void state_hide_enter ()
	{
		fire_time= en_info.fire_rate;
		
		generate_wait_time=en_info.child_generation_rate*(1f+Random.value*0.3f);
		
		animator.Play("Hide");

		if(controller!=null)
		{
			controller.enabled=false;
		}
	}
	
	
	
	internal override void state_hide_exit ()
	{
		animator.Play("HideExit");
		
		if(controller!=null)
		{
			controller.enabled=true; 
		}
	}
	
	internal override void state_active_enter ()
	{
		// aqui hacer la animacion de activacion
		if (ht_activate!=-1)	animator.Play(ht_activate);
	}


	/// <summary>
	/// Rebinds the animator before playing Appear; state_appear_update returns to idle once Appear
	/// is no longer the current state.
	/// </summary>
	internal override void state_appear_enter ()
	{
		
		initialize_animator();
		if (ht_appear!=-1) animator.Play(ht_appear);
	}

	internal override void state_appear_update ()
	{
		AnimatorStateInfo anim_s = animator.GetCurrentAnimatorStateInfo(0);
		
		if (anim_s.fullPathHash != ht_appear)
		{
			_state_machine.change_state((int)state.idle,0f);
		}
	}

	internal override void state_appear_exit ()
	{
	}


	/// <summary>
	/// The random idle_type is overwritten right away: 1 when the enemy faces within 90 degrees of
	/// the player, otherwise 0. Bobo and hide force 0, and active armour forces 1. Enemies without
	/// walk_range get no timer, so they never walk on their own; ghosts wait only 0.1 seconds.
	/// </summary>
	internal override void state_idle_enter ()
	{

		idle_type= Mathf.FloorToInt (Random.value*2f);
		
		float o=Mathf.DeltaAngle(angle_to_player,_instance.transform.rotation.eulerAngles.y);

		if (Mathf.Abs(o)<90f)
		{
			idle_type=1;
		}
		else
		{
			idle_type=0;
		}


		if (en_info.type==enemy_info.EnemyType.bobo)
		{
			idle_type=0;
		}

		if (en_info.type==enemy_info.EnemyType.hide)
		{
			idle_type=0;
		}

		if (en_info.type==enemy_info.EnemyType.armour)
		{
			if (armour_active)
			{
				idle_type=1;
			}
		}

		if (en_info.walk_range>0f)
		{
			timer=1.5f+Random.value*2.5f;
		}
		else
		{
			timer=0f;
		}


		if (en_info.type==enemy_info.EnemyType.ghost)
		{
			timer=0.1f;
		}


		if (chase_forever)
			timer/=4f;
	}
	
	/// <summary>
	/// Waits for the Idle animation. Inactive armour stays put. Bobo enemies wander by turning and
	/// start chasing when the player comes into view range. Others turn to the player when allowed,
	/// switch to walk when the timer expires, and attack once attackable and off cooldown.
	/// </summary>
	internal override void state_idle_update ()
	{
		if (hit_time>0f)
			return;

		AnimatorStateInfo a=animator.GetCurrentAnimatorStateInfo(0);

		bool occlusion_cond=false;

		if (en_info.check_occlusion)
		{
			occlusion_cond=check_occluded_view();	
		}

		walk_factor=Mathf.SmoothDamp(walk_factor, 0f, ref walk_dmp, 0.125f, 500f);

		if (a.fullPathHash != ht_idle)
			return;


		if (en_info.type==enemy_info.EnemyType.armour)
		{
			if (!armour_active)
			{
				idle_type=0;
				return;
			}
			else
			{
				idle_type=1;
			}
		}


		if (en_info.type==enemy_info.EnemyType.bobo )
		{
			// rotacion aleatoria

			Vector3 rot=_instance.transform.rotation.eulerAngles;
			if (bobo_rotation_time>0f)
			{
				
				idle_type=0;
				rot.y+=bobo_rotation_delta*_gamedata.life_time_delta;
				bobo_rotation_time-=_gamedata.life_time_delta;
				
			}
			else
			{
				idle_type=0;
			}

			
			_instance.transform.rotation=Quaternion.Euler(rot);
			
			
			if (timer>0f)
			{
				timer-=_gamedata.life_time_delta;
			}
			else
			{
				// aqui cambiar de rotacion

				timer=3.5f+Random.value*1.5f;

				// The factor is kept out of (-0.5,0.5): a roll of -0.2 becomes -0.5, a 45-degree
				// turn. Any new heading therefore differs by 45 to 90 degrees.
				float factor=-1f+2f*Random.value;

				if (factor<0f && factor >-0.5f)
					factor=-0.5f;

				if (factor>0f && factor < 0.5f)
					factor=0.5f;


				bobo_random_angle+=factor*90f;
				bobo_random_angle%=360f;

				float dif= Mathf.DeltaAngle(_instance.rotation.eulerAngles.y,bobo_random_angle);

				bobo_rotation_time=2.5f;

				// The turn is spread over 2.5 seconds: a 30-degree difference gives 12 degrees per
				// second.
				bobo_rotation_delta=dif/bobo_rotation_time;
			}

			float bobo_an=Mathf.DeltaAngle(angle_to_player,_instance.transform.rotation.eulerAngles.y);
			
			
			if (!occlusion_cond)
			{

				if (distance_to_player<=en_info.attack_distance)
				{
					if (en_info.attack_angle_range<=0f || Mathf.Abs(bobo_an)<en_info.attack_angle_range/2f)
					{

						bobo_chase_forever=true;
						
						_state_machine.change_state((int)state.walk,0f);
					}
				}
			}
			
			return;
		}

		if (bobo_chase_forever)
		{
			_state_machine.change_state((int)state.walk,0f);
		}


		if (en_info.hits_before_hide>0 && hits>=en_info.hits_before_hide)
		{
			_state_machine.change_state((int)state.hide,0f);
		}

		if (timer>0f)
		{
			timer-=_gamedata.life_time_delta;
			
			if (timer<=0f)
			{
				// A timed-out idle walks only if the enemy has a walk range or a usable path.
				if (en_info.walk_range>0f || (path!=null && path.get_n_points ()>2))
				{
					_state_machine.change_state((int)state.walk,0f);
				}
			}

		}
		

		if (path!=null && path.get_n_points ()>2)
		{
			// On a path, the enemy turns to the player only when the current point's info asks for
			// it.
			if (path.get_point_info (current_path_point).look_at_player)
			{
				Vector3 rot=_instance.transform.rotation.eulerAngles;
				rot.y=Mathf.SmoothDampAngle(rot.y,angle_to_player,ref dmp_angle, en_info.rot_damping, 500f);
				_instance.transform.rotation=Quaternion.Euler(rot);
			}
	
		}
		else
		{
			
			
			Vector3 rot=_instance.transform.rotation.eulerAngles;
			
			
			if (en_info.type!=enemy_info.EnemyType.hide && en_info.follow_player)
			{
				
				if (distance_to_player<=en_info.chase_range || bobo_chase_forever)
				{
					
					if (en_info.type==enemy_info.EnemyType.bobo)
					{
						bobo_chase_forever=true;
						
						if ( Mathf.Abs(Mathf.DeltaAngle(rot.y,angle_to_player))>3f)
						{
							idle_type=1;
						}
						
						
					}
					
					rot.y=Mathf.SmoothDampAngle(rot.y,angle_to_player,ref dmp_angle, en_info.rot_damping, 500);
					_instance.transform.rotation=Quaternion.Euler(rot);
				}
			}

		}



		// Same attack test as walk_attack_check, but also blocked while Fall, Activate or Block is
		// playing.
		plr_attackable=false;
		
		float an=Mathf.DeltaAngle(angle_to_player,_instance.transform.rotation.eulerAngles.y);

		bool dist_cond=false;

		if (distance_to_player<=en_info.attack_distance)
			dist_cond=true;
		else
			dist_cond=false;


		if (en_info.check_occlusion && occlusion_cond)
		{
			dist_cond=false;
		}

		if (a.fullPathHash == ht_fall || a.fullPathHash==ht_activate ||
		    a.fullPathHash==ht_block)
		{
			dist_cond=false;
		}	
		
		if (dist_cond)
		{
			if ( en_info.attack_angle_range<=0f || Mathf.Abs(an)<en_info.attack_angle_range/2f)
			{
				plr_attackable=true;
			}
		}
		
		
		if (en_info.type==enemy_info.EnemyType.mouse)
		{
			plr_attackable=false;
		}
		
		if (a.fullPathHash == ht_fall || a.fullPathHash==ht_activate	||
		    a.fullPathHash==ht_block)
		{
			plr_attackable=false;
		}
		
		

		if (plr_attackable)
		{
			chase_forever=true;
		}


		
		if (plr_attackable && attack_wait_time>0f)
		{
			attack_wait_time-=Time.deltaTime;
			
		}
		

		
		if (plr_attackable && attack_wait_time<=0f)
		{
			_state_machine.change_state((int)state.attack,0f);
		}

		
	}
	
	internal override void state_idle_exit ()
	{	
	}
	
	
	/// <summary>
	/// Draws the occlusion sphere cast that check_occluded_view performs, for the editor view.
	/// </summary>
	void 	OnDrawGizmos()
	{
		if (_instance!=null)
		{
		
			if (_instance.gameObject.activeSelf)
			{
				if (en_info!=null)
				{
					if (en_info.check_occlusion)
					{
						Vector3 origin; 
						
						origin=_instance.transform.position+new Vector3(0f,en_info.occlusion_y_offset,0f);
						
						
						Ray ray=new Ray(origin,(plr.transform.position-_instance.transform.position).normalized );
						
						Gizmos.DrawLine(origin, ray.GetPoint(Vector3.Distance(_instance.transform.position,plr.transform.position)*0.75f));
						
						Gizmos.DrawWireSphere(origin, en_info.occlusion_radius);
						Gizmos.DrawWireSphere(ray.GetPoint(Vector3.Distance(_instance.transform.position,plr.transform.position)*0.75f),
						                      en_info.occlusion_radius);
					}
				}
			}
		}
	}


	/// <summary>
	/// Sweeps a sphere of occlusion_radius from the instance, raised by occlusion_y_offset, toward
	/// the player over 75% of their distance (8 units gives a 6-unit cast). Any hit on a collider
	/// other than the holder, its direct children, the instance root or the player counts as
	/// occluded.
	/// </summary>
	bool check_occluded_view()
	{
		bool allready_occluded=false;
		Vector3 origin; 
		
		origin=_instance.transform.position+new Vector3(0f,en_info.occlusion_y_offset,0f);

		Ray ray=new Ray(origin,(plr.transform.position-_instance.transform.position).normalized 
		                );
		
		RaycastHit[] col=Physics.SphereCastAll(ray, en_info.occlusion_radius, Vector3.Distance(_instance.transform.position,plr.transform.position)*0.75f 
		                                                 );

		
		
		
		foreach (RaycastHit hit in col)
		{
			if (hit.collider.transform.parent!=transform)
			{
				if (hit.collider.transform!=transform)
				{
					if (hit.collider.transform!=_instance.transform)
					{
						if (hit.collider.transform!=plr.transform)
						{
							
							allready_occluded=true;
							
							
							break;
						}
					}
				}
			}
		}


		return allready_occluded;

	}


	/// <summary>
	/// Per-frame driver: it measures player geometry, rebinds animator callbacks, tints materials,
	/// steps the state machine, applies movement and gravity, decays hit and push-back, and
	/// recounts live children.
	/// </summary>
	void	Update()
	{
		
		float dt=_gamedata.life_time_delta;
		
		if (_explorer.get_dialog_on())
		{
			dt=0f;
		}
		
		
		if (_instance==null)
			return;
		
		
		plr=_room.get_player();
		
		
		axis_with_player=_instance.transform.position-plr.transform.position;
		
		distance_to_player= Vector3.Distance(plr.transform.position,_instance.transform.position);
				
		y_distance_to_player=Mathf.Abs(plr.transform.position.y-_instance.transform.position.y);
		// Yaw that faces the player: with the player 1 unit in +x, axis is (-1,0,0), atan2 gives
		// 180, and the yaw is 90.
		angle_to_player= -Mathf.Atan2 (axis_with_player.z, axis_with_player.x) * Mathf.Rad2Deg + 90f+180f;

		
		if (_instance.gameObject.activeSelf)
		{
			animator=_instance.gameObject.GetComponent<Animator>();
			
			anim_extra_state_machine [] behs=animator.GetBehaviours<anim_extra_state_machine>();
			
			for(int j=0;j<behs.Length;j++)
			{
				behs[j].actor=_instance.gameObject;
				behs[j].HitCommand=new anim_extra_state_machine.HitCommandDelegate(hit_enable);
				behs[j].InvulnerableCommand=new anim_extra_state_machine.InvulnerableCommandDelegate(invulnerable_enable);
				behs[j].ActionCommand=new anim_extra_state_machine.ActionCommandDelegate(action);
			}
		}
		
		if (hint_debug!=null)
		{
			bool occlusion_cond=false;
			
			if (en_info.check_occlusion)
			{
				occlusion_cond=check_occluded_view();	
			}
			
			hint_debug.transform.GetChild (0).gameObject.GetComponent<UnityEngine.UI.Text>().text=
				((state)(_state_machine.get_state())).ToString()+" a:"+generated_alive_childs+" g:"+generated_childs;
		}
		
		// chequeo desnivel
		
		if (_state_machine.get_state()!=(int)state.killed)
		{
			// An actor more than 10 units above or below its holder object is treated as fallen
			// and killed.
			if (Mathf.Abs(_instance.transform.position.y-transform.position.y)>10f)
			{
				_state_machine.change_state((int)state.killed,0f);
			}
		}
		
		
		for(int i=0;i<num_mtl;i++)
		{
			
			Color c=_gamedata.game_params.enemy_hit_color;
			
			// Tint alpha scales with hit_time, so the flash fades as the recoil ends.
			c.a*=hit_time;
			
			if (material[i]!=null)
			{
				material[i].SetColor("_HitColor",c);
			}
		}
		
		
		
		
		// With game time stopped, the enemy still runs at real time when the camera is focused on
		// it and its delay has passed; otherwise animations freeze and the update ends here.
		if (dt<=0f)
		{
			if (!_explorer.get_dialog_on() && _gamedata._explorer.get_camera().get_focused_target()==transform  && _gamedata._explorer.get_camera().get_delay()<=0f) 
			{
				dt=Time.deltaTime ;
				
				if (animator != null)
					animator.speed = 1f;
			}
			else
			{
				if(animation)
				{
					foreach (AnimationState s in animation)
					{
						s.speed=0f;
					}
				}
				
				if(animator!=null)
					animator.speed=0f;
				
				return;
			}
		}


		check_collision();

		if (animsbank!=null)
			animsbank.update();


		_state_machine.update(dt);

		_update();


		
		if(animation)
		{
			foreach (AnimationState s in animation)
			{
				s.speed=1f;
			}
		}
		
		if(animator!=null)
			animator.speed=1f;

		if (animator.isInitialized)
		{
			// With walk_factor 0.5 and idle_type 0 the value is 0.165; idle_type 1 adds 0.66, so
			// the range is 0 to 0.99.
			animator.SetFloat("walk",(walk_factor*0.33f+((idle_type==0)?(0f):(0.66f))) );
		}






		// Downward gravity step for the controller path; the direct-move path zeroes it.
		move.y=-5f*dt;
		
		
		
		// Knock-back starts once the recoil ends and moves along the player's yaw at hit time (yaw
		// 0 pushes toward +z). Its speed is sin(push_back·1.57)·hit_push_back, falling from full
		// to 0 over 0.5 seconds as push_back decays.
		if (hit_time<=0f)
		{
			move+=new Vector3( 	
			                  	Mathf.Cos((-push_back_angle+90f)*0.017444445f) * (push_back<=0f?0f:(Mathf.Sin(push_back*1.57f)*en_info.hit_push_back))*_gamedata.life_time_delta,
			                  	0f,
			                  	Mathf.Sin((-push_back_angle+90f)*0.017444445f) * (push_back<=0f?0f:(Mathf.Sin(push_back*1.57f)*en_info.hit_push_back))*_gamedata.life_time_delta
			                  	);
		}
		
		
		if (controller!=null)
		{
			if (controller!=null && controller.enabled==true)
			{				
				
				controller.Move(move);
			}
		}

		else
		{
			Vector3 pos=_instance.transform.position;
			
			move.y=0f;
			
			pos+=move;
			
			_instance.transform.position=pos;	
		}

		// move is cleared so each state must rebuild it every frame.
		move=new Vector3(0f,0f,0f);				
		

		
		if (hit_time>0f)
		{
			// With enemy_impact_time 0.5, hit_time falls from 1 to 0 in 0.5 seconds.
			hit_time-= dt*(1f/_gamedata.game_params.enemy_impact_time);
			
			if (hit_time<0f)
				hit_time=0f;
		}
		
		if (hit_time<=0f)
		{
			
			if (push_back>0f)
			{	
				push_back-=dt*2f;
			}
		}


		generated_alive_childs=0;
		if (mychilds!=null)
		{
			for(int j=0;j<mychilds.Length;j++)
			{
				if (mychilds[j]!=null && mychilds[j].gameObject.activeSelf==true)
				{
					generated_alive_childs++;
				}
				
			}
		}
		
		
		if (y_distance_to_player>=1.5f)
			chase_forever=false;

	}

	/// <summary>
	/// Damages the player at most once per animator hit window, and only while touching them.
	/// </summary>
	public		void	check_collision()
	{
		if (hit_enabled==true && hit_done==false && colliding_with_player==true ) 
		{
			plr.hitme(en_info.attack_damage,transform,angle_to_player - plr.transform.rotation.eulerAngles.y,en_info.plr_push_back_force);
			hit_done=true;
		}


	}
	
	

	
	
	/// <summary>
	/// The respawn countdown starts at respawn_time with the controller enabled.
	/// </summary>
	internal override void state_respawning_enter ()
	{
		timer=en_info.respawn_time;
		
		if(controller!=null)
		{
			controller.enabled=true;
		}
	}

	
	/// <summary>
	/// The countdown runs only while the nearest of the player and the other enemies with an
	/// enabled controller is more than 2 units away, unless neighbours are ignored. At zero, the
	/// enemy revives at origin, reactivates the actor, rehashes animator states, rebinds callbacks,
	/// plays Respawn and goes idle.
	/// </summary>
	internal override void state_respawning_update ()
	{
		if (timer>0)
		{
			
			
			// chequear que no hay enemigos en el radio de deteccion
			
			
			float d=100000f;
			
			chasing_enemy [] others=_gamedata._explorer.get_room().get_enemies();
			
			if (distance_to_player<d)
				d=distance_to_player;
			
			if (en_info.respawning_ignore_neighbours==false)
			{
				for(int i=0;i<others.Length;i++)
				{
					if (others[i]==this) continue;
					
					CharacterController c=others[i].get_controller();
					
					
					// get_controller returns null for enemies without a CharacterController; they
					// are passed over like those whose controller is off.
					if (c==null || c.enabled==false) continue;
					
					float g=Vector3.Distance(others[i]._instance.transform.position,this.transform.position);
					
					if (g<d)
					{
						d=g;
					}		
				}
				
			}
			
			
			if (d>2f)
			{
				timer-=_gamedata.life_time_delta;
			}
			
			
			if (timer<=0f)
			{
				
				revive();
				
				// respawn start
				_instance.position=origin;
				
				
				_instance.gameObject.SetActive(true);
				
				animator=_instance.gameObject.GetComponent<Animator>();
				
				ht_idle = Animator.StringToHash("Base Layer.Idle");
				ht_block = Animator.StringToHash("Base Layer.Block");
				
				ht_activate = Animator.StringToHash("Base Layer.Activate");
				ht_walk = Animator.StringToHash("Base Layer.Walk");
				
				ht_fall = Animator.StringToHash("Base Layer.Fall");
				
				ht_attack_enter = Animator.StringToHash("Base Layer.AttackEnter");
				ht_attack_idle = Animator.StringToHash("Base Layer.AttackIdle");
				ht_attack_exit = Animator.StringToHash("Base Layer.AttackExit");
				
				ht_respawn = Animator.StringToHash("Base Layer.Respawn");
				
				
				
				anim_extra_state_machine [] behs=animator.GetBehaviours<anim_extra_state_machine>();
				
				for(int j=0;j<behs.Length;j++)
				{
					behs[j].actor=_instance.gameObject;
					behs[j].HitCommand=new anim_extra_state_machine.HitCommandDelegate(hit_enable);
					behs[j].InvulnerableCommand=new anim_extra_state_machine.InvulnerableCommandDelegate(invulnerable_enable);
					behs[j].ActionCommand=new anim_extra_state_machine.ActionCommandDelegate(action);
				}
				
				animator.Play(ht_respawn);
				// end respawn start
				
				
				_state_machine.change_state((int)state.idle,0f);
				
			}
		}
	}

	internal override void state_respawning_exit ()
	{
		Debug.Log("respawned "+get_name_id()+" with life "+life);
	}


	/// <summary>
	/// Frees the generator's point bit, faces opposite to the player's yaw, plays Die, and turns
	/// off the controller so the body stays in place.
	/// </summary>
	internal override void state_killed_enter ()
	{

		if (generator!=null && generation_idx!=-1)
		{
			generator.kill_generated(generation_idx);
		}
		
		timer = 	en_info.killed_stay_time;
		
		
		Vector3 rot;
		
		Quaternion quat;
		
		quat=_instance.transform.rotation;
		
		rot=quat.eulerAngles;
		
		
		rot.y=plr.transform.rotation.eulerAngles.y+180f;
		
		_instance.transform.rotation=Quaternion.Euler(rot);
		
		
		animator.Play("Die");

		if(controller!=null)
		{
			controller.enabled=false;
		}
	}
	
	
	/// <summary>
	/// After killed_stay_time, a death effect spawns at the body. If lives remain, the instance is
	/// switched off and respawned. Otherwise the enemy records the kill, drops its collectible,
	/// sets its key, marks itself done and disables its object.
	/// </summary>
	internal override void state_killed_update ()
	{
		if (timer>0f)
		{
			timer-=_gamedata.life_time_delta;
			
			if (timer<=0f)
			{
				
				
				if (en_info.prefab_death!=null)
				{
					Transform death=(Transform)Instantiate(en_info.prefab_death, new Vector3(0f,0f,0f),new Quaternion(0,0,0,0));
					
					death.SetParent (_room.transform);
					
					Vector3 h=_instance.transform.position;
					
					
					
					death.position=h;
					death.rotation=en_info.prefab_death.rotation;
					
					// hacemos estp por los niveles viejos que tiene hardcodeado el prefab
					death.localScale=new Vector3(1f,1f,1f);
				}
				

				// _lives counts whole deaths. Each death that leaves lives above zero respawns the
				// instance instead of disabling it.
				_lives--;
				
				if (_lives<=0)
				{
					if (always_reset_local_killing==false)
					{
						killed_locally=true;
					}

					if (this.contains!=ItemType.None)
					{					
						_room.release_collectible(this.contains, _instance.transform.position, null, true);


						
					}
					
					Debug.Log("ACTIVATING KEY "+activate_key.ToString());
					
					
					// los que se generen despues no podran setearse igual que los demas
					_explorer.set_key(activate_key,true);
					
					done();

					this.gameObject.SetActive(false);
					
					
					
				}
				else
				{
					
					instance_off();
					respawn();
				}
				
			}
		}
		
		
	}
	

	


	public _group	get_group()
	{
		return en_info.group;
	}

	/// <summary>
	/// Returns true only when damage was applied. Hits are ignored while hidden or respawning,
	/// invulnerable, at the hide hit cap, or during Respawn, Activate or Appear. A hit at 0 life or
	/// less kills.
	/// </summary>
	public	bool	hit(int dmg, bool is_player=true)
	{
		if (life<=0f)
		{
			_state_machine.change_state((int)state.killed,0f);
			
			return false;
		}
		
		if (_state_machine.get_state()==(int)state.hide || _state_machine.get_state()==(int)state.respawning)
			return false;
		
		if (invulnerable_enabled)
			return false;
		
		
		if (life<=0f)
			return false;

		if (en_info.hits_before_hide>0 && hits>=en_info.hits_before_hide)
			return false;
		


		AnimatorStateInfo a=animator.GetCurrentAnimatorStateInfo(0);
		
		if (a.fullPathHash == ht_respawn || a.fullPathHash==ht_activate ||
		    a.fullPathHash == ht_appear)
		{
			return false;
		}
		
		// Crocs block player hits unless the player's yaw is within 30 degrees of their own, which
		// means struck from behind. Enemy yaw 0 and player yaw 10 lands; player yaw 180 (face to
		// face) is blocked with knock-back and a 1-second cooldown.
		if (en_info.type==enemy_info.EnemyType.croc && is_player)
		{
			float d=Mathf.DeltaAngle(_instance.rotation.eulerAngles.y,plr.transform.rotation.eulerAngles.y);
			
			if (Mathf.Abs(d)>30f)
			{

				if (en_info.type!=enemy_info.EnemyType.tentacle)
				{
					Vector3 rot=_instance.rotation.eulerAngles;

					rot.y=plr.transform.rotation.eulerAngles.y+180f;
					_instance.rotation=Quaternion.Euler(rot);	
				}

				animator.Play(ht_block);
				push_back=1;
				push_back_angle=plr.transform.rotation.eulerAngles.y;
				attack_wait_time=1;
				return false;
			}
		}
		
		
		
		// Inactive armour ignores hits unless the player faces it head-on within 60 degrees; such
		// a hit only activates the armour. Active armour takes damage only from behind within 45
		// degrees, which also drops it.
		if (en_info.type==enemy_info.EnemyType.armour )
		{
			if (!armour_active)
			{
				float d=Mathf.DeltaAngle(_instance.rotation.eulerAngles.y+180f,plr.transform.rotation.eulerAngles.y);
				
				if (Mathf.Abs(d)>60f)
				{
					return false;
				}
		
		
				animator.Play(ht_activate);
				attack_wait_time=1;
				armour_active=true;
				dmg=0;
				
				return false;
				
			}
			
			
			
			
			float d2=Mathf.DeltaAngle(_instance.rotation.eulerAngles.y,plr.transform.rotation.eulerAngles.y);
			if (Mathf.Abs(d2)>45f)
			{
				return false;
			}
			
			armour_active=false;
			idle_type=0;
			walk_factor=0f;
			
		}
		

		// Player hits never damage a bobo; they only make it chase.
		if (en_info.type==enemy_info.EnemyType.bobo && is_player)
		{
			bobo_chase_forever=true;

			if (_state_machine.get_state()==(int)state.idle && a.fullPathHash==ht_idle)
			{
				_state_machine.change_state((int)state.walk,0f);
			}

			return false;
		}

		// A damaging hit starts recoil, knock-back along the player's yaw, and the alternate hit
		// variant.
		hits++;
		life-=dmg;
		push_back=1;
		push_back_angle=plr.transform.rotation.eulerAngles.y;
		hit_time=1;
		hit_num++;
		
		hit_num%=2;
		
		
		
		
		if (life<=0f)
		{			
			_state_machine.change_state((int)state.killed,0f);
		}

		else
		{

			if (en_info.type==enemy_info.EnemyType.bobo)
			{
				if (a.fullPathHash!=ht_fall )
				{
					animator.Play(ht_fall, 0, 0f);
				}
				else
				{
					animator.Play("Hit", 0, 0f);
				}
			}
			else
			{
				animator.Play("Hit", 0, 0f);
			}

			animator.SetFloat("hit", hit_num);
			
			
			// Reaching hits_before_hide sends the enemy to hide; otherwise it returns to idle
			// after the hit animation.
			if (en_info.hits_before_hide>0 && hits>=en_info.hits_before_hide)
			{
				_state_machine.change_state((int)state.hide,0f);
			}
			else
			{
				// activar animacion de recibir daño
				
				_state_machine.change_state((int)state.idle,0f);
				
			}
			
		}
		
		return true;		
		
	}
	

	/// <summary>
	/// Steers toward the current path point at _speed, without walk_factor scaling. Within 0.5
	/// units (0.25 squared), it starts that point's pause, flags the next point at once if the
	/// pause is zero, and goes idle.
	/// </summary>
	void	path_ai()
	{
		Vector3 rot;
		
		Quaternion quat;
		
		quat=_instance.transform.rotation;
		
		rot=quat.eulerAngles;
		
		
		if (path_pause_timer<=0f)
		{
			Vector3 d=_instance.transform.position-path.get_point(current_path_point);
				
			float ang= -Mathf.Atan2 (d.z, d.x) * Mathf.Rad2Deg + 90f;
		

			
			rot.y=Mathf.SmoothDampAngle(rot.y,ang+180f,ref dmp_angle, en_info.rot_damping, 500f);
			
			_instance.transform.rotation=Quaternion.Euler(rot);
			
			
			
			move=new Vector3(Mathf.Sin(-ang*0.017444445f),0f,-Mathf.Cos(-ang*0.017444445f));



			move.y=0f;
			
			move*=_speed*_gamedata.life_time_delta;

			if (Mathf.Abs(d.x*d.x+d.z*d.z)<=0.25f)
			{
				path_pause_timer=path.get_point_info(current_path_point).pause;
			
				if (path_pause_timer<=0f)
				{
					next_path_point=true;
				}
			
				_state_machine.change_state((int)state.idle,0f);
				
			}
		}
		
	}
	
	/// <summary>
	/// Steers toward target_point, or toward the player for a chasing bobo, scaled by walk_factor.
	/// A non-chasing bobo more than 3 degrees off turns in place. Arriving within 0.5 units ends
	/// the walk and clears the warning. After 0.25 seconds against a wall or at the range limit, a
	/// new target is picked.
	/// </summary>
	void				ai()
	{
		
		if (hit_time>0f)
			return;
		
		
		
		Vector3 rot;
		
		Quaternion quat;
		
		quat=_instance.transform.rotation;
		
		rot=quat.eulerAngles;
		
		// debug recta al plr
		
		Vector3 d=_instance.transform.position-target_point;
		
		
		if (en_info.type==enemy_info.EnemyType.bobo && bobo_chase_forever)
		{
			d=_instance.transform.position-plr.transform.position;
		}
		
		float ang= -Mathf.Atan2 (d.z, d.x) * Mathf.Rad2Deg + 90f;
		

		if (en_info.type==enemy_info.EnemyType.bobo && !bobo_chase_forever)
		{
			if ( Mathf.Abs(Mathf.DeltaAngle(rot.y,ang+180f))>3f)
			{
				idle_type=1;

				walk_factor=0;
			}
		}

		
		if (en_info.type!=enemy_info.EnemyType.tentacle)
		{
			rot.y=Mathf.SmoothDampAngle(rot.y,ang+180f,ref dmp_angle, en_info.rot_damping, 500f);
			
			_instance.transform.rotation=Quaternion.Euler(rot);
		}
			
			
		move=new Vector3(Mathf.Sin(-ang*0.017444445f),0f,-Mathf.Cos(-ang*0.017444445f));
		
		
		
		move*=_speed*_gamedata.life_time_delta*walk_factor;
		
		if (Mathf.Abs(d.x*d.x+d.z*d.z)<=0.25f)
		{
			_state_machine.change_state((int)state.idle,0f);
			warned=false;
		}

		if ((controller!=null && (controller.collisionFlags & CollisionFlags.CollidedSides) != 0) ||	Vector3.Distance(origin,_instance.transform.position+move)>=_range)
		{
			// algo ha hecho colision, generar otro punto
			
			if (_state_machine.get_state()==(int)state.walk)
			{
				wall_time+=Time.deltaTime;
				
				if (wall_time>0.25)
				{
					wall_time=0f;
					
					// A roll of 0.75 gives 17.5, then 62.5 degrees: new targets lie 45 to 80
					// degrees to either side, 3 units away.
					float random_angle_dif=(-1+2*Random.value)*35;
					
					if (random_angle_dif>0f)
					{
						random_angle_dif+=45f;
					}
					else
					{
						random_angle_dif-=45f;
					}
					
					
					random_angle_dif+=_instance.transform.rotation.eulerAngles.y;
					
					Vector3 p=new Vector3(Mathf.Sin(random_angle_dif*Mathf.Deg2Rad)*3f,0f,Mathf.Cos(random_angle_dif*Mathf.Deg2Rad)*3f);
					
					target_point=_instance.position+p;
					
					// If the next step would still leave walk range, the target becomes the
					// holder's position instead.
					if (Vector3.Distance(origin,_instance.transform.position+move)>=_range)
					{
						target_point=transform.position;
					}
				}
				
			}
			
		}
		
		
		
		
		
	}
	
	public	void	invulnerable_enable(bool _b)
	{
		invulnerable_enabled=_b;
	}

	/// <summary>
	/// Opening a window resets hit_done so the window can damage the player once.
	/// </summary>
	public	void	hit_enable(bool _b)
	{
		if (_b)
		{
			hit_done=false;
		}
		hit_enabled=_b;
		
		
	}
	
	public void controller_hit(ControllerColliderHit hit)
	{
		player p= hit.gameObject.GetComponent<player>();
		
		if (p!=null)
		{
			
			Debug.Log("plr controller hit");
		}
		
	}
	
	
	/// <summary>
	/// Action 0 fires a bullet from 0.5 units above the actor along its facing; other values do
	/// nothing.
	/// </summary>
	public	void	action(int act)
	{	
		switch (act)
		{
		case 0:
			
			if (en_info.prefab_bullet!=null)
			{
				Transform bullet=(Transform)Instantiate(en_info.prefab_bullet, new Vector3(0f,0f,0f),new Quaternion(0,0,0,0));
				
				bullet.SetParent (_room.transform);
				
				Vector3 h=_instance.transform.position;
				
				h.y+=0.5f;
				
				
				bullet.position=h;
				
				
				bullet.localRotation=_instance.transform.rotation;
				bullet.localScale=new Vector3(1f,1f,1f);
				
				bullet.GetComponent<bullet>().set_launcher(_instance.transform);
				
				fire_time=en_info.fire_rate+Random.value*en_info.fire_rate*0.5f;
			}
			
			break;
		}
		
		
	}

	
}
