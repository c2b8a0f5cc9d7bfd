// Plug-in replacement: small working stand-in for InControl's PlayerActionSet (actions, listening, Save/Load).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;

namespace InControl
{
    /// <summary>
    /// Save() text: one line per action, in creation order, "Name=Binding,Binding", where a
    /// binding is its Key names joined by '+', e.g. "Undo=U,LeftControl+Z". Load reads it back.
    /// </summary>
    public abstract class PlayerActionSet
    {
        readonly List<PlayerAction> actions = new List<PlayerAction>();
        readonly BindingSourceListener listener = new KeyBindingSourceListener();

        protected PlayerActionSet()
        {
            Actions = actions.AsReadOnly();
        }

        public ReadOnlyCollection<PlayerAction> Actions { get; }
        public BindingListenOptions ListenOptions { get; set; } = new BindingListenOptions();
        internal PlayerAction ListeningAction { get; private set; }

        public PlayerAction CreatePlayerAction(string name)
        {
            var action = new PlayerAction(name, this);
            actions.Add(action);
            return action;
        }

        public PlayerOneAxisAction CreateOneAxisPlayerAction(PlayerAction negativeAction, PlayerAction positiveAction)
        {
            return new PlayerOneAxisAction(negativeAction, positiveAction);
        }

        public PlayerTwoAxisAction CreateTwoAxisPlayerAction(PlayerAction negativeXAction, PlayerAction positiveXAction,
            PlayerAction negativeYAction, PlayerAction positiveYAction)
        {
            return new PlayerTwoAxisAction(negativeXAction, positiveXAction, negativeYAction, positiveYAction);
        }

        public string Save()
        {
            var sb = new StringBuilder();
            foreach (PlayerAction a in actions)
            {
                sb.Append(a.Name).Append('=').Append(string.Join(",", a.Bindings.Select(b => b.Name))).Append('\n');
            }
            return sb.ToString();
        }

        /// <summary>
        /// Replaces the bindings of every action named in the text. The whole text is checked
        /// first: a bad line (no '=', unknown action or key) throws and nothing changes.
        /// </summary>
        public void Load(string data)
        {
            var parsed = new List<KeyValuePair<PlayerAction, List<BindingSource>>>();
            foreach (string raw in data.Split('\n'))
            {
                string line = raw.TrimEnd('\r');
                if (line.Trim().Length == 0) { continue; }
                int eq = line.IndexOf('=');
                if (eq < 0) { throw new FormatException("Bad binding line: " + line); }
                string name = line.Substring(0, eq);
                PlayerAction action = actions.Find(a => a.Name == name);
                if (action == null) { throw new FormatException("Unknown action: " + name); }
                var list = new List<BindingSource>();
                foreach (string b in line.Substring(eq + 1).Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
                {
                    list.Add(new KeyBindingSource(b.Split('+').Select(ParseKey).ToArray()));
                }
                parsed.Add(new KeyValuePair<PlayerAction, List<BindingSource>>(action, list));
            }
            foreach (var p in parsed)
            {
                p.Key.ClearBindings();
                p.Value.ForEach(p.Key.AddBinding);
            }
        }

        static Key ParseKey(string name)
        {
            if (!Enum.TryParse(name.Trim(), out Key k) || k == Key.None || !Enum.IsDefined(typeof(Key), k))
            {
                throw new FormatException("Unknown key: " + name);
            }
            return k;
        }

        internal void StartListening(PlayerAction action)
        {
            ListeningAction = action;
            listener.Reset();
        }

        /// <summary>
        /// Runs on every read of an action: while an action listens, a newly pressed key goes
        /// through ListenOptions and is added, rejected or refused (each key press once).
        /// </summary>
        internal void Update()
        {
            PlayerAction action = ListeningAction;
            BindingSource binding = action == null ? null : listener.Listen(ListenOptions, null);
            if (binding == null) { return; }

            BindingListenOptions o = ListenOptions;
            if (o.OnBindingFound != null && !o.OnBindingFound(action, binding)) { return; }
            if (action.FindBinding(binding) != null)
            {
                if (o.RejectRedundantBindings)
                {
                    o.OnBindingRejected?.Invoke(action, binding, BindingSourceRejectionType.DuplicateBindingOnAction);
                    return;
                }
                action.StopListeningForBinding();
                o.OnBindingAdded?.Invoke(action, binding);
                return;
            }
            if (!o.AllowDuplicateBindingsPerSet && actions.Exists(a => a.FindBinding(binding) != null))
            {
                o.OnBindingRejected?.Invoke(action, binding, BindingSourceRejectionType.DuplicateBindingOnActionSet);
                return;
            }
            action.StopListeningForBinding();
            // An action that already has the most bindings allowed refuses the new one.
            if (o.MaxAllowedBindings > 0 && action.Bindings.Count >= o.MaxAllowedBindings) { return; }
            action.AddBinding(binding);
            o.OnBindingAdded?.Invoke(action, binding);
        }
    }
}
