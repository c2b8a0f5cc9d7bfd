/*
 * Reset, plus Listen, which takes options and a device and returns a BindingSource.
 */
using UnityEngine;

namespace InControl {
    public interface BindingSourceListener

	{
		void Reset();
		BindingSource Listen( BindingListenOptions listenOptions, InputDevice device );
	}
}
