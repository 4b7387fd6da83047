/// <summary>
/// Contract for logging named events, showing content, and checking availability and rewards.
/// </summary>
public interface IFlurryFactory
{
    void Log(string eventName);
    void Show();
    bool IsAvailable();
    bool CheckReward();
}
