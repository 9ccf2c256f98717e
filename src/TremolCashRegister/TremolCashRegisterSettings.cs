/*
 * Settings for the Tremol driver in two roles. Its public static readonly fields are the default
 * DeviceSetting definitions that the factory gathers by reflection into DefaultDeviceSettings. An
 * instance wraps the CashRegisterSettings saved for one device, and each property finds its value
 * in that list by name. Because the lookup uses nameof, each property's name must equal the Name
 * of its static default.
 */
namespace Brarovo.Front.Api.TremolCashRegister
{
    using System.Collections.Generic;
    using System.Linq;
    using Data.Device.Results;
    using Data.Device.Settings;
    using Brarovo.Front.Api.MelveLio.Resourses;

    /// <summary>
    /// Обёртка с настройками устройства для получения значений настроек во фронтовом плагине.
    /// </summary>
    internal sealed class TremolCashRegisterSettings
    {
        #region private methods

        /// <summary>
        /// Assigns the instance field, so this instance reads the settings it was created with.
        /// </summary>
        public TremolCashRegisterSettings(CashRegisterSettings settings)
        {
            _deviceSettings = settings;
        }

        /// <summary>
        /// Passes the tax items straight through from the wrapped settings.
        /// </summary>
        public List<FiscalRegisterTaxItem> FiscalRegisterTaxItems => _deviceSettings.FiscalRegisterTaxItems;

        /// <summary>
        /// The settings this instance reads. Not being static, it is skipped by the factory's
        /// reflection over public static fields.
        /// </summary>
        internal CashRegisterSettings _deviceSettings;

        /// <summary>
        /// Connection type choice with COM preselected and TCP/IP as the alternative.
        /// </summary>
        public static readonly DeviceCustomEnumSetting DefaultDeviceConnectionChoiceSetting = new DeviceCustomEnumSetting
        {
            Name = "DeviceConnectionChoiceSetting",
            Label = Resource.ConnectionTypeString,
            IsList = false,
            Values = new List<DeviceCustomEnumSettingValue>
             {
                 new DeviceCustomEnumSettingValue
                 {
                     Name = "COM",
                     IsDefault = true,
                     Label ="COM"
                 },
                 new DeviceCustomEnumSettingValue
                 {
                     Label = "TCP/IP",
                     IsDefault = false,
                     Name ="TCP/IP"
                 }
             }
        };

        /// <summary>
        /// COM port number between 0 and 99; no default value is set here.
        /// </summary>
        public static readonly DeviceNumberSetting DefaultComPortSetting = new DeviceNumberSetting
        {
            Name = "ComPortSetting",
            Label = Resource.COMPortNumberString,
            MinValue = 0,
            MaxValue = 99,
            SettingKind = DeviceNumberSettingKind.Integer
        };

        /// <summary>
        /// Baud-rate choices come from PluginDefaultHelpers.GetBaudrates; IsList is true here,
        /// unlike the connection choice.
        /// </summary>
        public static readonly DeviceCustomEnumSetting DefaultListCOMBaudRate = new DeviceCustomEnumSetting
        {
            Name = "TremolCashRegisterCOMBaudRate",
            Label = Resource.BaudRateString,
            IsList = true,
            Values = Helpers.PluginDefaultHelpers.GetBaudrates()
        };
               

        /// <summary>
        /// The address is free text of at most 50 characters.
        /// </summary>
        public static readonly DeviceStringSetting DefaultTremolCashIPAddressSetting = new DeviceStringSetting
        {
            Name = "TremolCashIPAddress",
            Label = Resource.IPAddressString,
            Value = "",
            MaxLength = 50
        };

        /// <summary>
        /// The range 0 to 65535 covers every TCP port number.
        /// </summary>
        public static readonly DeviceNumberSetting DefaultTremolCashIPPortSetting = new DeviceNumberSetting
        {
            Name = "TremolCashIPPort",
            Label = Resource.IPPortString,
            MinValue = 0,
            MaxValue = 65535,
            SettingKind = DeviceNumberSettingKind.Integer
        };


        private T GetSetting<T>(string name) where T : DeviceSetting
        {
            // Returns null when no setting has the name, and throws InvalidCastException when the
            // match is a different DeviceSetting type.
            return (T)_deviceSettings.Settings.FirstOrDefault(setting => setting.Name == name);
        }


        public DeviceCustomEnumSetting DeviceConnectionChoiceSetting
        {
            get
            {
                // nameof yields "DeviceConnectionChoiceSetting", the Name of the static default,
                // so renaming either one alone makes this return null.
                return GetSetting<DeviceCustomEnumSetting>(nameof(DeviceConnectionChoiceSetting));
            }
        }

        public DeviceNumberSetting ComPortSetting
        {
            get
            {
                // Matches DefaultComPortSetting's Name "ComPortSetting".
                return GetSetting<DeviceNumberSetting>(nameof(ComPortSetting));
            }
        }

        public DeviceCustomEnumSetting TremolCashRegisterCOMBaudRate
        {
            get
            {
                // Matches DefaultListCOMBaudRate's Name, which differs from that field's own name.
                return GetSetting<DeviceCustomEnumSetting>(nameof(TremolCashRegisterCOMBaudRate));
            }
        }


        public DeviceStringSetting TremolCashIPAddress
        {
            get
            {
                // Matches DefaultTremolCashIPAddressSetting's Name "TremolCashIPAddress".
                return GetSetting<DeviceStringSetting>(nameof(TremolCashIPAddress));
            }
        }


        public DeviceNumberSetting TremolCashIPPort
        {
            get
            {
                // Matches DefaultTremolCashIPPortSetting's Name "TremolCashIPPort".
                return GetSetting<DeviceNumberSetting>(nameof(TremolCashIPPort));
            }
        }

        #endregion
    }
}
