/*
 * Moves a projectile forward on the game's own time step and sweeps a sphere ahead to find what it
 * strikes. When it strikes something other than itself or its launcher, it sticks there for one
 * time unit, then spawns an explosion and removes itself. Nothing happens while
 * game_data.life_time_delta is zero or less.
 */
using UnityEngine;

public class arrow : MonoBehaviour {
    public float life = 1;
    public float speed = 1;
    private float _radius = 0.2f;
    public Transform prefab_explode;

    float _life;
    /// <summary>
    /// Above zero while the arrow is stuck, counting down to the explosion.
    /// </summary>
    float stump_time;

    private Transform launcher;

	game_data _gamedata;

	// Use this for initialization
	void Start () {
        _life = life;
		_gamedata = game_data.Instance();
	}

    /// <summary>
    /// Hits on the launcher are ignored, so the arrow does not strike whoever fired it.
    /// </summary>
    public void set_launcher(Transform t){
        launcher = t;
    }
	
	// Update is called once per frame
	void Update () {

		if(_gamedata.life_time_delta <=0)
			return;

        if(stump_time>0)
        {
            stump_time-=_gamedata.life_time_delta;

            if(stump_time <= 0){
                if(prefab_explode!=null){
							Transform __t =  UnityEngine.Object.Instantiate(prefab_explode,new Vector3(0,0,0),Quaternion.identity) as Transform;

							__t.SetParent(transform.parent);
							__t.position = transform.position;
							__t.localScale = new Vector3(1,1,1);
						}
                Destroy(gameObject);
            }
        }else{

            Vector3 shift = new Vector3(0,0,1);
            // Local forward turned into world space, including scale, before being added to
            // the world position.
            shift = transform.localToWorldMatrix * shift;
            // Example: speed 10 and delta 0.02 move it 0.2 units, times its scale.
            shift = shift*speed*_gamedata.life_time_delta;

            Vector3 p = transform.position;
            p += shift;
            transform.position = p;    

            _life -= _gamedata.life_time_delta;
            // Running out of life removes the arrow without an explosion. Destroy takes effect at
            // the end of the frame, so the sweep below still runs.
            if(_life<=0){
                Destroy(gameObject);
            }



            Vector3 from = transform.position;
            Vector3 dir = new Vector3(0,0,_radius);

            dir =  transform.localToWorldMatrix*dir;
            
            Ray _ray = new Ray(from,dir);
            // The cast covers this step's travel, speed times delta, without the scale factor.
            RaycastHit[] __hit = Physics.SphereCastAll(_ray,_radius,speed*_gamedata.life_time_delta);
            if(__hit!=null){
                
                
                for(int e = 0;e<__hit.Length;++e){
                    RaycastHit hit = __hit[e];
                    if(!(hit.collider.transform == transform) 
                        && !(hit.collider.transform == launcher)
                        && !(launcher != null && hit.collider.transform == launcher.transform)
                        )
                    {
                        Debug.Log("arrow hit "+(hit.collider.gameObject.name));
                        // Each qualifying hit moves the arrow to its point, so the last one in the
                        // array sets where it sticks.
                        stump_time = 1;
                        transform.position = hit.point;
                    }
            }
        } 
            
        }

	}
}
