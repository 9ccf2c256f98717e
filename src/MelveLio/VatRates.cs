/*
 * Maps VAT class letters to rates and to the device's VAT class values, and projects that table
 * into fiscal tax items and into choices for a settings enum. VatList holds five classes, A to E,
 * with rates 16, 8, 0, 0 and 0 percent. Both projections iterate VatList in that order.
 */
using System.Collections.Generic;
using Brarovo.Front.Api.Data.Device.Results;
using Brarovo.Front.Api.Data.Payments;

namespace Brarovo.Front.Api.MelveLio
{
	internal class VatRates
	{
		public string VatName { get; set; }
		public LansaNex.OptionVATClass VATClass { get; set; }
		public decimal VatValue { get; set; }

		public VatRates(string vName, decimal vValue, LansaNex.OptionVATClass optionVATClass)
		{
			VatName = vName;
			VATClass = optionVATClass;
			VatValue = vValue;
		}

		/// <summary>
		/// Builds a new list on every access, so changes made to a returned list are not kept.
		/// </summary>
		public static List<VatRates> VatList
		{
			get
			{
				return new List<VatRates>
				{
					new VatRates("A", 16.00m, LansaNex.OptionVATClass.VAT_Class_A),
					new VatRates("B", 8.00m, LansaNex.OptionVATClass.VAT_Class_B),
					new VatRates("C", 0.00m, LansaNex.OptionVATClass.VAT_Class_C),
					new VatRates("D", 0.00m, LansaNex.OptionVATClass.VAT_Class_D),
					new VatRates("E", 0.00m, LansaNex.OptionVATClass.VAT_Class_E)
				};
			}
		}

		public static List<FiscalRegisterTaxItem> FiscalRegisterTaxItems
		{
			get
			{
				var taxItemsList = new List<FiscalRegisterTaxItem>();

				foreach (var vatRate in VatList)
				{
					// The label uses the decimal's own scale, so class A gives "A (16.00%)".
					taxItemsList.Add(new FiscalRegisterTaxItem(vatRate.VatName, true, false, vatRate.VatValue, string.Format("{0} ({1}%)", vatRate.VatName, vatRate.VatValue)));
				}

				return taxItemsList;
			}
		}

		public static List<Data.Device.Settings.DeviceCustomEnumSettingValue> DeviceCustomEnumSettingValues()
		{
			var taxItemsList = new List<Data.Device.Settings.DeviceCustomEnumSettingValue>();

			foreach (var vatRate in VatList)
			{
				taxItemsList.Add(new Data.Device.Settings.DeviceCustomEnumSettingValue(vatRate.VatName, vatRate.VatName));
			}

			// The guard only matters for an empty list. Otherwise the first entry, "A", becomes
			// the default.
			if (taxItemsList.Count > 0)
			{
				taxItemsList[0].IsDefault = true;
			}

			return taxItemsList;
		}
	}
}
