using UnityEngine;
using UnityEngine.EventSystems;

namespace PropHunt.Input.UI
{
    /// <summary>
    /// Screen area that turns pointer drags into look input.
    /// </summary>
    public class FP_Lookpad : MonoBehaviour, IDragHandler
    {
        private Vector2 _drag;
        private int _dragFrame = -1;

        /// <summary>
        /// The pointer's drag during this frame; as with FP_Button, a drag shows in the next frame.
        /// </summary>
        public Vector2 LookInput()
        {
            return _dragFrame == Time.frameCount ? _drag : Vector2.zero;
        }

        void IDragHandler.OnDrag(PointerEventData eventData)
        {
            var frame = Time.frameCount + 1;
            _drag = (_dragFrame == frame ? _drag : Vector2.zero) + eventData.delta;
            _dragFrame = frame;
        }
    }
}
