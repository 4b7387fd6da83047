/// <summary>
/// Contract for an ad source: show it, check availability, and report callback support.
/// </summary>
public interface IAdColonyFactory
{
    void Show();
    bool IsAvailable();
    bool ReceivesCallback();
}
