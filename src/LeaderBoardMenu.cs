/*
 * Shows a scrollable leaderboard with a global tab and a Facebook friends tab. Events from
 * LeaderBoardManager and FacebookManager, subscribed in Start, drive the redraws. Every path that
 * changes CurrentLeaderBoard ends in OnLeaderBoardLoaded, which fills pooled rows from the current
 * table and sets the pinned player row and the total count. Each frame, Update turns touch drags
 * into scrolling with inertia and rubber-band limits, and slides the two tab buttons toward their
 * targets. It also swaps the friends button between Connect and Friends. Friends scores come from
 * a Graph API call that OnFriendsReceived parses, while OnEnable and BackToMainMenu take and
 * release the panel's input and hide or show the ad.
 */
using UnityEngine;
using System.Collections.Generic;
using Facebook.MiniJSON;
using RalroRo.Extensions;

public class LeaderBoardMenu : RalroRoBehaviour
{
    /// <summary>
    /// Set in RalroRoAwake; Update goes through it for the Escape shortcut.
    /// </summary>
    public static LeaderBoardMenu instance;
	public CyriTiaGUIPanel ScoresPanel;
    
    
    /// <summary>
    /// After a load this is one more than the number of rows shown: at most 25 rows, so at most 26.
    /// ElemCount - 2 is then the index of the last shown row, which serves as the bottom scroll
    /// limit.
    /// </summary>
    private int ElemCount;
    /// <summary>
    /// deltaY is the scroll velocity added each frame while the finger is up. lastPosY tracks the
    /// pointer, and after a press startPosY holds the offset between panel and pointer.
    /// </summary>
    private float deltaY = 0, lastPosY = 0, startPosY = 0;

    private Tabs CurrentTab;
    
    public Color Orange;
    public Color Blue;

    private Vector3 MyScoreStartPos;
    /// <summary>
    /// Offset of the pinned player row from the Scores panel, measured after each load so the row
    /// can ride along with the list.
    /// </summary>
    private Vector3 MyScoreDiff;
    
    /// <summary>
    /// The Globe and Friends buttons' starting spots; switching tabs swaps which button aims at
    /// which, and Update eases them there.
    /// </summary>
    private Vector3 ActiveSettingPos;
    private Vector3 InActiveSettingPos;
    private Vector3 CurrentGlobalTargetPos;
    private Vector3 CurrentFriendsTargetPos;

    private Transform GlobeTransform;
    private Transform FriendsTransform;

    private PopUpWindow.Window FriendsLoadingWindow;
    
    private List<CyriTiaGUIBase> ScoreRows = new List<CyriTiaGUIBase>();
    private Vector3 StartPosition = new Vector3(0.5f, 0.5f, 1f);
    /// <summary>
    /// Row spacing in panel-relative units. Rows start at y 0.745 and each sits 0.055 lower, so the
    /// third row is at 0.745 - 2 * 0.055 = 0.635.
    /// </summary>
    private Vector3 Step = new Vector3(0, 0.055f);
    
    /// <summary>
    /// CurrentLeaderBoard starts as its own empty board and is later pointed at one of the other
    /// two. Only OnFriendsReceived fills the friends board.
    /// </summary>
    LeaderBoard GlobalLeaderBoard = new LeaderBoard();
    LeaderBoard FriendsLeaderBoard = new LeaderBoard();
    LeaderBoard CurrentLeaderBoard = new LeaderBoard();

    /// <summary>
    /// Registers the singleton and keeps the menu hidden until Show activates it.
    /// </summary>
    public override void RalroRoAwake()
    {
        instance = this;
        cachedGameObject.SetActive(false);
    }
  
    void Start()
    {
        LeaderBoardManager.OnLeaderBoardLoaded += OnLeaderBoardLoaded;
        LeaderBoardManager.OnLeaderBoardLoadCancelled += OnLeaderBoardCancelled;
        LeaderBoardManager.OnScoreUpdated += OnScoreUpdated;
        LeaderBoardManager.OnTableChanged += OnTableChanged;
        FacebookManager.OnFacebookLogin += OnFacebookLogin;

        // Resting spot of the pinned player row; Update returns it here whenever the list is
        // pulled below its loaded position.
        MyScoreStartPos = ScoresPanel["Background"]["MyScore"].transform.position;

        GlobeTransform = ScoresPanel["Background"]["FrontLayer"]["BottomTop"]["Globe"].transform; ;
        FriendsTransform = ScoresPanel["Background"]["FrontLayer"]["BottomTop"]["Friends"].transform; ;

        // Globe starts in the active slot and Friends in the inactive one, matching the default
        // Total tab.
        ActiveSettingPos = GlobeTransform.position;
        InActiveSettingPos = FriendsTransform.position;
        CurrentGlobalTargetPos = ActiveSettingPos;
        CurrentFriendsTargetPos = InActiveSettingPos;
    }

