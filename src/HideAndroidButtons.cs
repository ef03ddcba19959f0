//////////////////////////////////////////////////////////////
using UnityEngine;

public class HideAndroidButtons: MonoBehaviour {
    private const int SYSTEM_UI_FLAG_IMMERSIVE = 0x00000800;
    private const int SYSTEM_UI_FLAG_IMMERSIVE_STICKY = 0x00001000;
    private const int SYSTEM_UI_FLAG_HIDE_NAVIGATION = 0x00000002;
    private const int SYSTEM_UI_FLAG_FULLSCREEN = 0x00000004;
    private const int SYSTEM_UI_FLAG_LAYOUT_STABLE = 0x00000100;
    private const int SYSTEM_UI_FLAG_LAYOUT_HIDE_NAVIGATION = 0x00000200;
    private const int SYSTEM_UI_FLAG_LAYOUT_FULLSCREEN = 0x00000400;

    private AndroidJavaObject decorView;

	//////////////////////////////////////////////////////////////
    public void Start() {
        // Walks from Unity's player class to the running activity, its window and then its decor
        // view, which is the Android view whose system UI visibility flags are set later.
        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

        AndroidJavaObject window = activity.Call<AndroidJavaObject>("getWindow");
        // Kept in a field because both immersive-mode methods and OnDestroy use it, so they can
        // only work after Start has run.
        decorView = window.Call<AndroidJavaObject>("getDecorView");

        TurnImmersiveModeOn();

	}

	//////////////////////////////////////////////////////////////
    public void TurnImmersiveModeOn() {
        // Combines 0x4, 0x2 and 0x1000 into 0x1006, hiding the status and navigation bars in
        // sticky immersive mode, where bars shown by a swipe hide again on their own.
        decorView.Call("setSystemUiVisibility", SYSTEM_UI_FLAG_FULLSCREEN | SYSTEM_UI_FLAG_HIDE_NAVIGATION | SYSTEM_UI_FLAG_IMMERSIVE_STICKY);
    }
	//////////////////////////////////////////////////////////////
    private void TurnImmersiveModeOff() {
        // Sets only the layout flags, 0x100, 0x200 and 0x400 giving 0x700, so the bars show again
        // while content stays laid out as if they were hidden.
        decorView.Call("setSystemUiVisibility", SYSTEM_UI_FLAG_LAYOUT_STABLE | SYSTEM_UI_FLAG_LAYOUT_HIDE_NAVIGATION | SYSTEM_UI_FLAG_LAYOUT_FULLSCREEN);
    }
    //////////////////////////////////////////////////////////////
    private void OnDestroy() {
        // Releases the Java-side reference held through the decor view wrapper.
        decorView.Dispose();
    }	
}	
