/*
 * Wraps device commands that act on an open fiscal receipt or open a storno receipt, each as one
 * fPcore.Do call. Payment is the command the payment strategies send inside FiscalCommand. Opening
 * a storno sends a fixed format, VAT printing, print type and reason, and cuts the related
 * receipt's timestamp to midnight before formatting it. Cancelling swallows any exception, so a
 * failed cancel never reaches the caller.
 */
using System;
using Brarovo.Front.Api.MelveLio.TremolCashRegisterTypes;

namespace Brarovo.Front.Api.MelveLio.TremolExecuteCommands
{
    internal sealed class ExecuteReceipt
    {
        /// <summary>
        /// Fixed value sent as the storno print type.
        /// </summary>
        private const string STEP_BY_STEP_PRINTING = "@";
        /// <summary>
        /// Fixed value sent as the storno reason.
        /// </summary>
        private const string GoodsClaimOrGoodsReturn = "0";

        internal static decimal Subtotal(FPcore fPcore, OptionDisplay optionDisplay, out decimal outputSubtotal)
        {
            // Returns the decimal that CreateRes builds from the Subtotal response and also
            // assigns it to the out parameter; optionDisplay is passed through unchanged.
            return outputSubtotal = fPcore.CreateRes<decimal>(fPcore.Do("Subtotal",
                new object[]
                {
                    "OptionDisplay", optionDisplay
                }));
        }

        internal static void ReceiptCashPayCloseReceipt(FPcore fPcore)
        {
            fPcore.Do("CashPayCloseReceipt");
        }

        internal static void ReceiptClose(FPcore fPcore)
        {
            fPcore.Do("CloseReceipt");
        }

        internal static void PrintLastReceiptDuplicate(FPcore fPcore)
        {
            fPcore.Do("PrintLastReceiptDuplicate");
        }

        internal static void Payment(FPcore fPcore, OptionPaymentType optionPaymentType, OptionChange optionChange, decimal amount, OptionChangeType? optionChangeType)
        {
            // optionChangeType is nullable and is placed in the array even when it is null.
            fPcore.Do("Payment",
                new object[]
                {
                    "OptionPaymentType", optionPaymentType,
                    "OptionChange", optionChange,
                    "Amount", amount,
                    "OptionChangeType", optionChangeType,
                });
        }

        internal static void CancelReceipt(FPcore fPcore)
        {
            // Any exception from Do, of any type, is caught and dropped, so callers get no sign of
            // whether the cancel took effect.
            try
            {
                fPcore.Do("CancelReceipt");
            }
            catch
            {
                // ignored
            }
        }

        internal static void SellPLUSpecifiedVAT(FPcore fPcore, string namePLU, TremolCashRegisterTypes.OptionVATClass optionVATClass, decimal? price, decimal? quantity, decimal discAddP, decimal discAddV)
        {
            // Price and quantity are nullable and go into the array unchanged, nulls included,
            // while both discount/addition values are always sent.
            fPcore.Do("SellPLUwithSpecifiedVAT",
                new object[]
                {
                    "NamePLU", namePLU,
                    "OptionVATClass", optionVATClass,
                    "Price", price,
                    "Quantity", quantity,
                    "DiscAddP", discAddP,
                    "DiscAddV", discAddV,
                });
        }

        internal static void OpenStornoReceipt(FPcore fPcore, decimal OperNum, string OperPass, TremolCashRegisterTypes.OptionReceiptFormat optionReceipt,
            TremolCashRegisterTypes.OptionPrintVAT optionPrint, TremolCashRegisterTypes.OptionStornoRcpPrintType optionStorno, TremolCashRegisterTypes.OptionStornoReason optionStornoReason,
            decimal RelatedToRcpNum, DateTime RelatedToRcpDateTime, string FMNum, string RelatedToURN)
        {
            // Keeps only the year, month and day of the related receipt, so a 14:35 timestamp is
            // sent with the time 00:00:00.
            var dateTime = new DateTime(RelatedToRcpDateTime.Year, RelatedToRcpDateTime.Month, RelatedToRcpDateTime.Day, 0,0,0);
            var date = dateTime.ToString("dd-MM-yyyy HH:mm:ss");

            // Full format, VAT printing Yes and the two constants above are fixed here; every
            // other value comes from the caller.
            fPcore.Do("OpenStornoReceipt",
                new object[]
                {
                    "OperNum", OperNum,
                    "OperPass", OperPass,
                    "OptionReceiptFormat", OptionReceiptFormat.Full,
                    "OptionPrintVAT", OptionPrintVAT.Yes,
                    "OptionStornoRcpPrintType", STEP_BY_STEP_PRINTING,
                    "OptionStornoReason", GoodsClaimOrGoodsReturn,
                    "RelatedToRcpNum", RelatedToRcpNum,
                    "RelatedToRcpDateTime", date,
                    "FMNum", FMNum,
                    "RelatedToURN", RelatedToURN,
                });
        }
    }
}
