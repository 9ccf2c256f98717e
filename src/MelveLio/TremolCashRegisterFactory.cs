/*
 * Factory for the Tremol driver under a fixed code name. It builds the default settings once at
 * construction and, for each device, creates that device's database before returning a new
 * TremolCashRegister. Connecting is left to the driver's Start.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;
using Brarovo.Front.Api.Data.Device;
using Brarovo.Front.Api.Data.Device.Results;
using Brarovo.Front.Api.Data.Device.Settings;
using Brarovo.Front.Api.Data.Device.Tasks;
using Brarovo.Front.Api.Data.Security;
using Brarovo.Front.Api.Devices;
using Brarovo.Front.Api.Exceptions;
using Brarovo.Front.Api.UI;
using Brarovo.Front.Api.MelveLio.Resources;
using Brarovo.Front.Api.MelveLio.Sql;

namespace Brarovo.Front.Api.MelveLio
{
    internal sealed class TremolCashRegisterFactory : ICashRegisterFactory
    {
        #region ICashRegisterFactory Properties

        /// <summary>
        /// Имя драйвера
        /// </summary>
        private const string CashRegisterName = "Tremol CashRegister";
        public string CodeName => CashRegisterName;

        /// <summary>
        /// Настройки по умолчанию (XML)
        /// </summary>
        public DeviceSettings DefaultDeviceSettings { get; }

        /// <summary>
        /// Метод инициализации настроек по умолчанию
        /// </summary>
        /// <returns>Возвращает конфигурацию по умолчанию для модуля Tremol</returns>
        private CashRegisterSettings InitDefaultDeviceSettings()
        {
            // Symbols-per-row setting is limited to 10–100, with a default of 42.
            const int MaxFont0Width = 100;
            const int MinFont0Width = 10;
            const int DefFont0Width = 42;
            // Collects every public static field of TremolCashRegisterSettings by reflection, cast
            // to DeviceSetting, so adding such a field adds a default setting. A public static
            // field of any other type would throw here when the factory is constructed.
            return new CashRegisterSettings
            {
                Code = CodeName,
                Settings = new List<DeviceSetting>(typeof(TremolCashRegisterSettings).GetFields(BindingFlags.Static | BindingFlags.Public).Select(info => (DeviceSetting)info.GetValue(null))),
                Font0Width = new DeviceNumberSetting
                {
                    Name = nameof(CashRegisterSettings.Font0Width),
                    Value = DefFont0Width,
                    Label = Language.InitDefaultDeviceSettings_SymbolsInRow,
                    MaxValue = MaxFont0Width,
                    MinValue = MinFont0Width,
                    SettingKind = DeviceNumberSettingKind.Integer
                },
                FiscalRegisterTaxItems = VatRates.FiscalRegisterTaxItems
            };
        }

        public ICashRegister Create(Guid deviceId, CashRegisterSettings settings)
        {
            // Null settings are rejected before any database is created for the device.
            if (settings == null)
            {
                throw new ArgumentNullException(nameof(settings));
            }

            // The device database is created before the driver object, keyed by the device id; the
            // driver does not connect until Start is called.
            TremolContext.CreateDB(deviceId);
            return new TremolCashRegister(deviceId, settings);
        }
        #endregion
        /// <summary>
        /// Конструктор
        /// </summary>
        public TremolCashRegisterFactory()
        {
            // Default settings
            DefaultDeviceSettings = InitDefaultDeviceSettings();
        }
    }
}
