/*
 * Lets an animation call Event with a number to play a sound, spawn a prefab or, for 254 and 255,
 * broadcast a message to a receiver.
 */
using UnityEngine;

[System.Serializable]
public class event_descriptor {
    public Transform	node;
    public Transform	prefab;
    public AudioClip	sound;
}

//////////////////////////////////////////////////////////////
public class AnimEvents : MonoBehaviour {
	public event_descriptor[] events;
	public Transform receiver;

	//////////////////////////////////////////////////////////////
	void Start(){

	}
	//////////////////////////////////////////////////////////////
	void Update(){
	
	}
	//////////////////////////////////////////////////////////////
	public void Event(int num){
		// BroadcastMessage reaches every component on the receiver's object and its children.
		if (num == 255 && receiver != null){
			receiver.gameObject.BroadcastMessage("end_cutscene");
		}

		if (num == 254 && receiver != null){
			receiver.gameObject.BroadcastMessage("play_music_intro");
		}

		// Numbers at or beyond the array length, such as 255 with a short array, only do the
		// broadcasts above.
		if (num < events.Length){
			event_descriptor e = events[num];
			if (e != null){
				if (e.sound != null){
					gameObject.GetComponent<AudioSource>().PlayOneShot(e.sound);
				}

				if (e.prefab != null){
					// The spawned copy starts with identity rotation and is then reparented under
					// the descriptor's node, or under this object when no node is given.
					Transform t = (Transform) Instantiate(e.prefab, new Vector3(0f, 0f, 0f), new Quaternion(0f, 0f, 0f, 1f));
					t.transform.SetParent((e.node != null) ? e.node: transform);
					// Copying the prefab's local position and rotation after reparenting keeps the
					// same offset from the new parent.
					t.transform.localPosition = e.prefab.transform.localPosition;
					t.transform.localRotation = e.prefab.transform.localRotation;
				}
			}

		}
	}

}
