/*
 * Builds the list of choosable baud rates for device settings from the BaudRate enum, with one
 * entry per enum value.
 */
using System;
using System.Collections.Generic;
using Brarovo.Front.Api.Data.Device.Settings;
using Brarovo.Front.Api.TremolCashRegister.TremolCashRegister;

namespace Brarovo.Front.Api.TremolCashRegister.Helpers
{
    internal class PluginDefaultHelpers
    {
	    internal static List<DeviceCustomEnumSettingValue> GetBaudrates()
	    {
		    var listSpeed = new List<DeviceCustomEnumSettingValue>();
		    // Iterating the values as int requires BaudRate's values to fit in int. Name holds the
		    // number as text, while Label drops the first three characters of the member name,
		    // which throws if a name is shorter than three characters.
		    foreach (int port in Enum.GetValues(typeof(BaudRate)))
		    {
			    var name = Enum.GetName(typeof(BaudRate), port);
			    listSpeed.Add(new DeviceCustomEnumSettingValue
			    {
				    Label = name.Substring(3),
				    Name = port.ToString()
			    });
		    }

		    return listSpeed;
	    }
    }
}
