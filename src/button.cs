/// <summary>
/// Indices into the int[] a canvas_button sends: the function id, then its data, which is the
/// other function or the slot.
/// </summary>
public enum button : int
{
	type = 0,
	other_fn = 1,
	slot = 1,
}
