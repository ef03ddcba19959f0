/// <summary>
/// Action commands an npc's animation events send; the npc handles none of them.
/// </summary>
public enum action_command_mode
{
}
