/*
 * Displays a message with up to three fixed buttons (ok, cancel, close), each of which can be
 * placed in a left, center or right slot. Awake maps the serialized buttons and slots into lookup
 * tables. SetButton moves a button into a slot, sizes it and shows it, and ResetButtons hides
 * every button again. Hide destroys the whole dialog object.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace PropHunt.UI.Dialogs
{
    [ExecuteInEditMode]
    public class Dialog : MonoBehaviour {
        [SerializeField]
        private Text _text;
        [SerializeField]
        private Button _okButton;
        [SerializeField]
        private Button _cancelButton;
        [SerializeField]
        private Button _closeButton;

        [SerializeField]
        private Transform _defaultBtnContainer;

        [SerializeField]
        private RectTransform _leftPlace;
        [SerializeField]
        private RectTransform _centerPlace;
        [SerializeField]
        private RectTransform _rightPlace;

        private Dictionary<DialogButtonType, Button> _buttons = new Dictionary<DialogButtonType, Button>();
        private Dictionary<DialogButtonPlace, RectTransform> _places = new Dictionary<DialogButtonPlace, RectTransform>();

        /// <summary>
        /// The lookup tables are filled here, so calling SetButton before Awake has run throws on
        /// the missing key.
        /// </summary>
        private void Awake() {
            _buttons[DialogButtonType.ok] = _okButton;
            _buttons[DialogButtonType.cancel] = _cancelButton;
            _buttons[DialogButtonType.close] = _closeButton;

            _places[DialogButtonPlace.left] = _leftPlace;
            _places[DialogButtonPlace.center] = _centerPlace;
            _places[DialogButtonPlace.right] = _rightPlace;
        }

        public void ResetButtons() {
            foreach (KeyValuePair<DialogButtonType, Button> pair in _buttons) {
                _UnsetButton(pair.Value);
            }
        }

        public void SetButton(DialogButtonType type, DialogButtonPlace place, UnityAction buttonAction = null) {
            Button newButton = _buttons[type];
            // Every call with an action adds one more listener, and parking a button does not
            // remove them.
            if (buttonAction != null) {
                newButton.onClick.AddListener(buttonAction);
            }

            newButton.transform.SetParent(_places[place]);
            RectTransform rt = newButton.transform as RectTransform;
            // Anchors the button to its slot; a place outside these three leaves the anchors
            // unchanged.
            switch (place) {
                case DialogButtonPlace.left: {
                    rt.SetAnchors(RectTransformExtension.OriginPos.stretchLeft);
                        break;
                    }
                case DialogButtonPlace.center: {
                    rt.SetAnchors(RectTransformExtension.OriginPos.centerStretch);
                        break;
                    }
                case DialogButtonPlace.right: {
                     rt.SetAnchors(RectTransformExtension.OriginPos.stretchRight);
                    break;
                    }
            }

            // Zeroing the vertical offsets makes the button span the full height of its anchors,
            // while the horizontal offsets stay as they were.
            rt.offsetMin = new Vector2(rt.offsetMin.x, 0);
            rt.offsetMax = new Vector2(rt.offsetMax.x, 0);
            newButton.gameObject.SetActive(true);
        }

        public void SetText(string text) {
            _text.text = text;
        }

        public void Show() {
            gameObject.SetActive(true);
        }

        public void Hide() {
            gameObject.SetActive(false);
            // The object is destroyed, so the dialog cannot be shown again after this.
            Destroy(gameObject);
        }

        /// <summary>
        /// Returns the button to the container that holds unused buttons and hides it.
        /// </summary>
        void _UnsetButton(Button button) {
            button.transform.SetParent(_defaultBtnContainer);
            button.gameObject.SetActive(false);
        }
    }
}
