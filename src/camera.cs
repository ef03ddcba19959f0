/*
 * Follow camera that picks the active camera_setup each frame. It starts from the indexed default,
 * which the island's setup overrides, then the room's, then the player's camera zone. It eases
 * both its position and its look-at point toward the target with SmoothDamp. A cut on either side
 * of a setup change, or an immediate focus request, snaps both instead. focus_on_target switches
 * target at once or after a delay counted down in Update, which needs a target to be set.
 */
using UnityEngine;

/// <summary>
/// One camera placement: distance and height from the target around offset_angle, an extra
/// target_offset, damp_factor as smoothing time, and cut to snap instead of easing.
/// </summary>
[System.Serializable]
public class camera_setup
{
    public bool use = false;

    public Vector3 target_offset;

    public float offset_distance = 0.0f;
    public float offset_height = 0.0f;

    public float offset_angle = 0.0f;

    public bool cut = false;

    public float damp_factor = 0.1f;
};

public class camera : MonoBehaviour
{
    private Transform target;
    private Transform next_target;
    /// <summary>
    /// Seconds left before next_target takes over.
    /// </summary>
    private float wait_next_time;

    public camera_setup[] setups;
    public int current_setup = 0;

    private camera_setup curr_cset;
    private camera_setup prev_cset;

    private float dmp_fov = 0.0f;

    private Vector3 dmp;
    private Vector3 dmp_tgt;

    private Vector3 target_position;

    private Vector3 c_offset;
    private Vector3 c_dmp;

    /// <summary>
    /// When true, this frame snaps instead of easing; Update clears it at the end.
    /// </summary>
    private bool immediate = false;
    private bool next_immediate = false;

    private game_data _gamedata;

    private Camera cam;

    // Use this for initialization
    private void Start ()
    {
        _gamedata = game_data.Instance();

        cam = gameObject.GetComponent<Camera>();
    }

    public Transform get_focused_target()
    { 
        return target;
    }

    public float get_delay()
    {
        return wait_next_time;
    }

    /// <summary>
    /// With no wait the switch happens now. next_immediate is stored either way but is only applied
    /// when a delayed switch fires.
    /// </summary>
    public void focus_on_target(Transform t, float wait_time = 0, bool _imm = false)
    {
        next_immediate = _imm;

        if (wait_time <= 0.0f)
        {
            target = t;
            immediate = _imm;
        }
        else
        {
            next_target = t;
            wait_next_time = wait_time;
        }
    }

    /// <summary>
    /// Uses the same override order as Update, so the player's camera zone wins over the room and
    /// the room wins over the island.
    /// </summary>
    public float get_offset_angle()
    {
         camera_setup cset = setups[current_setup];

        if (_gamedata._explorer.get_island().camera.use)
        {
            cset = _gamedata._explorer.get_island().camera;
        }

        if (_gamedata._explorer.get_room().camera.use)
        {
            cset = _gamedata._explorer.get_room().camera;
        }

        if (_gamedata._explorer.get_player().get_camera_zone() != null)
        {
            cset = _gamedata._explorer.get_player().get_camera_zone().camera_settings;
        }

        return cset.offset_angle;
    }

