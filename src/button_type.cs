/// <summary>
/// canvas_button.function_id values handled by game.button_click.
/// </summary>
public enum button_type : int
{
	other = 0,
	back,
	erase_data,
	erase_request,
	set_data,
	load_data,
	erase,
	play,
	slots,
	map,
}
