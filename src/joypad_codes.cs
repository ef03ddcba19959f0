/// <summary>
/// Indices into virtual_joypad.button: 0 action or next, 1 item, 2 menu, 3 yes, 4 no.
/// </summary>
public enum joypad_codes : int
{
	K_BTN0 = 0,
	K_BTN1 = 1,
	K_BTN2 = 2,
	K_BTN3 = 3,
	K_BTN4 = 4,
}
