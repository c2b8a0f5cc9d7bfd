// Plug-in replacement: small working stand-in for InControl's PlayerAction, PlayerOneAxisAction and PlayerTwoAxisAction.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

namespace InControl
{
    /// <summary>
    /// A named action read from its bindings: the value is the largest binding value. Values are
    /// worked out on each read from the keyboard now and on the previous frame.
    /// </summary>
    public class PlayerAction
    {
        readonly List<BindingSource> bindings = new List<BindingSource>();

        internal PlayerAction(string name, PlayerActionSet owner)
        {
            Name = name;
            Owner = owner;
            Bindings = bindings.AsReadOnly();
        }

        public string Name { get; }
        public PlayerActionSet Owner { get; }
        public ReadOnlyCollection<BindingSource> Bindings { get; }

        public void AddBinding(BindingSource binding)
        {
            if (FindBinding(binding) == null) { bindings.Add(binding); }
        }
        public BindingSource FindBinding(BindingSource binding) { return bindings.Find(b => b == binding); }
        public void RemoveBinding(BindingSource binding) { bindings.RemoveAll(b => b == binding); }
        public void ClearBindings() { bindings.Clear(); }

        public void ListenForBinding() { Owner.StartListening(this); }
        public void StopListeningForBinding()
        {
            if (Owner.ListeningAction == this) { Owner.StartListening(null); }
        }
        public bool IsListeningForBinding
        {
            get { Owner.Update(); return Owner.ListeningAction == this; }
        }

        public float Value { get { return ValueAt(false); } }
        public bool IsPressed { get { return Value != 0f; } }
        public bool WasPressed { get { return ValueAt(false) != 0f && ValueAt(true) == 0f; } }

        internal float ValueAt(bool previousFrame)
        {
            Owner.Update();
            float v = 0f;
            foreach (BindingSource b in bindings)
            {
                v = Mathf.Max(v, previousFrame ? b.GetPreviousValue() : b.GetValue(null));
            }
            return v;
        }
    }

    public class PlayerOneAxisAction
    {
        readonly PlayerAction negative, positive;

        internal PlayerOneAxisAction(PlayerAction negativeAction, PlayerAction positiveAction)
        {
            negative = negativeAction;
            positive = positiveAction;
        }

        public float Value { get { return positive.Value - negative.Value; } }
    }

    /// <summary>
    /// X from the left/right actions and Y from the down/up actions, through a circular dead zone:
    /// below LowerDeadZone reads zero, from UpperDeadZone up reads as a unit vector, scaled between.
    /// </summary>
    public class PlayerTwoAxisAction
    {
        readonly PlayerAction left, right, down, up;

        public float LowerDeadZone = 0f;
        public float UpperDeadZone = 1f;

        internal PlayerTwoAxisAction(PlayerAction left, PlayerAction right, PlayerAction down, PlayerAction up)
        {
            this.left = left;
            this.right = right;
            this.down = down;
            this.up = up;
        }

        public Vector2 Value { get { return ValueAt(false); } }
        /// <summary>True on the frame the value becomes non-zero.</summary>
        public bool WasPressed { get { return NonZero(ValueAt(false)) && !NonZero(ValueAt(true)); } }

        public static implicit operator Vector2(PlayerTwoAxisAction action) { return action.Value; }

        static bool NonZero(Vector2 v) { return v.x != 0f || v.y != 0f; }

        Vector2 ValueAt(bool previousFrame)
        {
            float x = right.ValueAt(previousFrame) - left.ValueAt(previousFrame);
            float y = up.ValueAt(previousFrame) - down.ValueAt(previousFrame);
            float magnitude = Mathf.Sqrt(x * x + y * y);
            if (magnitude == 0f || magnitude < LowerDeadZone) { return Vector2.zero; }
            Vector2 normalized = new Vector2(x / magnitude, y / magnitude);
            if (magnitude >= UpperDeadZone) { return normalized; }
            return normalized * ((magnitude - LowerDeadZone) / (UpperDeadZone - LowerDeadZone));
        }
    }
}
