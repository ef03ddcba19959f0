using UnityEngine;

/// <summary>
/// Points the game at its parameters object, which also carries game_parameters.
/// </summary>
public class game_selector : MonoBehaviour {

	public parameters _parameters;
	public game_parameters _game_parameters;
}
