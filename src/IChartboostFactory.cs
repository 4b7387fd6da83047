/// <summary>
/// Contract to initialize, show ads, open more games and check availability.
/// </summary>
public interface IChartboostFactory
{
    void Init();
    void Show();
    void MoreGames();
    bool IsAvailable();
}