    // Update is called once per frame
    private void Update()
    {
        // The camera stays frozen in the fall state.
        if (_gamedata._explorer.get_player().get_state() == (int)player_state.fall)
            return;

        camera_setup cset = setups[current_setup];

        if (_gamedata._explorer.get_island().camera.use)
        {
            cset = _gamedata._explorer.get_island().camera;
        }

        if (_gamedata._explorer.get_room().camera.use)
        {
            cset = _gamedata._explorer.get_room().camera;
        }

        if (_gamedata._explorer.get_player().get_camera_zone() != null)
        {
            cset = _gamedata._explorer.get_player().get_camera_zone().camera_settings;
        }

        // Changing setup snaps when either the new or the previous setup is marked cut.
        if (prev_cset != cset)
        {
            if (cset.cut || (prev_cset != null && prev_cset.cut))
            {
                Debug.Log(" cut ");
                immediate = true;
            }
        }

        prev_cset = curr_cset;
        curr_cset = cset;

        // 0.01744444471 converts degrees to radians. With angle 0, distance 5 and height 2 the
        // offset is (0, 2, -5), five units back along -z and two up; with angle 90 it is (-5, 2,
        // 0).
        Vector3 dir = new Vector3(Mathf.Sin(cset.offset_angle * 0.01744444471f) * -cset.offset_distance, cset.offset_height, Mathf.Cos(cset.offset_angle * 0.01744444471f) * -cset.offset_distance);
        Vector3 p = target.transform.position + dir + cset.target_offset;

        Vector3 dir_ax;
        dir_ax.y = 0.0f;

        float a = target.transform.localRotation.eulerAngles.y * 0.01744444471f + 3.14f;

        float fct = 0.0f;

        dir_ax = new Vector3(Mathf.Sin(a) * fct, 0.0f, Mathf.Cos(a) * fct);

        c_offset.x = Mathf.SmoothDamp(c_offset.x, dir_ax.x, ref c_dmp.x, cset.damp_factor * 10.0f, 500.0f);
        c_offset.y = Mathf.SmoothDamp(c_offset.y, dir_ax.y, ref c_dmp.y, cset.damp_factor * 10.0f, 500.0f);
        c_offset.z = Mathf.SmoothDamp(c_offset.z, dir_ax.z, ref c_dmp.z, cset.damp_factor * 10.0f, 500.0f);

        if (immediate == true)
        {
            c_offset = dir_ax;
            c_dmp = new Vector3(0,0,0);
        }

        Vector3 pos = transform.localPosition;

        // Each axis eases over damp_factor seconds at up to 500 units per second; a snap replaces
        // the result and zeroes the velocities so the next easing starts still.
        pos.x = Mathf.SmoothDamp(pos.x, p.x, ref dmp.x, cset.damp_factor, 500.0f);
        pos.y = Mathf.SmoothDamp(pos.y, p.y, ref dmp.y, cset.damp_factor, 500.0f);
        pos.z = Mathf.SmoothDamp(pos.z, p.z, ref dmp.z, cset.damp_factor, 500.0f);

        if (immediate == true)
        {
            pos = p;
            dmp = new Vector3(0, 0, 0);
        }

        transform.localPosition = pos;

        // The look-at point eases on its own, so the view turns with a lag after the body moves.
        p = target.position + c_offset + cset.target_offset;

        target_position.x = Mathf.SmoothDamp(target_position.x, p.x, ref dmp_tgt.x, cset.damp_factor, 500.0f);
        target_position.y = Mathf.SmoothDamp(target_position.y, p.y, ref dmp_tgt.y, cset.damp_factor, 500.0f);
        target_position.z = Mathf.SmoothDamp(target_position.z, p.z, ref dmp_tgt.z, cset.damp_factor, 500.0f);

        if (immediate == true)
        {
            target_position = p;
            dmp_tgt = new Vector3(0, 0, 0);
        }

        cam.transform.LookAt(target_position);

        float fc = 30.0f;

        // Field of view narrows from 30 to 20 in the dialog state.
        if (_gamedata._explorer.get_player().get_state() == (int)player_state.dialog)
            fc = 20.0f;

        // The field of view eases over about 0.25 s toward 30, or 20 in the dialog state.
        cam.fieldOfView = Mathf.SmoothDampAngle(cam.fieldOfView, fc, ref dmp_fov, 0.25f, 500.0f);

        // Cleared before the delayed switch below, so an immediate switch that fires here takes
        // effect on the next frame.
        immediate = false;

        // The delay counts down with Time.deltaTime; when it ends the stored target and its snap
        // flag take over.
        if (wait_next_time > 0.0f)
        {
            wait_next_time -= Time.deltaTime;
            if (wait_next_time <= 0.0f)
            {
                target = next_target;
                immediate = next_immediate;
            }
        }
    }
}
