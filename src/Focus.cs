/*
 * Keeps the Vuforia camera in continuous autofocus. Start registers two callbacks with the Vuforia
 * behaviour: one sets the mode once Vuforia has started, and the other sets it again whenever the
 * app resumes from pause.
 */
using UnityEngine;
using UnityEngine.UI;

public class focus : MonoBehaviour {

	public Text text;

	// Use this for initialization
	void Start () {
		Vuforia.VuforiaBehaviour.Instance.RegisterVuforiaStartedCallback(OnVuforiaStarted);
		Vuforia.VuforiaBehaviour.Instance.RegisterOnPauseCallback(OnPaused);
	}
	
    void OnVuforiaStarted()
    {
        Vuforia.CameraDevice.Instance.SetFocusMode(Vuforia.CameraDevice.FocusMode.FOCUS_MODE_CONTINUOUSAUTO);
    }
	
    void OnPaused(bool paused)
    {
        if (!paused) // resumed
        {
            // Set again autofocus mode when app is resumed
            Vuforia.CameraDevice.Instance.SetFocusMode(Vuforia.CameraDevice.FocusMode.FOCUS_MODE_CONTINUOUSAUTO);
        }
    }


	void Awake () {

	}

	void Update() {
	}
}
