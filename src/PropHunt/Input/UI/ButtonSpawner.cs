/*
 * Shows or hides a target button according to a source control on the same object. In joystick
 * mode the button appears at once when the stick points toward it within m_allowedAngle and is
 * pushed past m_spawnDistance. In button mode it appears m_spawnDelay seconds after the source
 * button is pressed and hides at once on release. FixedUpdate calls SetSpawned only when the
 * condition changes, and _spawned holds the wanted state, which the delayed coroutine checks again
 * before showing the button.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace PropHunt.Input.UI
{
    public class ButtonSpawner : MonoBehaviour, IPointerUpHandler
    {
        [SerializeField]
        private ButtonSpawnerSourceType _sourceType;
        [SerializeField]
        private FP_Button _button;
        private FP_Joystick _sourceJoystick;
        private FP_Button _sourceButton;
        private bool _spawned;
        private Transform _buttonParent;
        public float m_allowedAngle;
        public float m_spawnDistance;
        public float m_spawnDelay;
        private Coroutine _spawnCoroutine;

        private void Awake()
        {
            _sourceJoystick = GetComponent<FP_Joystick>();
            _sourceButton = GetComponent<FP_Button>();
            // Starting from the button's current visibility keeps the first FixedUpdate from
            // toggling it when nothing changed.
            _spawned = _button.gameObject.activeSelf;
            _buttonParent = _button.transform.parent;
        }

        private void FixedUpdate()
        {
            Vector2 moveInput;
            switch (_sourceType)
            {
                case ButtonSpawnerSourceType.joystick:
                    
                    var input = _sourceJoystick.MoveInput();
                    moveInput = new Vector2(input.x, input.z);

                    // The direction to the button is its world offset from its parent, compared in
                    // the x/y plane with the stick's x/z.
                    var localPos = _button.transform.position - _buttonParent.position;
                    var buttonPos = new Vector2(localPos.x, localPos.y);

                    var angle = Vector2.Angle(buttonPos, moveInput);
                    var magnitude = moveInput.sqrMagnitude;

                    // Squared lengths avoid a square root: with the button at (1, 0) and the stick
                    // at (0.8, 0.1), the angle is near 7° and 0.65 > 0.25 for m_spawnDistance 0.5,
                    // so with m_allowedAngle 30 it spawns.
                    var spawnCondition = angle < m_allowedAngle && magnitude > Mathf.Pow(m_spawnDistance, 2);

                    if (spawnCondition != _spawned)
                    {
                        SetSpawned(spawnCondition);
                    }
                    break;
                case ButtonSpawnerSourceType.button:
                    {
                        // Read only for the debug line below.
                        moveInput = _sourceButton.MoveInput();
                        var buttonCondition = _sourceButton.IsPressed();

                        if (buttonCondition != _spawned)
                        {
                            SetSpawned(buttonCondition, m_spawnDelay);
                        }
                    }
                    break;
                default: throw new System.NotImplementedException();
            }

            // Scene-view debug lines lasting one physics step: red toward the button, green along
            // the input.
            Debug.DrawLine(_buttonParent.position, _button.transform.position, Color.red, Time.fixedDeltaTime);
            Debug.DrawLine(_buttonParent.position, _buttonParent.position + new Vector3(moveInput.x, moveInput.y), Color.green, Time.fixedDeltaTime);
        }

        void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
        {
            if (_button.IsPressed())
            {
                _ButtonReleased();
            }
        }

        private System.Collections.IEnumerator _SpawnWithDelay(float delay)
        {
            yield return new WaitForSeconds(delay);
            // If the source was released during the wait, _spawned is false and the button stays
            // hidden.
            if (_spawned) { SetSpawned(true); }
            _spawnCoroutine = null;
        }

        private void SetSpawned (bool value, float delay = 0)
        {
            _spawned = value;
            // Only showing is delayed, and a new delayed show cancels a pending one so the wait
            // starts over.
            if (value && delay > 0)
            {
                if (_spawnCoroutine != null)
                {
                    StopCoroutine(_spawnCoroutine);
                }
                _spawnCoroutine = StartCoroutine(_SpawnWithDelay(delay));
                return; 
            }
            _button.gameObject.SetActive(value);
        }

        private void _ButtonReleased()
        {
            _button.SetPressed(false);
        }
    }
}
