/// <summary>
/// The game's layer numbers by name: GUI 8, Ghost 9; any other name is the Default layer (0).
/// </summary>
public static class LayerHelper
{
	public static int NameToLayer(string name)
	{
		return name == "GUI" ? 8 : name == "Ghost" ? 9 : 0;
	}
}
