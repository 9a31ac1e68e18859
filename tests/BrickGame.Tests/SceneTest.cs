/*
 * Base class for the scene tests. Each test gets its own save folder through an environment
 * variable, and Restart clears the per-process state before Boot builds the main scene and runs a
 * first frame. The helpers then drive the game only through the player loop. They turn key presses
 * and seconds into fixed 1/60 s frames, and they read or set private members by reflection. Choose
 * and Play both start with Boot, so a test uses one of the three, and boots again only after a
 * Restart.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test gets a fresh scene and save folder; frames run with a fixed step as the player would.
public abstract class SceneTest : IDisposable
{
    /// <summary>
    /// xUnit makes a new instance for each test, so each test gets a new GUID and its own temp
    /// folder, which Dispose deletes.
    /// </summary>
    protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "brickgame-tests-" + Guid.NewGuid());

    protected SceneTest()
    {
        // Both variables are set before Restart and Boot run, so anything that reads them during
        // setup sees this test's values.
        Environment.SetEnvironmentVariable("BRICKGAME_DATA", dataPath);
        // Points the update check at this machine. ServeVersion replaces the address with a port
        // that answers, and the null case of UnansweredOrBadCheckIsLoggedAndTheGameGoesOn expects
        // this default to give no usable answer.
        Environment.SetEnvironmentVariable("BRICKGAME_VERSION_URL", "http://127.0.0.1:9/version.json");
        Restart();
    }

    // A fresh process: the scene, the static state and the stand-ins' records are new; the save folder stays.
    protected static void Restart()
    {
        PlayerLoop.Reset();
        GoogleMobileAds.Api.InterstitialAd.shownCount = 0;
        GooglePlayGames.PlayGamesPlatform.Instance.SignOut();
        GooglePlayGames.PlayGamesPlatform.Instance.scores.Clear();
        AndroidJavaObject.startedActivities.Clear();
        AudioSource.played.Clear();
        Application.openedUrls.Clear();
        Debug.logs.Clear();
        // A fixed seed makes random rows and placements repeat on every run, so bounds such as 3
        // to 6 blocks in a new row hold steadily.
        UnityEngine.Random.InitState(7);
        // Sets every public static int on SaveManager to zero, covering all high scores and
        // counters without naming them. The few values that must not start at zero are set after
        // the loop, so they are not overwritten.
        foreach (FieldInfo field in typeof(SaveManager).GetFields(BindingFlags.Static | BindingFlags.Public))
        {
            if (field.FieldType == typeof(int)) field.SetValue(null, 0);
        }
        SaveManager.level = 1;
        SaveManager.speed = 1;
        SaveManager.audioEnabled = 1;
        SaveManager.gift = string.Empty;
        SaveManager.ChangeGamesSetting();
    }

    /// <summary>
    /// Restart leaves the folder alone, so saved files survive a simulated relaunch within a test;
    /// only this recursive delete removes them.
    /// </summary>
    public void Dispose() { Directory.Delete(dataPath, true); }

    protected static GUIManager Gui { get { return Singleton<GUIManager>.Instance; } }
    protected static GameManager Game { get { return Singleton<GameManager>.Instance; } }

    /// <summary>
    /// The single frame after loading means the first update has already run when the test starts
    /// checking.
    /// </summary>
    protected void Boot()
    {
        MainScene.Build();
        PlayerLoop.Load();
        Frames(1);
    }

    protected static void Frames(int count)
    {
        // Seconds(1) therefore runs 60 frames.
        for (int i = 0; i < count; i++) PlayerLoop.Frame(1f / 60f);
    }

    /// <summary>
    /// The cast drops any fraction of a frame: Seconds(0.5f) runs 30 frames, and Seconds(0.01f)
    /// runs none (0.6 truncates to 0).
    /// </summary>
    protected static void Seconds(float seconds) { Frames((int)(seconds * 60)); }

    protected static void Press(KeyCode key)
    {
        PlayerLoop.Press(key);
        Frames(2);
    }

    /// <summary>
    /// The key stays down for the whole wait and is released before the two settling frames.
    /// </summary>
    protected static void Hold(KeyCode key, float seconds)
    {
        PlayerLoop.Hold(key);
        Seconds(seconds);
        PlayerLoop.Release(key);
        Frames(2);
    }

    protected static void AssertNoException() { Assert.DoesNotContain(PlayerLoop.messages, m => m.Contains("Exception")); }

    /// <summary>
    /// Finds the method whether or not it is public. A misspelt name gives a null method, so the
    /// call fails with a NullReferenceException.
    /// </summary>
    protected static object Call(object target, string method, params object[] args)
    {
        return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(target, args);
    }

    // From the logo into the game menu, then Right until the game with that menu index shows.
    protected void Choose(int index)
    {
        Boot();
        Press(KeyCode.RightArrow);
        // The first Right leaves the logo, and index more follow: Choose(0) presses Right once,
        // Choose(3) four times.
        for (int i = 0; i < index; i++) Press(KeyCode.RightArrow);
    }

    protected void Play(int index)
    {
        Choose(index);
        Press(KeyCode.S);
    }

    protected static T[] All<T>() { return UnityEngine.Object.FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }

    protected static void SetPrivate(object target, string field, object value)
    {
        // Only non-public instance fields are found here, whereas Field also reads public ones.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }

    protected static T Field<T>(object target, string name)
    {
        return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
    }

    /// <summary>
    /// Counts the active children of the health display. A fresh game shows 4, and one lost life
    /// leaves 3.
    /// </summary>
    protected static int Lives()
    {
        int lives = 0;
        foreach (Transform cell in Gui.playerHealth.transform)
        {
            lives += cell.gameObject.activeSelf ? 1 : 0;
        }
        return lives;
    }

    protected static int Lit()
    {
        // Counts every SpriteRenderer in the scene, with no filter by position.
        return UnityEngine.Object.FindObjectsOfType(typeof(SpriteRenderer)).Length;
    }
}
