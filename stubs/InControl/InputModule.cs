// Stand-in for the InControl asset (Gallant Games): input devices, the InputManager's device events
// (no gamepad is attached here unless AttachDevice is called) and the UI input module that submits and cancels.
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace InControl
{
    public class InputDevice
    {
        public InputDevice(string name) { Name = name; }
        public string Name { get; }
    }

    public static class InputManager
    {
        public static event Action<InputDevice> OnDeviceAttached;
        public static event Action<InputDevice> OnDeviceDetached;
#pragma warning disable CS0067 // the active device never switches here
        public static event Action<InputDevice> OnActiveDeviceChanged;
#pragma warning restore CS0067

        public static void AttachDevice(InputDevice device) { if (OnDeviceAttached != null) OnDeviceAttached(device); }
        public static void DetachDevice(InputDevice device) { if (OnDeviceDetached != null) OnDeviceDetached(device); }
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
