/*
 * Routes all player input through one MonoBehaviour. Each static query (MoveInput, LookInput,
 * Shoot, Aim, Bonus and the rest) takes an explicit Input or falls back to Instance, then calls an
 * instance method. That method reads either the on-screen FP controls in mobileInputs or Unity's
 * legacy Input Manager, as UseMobileInput selects. Instance caches the Inputs found in loaded
 * scenes and hands back the first active one. Awake picks the mode and, off mobile, hides the
 * on-screen children. SetAutofire raises a flag that Shoot reports until this component's next
 * Update clears it.
 */
using System;
using System.Linq;
using PropHunt.Input.UI;
using UnityEngine;

namespace PropHunt.Input
{
    public class Input : MonoBehaviour
    {
        [Serializable]
        public class Inputs
        {
            public FP_Joystick moveJoystick;
            public FP_Lookpad lookPad;
            public FP_Button runButton;
            public FP_Button jumpButton;
            public FP_Button crouchButton;
            public FP_Button shotButton;
            public FP_Button aimButton;
            public FP_Button reloadButton;
            public FP_Button holdButton;
            public FP_Button interactButton;
            public FP_Button nextButton;
            public FP_Button prevButton;
            public FP_Button bonus1Button;
            public FP_Button bonus2Button;
            public FP_Button bonus3Button;
            public FP_Button bonus4Button;
        }

        [Header("Settings")]
        public bool UseMobileInput = true;

        public float LookSensitivity = 2f;
        public float ShootSensitivity = 1f;
        public Inputs mobileInputs;

        private bool _autoFire;

        /// <summary>
        /// _instance is what Instance hands out; _instances caches the Inputs found in loaded
        /// scenes, so the scene search runs again only once the cache is empty.
        /// </summary>
        private static Input _instance = null;
        private static Input[] _instances = new Input[0];

        public static Input Instance
        {
            get
            {
                // Unity's overloaded == treats destroyed components as null, so entries from
                // unloaded scenes are dropped here.
                if (_instances.Length > 0)
                {
                    if (_instances.Any(x => x == null || x.gameObject == null))
                    {
                        _instances = _instances.Where(x => x != null && x.gameObject != null).ToArray();
                    }
                }

                if (_instances.Length == 0)
                {
                    // FindObjectsOfTypeAll also returns inactive objects and prefab assets; the
                    // scene check drops assets, which belong to no loaded scene.
                    _instances = Resources.FindObjectsOfTypeAll<Input>().Where(x => x.gameObject.scene.IsValid()).ToArray();
                }
                

                // If no cached Input is active, the previous _instance is kept even when it is
                // inactive, and it stays null if none was ever found; the static queries then
                // throw NullReferenceException.
                if (_instance == null || !_instance.gameObject.activeSelf)
                {
                    if (_instances != null)
                    {
                        Input input = _instances.Where(x => x.gameObject.activeSelf).FirstOrDefault();
                        if (input != null)
                        {
                            _instance = input;
                        }
                    }
                }
                return _instance;
            }
        }

        private void Awake()
        {
            // Overrides the inspector value, so the mode follows bl_UtilityHelper.isMobile.
            UseMobileInput = bl_UtilityHelper.isMobile;
            
            if (!UseMobileInput)
            {
                // Only direct children are deactivated, which hides the on-screen controls held
                // under this object.
                for (int i = 0; i < transform.childCount; i++)
                {
                    transform.GetChild(i).gameObject.SetActive(false);
                }
            }
        }

        private void Update()
        {
            // A SetAutofire call is only seen by Shoot reads made between it and this reset.
            _autoFire = false;
        }

        public static void SetActiveState(bool newState)
        {
            // Enabling reads the field directly because Instance would pass over an inactive
            // cached object in favour of another active one; disabling goes through Instance,
            // which refreshes _instance before it is used.
            if (newState)
            {
                if (_instance != null)
                {
                    _instance.gameObject.SetActive(true);
                }

            }
            else if (Instance != null)
            {
                _instance.gameObject.SetActive(false);
            }
        }

        public static void SetButtonShow(FP_Button btn, bool state) {
            if (btn != null) { btn.gameObject.SetActive(state); }
        }

        public static void SetAutofire(Input instance = null)
        {
            if (instance == null)
            {
                instance = Instance;
            }
            instance._autoFire = true;
        }

        public static Vector3 MoveInput(Input instance = null)
        {
            if (instance == null)
            {
                instance = Instance;
            }
            return instance._MoveInput();
        }

        private Vector3 _MoveInput()
        {
            // The active-object factor binds only to the keyboard branch: Horizontal 0.5 and
            // Vertical -1 give (0.5, 0, -1), or zero while this object is inactive, while the
            // joystick value is returned unscaled.
            var moveInput = UseMobileInput ? mobileInputs.moveJoystick.MoveInput() : new Vector3(UnityEngine.Input.GetAxis("Horizontal"), 0, UnityEngine.Input.GetAxis("Vertical")) * (gameObject.activeSelf ? 1 : 0);
            return moveInput;
        }

        public static Vector2 LookInput(Input instance = null)
        {
            if (instance == null)
            {
                instance = Instance;
            }
            return instance._LookInput();
        }

        private Vector2 _LookInput()
        {
            // On mobile the look pad and the shot button's drag are summed, the drag weighted by
            // ShootSensitivity, then scaled by 0.1: pad (10, 0), drag (0, 4) and ShootSensitivity
            // 1 give (1, 0.4). Without a look pad the result is zero even if the shot button
            // moves.
            var lookInput = UseMobileInput ?
                (mobileInputs.lookPad != null ? mobileInputs.lookPad.LookInput() + (mobileInputs.shotButton != null ? mobileInputs.shotButton.MoveInput() : Vector2.zero) * ShootSensitivity: Vector2.zero) * 0.1f                : new Vector2(UnityEngine.Input.GetAxis("Mouse X"), UnityEngine.Input.GetAxis("Mouse Y")) * (gameObject.activeSelf ? 1 : 0);
            
            // Applies to both modes: with LookSensitivity 2 the mobile example becomes (2, 0.8)
            // and a Mouse X of 1.5 becomes 3.
            lookInput *= LookSensitivity;
            return lookInput;
        }

