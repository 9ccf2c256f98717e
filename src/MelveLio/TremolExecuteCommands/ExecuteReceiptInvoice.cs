/*
 * Opens an invoice by sending OpenInvoiceWithFreeCustomerData with the operator credentials, the
 * print type and free-text customer details. Every argument goes into the name-value array
 * unchanged, so the caller must supply the VAT number, UIC, UIC type and unique receipt number in
 * the form the device expects.
 */
using Brarovo.Front.Api.MelveLio.TremolCashRegisterTypes;

namespace Brarovo.Front.Api.MelveLio.TremolExecuteCommands
{
    internal sealed class ExecuteReceiptInvoice
    {
        internal static void OpenInvoiceWithFreeCustomerData(FPcore fPcore, decimal operNum, string operPass, OptionInvoicePrintType optionInvoicePrint, string recipient,
            string buyer, string vatNumber, string UIC, string address, OptionUICType optionUICType, string uniqueReceiptNumber)
        {
            // Recipient, buyer and address are sent as given, with no length or null checks here.
            fPcore.Do("OpenInvoiceWithFreeCustomerData", 
                new object[]
                {
                    "OperNum", operNum,
                    "OperPass", operPass,
                    "OptionInvoicePrintType", optionInvoicePrint,
                    "Recipient", recipient,
                    "Buyer", buyer,
                    "VATNumber", vatNumber,
                    "UIC", UIC,
                    "Address", address,
                    "OptionUICType", optionUICType,
                    "UniqueReceiptNumber", uniqueReceiptNumber
                }
            );
        }
    }
}
