// UI and input rules the jobs rest on: the cursor of a tool, the navigation layer stack, the touch gestures.
using System.Collections.Generic;
using Common;
using Platforms.Ui;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class UiInputTests : GameTest
{
    [Fact]
    public void AToolCursorIsShownAndToldToTheListeners()
    {
        Boot();
        // Every cursor change the static event reports is collected in order; the listener is
        // removed in finally so that it does not outlive the test.
        var told = new List<CursorManager.CursorType>();
        System.Action<CursorManager.CursorType> listener = told.Add;
        CursorManager.OnCursorChanged += listener;
        try
        {
            CursorManager.Instance.SetSellCursor();
            // SetSellCursor shows the texture named Sell.
            Assert.Equal("Sell", Cursor.currentTexture.name);
            // Setting the property directly also changes the texture and tells the listeners.
            CursorManager.Instance.CurrentCursorType = CursorManager.CursorType.Normal;
            Assert.Equal("Normal", Cursor.currentTexture.name);
            // Exactly two notices, in the order the cursors were set.
            Assert.Equal(new[] { CursorManager.CursorType.Sell, CursorManager.CursorType.Normal }, told);
        }
        finally { CursorManager.OnCursorChanged -= listener; }
        NoExceptions();
    }

    /// <summary>
    /// The button is made a child of the layer's object, so it belongs to that layer.
    /// </summary>
    static Button ButtonUnder(Component layer) => Engine.AddTo<Button>(Engine.AddChild(layer.gameObject, "Button"));

    [Fact]
    public void AnOpenedLayerIsCurrentAndClosingItReturnsToThePreviousWithItsSelection()
    {
        Boot();
        var scheme = MainManager.CurrentControlScheme;
        MainManager.CurrentControlScheme = EControlScheme.Gamepad; // the selection is restored for a gamepad only
        // Counts layer changes: the window opening, the popup opening and the popup closing make
        // 3.
        int changes = 0;
        System.Action changed = () => changes++;
        NavigationLayer.OnCurrentLayerChanged += changed;
        try
        {
            var window = Engine.Create<NavigationLayer>("Window");
            // A newly created layer becomes the current one at once.
            Assert.Same(window, NavigationLayer.CurrentLayer);
            var chosen = ButtonUnder(window);
            chosen.Select();
            Frames(1);

            var popup = Engine.Create<NavigationLayer>("Popup");
            Assert.Same(popup, NavigationLayer.CurrentLayer);
            ButtonUnder(popup).Select();
            Frames(1);
            // Deactivating the popup, without destroying it, is enough to make the window current
            // again.
            popup.gameObject.SetActive(false);
            Assert.Same(window, NavigationLayer.CurrentLayer);
            // One frame passes before the window's earlier selection is checked to be back.
            Frames(1);
            Assert.Same(chosen.gameObject, UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject);
            Assert.Equal(3, changes);
        }
        finally
        {
            NavigationLayer.OnCurrentLayerChanged -= changed;
            MainManager.CurrentControlScheme = scheme;
        }
        NoExceptions();
    }

    /// <summary>
    /// One touch at (100, 100) in the given phase; SetTouches with no argument clears all touches.
    /// </summary>
    static void Touch(TouchPhase phase) => Input.SetTouches(new Touch { phase = phase, position = new Vector2(100f, 100f) });

    [Fact]
    public void AHeldTouchBecomesALongPressButADraggingOneDoesNot()
    {
        Boot();
        var touch = TouchController.Instance;
        int longPresses = 0;
        System.Action detected = () => longPresses++;
        TouchController.OnLongPressDetected += detected;
        try
        {
            Touch(TouchPhase.Began);
            Frames(1);
            Assert.True(touch.PressDown && touch.PressActive);
            Touch(TouchPhase.Stationary);
            // A stationary touch turns into a long press within the 2 given to Until.
            Until(() => touch.LongPressActive, 2f, "no long press");
            // Thirty more frames still give a single long press event, and the press itself has
            // ended.
            Frames(30);
            Assert.Equal(1, longPresses);
            Assert.False(touch.PressActive);
            Touch(TouchPhase.Ended);
            Frames(1);
            Assert.True(touch.LongPressActive); // still read by this frame's click handlers
            // The long press ends only after the touches are cleared.
            Input.SetTouches();
            Frames(1);
            Assert.False(touch.LongPressActive);

            Touch(TouchPhase.Began);
            Frames(1);
            touch.SetTouchType(TouchType.Drag); // as a target area does when its item is dragged
            Touch(TouchPhase.Stationary);
            // Sixty frames held still, yet a touch marked as a drag never becomes a long press.
            Frames(60);
            Assert.True(touch.DragActive);
            Assert.False(touch.LongPressActive);
            Assert.Equal(1, longPresses);
            Touch(TouchPhase.Ended);
            Frames(1);
            Assert.True(touch.DragActive); // still read by this frame's end-drag handlers
            Input.SetTouches();
            Frames(1);
            Assert.False(touch.DragActive);
        }
        finally { TouchController.OnLongPressDetected -= detected; Input.SetTouches(); }
        NoExceptions();
    }
}
