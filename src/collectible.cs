using UnityEngine;

/// <summary>
/// An item type and how many of it, as game_parameters.initial_collectibles lists them.
/// </summary>
[System.Serializable]
public class collectible {

	public ItemType type;
	public int count;
}