    /// <summary>
    /// Redraws from CurrentLeaderBoard whether or not a load just finished. It resets the list to
    /// the top, fills up to 25 rows, hides the rest and updates the player row and total count.
    /// </summary>
    private void OnLeaderBoardLoaded()
    {
        deltaY = 0;
        lastPosY = 0;

        // Reset on every redraw; the loop then moves it down one Step per row. The Scores panel
        // itself is placed at this point scaled by the panel's columns and rows.
        StartPosition = new Vector3(0.5f, 0.745f); 
        ScoresPanel["Background"]["Scores"].transform.position = StartPosition.Mul(new Vector3(ScoresPanel.Columns, ScoresPanel.Rows));
        int i = 0;
        if (CurrentLeaderBoard.IsLoaded)
        {
            ElemCount = 1;
            GameObject ElementSource = (GameObject)Resources.Load("Leaderboard/LeaderBoardElement");
            foreach (LeaderBoardEntry item in CurrentLeaderBoard.Table)
            {
                // ElemCount counts from 1, so this stops after 25 rows.
                if (ElemCount > 25)
                    break;
                CyriTiaGUIBase row;
                // Rows are pooled in ScoreRows and reused across reloads; only missing rows are
                // instantiated.
                if (ScoreRows.Count > i)
                    row = ScoreRows[i];
                else
                {
                    row = ScoresPanel["Background"]["Scores"].AddChild(ElementSource, StartPosition, item.Name);
                    ScoreRows.Add(row);
                }
                row["Name"].SetText(item.Name);
                row["Number"].SetText(ElemCount.ToString());
                row["Score"].SetText(item.Score.ToString());
                // Odd-numbered rows get a tint with alpha 0.1, giving a striped list.
                if (ElemCount % 2 == 1)
                    row.SetColor(row.ColorTint.SetAlpha(0.1f));
                row.SetVisible(true, true);
                StartPosition -= Step;
                ElemCount++;
                ++i;
            }
        }
        // Rows beyond the table length are hidden rather than destroyed, so a shorter or not yet
        // loaded table leaves no stale names on screen.
        for (int j = CurrentLeaderBoard.Table.Count; j < ScoreRows.Count; j++ )
        {
            ScoreRows[j].SetVisible(false, true);
        }

        ScoresPanel["Background"]["Scores"].SpriteManager.SortDrawingOrder();

        
        // Zeroing the velocity and taking the current pointer as the drag baseline stops inertia
        // carried over from the previous list.
        deltaY = 0;
        lastPosY = Input.mousePosition.y;
        startPosY = Input.mousePosition.y;

        ScoresPanel["Background"]["MyScore"]["Name"].SetText(CurrentLeaderBoard.MyName);
        ScoresPanel["Background"]["MyScore"]["Rank"].SetText(CurrentLeaderBoard.MyRank);
        ScoresPanel["Background"]["FrontLayer"]["BottomBottom"]["TotalUsers"].SetText("Total Users: " + CurrentLeaderBoard.TotalCount.ToString());


        // Measured after the panel was moved to its top position, so Update can place the player
        // row relative to the list.
        MyScoreDiff = MyScoreStartPos - ScoresPanel["Background"]["Scores"].transform.position;

    }

    private void OnLeaderBoardCancelled()
    {
        Debug.Log("cancelled");
    }

    private void OnScoreUpdated()
    {
        ScoresPanel["Background"]["FrontLayer"]["TitleBottom"]["BestScore_Label"].SetText("Your Best Score: " + StorageManager.Data<UserData>().BestScore.ToString());
    }

