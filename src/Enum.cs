/// <summary>
/// Three plain enums listing editor modes, draw modes and ad type options.
/// </summary>
public enum EditorMode { Draw, Erase, Selector }

public enum DrawMode { Draw, Enemy }

public enum ADType { Google, Apple, GoogleApple, AppleGoogle }
