/*
 * Defines the default description of each device setting (name, label, default value, length
 * limit) and reads the configured values back from a CashRegisterSettings instance. Each instance
 * property looks up the entry whose Name equals the same literal string used in the matching
 * Default field, so a renamed default must be renamed in both places. A missing setting reads as
 * null. A setting stored under a different setting type throws when it is cast.
 */
using Brarovo.Front.Api.Data.Device.Settings;
using System.Collections.Generic;
using System.Linq;
using LansaNex;

namespace Brarovo.Front.Api.MelveLio
{
	public class TremolCashRegisterSettings
	{
		private readonly CashRegisterSettings deviceSettings;

		/// <summary>
		/// The stored values are the strings "0", "1" and "2", and "0" (Full) is the default.
		/// </summary>
		public static readonly DeviceCustomEnumSetting DefaultDebugMode = new DeviceCustomEnumSetting
		{
			Name = "DebugMode",
			Label = "Debug Mode",
			Values = new List<DeviceCustomEnumSettingValue>
			{
				new DeviceCustomEnumSettingValue("0", "Full") { IsDefault = true },
				new DeviceCustomEnumSettingValue("1", "Plugin"),
				new DeviceCustomEnumSettingValue("2", "Off")
			}
		};

		/// <summary>
		/// The default already ends with "/". TremolWorker appends one to any address that lacks
		/// it.
		/// </summary>
		public static readonly DeviceStringSetting DefaultZFPLabServerAddr = new DeviceStringSetting
		{
			Name = "ZFPLabServerAddr",
			Label = "ZFPLabServer address",
			Value = "http://localhost:4444/",
			MaxLength = 100
		};

		public static readonly DeviceStringSetting DefaultCashRegisterIpAddr = new DeviceStringSetting
		{
			Name = "CashRegisterIpAddr",
			Label = "CashRegister IP address",
			Value = "",
			MaxLength = 100
		};
		/// <summary>
		/// The port is kept as text and is empty by default, so it has to be converted before it
		/// can be passed to Initialize's int parameter.
		/// </summary>
		public static readonly DeviceStringSetting DefaultCashRegisterPort = new DeviceStringSetting
		{
			Name = "CashRegisterPort",
			Label = "CashRegister port",
			Value = ""
		};
		public static readonly DeviceStringSetting DefaultCashRegisterPassword = new DeviceStringSetting
		{
			Name = "CashRegisterPassword",
			Label = "CashRegister password",
			Value = "",
			MaxLength = 100
		};
		/// <summary>
		/// IsList is set. The default is "0" (no print), and "-1" selects the receipt printer in
		/// debug.
		/// </summary>
		public static readonly DeviceCustomEnumSetting DefaultPrinterIiko = new DeviceCustomEnumSetting
		{
			Name = "PrinterIiko",
			Label = "Print document to",
			IsList = true,
			Values = new List<DeviceCustomEnumSettingValue>
			{
				new DeviceCustomEnumSettingValue("-1", "Receipt printer (debug)"),
				new DeviceCustomEnumSettingValue("0", "No print") { IsDefault = true },
				new DeviceCustomEnumSettingValue("1", "Receipt printer"),
				new DeviceCustomEnumSettingValue("2", "Bill printer"),
				new DeviceCustomEnumSettingValue("3", "Document printer")
			}
		};

		/// <summary>
		/// The values come from VatRates, which marks the first class, "A", as the default.
		/// </summary>
		public static readonly DeviceCustomEnumSetting DefaultDefaultVAT = new DeviceCustomEnumSetting
		{
			Name = "DefaultVAT",
			Label = "Default VAT",
			Values = VatRates.DeviceCustomEnumSettingValues()
		};

		/// <summary>
		/// The text is limited to 30 characters.
		/// </summary>
		public static readonly DeviceStringSetting DefaultTaxpayerName = new DeviceStringSetting
		{
			Name = "TaxpayerName",
			Label = "Taxpayer Name",
			Value = "Demo cafe",
			MaxLength = 30
		};

		/// <summary>
		/// The default text holds several parts separated by '|'.
		/// </summary>
		public static readonly DeviceStringSetting DefaultHeader1 = new DeviceStringSetting
		{
			Name = "Header1",
			Label = "Header",
			Value = "Sampletown|Example st.,1|000000",
			MaxLength = 255
		};
		public static readonly DeviceStringSetting DefaultFooter1 = new DeviceStringSetting
		{
			Name = "Footer1",
			Label = "Footer",
			Value = "Thanks you!|We will wait you again!",
			MaxLength = 255
		};

		public TremolCashRegisterSettings(CashRegisterSettings settings)
		{
			deviceSettings = settings;
		}

		/// <summary>
		/// FirstOrDefault returns the first entry with the name, so a duplicate name after it is
		/// ignored. No match gives null, and the direct cast throws InvalidCastException when the
		/// entry's type differs from T.
		/// </summary>
		private T GetSetting<T>(string name) where T : DeviceSetting => (T)deviceSettings.Settings.FirstOrDefault(setting => setting.Name == name);

		public DeviceCustomEnumSetting DebugMode => GetSetting<DeviceCustomEnumSetting>("DebugMode");

		public DeviceStringSetting ZFPLabServerAddr => GetSetting<DeviceStringSetting>("ZFPLabServerAddr");

		public DeviceStringSetting CashRegisterIpAddr => GetSetting<DeviceStringSetting>("CashRegisterIpAddr");
		public DeviceStringSetting CashRegisterPort => GetSetting<DeviceStringSetting>("CashRegisterPort");
		public DeviceStringSetting CashRegisterPassword => GetSetting<DeviceStringSetting>("CashRegisterPassword");
		public DeviceCustomEnumSetting PrinterIiko => GetSetting<DeviceCustomEnumSetting>("PrinterIiko");
		public DeviceCustomEnumSetting DefaultVAT => GetSetting<DeviceCustomEnumSetting>("DefaultVAT");
		public DeviceStringSetting TaxpayerName => GetSetting<DeviceStringSetting>("TaxpayerName");
		public DeviceStringSetting Header1 => GetSetting<DeviceStringSetting>("Header1");
		public DeviceStringSetting Footer1 => GetSetting<DeviceStringSetting>("Footer1");
	}
}
