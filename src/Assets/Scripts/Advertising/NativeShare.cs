/*
 * Opens the Android share sheet with a fixed invitation text that ends with the store link, and
 * plays a click sound first.
 */
using UnityEngine;

public class NativeShare : MonoBehaviour
{
    private string url = "https://play.google.com/store/apps/details?id=com.valtezo.brickgame";
    private string subject = "Share Brick Game";

    public void ShareLink()
    {
        Singleton<AudioManager>.Instance.ClickButton();

        string text = "Let's play with me this Brick Game: \n\n" + url;
        Share(text, subject);
    }

    private void Share(string text, string subject)
    {
        // Builds an ACTION_SEND intent through JNI with the text as EXTRA_TEXT and type
        // text/plain, wraps it in a chooser titled with subject, and starts it from Unity's
        // current activity, so it needs Android classes at run time.
        AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
        AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
        intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), text);
        intentObject.Call<AndroidJavaObject>("setType", "text/plain");

        AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject chooser = intentClass.CallStatic<AndroidJavaObject>("createChooser", intentObject, subject);
        currentActivity.Call("startActivity", chooser);
    }
}
