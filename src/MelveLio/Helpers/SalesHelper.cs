using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Brarovo.Front.Api.Data.Device.Tasks;
using Brarovo.Front.Api.MelveLio.Models;
using Brarovo.Front.Api.MelveLio.TremolCashRegisterTypes;
using Brarovo.Front.Api.MelveLio.TremolExecuteCommands;

namespace Brarovo.Front.Api.MelveLio.Helpers
{
    /// <summary>
    /// What a cheque task asks of the device: its kind, its lines' tax groups, names and discounts,
    /// and what is stored of it for a refund.
    /// </summary>
    internal static class SalesHelper
    {
        internal static string DecimalToFormattedStrings(decimal value, string format) => value.ToString(format, CultureInfo.InvariantCulture);

        internal static void EmptyFields(ref string fiscalReceiptCount, ref string unp)
        {
            fiscalReceiptCount = string.Empty;
            unp = string.Empty;
        }

        internal static bool IsRefund(ChequeTask chequeTask) => chequeTask.IsRefund;

        internal static bool IsInvoice(ChequeTask chequeTask) => chequeTask.CustomerDetailsInfo != null;

        internal static bool IsPayOnlyCash(ChequeTask chequeTask) => chequeTask.CardPayments.Count == 0 && chequeTask.CashPayments.Count > 0;

        /// <summary>
        /// The first tax group (А, Б, В, Г, Д as the device's rates A, E, J, K, M are programmed)
        /// whose rate on the device is the product's tax percent, or defaultGroup when none is.
        /// </summary>
        internal static OptionVATClass GetTaxGroup(ChequeTask chequeTask, string defaultGroup, ChequeSale sale)
        {
            var taxPercent = sale.ProductId.HasValue ? PluginContext.Operations.TryGetProductById(sale.ProductId.Value)?.TaxPercent : null;
            ExecuteVAT.ReadVATrates(TremolCashRegister.TremolCashRegister.TremolCashRegister.fP, out VATratesRes rates);
            var groupRates = rates == null ? new decimal[0] : new[] { rates.VATrateA, rates.VATrateE, rates.VATrateJ, rates.VATrateK, rates.VATrateM };
            var index = Array.FindIndex(groupRates, rate => rate == taxPercent);
            return (OptionVATClass)(index < 0 ? defaultGroup[0] : "АБВГД"[index]);
        }

        /// <summary>
        /// Splits a name at maxLength: the first part goes on the item line, the rest is printed after it.
        /// </summary>
        internal static void PartName(string name, out string firstPartName, out string secondPartName, int maxLength)
        {
            firstPartName = name.Length > maxLength ? name.Substring(0, maxLength) : name;
            secondPartName = name.Length > maxLength ? name.Substring(maxLength) : string.Empty;
        }

        /// <summary>
        /// A line's discount as a sum added to it (negative for a discount, positive for an
        /// increase); no percent.
        /// </summary>
        internal static void GetDiscounts(ChequeSale sale, out double discountSum, out double discountPercent)
        {
            discountSum = (double)((sale.IncreaseSum ?? 0m) - (sale.DiscountSum ?? 0m));
            discountPercent = 0;
        }

        internal static List<string> GetPrepaymentsName(ChequeTask chequeTask) =>
            new List<string> { "Prepayment " + DecimalToFormattedStrings(chequeTask.PrepaymentSum, "F2") };

        /// <summary>
        /// The sale's unique number (UNP): the device's serial number, the operator and the number
        /// of the receipt about to be opened, e.g. "ZK000001-0001-0000042".
        /// </summary>
        internal static string GetUIC(FPcore fP, int lastReceiptNumber, string operPass)
        {
            DeviceInfo serial = ExecuteCommands.ReadSerialAndFiscalNums(fP);
            return $"{serial.SerialNumber}-0001-{lastReceiptNumber + 1:0000000}";
        }

        internal static string GetCustomerAddress(Data.Device.Tasks.CustomerDetailsInfo customer) =>
            string.Join(", ", new[] { customer?.Address, customer?.City }.Where(s => !string.IsNullOrWhiteSpace(s)));

        internal static void SaveOrderEntity(ChequeTask chequeTask, Storage.Storage storage, string fiscalReceiptCount, string unp)
        {
            // A receipt count that is not numeric is stored as 0.
            decimal.TryParse(fiscalReceiptCount, NumberStyles.Number, CultureInfo.InvariantCulture, out decimal orderNumber);
            storage.Save(chequeTask.OrderId, new Storage.OrderEntity
            {
                OrderNumber = orderNumber,
                OpenTime = DateTime.Now,
                UNP = unp
            });
        }
    }
}
