/*
 * Five binding source kinds, None being zero and so the default.
 */
using UnityEngine;

namespace InControl {
    public enum BindingSourceType
	{
		None,
		DeviceBindingSource,
		KeyBindingSource,
		MouseBindingSource,
		UnknownDeviceBindingSource
	}

}
