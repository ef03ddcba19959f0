using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Hint shown over an object: its icon and text.
/// </summary>
public class hint : MonoBehaviour {

	public Image hint_img;
	public Text hint_txt;
}
