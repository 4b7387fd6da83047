using RalroRo.Extensions;
using RalroRo.Settings.Component;
using UnityEngine;

/// <summary>
/// The scene's start and its one screen: starts the managers, runs the menu (Play, Leaderboard),
/// the runs (taps flap, passed obstacles score) and the end of a run (continue with a potion, or
/// the best score kept and posted).
/// </summary>
public class GameControl : RalroRoBehaviour
{
    public enum Screen
    {
        Menu,
        Game
    }

    public static GameControl Instance;

    public CyriTiaGUIPanel PanelMenu;
    public Screen CurrentScreen;

    private int score;

    public override void RalroRoAwake()
    {
        Instance = this;
    }

    void Start()
    {
        // Removed first so that a reloaded scene does not subscribe the handlers twice.
        UserManager.OnAuthenticateComplete -= SessionManager.HandleAuthenticateComplete;
        UserManager.OnAuthenticateComplete += SessionManager.HandleAuthenticateComplete;
        UserManager.OnUpdateFacebook -= SessionManager.HandleFacebookUpdate;
        UserManager.OnUpdateFacebook += SessionManager.HandleFacebookUpdate;
        UserManager.OnUpdateFacebook -= LeaderBoardManager.HandleFacebookUpdate;
        UserManager.OnUpdateFacebook += LeaderBoardManager.HandleFacebookUpdate;
        // The session's user info must exist before a stored user's login reports its id.
        SessionManager.StartSession();
        UserManager.Login();
        // The menu goes under InputManager before the rating check, whose popup must stay on top.
        InputManager.AddToTop(PanelMenu, OnPanelTouch);
        ShowMenu(true);
        // The prompt's texts name the application.
        RateHelper.Instance.ApplicationName = ComponentSettings.Instance.Target.AppName;
        RateHelper.Instance.CurrentVersion = ComponentSettings.Instance.Target.AppVersion;
        RateHelper.Instance.Init();
    }

    /// <summary>
    /// In a run every tap flaps while the bird lives; on the menu the buttons are tested in order.
    /// </summary>
    void OnPanelTouch(CyriTiaGUIPanel panel, Vector2 mousePosition)
    {
        if (CurrentScreen == Screen.Game)
        {
            if (Player.instance.IsAlive)
                Player.Fly();
            return;
        }

        if (PanelMenu["Play"].HitTest(mousePosition, OnPlayButton))
            return;

        PanelMenu["Leaderboard"].HitTest(mousePosition, OnLeaderboardButton);
    }

    void OnPlayButton(string name)
    {
        MapActivator.Restart();
        Player.instance.Reset();
        Player.instance.gameObject.SetActive(true);
        score = 0;
        PanelMenu["Score"].SetText("0");
        ShowMenu(false);
        Player.FlyForward();
    }

    void OnLeaderboardButton(string name)
    {
        // LeaderBoardMenu's back button shows the menu again.
        PanelMenu.gameObject.SetActive(false);
        LeaderBoardMenu.instance.Show();
    }

    void ShowMenu(bool menu)
    {
        CurrentScreen = menu ? Screen.Menu : Screen.Game;
        PanelMenu["Best"].SetText("Best: " + StorageManager.Data<UserData>().BestScore);
        foreach (string key in new[] { "Title", "Best", "Play", "Leaderboard" })
            PanelMenu[key].SetVisible(menu, true);
    }

    public static void UpdateScore()
    {
        Instance.score++;
        Instance.PanelMenu["Score"].SetText(Instance.score.ToString());
    }

    /// <summary>
    /// With a potion left the player may continue from the death spot; otherwise the run ends.
    /// </summary>
    public static void DeadByFall()
    {
        Player.Dead();
        Player.StopForward();
        int potions = StorageManager.Data<UserData>().PotionCount;
        if (potions > 0)
            PopUpWindow.Show(new PopUpWindow.Window("Continue?", "Use a potion to fly on? Potions: " + potions, true, true, Instance.OnContinue));
        else
            Instance.EndRun();
    }

    void OnContinue(bool ok)
    {
        if (!ok)
        {
            EndRun();
            return;
        }

        StorageManager.Data<UserData>().PotionCount--;
        StorageManager.Save<UserData>();
        MapActivator.Reactivate();
        Player.Respawn();
        // Respawn flaps upward only; the run goes on forward too.
        Player.instance.rigidbody2D.velocity = Player.instance.rigidbody2D.velocity.SetX(Player.ForwardVelocity);
    }

    void EndRun()
    {
        UserData data = StorageManager.Data<UserData>();
        if (score > data.BestScore)
        {
            data.BestScore = score;
            StorageManager.Save<UserData>();
        }

        LeaderBoardManager.PostResult(StorageManager.Data<User>().ID, data.BestScore);
        ShowMenu(true);
    }
}
