using System.Collections.Generic;
using UnityEngine;

namespace SymeniaAPI.NGUI_Editor.Interaction
{
    /// <summary>
    /// NGUI touch trigger with a long press: holding the object for longPressTime seconds runs
    /// onLongPress once (the battle opens a pet's detail this way); letting go earlier runs
    /// nothing. Touches arrive as NGUI's OnPress message.
    /// </summary>
    public class SymeniaEventTrigger : MonoBehaviour
    {
        public float longPressTime = 0.5f;
        public List<EventDelegate> onLongPress = new List<EventDelegate>();

        private bool pressed;
        private bool fired;
        private float pressStart;

        void OnPress(bool isPressed)
        {
            pressed = isPressed;
            if (isPressed)
            {
                fired = false;
                pressStart = Time.realtimeSinceStartup;
            }
        }

        void Update()
        {
            if (pressed && !fired && Time.realtimeSinceStartup - pressStart >= longPressTime)
            {
                fired = true;
                EventDelegate.Execute(onLongPress);
            }
        }

        void OnDisable()
        {
            pressed = false;
        }
    }
}
