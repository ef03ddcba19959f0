using UnityEngine;

/// <summary>
/// Index of a shop item, kept on its gray marker.
/// </summary>
public class gray_id : MonoBehaviour {

	public int _id;
}
