/*
 * Holds the count text, icon and info objects that update_items fills for one collectible slot.
 */
using UnityEngine;
using UnityEngine.UI;

public class hud_collectible : MonoBehaviour {

    public Text value;
    public Transform image;
    public Transform info;

    void Start () {
        
    }

    void Update () {
        
    }
}
