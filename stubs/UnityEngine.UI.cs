// A plain stand-in for the Unity engine's UI (UnityEngine.UI): the image, text and button that
// src/ and the host's part set and press. Nothing is drawn; the host prints what they hold.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Image : Component
    {
        public Sprite sprite;
    }

    public class Text : Component
    {
        public string text = "";
    }

    public class Button : Component
    {
        public UnityEvent onClick = new UnityEvent();
    }
}
