using UnityEngine;
using UnityEngine.UI;

// Blinks its Text in real time while enabled (the game is paused then); disabled, the text stays shown.
public class TextOnOff : MonoBehaviour
{
    public float blinkTime = 0.5f;
    private Text text;
    private float lastBlink;

    private void Awake()
    {
        text = GetComponent<Text>();
    }

    private void OnEnable()
    {
        lastBlink = Time.unscaledTime;
    }

    private void Update()
    {
        if (Time.unscaledTime - lastBlink >= blinkTime)
        {
            text.enabled = !text.enabled;
            lastBlink = Time.unscaledTime;
        }
    }

    private void OnDisable()
    {
        text.enabled = true;
    }
}
