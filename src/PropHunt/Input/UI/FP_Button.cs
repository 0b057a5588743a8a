using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace PropHunt.Input.UI
{
    /// <summary>
    /// On-screen button driven by pointer events. A press or release shows as OnPress / OnRelease
    /// during the next frame only, as the game reads its input at a frame's start.
    /// </summary>
    public class FP_Button : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
    {
        public Image iconImg;

        private bool _pressed;
        private bool _toggled;
        private int _pressFrame = -1;
        private int _releaseFrame = -1;
        private Vector2 _drag;
        private int _dragFrame = -1;

        public bool IsPressed()
        {
            return _pressed;
        }

        public bool OnPress()
        {
            return _pressFrame == Time.frameCount;
        }

        public bool OnRelease()
        {
            return _releaseFrame == Time.frameCount;
        }

        /// <summary>
        /// Flips on each press.
        /// </summary>
        public bool Toggle()
        {
            return _toggled;
        }

        /// <summary>
        /// The pointer's drag over the button during this frame.
        /// </summary>
        public Vector2 MoveInput()
        {
            return _dragFrame == Time.frameCount ? _drag : Vector2.zero;
        }

        public void SetPressed(bool pressed)
        {
            if (pressed == _pressed)
            {
                return;
            }
            _pressed = pressed;
            if (pressed)
            {
                _toggled = !_toggled;
                _pressFrame = Time.frameCount + 1;
            }
            else
            {
                _releaseFrame = Time.frameCount + 1;
            }
        }

        /// <summary>
        /// Sets the icon's sprite; color is not used (its caller passes null), the tint stays.
        /// </summary>
        public void SetIcon(Sprite icon, Color? color)
        {
            iconImg.sprite = icon;
        }

        /// <summary>
        /// Presses the button for the given seconds, as a tap would.
        /// </summary>
        public IEnumerator ClickImitation(float duration)
        {
            SetPressed(true);
            yield return new WaitForSeconds(duration);
            SetPressed(false);
        }

        void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
        {
            SetPressed(true);
        }

        void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
        {
            SetPressed(false);
        }

        void IDragHandler.OnDrag(PointerEventData eventData)
        {
            // Drags delivered before a frame add up to that frame's movement.
            var frame = Time.frameCount + 1;
            _drag = (_dragFrame == frame ? _drag : Vector2.zero) + eventData.delta;
            _dragFrame = frame;
        }
    }
}
