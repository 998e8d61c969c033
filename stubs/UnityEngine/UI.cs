// Stand-in for the Unity engine's UI (UnityEngine.UI): graphics that hold their values, and a button
// whose onClick the host invokes.
using System;
using System.Collections.Generic;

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

    public class Image : Graphic { }

    public class Button : Behaviour
    {
        public bool interactable = true;
        public Image image;
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public class ButtonClickedEvent
        {
            readonly List<Action> listeners = new List<Action>();
            public void AddListener(Action call) { listeners.Add(call); }
            /// <summary>Calls each listener; an exception is logged and the next listener still runs.</summary>
            public void Invoke()
            {
                foreach (Action call in listeners.ToArray())
                {
                    try { call(); }
                    catch (Exception e) { Debug.LogException(e); }
                }
            }
        }
    }
}
