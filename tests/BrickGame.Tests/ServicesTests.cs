/*
 * Checks the settings-menu services end to end through key presses: leaderboard sign-in, sharing,
 * outside links, the feedback prompt and the update check. For the update check, ServeVersion
 * starts a one-request HTTP server on a free local port and points the check's environment
 * variable at it before Boot. WaitForCheck then runs frames until the check shows some result. The
 * assertions read what the game's calls left behind: posted scores, started activities, opened
 * addresses, the debug log and the text from PlayerLoop.Draw.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using GooglePlayGames;
using UnityEngine;
using Xunit;

public class ServicesTests : SceneTest
{
    static ServicesManager Services { get { return Singleton<ServicesManager>.Instance; } }

    [Fact]
    public void LeaderboardSignsInPostsAllScoresAndShowsTheBoard()
    {
        // The score is written to the save file before the game boots, so the leaderboard post
        // reflects a saved value.
        SaveManager.highScoreFrog = 40;
        SaveManager.SaveFile();
        Choose(0);
        Press(KeyCode.O);
        Press(KeyCode.L);
        Assert.True(Social.localUser.authenticated);
        Assert.True(Services.SignOutBtn.activeSelf);
        Assert.False(Services.SignInBtn.activeSelf);
        // Sixteen entries are expected although only one score was set, so zero scores are posted
        // as well.
        Assert.Equal(16, PlayGamesPlatform.Instance.scores.Count);
        Assert.Equal(40, PlayGamesPlatform.Instance.scores["LEADERBOARD_ID_FROG"]);
        Assert.Contains("leaderboard: ", PlayerLoop.Draw());
    }

    [Fact]
    public void SignInAndSignOutButtonsSwap()
    {
        Choose(0);
        Press(KeyCode.O);
        Press(KeyCode.I);
        Assert.True(Social.localUser.authenticated);
        Assert.True(Services.SignOutBtn.activeSelf);
        Press(KeyCode.U);
        Assert.False(Social.localUser.authenticated);
        Assert.True(Services.SignInBtn.activeSelf);
        Assert.False(Services.SignOutBtn.activeSelf);
    }

    [Fact]
    public void ShareStartsTheChooserWithTheStoreLink()
    {
        Choose(0);
        Press(KeyCode.O);
        Press(KeyCode.H);
        AndroidJavaObject chooser = Assert.Single(AndroidJavaObject.startedActivities);
        Assert.Equal("android.intent.action.CHOOSER", chooser.action);
        var intent = (AndroidJavaObject)chooser.extras["android.intent.extra.INTENT"];
        Assert.Equal("android.intent.action.SEND", intent.action);
        Assert.Equal("text/plain", intent.type);
        Assert.Contains("details?id=", (string)intent.extras["android.intent.extra.TEXT"]);
        Assert.Contains("share (android.intent.action.CHOOSER, text/plain): Let's play", PlayerLoop.Draw());
    }

    // Serves one answer on this machine and points the update check at it.
    static void ServeVersion(string body)
    {
        // Binding to port 0 lets the system pick a free port. The probe is then stopped so the
        // HttpListener can bind that number.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        var listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        // GetContext blocks until a request comes. The task answers exactly one request and stops
        // the listener, so a second request in the same test gets no answer.
        Task.Run(() =>
        {
            HttpListenerContext context = listener.GetContext();
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
            listener.Stop();
        });
        // Callers call this before Boot, so the check reads the new address.
        Environment.SetEnvironmentVariable("BRICKGAME_VERSION_URL", "http://127.0.0.1:" + port + "/version.json");
    }

    static void WaitForCheck()
    {
        // Stops as soon as a log entry, the notification or the gift button appears, or after 300
        // rounds. Each round sleeps 5 ms, because frames alone take no wall time and the HTTP
        // reply arrives on another thread.
        for (int i = 0; i < 300 && Debug.logs.Count == 0 && !Gui.notificationMenu.activeSelf && !Singleton<VersionManager>.Instance.giftBtn.activeSelf; i++)
        {
            Frames(1);
            System.Threading.Thread.Sleep(5);
        }
    }

    [Fact]
    public void NewerStoreVersionOffersTheUpdate()
    {
        ServeVersion("{\"v\": \"5\"}");
        Boot();
        WaitForCheck();
        Assert.True(Gui.notificationMenu.activeSelf);
        // Alpha1 accepts the offered update; the next test uses Alpha2 to skip it.
        Press(KeyCode.Alpha1);
        Assert.False(Gui.notificationMenu.activeSelf);
        Assert.Contains("https://store.example/apps/details?id=com.example.brickgame", Application.openedUrls);
    }

    [Fact]
    public void SkippedVersionIsNotOfferedAgain()
    {
        ServeVersion("{\"v\": \"5\"}");
        Boot();
        WaitForCheck();
        Press(KeyCode.Alpha2);
        Assert.False(Gui.notificationMenu.activeSelf);
        // Restart clears static state but keeps the save folder, so the skipped version 5 has to
        // come back from the saved file.
        Restart();
        ServeVersion("{\"v\": \"5\"}");
        Boot();
        // A fixed wait is used instead of WaitForCheck because nothing is expected to appear, so
        // its exit conditions would not be met.
        Seconds(1);
        Assert.Equal(5, SaveManager.versionCode);
        Assert.False(Gui.notificationMenu.activeSelf);
    }

    [Fact]
    public void NewGiftReplacesTheProButtonAndOpensWhenPressed()
    {
        // The version equals the current one and adds a gift address, so only the gift button
        // should change.
        ServeVersion("{\"v\": \"1\", \"g\": \"https://gift.example/app\"}");
        Choose(0);
        WaitForCheck();
        VersionManager version = Singleton<VersionManager>.Instance;
        Assert.True(version.giftBtn.activeSelf);
        Assert.False(version.proVersionBtn.activeSelf);
        Assert.False(Gui.notificationMenu.activeSelf);
        Press(KeyCode.O);
        Press(KeyCode.F);
        Assert.Equal("https://gift.example/app", SaveManager.gift);
        Assert.Contains("https://gift.example/app", Application.openedUrls);
    }

    [Theory]
    [InlineData("{\"v\": 5")]
    [InlineData(null)]
    public void UnansweredOrBadCheckIsLoggedAndTheGameGoesOn(string body)
    {
        // In the null case no server runs, and the check uses the constructor's default address.
        if (body != null)
        {
            ServeVersion(body);
        }
        Boot();
        WaitForCheck();
        Assert.NotEmpty(Debug.logs);
        Assert.False(Gui.notificationMenu.activeSelf);
        // From the logo, Right reaching SelectTetris shows that input still works after the failed
        // check.
        Press(KeyCode.RightArrow);
        Assert.Equal(SelectGameStatus.SelectTetris, Gui.selectGameStatus);
    }

    [Theory]
    [InlineData(KeyCode.G, "https://store.example/apps/dev?id=example-developer")]
    [InlineData(KeyCode.V, "https://store.example/apps/details?id=com.example.brickgamepro")]
    [InlineData(KeyCode.K, "https://social.example/brick-game-classic/")]
    public void SettingsLinksOpenTheirAddresses(KeyCode key, string url)
    {
        Choose(0);
        Press(KeyCode.O);
        Press(key);
        // Assert.Single also proves that exactly one address was opened.
        Assert.Equal(url, Assert.Single(Application.openedUrls));
        Assert.Contains("open: " + url, PlayerLoop.Draw());
    }

    [Fact]
    public void FeedbackOpensTheStoreAndIsNotAskedAgain()
    {
        // With playCounts at 4 the feedback prompt is already showing after Boot, which is why
        // Alpha1 is pressed straight away. After the answer the test expects playCounts to read
        // 16.
        SaveManager.playCounts = 4;
        SaveManager.SaveFile();
        Boot();
        Press(KeyCode.Alpha1);
        Assert.Contains("https://store.example/apps/details?id=com.example.brickgame", Application.openedUrls);
        Assert.Equal(16, SaveManager.playCounts);
        Assert.Equal(MenuStatus.SelectingGame, Gui.menuStatus);
    }
}
