/*
 * Tests the touch controls, device input, button spawners, the bonuses button, auto-fire and
 * dialogs by advancing a simulated engine frame by frame. Build wires serialised fields before a
 * component wakes. Send, Down and Up inject pointer events straight into one object. Any samples a
 * condition across a span of frames. Each test creates its own objects, sets device or pointer
 * state, runs frames and then checks the static GameInput queries or the objects' visible state.
 * Input state lives in statics (GameInput, Device, Application.isMobilePlatform), so every test
 * sets the parts it depends on.
 */
using System;
using System.Linq;
using System.Reflection;
using PropHunt.Input.UI;
using PropHunt.UI.Dialogs;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using GameInput = PropHunt.Input.Input;
using Device = UnityEngine.Input;

public class ControlsTests : EngineTest
{
    // Builds a component on an inactive object, sets its serialised fields, then wakes it.
    static T Build<T>(GameObject go, params object[] fields) where T : Component
    {
        // Remembered so the object ends in its prior state; if it was already inactive, the new
        // component is not woken here.
        var active = go.activeSelf;
        go.SetActive(false);
        var c = go.AddComponent<T>();
        // Fields come as name/value pairs, so the step is 2; an odd count would index past the
        // end.
        for (int i = 0; i < fields.Length; i += 2)
        {
            // Public and private instance fields both match; an unknown name makes GetField return
            // null and the call throw.
            typeof(T).GetField((string)fields[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(c, fields[i + 1]);
        }
        go.SetActive(active);
        return c;
    }

    static void Send<T>(Component c, ExecuteEvents.EventFunction<T> f, float x = 0, float y = 0) where T : IEventSystemHandler
    {
        // The one point serves as both position and delta, so a drag sent with (10, 0) also moves
        // by (10, 0).
        var data = new PointerEventData(null) { position = new Vector2(x, y), delta = new Vector2(x, y) };
        // Execute calls the handler only on this object, without bubbling to parents.
        ExecuteEvents.Execute(c.gameObject, data, f);
    }

    static void Down(Component c, float x = 0, float y = 0) => Send(c, ExecuteEvents.pointerDownHandler, x, y);

    static void Up(Component c) => Send(c, ExecuteEvents.pointerUpHandler);

    // Runs frames for the given seconds and tells whether the condition held on any of them.
    static bool Any(float seconds, Func<bool> condition, Action eachFrame = null)
    {
        var seen = false;
        // The end time is fixed once, and 0.01 s is taken off so rounding cannot add a frame: with
        // 0.02 s frames, Any(0.1f, …) runs exactly 5 frames.
        for (var end = Time.time + seconds - 0.01f; Time.time < end;)
        {
            // Runs before the frame, so that frame's update already sees the change.
            eachFrame?.Invoke();
            Engine.RunFrame();
            // Checked after every frame; once true, the result stays true.
            seen |= condition();
        }
        return seen;
    }

    [Fact]
    public void MobileInputComesFromTheOnScreenControls()
    {
        // Makes GameInput read the on-screen controls instead of the device.
        Application.isMobilePlatform = true;
        var m = Make<GameInput>().mobileInputs;
        m.moveJoystick = Make<FP_Joystick>();
        m.lookPad = Make<FP_Lookpad>();
        m.jumpButton = Make<FP_Button>();
        m.runButton = Make<FP_Button>();
        m.aimButton = Make<FP_Button>();
        m.bonus3Button = Make<FP_Button>();
        // A press 100 along x is expected to read as a full move of (1, 0, 0).
        Down(m.moveJoystick, 100, 0);
        // A look-pad drag of 10 along x is expected to read as look input (2, 0).
        Send(m.lookPad, ExecuteEvents.dragHandler, 10, 0);
        Array.ForEach(new Component[] { m.jumpButton, m.runButton, m.aimButton, m.bonus3Button }, x => Down(x));
        Engine.RunFrame();
        int bonus = 0;

        Assert.Equal(new Vector3(1, 0, 0), GameInput.MoveInput());
        Assert.Equal(new Vector2(2, 0), GameInput.LookInput());
        // Jump stays false while its button is held; bonus3Button is expected to report bonus
        // index 3.
        Assert.True(GameInput.Run() && GameInput.Aim() && GameInput.Bonus(ref bonus) && !GameInput.Jump());
        Assert.Equal(3, bonus);
        Array.ForEach(new Component[] { m.jumpButton, m.runButton, m.aimButton }, Up);
        Engine.RunFrame();
        // Jump reports on release. Aim stays on after release, while Run stops. Bonus reports only
        // once, even though its button is still down.
        Assert.True(GameInput.Jump() && GameInput.Aim() && !GameInput.Run() && !GameInput.Bonus(ref bonus));
        // Look input drops to zero in a frame with no drag.
        Assert.Equal(Vector2.zero, GameInput.LookInput());
    }

    [Fact]
    public void DesktopInputComesFromTheDeviceAndHidesTheOnScreenControls()
    {
        var go = new GameObject("input");
        // Child object expected to be hidden when input comes from the device.
        var child = new GameObject("controls");
        child.transform.SetParent(go.transform);
        Build<GameInput>(go);
        Device.SetAxis("Horizontal", 1);
        Device.SetButton("Fire1", true);
        Engine.RunFrame();

        Assert.False(child.activeSelf);
        Assert.Equal(new Vector3(1, 0, 0), GameInput.MoveInput());
        Assert.True(GameInput.Shoot() && GameInput.Next());
        Engine.RunFrame();
        Assert.False(GameInput.Next());
        Device.SetButton("Fire1", false);
        GameInput.SetAutofire();
        Assert.True(GameInput.Shoot());
        Engine.RunFrame();
        Assert.False(GameInput.Shoot());
    }

    [Fact]
    public void InstanceIsTheActiveInputAndSetActiveStateHidesIt()
    {
        var hidden = Make<GameInput>();
        hidden.gameObject.SetActive(false);
        var shown = Make<GameInput>();

        // The inactive instance is passed over; Instance is the active one.
        Assert.Same(shown, GameInput.Instance);
        GameInput.SetActiveState(false);
        Assert.False(shown.gameObject.activeSelf);
        GameInput.SetActiveState(true);
        Assert.True(shown.gameObject.activeSelf);
    }

    [Fact]
    public void ButtonSpawnerShowsTheButtonWhileTheJoystickPointsAtIt()
    {
        var place = new GameObject("place");
        var button = new GameObject("extra").AddComponent<FP_Button>();
        button.transform.SetParent(place.transform);
        // The button sits 100 along x from the stick's origin, under a separate parent.
        button.transform.position = new Vector3(100, 0, 0);
        button.gameObject.SetActive(false);
        var stick = Make<FP_Joystick>();
        // The spawner shares the stick's object and gets the button through its private field.
        var spawner = Build<ButtonSpawner>(stick.gameObject, "_button", button);
        spawner.m_allowedAngle = 30;
        spawner.m_spawnDistance = 0.5f;

        // This press lies within 30 degrees of the button, but the test expects it not to show the
        // button yet.
        Down(stick, 40, 5);
        Engine.RunFrame();
        Assert.False(button.gameObject.activeSelf);
        // Dragging farther out toward the button shows it.
        Send(stick, ExecuteEvents.dragHandler, 90, 10);
        Engine.RunFrame();
        Assert.True(button.gameObject.activeSelf);
        // The button is pressed and the stick released in the same frame; the press is expected to
        // be cleared and the button hidden on the next frame.
        Down(button);
        Up(stick);
        Assert.False(button.IsPressed());
        Engine.RunFrame();
        Assert.False(button.gameObject.activeSelf);
    }

    // The main bonus button, its two bonus buttons (prices 10 and 20) shown by button spawners.
    FP_Button[] MakeBonusesButton()
    {
        var main = new GameObject("bonuses");
        var button = main.AddComponent<FP_Button>();
        var bonuses = new FP_Button[2];
        for (int i = 0; i < 2; i++)
        {
            var go = new GameObject("bonus" + i);
            go.transform.SetParent(main.transform);
            go.AddComponent<EventTrigger>();
            // Prices come out as 10 for i = 0 and 20 for i = 1.
            Build<BonusPriceUI>(go, "_priceTxt", go.AddComponent<Text>()).SetPrice(10 * (i + 1));
            bonuses[i] = go.AddComponent<FP_Button>();
            bonuses[i].iconImg = go.AddComponent<Image>();
            bonuses[i].iconImg.sprite = new Sprite();
            // Bonus buttons start hidden; only their spawners show them.
            go.SetActive(false);
            // One spawner per bonus, each on the main object with the button as its source.
            Build<ButtonSpawner>(main, "_sourceType", ButtonSpawnerSourceType.button, "_button", bonuses[i]);
        }
        button.iconImg = main.AddComponent<Image>();
        main.AddComponent<CanvasGroup>();
        Build<BonusPriceUI>(main, "_priceTxt", main.AddComponent<Text>());
        // Added last so its Awake finds the Image, CanvasGroup, price UI and spawners already in
        // place.
        Build<BonusesButton>(main, "_buttons", bonuses);
        // Index 0 is the main button, and 1 and 2 are the bonuses priced 10 and 20.
        return new[] { button, bonuses[0], bonuses[1] };
    }

    [Fact]
    public void BonusesButtonTapClicksTheChosenBonus()
    {
        var b = MakeBonusesButton();
        Down(b[0]);
        // A 0.2 s hold counts as a tap, not a hold.
        Engine.Run(0.2f);
        Up(b[0]);

        // A tap clicks the chosen bonus, which is the first one by default.
        Assert.True(Any(0.1f, b[1].OnPress));
        Assert.False(Any(0.5f, () => b[1].gameObject.activeSelf || b[2].gameObject.activeSelf));
        // The main button stays visible and keeps the first bonus's price.
        Assert.Equal(1, b[0].GetComponent<CanvasGroup>().alpha);
        Assert.Equal("10", b[0].GetComponent<Text>().text);
    }

    [Fact]
    public void BonusesButtonHoldShowsTheBonusesAndReleaseOverOneChoosesIt()
    {
        var b = MakeBonusesButton();
        Down(b[0]);
        Assert.False(Any(0.48f, () => b[2].gameObject.activeSelf));
        Engine.Run(0.1f);

        Assert.True(b[1].gameObject.activeSelf && b[2].gameObject.activeSelf);
        // While the bonuses are shown, the main button fades out completely.
        Assert.Equal(0, b[0].GetComponent<CanvasGroup>().alpha);
        // Releasing the main button while bonus 2 is pressed chooses bonus 2.
        Down(b[2]);
        Up(b[0]);
        Engine.RunFrame();
        Assert.False(b[2].IsPressed() || b[2].gameObject.activeSelf);
        Assert.Equal(1, b[0].GetComponent<CanvasGroup>().alpha);
        // The main button takes the chosen bonus's icon and price (20).
        Assert.Same(b[2].iconImg.sprite, b[0].iconImg.sprite);
        Assert.Equal(20, b[0].GetComponent<BonusPriceUI>().Price);
    }

    // A hunter looking along z with an AutoFire, and a prop 5 m ahead moving away.
    static PropController MakeAutoFire(out GameObject hunter, out Action move)
    {
        Make<GameInput>();
        hunter = new GameObject("hunter");
        // The hunter needs its own collider; its Detector is handed to AutoFire through a private
        // field.
        hunter.AddComponent<Collider>();
        Build<AutoFire>(hunter, "_detector", hunter.AddComponent<Detector>());
        var prop = Make<PropController>();
        prop.gameObject.AddComponent<Collider>();
        prop.transform.position = new Vector3(0, 0, 5);
        // Called once per frame, it moves the prop 0.02 further away each time.
        move = () => prop.transform.position += new Vector3(0, 0, 0.02f);
        Device.SetTouchCount(1);
        return prop;
    }

    [Fact]
    public void AutoFireShootsAtAMovingPropWhileTheScreenIsTouched()
    {
        MakeAutoFire(out _, out var move);
        Func<bool> shoot = () => GameInput.Shoot();

        // No shot during the first 0.4 s, but one comes within the next 0.3 s while the prop keeps
        // moving.
        Assert.False(Any(0.4f, shoot, move));
        Assert.True(Any(0.3f, shoot, move));
        Engine.Run(0.4f);
        // Shooting still holds 0.4 s after the prop stops moving.
        Assert.True(GameInput.Shoot());
        Engine.Run(0.2f);
        // With the prop still for longer, shooting stops, then resumes within 0.8 s once it moves
        // again.
        Assert.False(Any(0.3f, shoot));
        Assert.True(Any(0.8f, shoot, move));
        Device.SetTouchCount(0);
        Assert.False(Any(0.2f, shoot, move));
    }

    [Fact]
    public void AutoFireSparesAPropInsideItsTrigger()
    {
        var prop = MakeAutoFire(out var hunter, out var move);
        // Delivers the prop's collider to the hunter as if it had entered the hunter's trigger.
        hunter.SendMessage("OnTriggerEnter", prop.GetComponent<Collider>());

        // A prop inside the trigger is never shot, even while moving.
        Assert.False(Any(1, () => GameInput.Shoot(), move));
    }

    [Fact]
    public void DialogPlacesItsButtonsAndHides()
    {
        var root = new GameObject("dialog", typeof(RectTransform));
        // Makes a named RectTransform child of the dialog root.
        Func<string, Transform> ui = n => { var t = new GameObject(n, typeof(RectTransform)).transform; t.SetParent(root.transform); return t; };
        var fields = new object[] { "_text", ui("text").gameObject.AddComponent<Text>(), "_okButton", ui("ok").gameObject.AddComponent<Button>(),
            "_cancelButton", ui("cancel").gameObject.AddComponent<Button>(), "_closeButton", ui("close").gameObject.AddComponent<Button>(),
            "_defaultBtnContainer", ui("parking"), "_rightPlace", ui("right"), "_leftPlace", ui("left"), "_centerPlace", ui("center") };
        ((RectTransform)((Button)fields[3]).transform).offsetMin = new Vector2(-40, -10);
        // Field order fixes fields[3] as the OK button, whose offsetMin was preset above.
        var prefab = Build<Dialog>(Engine.MakePrefab(root), fields);
        var canvas = new GameObject("canvas").transform;
        // Each instance keeps its own copy of the buttons.
        var dialogs = new[] { UnityEngine.Object.Instantiate(prefab, canvas), UnityEngine.Object.Instantiate(prefab, canvas) };
        // Children are listed in creation order, so index 0 of each is the OK button.
        var buttons = dialogs.Select(x => x.GetComponentsInChildren<Button>()).ToArray();
        var rt = (RectTransform)buttons[0][0].transform;
        var clicks = new System.Collections.Generic.List<string>();

        dialogs[0].SetText("Quit?");
        dialogs[0].SetButton(DialogButtonType.ok, DialogButtonPlace.right, () => clicks.Add("A"));
        dialogs[1].SetButton(DialogButtonType.ok, DialogButtonPlace.right, () => clicks.Add("B"));
        // Clicking each dialog's OK runs only that dialog's callback, so the order is B then A.
        Send(buttons[1][0], ExecuteEvents.pointerClickHandler);
        Send(buttons[0][0], ExecuteEvents.pointerClickHandler);
        Assert.Equal(new[] { "B", "A" }, clicks);
        Assert.Equal("Quit?", dialogs[0].GetComponentInChildren<Text>().text);
        // SetButton moves OK under this dialog's right place.
        Assert.Equal("right", rt.parent.name);
        Assert.Same(dialogs[0].transform, rt.parent.parent);
        // The button is anchored to the right edge at full height; its x offset of -40 is kept and
        // its y offset is zeroed.
        Assert.Equal(new Vector2(1, 0), rt.anchorMin);
        Assert.Equal(new Vector2(1, 1), rt.anchorMax);
        Assert.Equal(new Vector2(-40, 0), rt.offsetMin);
        dialogs[0].ResetButtons();
        // ResetButtons parks every button under the parking container, inactive.
        Assert.All(buttons[0], x => Assert.True(x.transform.parent.name == "parking" && !x.gameObject.activeSelf));
        dialogs[0].Hide();
        // Hide deactivates the dialog at once and destroys it on the next frame; Unity's == then
        // compares equal to null.
        Assert.False(dialogs[0].gameObject.activeSelf);
        Engine.RunFrame();
        Assert.True(dialogs[0] == null);
    }
}
