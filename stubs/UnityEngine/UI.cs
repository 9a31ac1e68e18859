// Stand-in for Unity UI: Text, Image, Button (pressed by a key that the scene gives it), SpriteState.
// Written from what the game's scripts and scene use; not Unity's code.
using System;

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public struct SpriteState
    {
        public Sprite pressedSprite;
    }

    // Its label is the Text beside it. A typed key presses the active button that carries it: onDown, then onUp and onClick a frame later.
    // A button that blocksBehind covers, while active, every button made before it (a full-screen blank).
    public class Button : Behaviour
    {
        public SpriteState spriteState;
        public KeyCode key;
        public bool blocksBehind;
        public Action onDown;
        public Action onUp;
        public Action onClick;
    }
}
