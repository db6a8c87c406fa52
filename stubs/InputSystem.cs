// Stand-in for Unity's Input System package: Mouse.current always exists; Gamepad.current is
// null until the host or a test connects one, then its stick and buttons are set for the coming
// frame and a press lasts one frame.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.InputSystem.Controls;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    public abstract class InputControl
    {
        public abstract object ReadValueAsObject();

        public float magnitude => ReadValueAsObject() switch
        {
            float f => System.MathF.Abs(f),
            Vector2 v => v.magnitude,
            _ => 0,
        };

        public bool IsPressed(float buttonPressPoint = 0) => magnitude > (buttonPressPoint > 0 ? buttonPressPoint : 0.5f);
    }

    public abstract class InputControl<TValue> : InputControl
    {
        public abstract TValue value { get; }
        public override object ReadValueAsObject() => value;
    }

    public class InputDevice : InputControl
    {
        protected readonly List<InputControl> controls = new List<InputControl>();
        public ReadOnlyArray<InputControl> allControls => new ReadOnlyArray<InputControl>(controls.ToArray());
        public override object ReadValueAsObject() => null;
    }

    public class Pointer : InputDevice { }

    /// <summary>
    /// This mouse has no controls, so allControls is empty; the Input System's mouse has position,
    /// delta, scroll and buttons.
    /// </summary>
    public class Mouse : Pointer
    {
        public static Mouse current { get; } = new Mouse();
    }

    public class Gamepad : InputDevice
    {
        public static Gamepad current { get; set; }

        public StickControl leftStick { get; } = new StickControl();
        public ButtonControl buttonEast { get; } = new ButtonControl();
        public ButtonControl buttonWest { get; } = new ButtonControl();
        public ButtonControl buttonNorth { get; } = new ButtonControl();
        public ButtonControl buttonSouth { get; } = new ButtonControl();

        public Gamepad()
        {
            // A real gamepad's allControls also holds its d-pad, right stick, triggers, shoulders
            // and child controls such as a stick's x and y.
            controls.AddRange(new InputControl[] { leftStick, buttonEast, buttonWest, buttonNorth, buttonSouth });
        }

        internal void EndFrame()
        {
            foreach (var b in controls.OfType<ButtonControl>())
                b.Release();
        }
    }
}

namespace UnityEngine.InputSystem.Controls
{
    public class AxisControl : InputControl<float>
    {
        internal float current;
        public override float value => current;
    }

    public class ButtonControl : AxisControl
    {
        public bool wasPressedThisFrame { get; private set; }

        /// <summary>Held down for the coming frame.</summary>
        public void Press()
        {
            current = 1;
            wasPressedThisFrame = true;
        }

        internal void Release()
        {
            current = 0;
            wasPressedThisFrame = false;
        }
    }

    public class Vector2Control : InputControl<Vector2>
    {
        public AxisControl x { get; } = new AxisControl();
        public AxisControl y { get; } = new AxisControl();
        public override Vector2 value => new Vector2(x.current, y.current);
    }

    public class StickControl : Vector2Control
    {
        /// <summary>Tilts the stick; it stays there until set again.</summary>
        public void Set(Vector2 direction)
        {
            x.current = direction.x;
            y.current = direction.y;
        }
    }
}

namespace UnityEngine.InputSystem.Utilities
{
    public struct ReadOnlyArray<TValue> : IReadOnlyList<TValue>
    {
        readonly TValue[] items;
        public ReadOnlyArray(TValue[] items) { this.items = items; }
        /// <summary>
        /// A default value has no array, so Count throws here; the Input System's default is empty.
        /// </summary>
        public int Count => items.Length;
        public TValue this[int index] => items[index];
        public IEnumerator<TValue> GetEnumerator() => ((IEnumerable<TValue>)items).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
    }
}
