/*
 * Turns the FP_Button on this object into a selector for a group of bonus buttons, copying each
 * frame the icon and price of the chosen entry of _buttons. A press shorter than _clickDelay
 * imitates a click on the chosen entry. A longer hold hides this button through its CanvasGroup
 * until release, while ButtonSpawner components on this object, given the same delay, reveal the
 * group. A pointer-down on a group button records it, and the next pointer-up on this object makes
 * it the chosen entry.
 */
using PropHunt.Input.UI;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace PropHunt.Input.UI
{
    public class BonusesButton : MonoBehaviour, IPointerUpHandler
    {
        private FP_Button _button;
        [SerializeField]
        private FP_Button[] _buttons;
        private bool _pressed;
        private FP_Button _currentButton;
        private FP_Button _pressedButton;
        private BonusPriceUI _priceUI;

        [SerializeField]
        private float _clickDelay = 0.5f;

        private void Awake()
        {
            _button = GetComponent<FP_Button>();
            // _buttons must hold at least one entry; the first is the initial choice.
            _currentButton = _buttons[0];

            foreach (var portion in GetComponents<ButtonSpawner>())
            {
                portion.m_spawnDelay = _clickDelay;
            }

            _priceUI = GetComponent<BonusPriceUI>();
            _SetupListeners();
        }

        private void Update()
        {
            // Starts the click handler only on the frame the press begins, so one press runs it
            // once.
            if (_button.IsPressed() && !_pressed)
            {
                StartCoroutine(_HandleClick());
            }            

            _pressed = _button.IsPressed();
            _UpdateIcon(_currentButton);
            _UpdatePrice(_currentButton);
        }

        void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
        {
            // Keeps the previous choice when no group button was recorded.
            if (_pressedButton != null) { _currentButton = _pressedButton; }
            _pressedButton = null;
        }

        private void _ButtonRelease(FP_Button btn)
        {
            btn.SetPressed(false);
        }

        private void _UpdateIcon (FP_Button btn)
        {
            _button.SetIcon(btn.iconImg.sprite, null);
        }

        private void _UpdatePrice(FP_Button btn)
        {
            var price = btn.GetComponent<BonusPriceUI>().Price;
            _priceUI.SetPrice(price);
        }

        private IEnumerator _HandleClick()
        {
            var waiting = 0f;
            // With _clickDelay 0.5, a release after 0.3 s leaves waiting near 0.3 and counts as a
            // click; holding lets waiting pass 0.5, which ends the loop and takes the hold branch.
            while (_button.IsPressed() && waiting <= _clickDelay)
            {
                yield return null;
                waiting += Time.deltaTime;
            }

            if (waiting < _clickDelay)
            {
                StartCoroutine(_currentButton.ClickImitation(0.1f));
            }
            else
            {
                while (_button.IsPressed())
                {
                    _button.GetComponent<CanvasGroup>().alpha = 0;
                    yield return null;
                }
                _button.GetComponent<CanvasGroup>().alpha = 1;
            }
        }

        private void _SetupListeners()
        {
            // Each group button needs an EventTrigger and a BonusPriceUI, the latter read every
            // frame by _UpdatePrice.
            foreach(var btn in _buttons)
            {
                var trigger = btn.GetComponent<EventTrigger>();

                var pressed = new EventTrigger.TriggerEvent();
                pressed.AddListener((data) => {
                    data.Use();
                    btn.SetPressed(true);
                    _pressedButton = btn;
                });
                trigger.triggers.Add(new EventTrigger.Entry() { eventID = EventTriggerType.PointerDown, callback = pressed });

                var released = new EventTrigger.TriggerEvent();
                released.AddListener((data) => {
                    data.Use();
                    btn.SetPressed(false);
                    _pressedButton = null;
                });
                trigger.triggers.Add(new EventTrigger.Entry() { eventID = EventTriggerType.PointerUp, callback = released });
            }
        }
    }
}
