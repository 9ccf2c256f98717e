/*
 * Makes deep copies of a settings list, one new object per setting of the same type, so a test can
 * change values without touching the objects the plug-in holds. It also picks a value of a list
 * setting by marking that option as the default.
 */
using System.Collections.Generic;
using System.Linq;
using Brarovo.Front.Api.Data.Device.Settings;

namespace Tests
{
    /// <summary>Device settings as the Front hands them back once a user has saved them: its own copies.</summary>
    internal static class SavedSettings
    {
        /// <summary>
        /// A setting that is neither a string nor a number is taken as a custom enum, and a setting
        /// of any other type fails that cast.
        /// </summary>
        public static List<DeviceSetting> Copy(List<DeviceSetting> settings) => settings.Select(s =>
            s is DeviceStringSetting text ? new DeviceStringSetting { Name = text.Name, Label = text.Label, Value = text.Value, MaxLength = text.MaxLength }
            : s is DeviceNumberSetting number ? new DeviceNumberSetting { Name = number.Name, Label = number.Label, Value = number.Value, MinValue = number.MinValue, MaxValue = number.MaxValue }
            : (DeviceSetting)new DeviceCustomEnumSetting
            {
                Name = s.Name, Label = s.Label, IsList = ((DeviceCustomEnumSetting)s).IsList,
                Values = ((DeviceCustomEnumSetting)s).Values.Select(v => new DeviceCustomEnumSettingValue(v.Name, v.Label) { IsDefault = v.IsDefault }).ToList()
            }).ToList();

        /// <summary>The user chooses one value of a list setting.</summary>
        public static void Choose(CashRegisterSettings settings, string name, string value)
        {
            // Single throws unless exactly one setting has this name. Every option is rewritten,
            // so only the matching one stays default, and a value that matches no option leaves
            // none default.
            foreach (var option in ((DeviceCustomEnumSetting)settings.Settings.Single(s => s.Name == name)).Values)
            {
                option.IsDefault = option.Name == value;
            }
        }
    }
}