    /// <summary>
    /// Runs on each opening. It takes input, passes the current board to
    /// LeaderBoardManager.GetLeaderBoard and draws what the board holds now; OnLeaderBoardLoaded
    /// also runs when the manager raises its loaded event. SwitchTab returns at once when
    /// CurrentTab is already Total (its default), which is why the board is picked again below.
    /// </summary>
    private void OnEnable()
    {
        InputManager.AddToTop(ScoresPanel, OnPanelTouch);
        SwitchTab(Tabs.Total);
        if (CurrentTab == Tabs.Total)
            CurrentLeaderBoard = GlobalLeaderBoard;
        else
            CurrentLeaderBoard = FriendsLeaderBoard;
        LeaderBoardManager.GetLeaderBoard(CurrentLeaderBoard);
        OnLeaderBoardLoaded();
        AD.Hide();
        OnScoreUpdated();
    }

    /// <summary>
    /// When logged out the button starts a login, and OnFacebookLogin switches to the friends tab
    /// when FacebookManager raises that event.
    /// </summary>
    void OnFriendButton(string name)
    {
        if (!FB.IsLoggedIn)
            FacebookManager.Login();
        else
            SwitchTab(Tabs.Friends);
    }

    void OnGlobalButton(string name)
    {
        SwitchTab(Tabs.Total);
    }

    static void OnInviteButton(string name)
    {
        FB.AppRequest("Try to shave more sheep than I!",
            null,
            string.Empty,
            null,
            null,
            string.Empty,
            string.Empty,
            null);
    }

    /// <summary>
    /// Tests the buttons in a fixed order and stops at the first hit, so one touch runs at most one
    /// handler.
    /// </summary>
    void OnPanelTouch(CyriTiaGUIPanel panel, Vector2 mousePosition)
    {
        if (ScoresPanel["Background"]["FrontLayer"]["BottomTop"]["Friends"].HitTest(mousePosition, OnFriendButton))
            return;

        if (ScoresPanel["Background"]["FrontLayer"]["BottomTop"]["Globe"].HitTest(mousePosition, OnGlobalButton))
            return;

        if (ScoresPanel["Background"]["FrontLayer"]["BottomTop"]["Invite"].HitTest(mousePosition, OnInviteButton))
            return;

        if (ScoresPanel["Background"]["FrontLayer"]["TitleTop"]["BackButton"].HitTest(mousePosition, BackToMainMenu))
            return;
    }

    /// <summary>
    /// Picking the tab already shown does nothing. The global board goes to GetLeaderBoard only
    /// while IsLoaded is false, as after OnTableChanged, but friends scores are requested on every
    /// switch. The redraw at the end shows the board's current contents until a reply arrives.
    /// </summary>
    void SwitchTab(Tabs tab)
    {
        if (CurrentTab == tab)
            return;
        CurrentTab = tab;
        if (CurrentTab == Tabs.Total)
        {
            CurrentLeaderBoard = GlobalLeaderBoard;
            CurrentGlobalTargetPos = ActiveSettingPos;
            CurrentFriendsTargetPos = InActiveSettingPos;
            if (!GlobalLeaderBoard.IsLoaded)
                LeaderBoardManager.GetLeaderBoard(GlobalLeaderBoard);
        }
        else
        {
            CurrentLeaderBoard = FriendsLeaderBoard;
            CurrentGlobalTargetPos = InActiveSettingPos;
            CurrentFriendsTargetPos = ActiveSettingPos;
            LoadFriendsScores();
        }
        OnLeaderBoardLoaded();
    }
    
