// Stand-in for Unity's UnityEngine.Input: the device's axes, buttons and touches, set by the
// host through the stand-in-only setters.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        private class ButtonState
        {
            public bool pressed;
            public int downFrame = -1;
            public int upFrame = -1;
        }

        private static readonly Dictionary<string, float> _axes = new Dictionary<string, float>();
        private static readonly Dictionary<string, ButtonState> _buttons = new Dictionary<string, ButtonState>();

        static Input()
        {
            Engine.onReset += () =>
            {
                _axes.Clear();
                _buttons.Clear();
                touchCount = 0;
            };
        }

        public static int touchCount { get; private set; }

        public static float GetAxis(string axisName)
        {
            return _axes.TryGetValue(axisName, out var value) ? value : 0;
        }

        public static bool GetButton(string buttonName)
        {
            return Button(buttonName).pressed;
        }

        /// <summary>
        /// True only during the frame in which the button went down.
        /// </summary>
        public static bool GetButtonDown(string buttonName)
        {
            return Button(buttonName).downFrame == Time.frameCount;
        }

        /// <summary>
        /// True only during the frame in which the button went up.
        /// </summary>
        public static bool GetButtonUp(string buttonName)
        {
            return Button(buttonName).upFrame == Time.frameCount;
        }

        /// <summary>
        /// Stand-in only.
        /// </summary>
        public static void SetAxis(string axisName, float value)
        {
            _axes[axisName] = value;
        }

        /// <summary>
        /// Stand-in only. Unity reads the device at the start of a frame, so a press or release
        /// made now is the next frame's down or up.
        /// </summary>
        public static void SetButton(string buttonName, bool pressed)
        {
            var state = Button(buttonName);
            if (state.pressed == pressed)
            {
                return;
            }
            state.pressed = pressed;
            if (pressed)
            {
                state.downFrame = Time.frameCount + 1;
            }
            else
            {
                state.upFrame = Time.frameCount + 1;
            }
        }

        /// <summary>
        /// Stand-in only.
        /// </summary>
        public static void SetTouchCount(int count)
        {
            touchCount = count;
        }

        private static ButtonState Button(string name)
        {
            if (!_buttons.TryGetValue(name, out var state))
            {
                state = new ButtonState();
                _buttons[name] = state;
            }
            return state;
        }
    }
}
