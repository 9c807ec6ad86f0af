// Stand-in for the InControl asset (Gallant Games): input devices, the InputManager's device events
// and active device, and the UI input module that submits and cancels. No gamepad is on these machines:
// a scene or test attaches an InputDevice and sets its controls (SetControl) before a frame, as it sets keys.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace InControl
{
    public class InputDevice
    {
        readonly Dictionary<InputControlType, float> requested = new Dictionary<InputControlType, float>();
        Dictionary<InputControlType, float> current = new Dictionary<InputControlType, float>(), previous = new Dictionary<InputControlType, float>();
        int frame = -1;

        public InputDevice(string name) { Name = name; }
        public string Name { get; }

        /// <summary>Held from the next frame the device is read: 0 released, up to 1 pressed.</summary>
        public void SetControl(InputControlType control, float value) { requested[control] = value; }

        internal float Value(InputControlType control) { Update(); return Read(current, control); }
        internal float LastValue(InputControlType control) { Update(); return Read(previous, control); }

        // The controls move on at the first read of a frame; true when one was pressed since the last.
        internal bool Update()
        {
            if (frame == Time.frameCount) return false;
            frame = Time.frameCount;
            previous = current;
            current = new Dictionary<InputControlType, float>(requested);
            foreach (var control in current) if (control.Value != 0 && Read(previous, control.Key) == 0) return true;
            return false;
        }

        static float Read(Dictionary<InputControlType, float> controls, InputControlType control) { return controls.TryGetValue(control, out float value) ? value : 0f; }
    }

    public static class InputManager
    {
        static readonly List<InputDevice> devices = new List<InputDevice>();
        static InputDevice activeDevice;

        public static event Action<InputDevice> OnDeviceAttached;
        public static event Action<InputDevice> OnDeviceDetached;
        public static event Action<InputDevice> OnActiveDeviceChanged;

        /// <summary>The attached device that last gave input; null while none has.</summary>
        public static InputDevice ActiveDevice
        {
            get
            {
                foreach (var device in devices.ToArray())
                    if (device.Update() && device != activeDevice)
                    {
                        activeDevice = device;
                        if (OnActiveDeviceChanged != null) OnActiveDeviceChanged(device);
                    }
                return activeDevice;
            }
        }

        public static void AttachDevice(InputDevice device) { devices.Add(device); if (OnDeviceAttached != null) OnDeviceAttached(device); }
        public static void DetachDevice(InputDevice device)
        {
            devices.Remove(device);
            if (activeDevice == device) activeDevice = null;
            if (OnDeviceDetached != null) OnDeviceDetached(device);
        }
    }

    /// <summary>Sends submit and cancel to the event system's selected object when their actions are pressed.</summary>
    public class InControlInputModule : MonoBehaviour
    {
        public PlayerAction SubmitAction { get; set; }
        public PlayerAction CancelAction { get; set; }
        public PlayerTwoAxisAction MoveAction { get; set; }

        void Update()
        {
            var eventSystem = EventSystem.current;
            var selected = eventSystem != null ? eventSystem.currentSelectedGameObject : null;
            if (selected == null) return;
            if (SubmitAction != null && SubmitAction.WasPressed)
                foreach (var handler in selected.GetComponents<ISubmitHandler>())
                    if (Receives(handler)) handler.OnSubmit(new BaseEventData(eventSystem));
            if (CancelAction != null && CancelAction.WasPressed)
                foreach (var handler in selected.GetComponents<ICancelHandler>())
                    if (Receives(handler)) handler.OnCancel(new BaseEventData(eventSystem));
        }

        // As Unity's event execution: only enabled behaviours on active objects receive events.
        static bool Receives(object handler) { return !(handler is Behaviour b) || b.isActiveAndEnabled; }
    }
}