    /// <summary>
    /// Marks the global board stale so the next switch to the Total tab fetches it again.
    /// </summary>
    void OnTableChanged()
    {
        GlobalLeaderBoard.IsLoaded = false;
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
            instance.BackToMainMenu(string.Empty);
        // Scrolling and the pinned row update only while the current board has rows; the tab
        // animation and the connect label always.
        if (CurrentLeaderBoard.IsLoaded && CurrentLeaderBoard.Table.Count > 0)
        {
            // On press, the offset between panel and pointer is stored; while held, the panel
            // follows the pointer at that offset. Example: panel at 300 and press at 100 give 200,
            // so dragging to 150 puts the panel at 350.
            if (Input.GetMouseButtonDown(0))
            {
                lastPosY = Input.mousePosition.y;
                startPosY = ScoresPanel["Background"]["Scores"].transform.position.y - Input.mousePosition.y;
            }
            else if (Input.GetMouseButton(0))
            {
                // Keeps the last frame's movement, so releasing the finger carries on scrolling at
                // that speed.
                deltaY = Input.mousePosition.y - lastPosY;
                lastPosY = Input.mousePosition.y;
                ForceScrollPanel(Input.mousePosition.y + startPosY);
            }
            else
            {
                // Inertia decays by 5% a frame: 2.0 becomes 1.9, then 1.805.
                deltaY *= 0.95f;
                ScrollPanel();
            }


            // MyScoreStartPos.y - MyScoreDiff.y is the list's y right after loading. Below it the
            // player row stays at rest; above it the row moves with the list at the same offset.
            if (ScoresPanel["Background"]["Scores"].transform.position.y < MyScoreStartPos.y - MyScoreDiff.y)
                ScoresPanel["Background"]["MyScore"].transform.position = MyScoreStartPos;
            else
                ScoresPanel["Background"]["MyScore"].transform.position = ScoresPanel["Background"]["Scores"].transform.position + MyScoreDiff;
        }

        // Each frame moves a button by Time.deltaTime * 5 of the remaining distance, about 8% at
        // 60 frames per second, which gives an easing slide.
        GlobeTransform.position = Vector3.Lerp(GlobeTransform.position, CurrentGlobalTargetPos, Time.deltaTime * 5);
        FriendsTransform.position = Vector3.Lerp(FriendsTransform.position, CurrentFriendsTargetPos, Time.deltaTime * 5);
        
        
        // Without a Facebook session the friends button reads Connect and the invite button and
        // its label are hidden.
        if (FB.IsLoggedIn)
        {
            ScoresPanel["Background"]["FrontLayer"]["BottomTop"]["Friends"]["Friends_Label"].SetText("Friends");
            ScoresPanel["Background"]["FrontLayer"]["BottomTop"]["Invite"].SetVisible(true, false);
            ScoresPanel["Background"]["FrontLayer"]["BottomTop"]["Invite"]["Invite_Label"].SetVisible(true, false);
        }
        else
        {
            ScoresPanel["Background"]["FrontLayer"]["BottomTop"]["Friends"]["Friends_Label"].SetText("Connect");
            ScoresPanel["Background"]["FrontLayer"]["BottomTop"]["Invite"].SetVisible(false, false);
            ScoresPanel["Background"]["FrontLayer"]["BottomTop"]["Invite"]["Invite_Label"].SetVisible(false, false);
        }
    }

    /// <summary>
    /// When logged out, nothing is requested and no popup opens. Otherwise a Loading popup opens
    /// whose cancel returns to the global tab, and OnFriendsReceived closes it.
    /// </summary>
    private void LoadFriendsScores()
    {
        if (FB.IsLoggedIn)
        {
            FB.API(FB.AppId + "/scores", Facebook.HttpMethod.GET, OnFriendsReceived, null);
            FriendsLoadingWindow = PopUpWindow.Show(new PopUpWindow.Window(string.Empty, "Loading...", false, true, OnFriendsCancelled));
        }
    }

    /// <summary>
    /// false comes from the popup's cancel or from a reply without data, and falls back to the
    /// global tab.
    /// </summary>
    private void OnFriendsCancelled(bool ok)
    {
        if (!ok)
            SwitchTab(Tabs.Total);
    }

    private void OnFacebookLogin()
    {
        SwitchTab(Tabs.Friends);
    }

    private void OnFriendsReceived(FBResult result)
    {
        PopUpWindow.Hide(FriendsLoadingWindow);

        Dictionary<string, object> dict = Json.Deserialize (result.Text) as Dictionary<string, object>;
        Debug.Log("Users received:\n" + result.Text);
        // Expects the Graph API response shape {"data":[{"user":{"name","id"},"score"}]}; an
        // answer without data (an error) falls back to the global tab, as a cancelled load does.
        if (dict == null || !dict.ContainsKey("data"))
        {
            OnFriendsCancelled(false);
            return;
        }
        List<object> scoresList = (List<object>)dict ["data"];
        // The previous friends list is dropped before the new entries are added; ranks follow the
        // reply's order, starting at 1.
        FriendsLeaderBoard.Table.Clear();
        FriendsLeaderBoard.IsLoaded = true;

        int rank = 0;
        foreach (object score in scoresList) {
            ++rank;
            
            LeaderBoardEntry entry = new LeaderBoardEntry();
            entry.Name = (string) ((Dictionary<string,object>) ((Dictionary<string,object>) score) ["user"]) ["name"];
            // The score arrives as a boxed JSON number, so it passes through its text form to
            // become an int.
            entry.Score = int.Parse (((Dictionary<string,object>) score) ["score"].ToString());
            FriendsLeaderBoard.Table.Add (entry);

            // The entry whose user id equals the logged-in user's id supplies the pinned name and
            // rank; if none matches, the earlier values stay.
            if ((string) ((Dictionary<string,object>) ((Dictionary<string,object>) score) ["user"]) ["id"] == FB.UserId)
            {
                FriendsLeaderBoard.MyName = entry.Name;
                FriendsLeaderBoard.MyRank = rank.ToString();
            }
        }


        // A reply arriving after the user went back to the global tab only updates the stored
        // board, without a redraw.
        if (this.CurrentTab == Tabs.Friends)
        {
            CurrentLeaderBoard = FriendsLeaderBoard;
            OnLeaderBoardLoaded();
        }
        

    }

