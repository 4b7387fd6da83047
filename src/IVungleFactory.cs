/// <summary>
/// Contract for showing an ad and checking availability and a reward.
/// </summary>
public interface IVungleFactory
{
    void Show();
    bool IsAvailable();
    bool CheckReward();
}
