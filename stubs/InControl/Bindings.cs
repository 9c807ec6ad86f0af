// Stand-in for the InControl asset (Gallant Games): keys, controls and mouse buttons, and the binding
// sources that read them. Keys read the engine's keyboard; controls read the active device, 0 while none is.
using System;
using UnityEngine;

namespace InControl
{
    /// <summary>
    /// Holds only letters, digits, Space, Return, Escape, Backspace, Tab, arrows and the left and
    /// right modifiers, far fewer than InControl's Key enum, which also has function, keypad and
    /// punctuation keys.
    /// </summary>
    public enum Key
    {
        None,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Key0, Key1, Key2, Key3, Key4, Key5, Key6, Key7, Key8, Key9,
        Space, Return, Escape, Backspace, Tab,
        LeftArrow, RightArrow, UpArrow, DownArrow,
        LeftShift, RightShift, LeftControl, RightControl, LeftAlt, RightAlt
    }

    /// <summary>
    /// Only face buttons, bumpers, Command, the left stick directions and the D-pad; InControl's
    /// InputControlType also has right stick, triggers and many more controls.
    /// </summary>
    public enum InputControlType
    {
        None,
        Action1, Action2, Action3, Action4,
        LeftBumper, RightBumper, Command,
        LeftStickLeft, LeftStickRight, LeftStickUp, LeftStickDown,
        DPadLeft, DPadRight, DPadUp, DPadDown
    }

    public enum Mouse { None, LeftButton, RightButton, MiddleButton }

    public enum BindingSourceRejectionType { None, DuplicateBindingOnAction, DuplicateBindingOnActionSet }

    /// <summary>One input an action is bound to; equal to another source bound to the same input.</summary>
    public abstract class BindingSource : IEquatable<BindingSource>
    {
        public abstract string Name { get; }
        public abstract string DeviceName { get; }

        internal abstract float Value { get; }
        internal abstract float LastValue { get; }

        public abstract bool Equals(BindingSource other);
        public override bool Equals(object obj) { return Equals(obj as BindingSource); }
        public abstract override int GetHashCode();

        public static bool operator ==(BindingSource a, BindingSource b)
        {
            if (ReferenceEquals(a, b)) return true;
            if (a is null || b is null) return false;
            return a.Equals(b);
        }
        public static bool operator !=(BindingSource a, BindingSource b) { return !(a == b); }

        // A key (or mouse button) held this frame reads 1; "last frame" from the engine's key edges.
        internal static float Held(KeyCode code) { return code != KeyCode.None && Input.GetKey(code) ? 1f : 0f; }
        internal static float HeldLastFrame(KeyCode code)
        {
            if (code == KeyCode.None) return 0f;
            return (Input.GetKey(code) && !Input.GetKeyDown(code)) || Input.GetKeyUp(code) ? 1f : 0f;
        }
    }

    public class KeyBindingSource : BindingSource
    {
        readonly Key key;
        readonly KeyCode code;

        public KeyBindingSource(Key key)
        {
            this.key = key;
            string name = key >= Key.Key0 && key <= Key.Key9 ? "Alpha" + (key - Key.Key0) : key.ToString();
            code = Enum.TryParse(name, out KeyCode parsed) ? parsed : KeyCode.None;
        }

        public override string Name { get { return key.ToString(); } }
        public override string DeviceName { get { return "Keyboard"; } }
        internal override float Value { get { return Held(code); } }
        internal override float LastValue { get { return HeldLastFrame(code); } }

        public override bool Equals(BindingSource other) { return other is KeyBindingSource k && k.key == key; }
        public override int GetHashCode() { return key.GetHashCode(); }
    }

    public class DeviceBindingSource : BindingSource
    {
        readonly InputControlType control;

        public DeviceBindingSource(InputControlType control) { this.control = control; }

        public override string Name { get { return control.ToString(); } }
        public override string DeviceName { get { return "Controller"; } }
        internal override float Value { get { var device = InputManager.ActiveDevice; return device == null ? 0f : device.Value(control); } }
        internal override float LastValue { get { var device = InputManager.ActiveDevice; return device == null ? 0f : device.LastValue(control); } }

        public override bool Equals(BindingSource other) { return other is DeviceBindingSource d && d.control == control; }
        public override int GetHashCode() { return control.GetHashCode(); }
    }

    public class MouseBindingSource : BindingSource
    {
        readonly Mouse control;
        readonly KeyCode code;

        public MouseBindingSource(Mouse control)
        {
            this.control = control;
            code = control == Mouse.None ? KeyCode.None : KeyCode.Mouse0 + (control - Mouse.LeftButton);
        }

        public override string Name { get { return control.ToString(); } }
        public override string DeviceName { get { return "Mouse"; } }
        internal override float Value { get { return Held(code); } }
        internal override float LastValue { get { return HeldLastFrame(code); } }

        public override bool Equals(BindingSource other) { return other is MouseBindingSource m && m.control == control; }
        public override int GetHashCode() { return control.GetHashCode(); }
    }
}
