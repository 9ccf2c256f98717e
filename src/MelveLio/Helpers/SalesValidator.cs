/*
 * Yes/no checks on cheque data: whether the drawer's cash covers the cash payments, whether a
 * customer has a name and a code, and whether a sale's sum and price are usable.
 */
using System.Linq;
using Brarovo.Front.Api.Data.Device.Tasks;

namespace Brarovo.Front.Api.MelveLio.Helpers
{
    internal static class SalesValidator
    {
        /// <summary>The cash in the drawer covers the cash to give back.</summary>
        internal static bool IsEnoughCash(ChequeTask chequeTask)
        {
            // Reads the drawer's cash from the device on every call. The first output is
            // discarded.
            TremolCashRegister.TremolCashRegister.TremolCashRegister.GetCashAndTotalIncomeSums(out _, out decimal cashSum, true);
            // All cash payments are added together, and an empty list sums to 0. For example, 50
            // in the drawer against payments of 30 and 25 (55 in total) gives false.
            return cashSum >= chequeTask.CashPayments.Sum(p => p.Sum);
        }

        internal static bool ValidateCustomer(Data.Device.Tasks.CustomerDetailsInfo customer) =>
            customer != null && !string.IsNullOrWhiteSpace(customer.Name) && !string.IsNullOrWhiteSpace(customer.Code);

        /// <summary>
        /// A sum of zero passes.
        /// </summary>
        internal static bool ValidateSaleSum(ChequeSale sale) => sale.Sum.HasValue && sale.Sum.Value >= 0;

        /// <summary>
        /// The price must be above zero, but the amount only needs a value, so zero or a negative
        /// amount passes.
        /// </summary>
        internal static bool ValidateSalePrice(ChequeSale sale) => sale.Price.HasValue && sale.Price.Value > 0 && sale.Amount.HasValue;
    }
}
