// Stand-in for the InControl asset (Gallant Games): action sets, actions bound to keys, controls and
// mouse buttons, two-axis actions and the binding listen options. States are read from the bindings
// on demand each frame; nothing listens for new bindings here.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using UnityEngine;

namespace InControl
{
    public abstract class PlayerActionSet
    {
        readonly List<PlayerAction> actions = new List<PlayerAction>();

        protected PlayerActionSet()
        {
            Actions = actions.AsReadOnly();
            ListenOptions = new BindingListenOptions();
        }

        public ReadOnlyCollection<PlayerAction> Actions { get; }
        public BindingListenOptions ListenOptions { get; }

        protected PlayerAction CreatePlayerAction(string name)
        {
            // The name is dropped here and the action has no Name, while an InControl action keeps
            // the name it was created with.
            var action = new PlayerAction();
            actions.Add(action);
            return action;
        }

        protected PlayerTwoAxisAction CreateTwoAxisPlayerAction(PlayerAction negativeX, PlayerAction positiveX, PlayerAction negativeY, PlayerAction positiveY)
        {
            return new PlayerTwoAxisAction(negativeX, positiveX, negativeY, positiveY);
        }
    }

    public class PlayerAction
    {
        readonly List<BindingSource> bindings = new List<BindingSource>();

        internal PlayerAction() { }

        /// <summary>The value must exceed this for the action to count as pressed.</summary>
        public float StateThreshold { get; set; }

        public void AddDefaultBinding(Key key) { AddDefaultBinding(new KeyBindingSource(key)); }
        public void AddDefaultBinding(InputControlType control) { AddDefaultBinding(new DeviceBindingSource(control)); }
        public void AddDefaultBinding(Mouse control) { AddDefaultBinding(new MouseBindingSource(control)); }

        void AddDefaultBinding(BindingSource binding)
        {
            if (!bindings.Contains(binding)) bindings.Add(binding);
        }

        /// <summary>Nothing listens for bindings here: safe to call, does nothing.</summary>
        public void StopListeningForBinding() { }

        public float Value { get { return Strongest(b => b.Value); } }
        float LastValue { get { return Strongest(b => b.LastValue); } }

        public bool IsPressed { get { return Math.Abs(Value) > StateThreshold; } }
        bool WasPressedLastFrame { get { return Math.Abs(LastValue) > StateThreshold; } }
        public bool WasPressed { get { return IsPressed && !WasPressedLastFrame; } }
        public bool WasReleased { get { return !IsPressed && WasPressedLastFrame; } }

        float Strongest(Func<BindingSource, float> read)
        {
            float strongest = 0f;
            foreach (var binding in bindings)
            {
                float value = read(binding);
                if (Math.Abs(value) > Math.Abs(strongest)) strongest = value;
            }
            return strongest;
        }
    }

    public class PlayerTwoAxisAction
    {
        readonly PlayerAction negativeX, positiveX, negativeY, positiveY;

        internal PlayerTwoAxisAction(PlayerAction negativeX, PlayerAction positiveX, PlayerAction negativeY, PlayerAction positiveY)
        {
            this.negativeX = negativeX;
            this.positiveX = positiveX;
            this.negativeY = negativeY;
            this.positiveY = positiveY;
        }

        public float X { get { return positiveX.Value - negativeX.Value; } }
        public float Y { get { return positiveY.Value - negativeY.Value; } }
        public Vector2 Value { get { return new Vector2(X, Y); } }
    }

    /// <summary>
    /// No action listens for bindings in this stub, so none of these options or callbacks is ever
    /// read or called; in InControl they steer listening for a new binding.
    /// </summary>
    public class BindingListenOptions
    {
        public bool IncludeUnknownControllers;
        public uint MaxAllowedBindings;
        public Func<PlayerAction, BindingSource, bool> OnBindingFound;
        public Action<PlayerAction, BindingSource> OnBindingAdded;
        public Action<PlayerAction, BindingSource, BindingSourceRejectionType> OnBindingRejected;
    }
}
