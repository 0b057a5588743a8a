using UnityEngine;
using UnityEngine.EventSystems;

namespace PropHunt.Input.UI
{
    /// <summary>
    /// On-screen stick: the pointer's offset from the stick's centre, as a fraction of _radius and
    /// at most 1 long, moves the player on x (right) and z (forward).
    /// </summary>
    public class FP_Joystick : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
    {
        [SerializeField]
        private float _radius = 100f;

        private Vector2 _offset;

        public Vector3 MoveInput()
        {
            return new Vector3(_offset.x, 0, _offset.y);
        }

        void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
        {
            _Follow(eventData.position);
        }

        void IDragHandler.OnDrag(PointerEventData eventData)
        {
            _Follow(eventData.position);
        }

        void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
        {
            _offset = Vector2.zero;
        }

        private void _Follow(Vector2 pointer)
        {
            var offset = (pointer - (Vector2)transform.position) / _radius;
            _offset = offset.magnitude > 1 ? offset.normalized : offset;
        }
    }
}
