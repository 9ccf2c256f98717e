/*
 * Factory the front uses to describe and create Tremol cash registers. Its constructor builds
 * DefaultDeviceSettings once from several parts. These are the driver name, every public static
 * DeviceSetting of TremolCashRegisterSettings, a row-width setting, a one-value protocol setting,
 * one payment type per PaymentMode member and four fixed tax items. Reading those static fields by
 * reflection runs TremolCashRegisterSettings' static initialization, so the defaults exist when
 * collected. Create then builds a TremolCashRegister for one device from the settings entered in
 * BackOffice.
 */
namespace Brarovo.Front.Api.TremolCashRegister
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using Brarovo.Front.Api.Data.Device.Results;
    using Brarovo.Front.Api.Data.Device.Settings;
    using Brarovo.Front.Api.Devices;
    using TremolCashRegister;
    using Brarovo.Front.Api.MelveLio.TremolCashRegisterTypes;
    using Brarovo.Front.Api.MelveLio.Resourses;

    /// <summary>
    /// Фабрика ККМ на основе драйвера <see cref="TremolCashRegister" />
    /// </summary>
    internal sealed class TremolCashRegisterFactory : ICashRegisterFactory
    {
        #region Construction

        /// <summary>
        /// Конструктор.
        /// </summary>
        public TremolCashRegisterFactory()
        {
            // Описание настроек драйвера.
            this.DefaultDeviceSettings = InitDefaultDeviceSettings();
        }

        #endregion

        #region ICashRegisterFactory, IDeviceFactory Members

        /// <summary>
        /// Код драйвера ККМ, отображается в списке оборудования в BackOffice
        /// </summary>
        public string FactoryCode => _cashRegisterName;

        /// <summary>
        /// Описание драйвера ККМ, отображается в списке оборудования в BackOffice
        /// </summary>
        public string Description => _cashRegisterName;

        /// <summary>
        /// Описание настроек драйвера.
        /// </summary>
        public DeviceSettings DefaultDeviceSettings { get; }

        /// <summary>
        /// The same text serves as FactoryCode, Description and the default FriendlyName.
        /// </summary>
        private const string _cashRegisterName = "Tremol Cash Register Driver";

        /// <summary>
        /// Метод создания нового объекта <see cref="TremolCashRegister" />, который будет отвечать за работу c ККМ.<br />
        /// <see cref="deviceId" /> — идентификатор устройства.<br />
        /// <see cref="settings" /> — настройки устройства, введённые пользователем в BackOffice.
        /// </summary>
        public ICashRegister Create(Guid deviceId, CashRegisterSettings settings)
        {
            // Only settings is checked; deviceId is passed through as given.
            if (settings == null)
            {
                throw new ArgumentNullException(nameof(settings));
            }

            return new TremolCashRegister.TremolCashRegister(deviceId, settings);
        }

        #endregion

        #region private methods
        /// <summary>
        /// Настройка параметров драйвера.
        /// </summary>
        private CashRegisterSettings InitDefaultDeviceSettings()
        {
            // Font0Width defaults to 42 symbols per row and accepts values from 10 to 100.
            const int maxRow = 42;
            const int minRow = 10;
            const int max = 100;

            // Settings are collected from every public static field of TremolCashRegisterSettings.
            // Each such field must be a DeviceSetting, or the cast throws.
            var deviceSettings = new CashRegisterSettings
            {
                FactoryCode = FactoryCode,
                Description = Description,
                FriendlyName = FactoryCode,

                // Все настройки устройства.
                Settings = new List<DeviceSetting>(
                    typeof(TremolCashRegisterSettings)
                        .GetFields(BindingFlags.Public | BindingFlags.Static)
                        .Select(info => (DeviceSetting)info.GetValue(null))
                ),

                Font0Width = new DeviceNumberSetting
                {
                    Name = "Font0Width",
                    Value =
                        maxRow,
                    Label = Resource.SymbolsPerRowString,
                    MaxValue = max,
                    MinValue = minRow,
                    SettingKind = DeviceNumberSettingKind.Integer
                },

                OfdProtocolVersion = new DeviceCustomEnumSetting
                {
                    Name = "OfdProtocolVersion",
                    Label = Resource.OfdString,
                    Values = new List<DeviceCustomEnumSettingValue>
                    {
                        new DeviceCustomEnumSettingValue
                        {
                            Name = "",
                            IsDefault = true,
                            Label = Resource.OfdString
                        }
                    },
                },
            };
            // Assigned after the initializer; neither list reads anything from the settings built
            // above.
            deviceSettings.FiscalRegisterPaymentTypes = this.GetPaymentTypes();
            deviceSettings.FiscalRegisterTaxItems = this.GetTaxes();
            return deviceSettings;
        }

        private List<FiscalRegisterPaymentType> GetPaymentTypes()
        {
            var paymentTypes = new List<FiscalRegisterPaymentType>();

            // Each name is parsed back into its member. Id holds the numeric value as text and
            // Name the member name, so a member X with value 2 gives Id "2" and Name "X".
            foreach (var item in Enum.GetNames(typeof(PaymentMode)))
            {
                Enum.TryParse(item, out PaymentMode PayMode);
                paymentTypes.Add(new FiscalRegisterPaymentType
                {
                    Id = ((int)PayMode).ToString(),
                    Name = PayMode.ToString()
                });
            }

            return paymentTypes;
        }

        private List<FiscalRegisterTaxItem> GetTaxes()
        {
            // Four tax items in a fixed order; nothing here reads them from the device.
            return new List<FiscalRegisterTaxItem>
            {
                    new FiscalRegisterTaxItem("A", true, false, 0m, "А"),           //0
                    new FiscalRegisterTaxItem("Б", true, false, 20m, "Б"),          //1
                    new FiscalRegisterTaxItem("В", true, false, 20m, "В"),          //2
                    new FiscalRegisterTaxItem("Г", true, false, 9m, "Г")            //3
            };
        }

        #endregion           
    }
}
