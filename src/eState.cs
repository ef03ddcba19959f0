/// <summary>
/// State requests the explorer sends to game.change_state. TELEPORT asks for explore while
/// exploring, which game.Update turns into a respawn and a new enter; PAUSE names no registered
/// state, so the state machine stays in the current one.
/// </summary>
public static class eState
{
	public const int TELEPORT = state_machine.ID_EXPLORE;
	public const int PAUSE = (int)game_state.max;
}