    /// <summary>
    /// Undoes what OnEnable set up: hides this menu, shows the main menu, releases the panel's
    /// input and shows the ad again.
    /// </summary>
    private void BackToMainMenu(string name)
    {
        base.gameObject.SetActive(false);
        gameObject.SetActive(false);
        GameControl.Instance.PanelMenu.gameObject.SetActive(true);
        GameControl.Instance.CurrentScreen = GameControl.Screen.Menu;

        InputManager.Remove(ScoresPanel);
        AD.Show();
    }

    /// <summary>
    /// While dragging, places the list at pos, then in the same frame pulls it halfway back toward
    /// a bound if it overshoots. The guard keeps ScoreRows[ElemCount - 2] in range.
    /// </summary>
    private void ForceScrollPanel(float pos)
    {
        Transform scores = ScoresPanel["Background"]["Scores"].transform;
        if (ScoreRows.Count > 0 && ScoreRows.Count > ElemCount - 2)
        {
            scores.position = scores.position.SetY(pos);
            // The top bound is Rows * 0.745. ElemCount below 0.645 / 0.055 (about 11.7) means 10
            // or fewer rows, which always snap toward the top. Example: with Rows 10 and y 6.45,
            // the Lerp gives 6.95.
            if (scores.position.y < ScoresPanel.Panel.Rows * (0.745f) || ElemCount < (0.645f) / Step.y)
            {
                scores.position = scores.position.SetY(Mathf.Lerp(scores.position.y, ScoresPanel.Panel.Rows * (0.745f), .5f));
            }
            else if (ScoreRows[ElemCount - 2].transform.position.y > ScoresPanel.Panel.Rows * (0.2f))
            {
                scores.position = scores.position.SetY(Mathf.Lerp(scores.position.y,
                    scores.position.y - ScoreRows[ElemCount - 2].transform.position.y + (ScoresPanel.Panel.Rows * (0.2f)),
                    .5f));
            }
        }
    }

    /// <summary>
    /// Applies the inertia velocity with the same bounds as ForceScrollPanel. It also caps deltaY
    /// at a quarter of Rows per frame toward the edge it hit, so a fling cannot push far past it.
    /// </summary>
    private void ScrollPanel()
    {
        Transform scores = ScoresPanel["Background"]["Scores"].transform;
        if (ScoreRows.Count > 0 && ScoreRows.Count > ElemCount - 2)
        {
            scores.position = scores.position.AddY(deltaY);
            if (scores.position.y < ScoresPanel.Panel.Rows * (0.745f) || ElemCount < (0.645f) / Step.y)
            {
                deltaY = Mathf.Max(deltaY, -ScoresPanel.Panel.Rows / 4f);
                scores.position = scores.position.SetY(Mathf.Lerp(scores.position.y, ScoresPanel.Panel.Rows * (0.745f), .5f));
            }
            else if (ScoreRows[ElemCount - 2].transform.position.y > ScoresPanel.Panel.Rows * (0.2f))
            {
                scores.position = scores.position.SetY(Mathf.Lerp(scores.position.y,
                    scores.position.y - ScoreRows[ElemCount - 2].transform.position.y + (ScoresPanel.Panel.Rows * (0.2f)),
                    .5f));
                deltaY = Mathf.Min(deltaY, ScoresPanel.Panel.Rows / 4f);
            }
        }
    }

    public enum Tabs
    {
        Total,
        Friends
    }

    /// <summary>
    /// Activating the object triggers OnEnable, which requests and draws the board.
    /// </summary>
    public void Show()
    {
        cachedGameObject.SetActive(true);
    }
}
