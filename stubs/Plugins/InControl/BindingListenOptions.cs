// Plug-in replacement: small working stand-in for InControl's BindingListenOptions.
using System;

namespace InControl
{
    public class BindingListenOptions
    {
        /// <summary>When false, a key already bound to another action of the set is rejected.</summary>
        public bool AllowDuplicateBindingsPerSet = false;
        /// <summary>When true, a key the action already has is rejected; else listening just ends.</summary>
        public bool RejectRedundantBindings = false;
        /// <summary>0 for no limit; an action that has this many bindings takes no new one.</summary>
        public uint MaxAllowedBindings = 0;
        /// <summary>Called with each key found; false drops it (listening goes on unless stopped).</summary>
        public Func<PlayerAction, BindingSource, bool> OnBindingFound;
        public Action<PlayerAction, BindingSource> OnBindingAdded;
        /// <summary>Called for a rejected key; listening goes on unless stopped.</summary>
        public Action<PlayerAction, BindingSource, BindingSourceRejectionType> OnBindingRejected;
    }
}