        public static bool Shoot(Input instance = null)
        {
            if (instance == null)
            {
                instance = Instance;
            }
            return instance._Shoot();
        }

        private bool _Shoot()
        {
            // Autofire forces true in either mode; otherwise mobile needs a shot button held, and
            // desktop needs Fire1 held while this object is active.
            return (UseMobileInput ? mobileInputs.shotButton != null? mobileInputs.shotButton.IsPressed() : false : UnityEngine.Input.GetButton("Fire1") && gameObject.activeSelf) || _autoFire;
        }

        /// <summary>
        /// On desktop Toggle maps to GetButton, so aiming there lasts only while Fire2 is held.
        /// </summary>
        public static bool Aim(Input instance = null) =>
            _GetButton(instance, x => x.aimButton, PressType.Toggle, "Fire2");

        public static bool Reload(Input instance = null) =>
            _GetButton(instance, x => x.reloadButton, PressType.OnRelease, "Reload");

        public static bool Run(Input instance = null) =>
            _GetButton(instance, x => x.runButton, PressType.OnHold, "Run");

        public static bool Jump(Input instance = null) =>
            _GetButton(instance, x => x.jumpButton, PressType.OnRelease, "Jump");

        public static bool Crouch(Input instance = null) =>
            _GetButton(instance, x => x.crouchButton, PressType.OnRelease, "Crouch");

        public static bool Hold(Input instance = null) =>
            _GetButton(instance, x => x.holdButton, PressType.OnRelease, "HoldView");

        public static bool Interact(Input instance = null) =>
            _GetButton(instance, x => x.interactButton, PressType.OnRelease, "Interact");

        /// <summary>
        /// Next and Prev reuse Fire1 and Fire2 on desktop, so the press that starts firing or
        /// aiming also reports Next or Prev on its first frame.
        /// </summary>
        public static bool Next(Input instance = null) =>
            _GetButton(instance, x => x.nextButton, PressType.OnPress, "Fire1");

        public static bool Prev(Input instance = null) =>
            _GetButton(instance, x => x.prevButton, PressType.OnPress, "Fire2");

        public static bool Bonus(ref int number, Input instance = null)
        {
            // All four buttons are read before choosing. The lowest number wins if several fire in
            // one frame, and number stays unchanged when none fire.
            bool isBonus1 = 
                _GetButton(instance, x => x.bonus1Button, PressType.OnPress, "Bonus1");
            bool isBonus2 = 
                _GetButton(instance, x => x.bonus2Button, PressType.OnPress, "Bonus2");
            bool isBonus3 = 
                _GetButton(instance, x => x.bonus3Button, PressType.OnPress, "Bonus3");
            bool isBonus4 = 
                _GetButton(instance, x => x.bonus4Button, PressType.OnPress, "Bonus4");
			if (isBonus1)
			{
				number = 1;
			}
			else if (isBonus2)
			{
				number = 2;
			}
			else if (isBonus3)
			{
				number = 3;
			}
			else if (isBonus4)
			{
				number = 4;
			}

			return isBonus1 || isBonus2 || isBonus3 || isBonus4;
        }

        /// <summary>
        /// On the desktop path every name passed here must be defined in the Input Manager, since
        /// Unity throws for unknown button names.
        /// </summary>
        private static bool _GetButton(
            Input instance, Func<Inputs, FP_Button> btnSelector, PressType pressType, string managerButtonName)
        {
            if (instance == null)
            {
                instance = Instance;
            }
            
            return instance._GetButton(btnSelector, pressType, managerButtonName);
        }

        private bool _GetButton(Func<Inputs, FP_Button> btnSelector, PressType pressType, string managerButtonName)
        {
            var btn = btnSelector(mobileInputs);
            // A missing mobile button reads as false, and only the desktop branch is gated by this
            // object's activeSelf.
            return UseMobileInput ? (btn != null ? _GetButtonState(btn, pressType) : false) : _GetButtonStateStandalone(managerButtonName, pressType) && gameObject.activeSelf;
        }

        /// <summary>
        /// Maps each press type to the matching FP_Button query; any other value throws.
        /// </summary>
        private static bool _GetButtonState(FP_Button btn, PressType pt)
        {
            switch (pt)
            {
                case PressType.OnPress : return btn.OnPress();
                case PressType.OnRelease : return btn.OnRelease();
                case PressType.OnHold : return btn.IsPressed();
                case PressType.Toggle : return btn.Toggle();
                default: throw new NotImplementedException();
            }
        }

        /// <summary>
        /// GetButtonDown and GetButtonUp are true only on the frame the button goes down or up, so
        /// OnPress and OnRelease report edges while OnHold reports the held state.
        /// </summary>
        private static bool _GetButtonStateStandalone(string axis, PressType pt)
        {
            switch (pt)
            {
                case PressType.OnPress : return UnityEngine.Input.GetButtonDown(axis);
                case PressType.OnRelease : return UnityEngine.Input.GetButtonUp(axis);
                case PressType.OnHold : return UnityEngine.Input.GetButton(axis);
                case PressType.Toggle : return UnityEngine.Input.GetButton(axis);
                default: throw new NotImplementedException();
            }
        }
        
        private enum PressType
        {
            OnPress,
            OnRelease,
            OnHold,
            Toggle
        }
    }
}
