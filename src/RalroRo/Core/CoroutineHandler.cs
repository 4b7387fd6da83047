using RalroRo.Attributes;

/// <summary>
/// Runs coroutines for static code (NetworkManager, GameManager); kept across levels.
/// </summary>
[RalroRoSingleton(DontDestroyOnLoad = true)]
public class CoroutineHandler : RalroRoSingleton<CoroutineHandler>
{
}
