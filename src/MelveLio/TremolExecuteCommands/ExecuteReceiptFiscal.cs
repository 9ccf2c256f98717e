/*
 * Opens a fiscal receipt by sending OpenReceipt through fPcore.Do, with the operator number and
 * password, the receipt format and the print type. It keeps no state, and sales, payments and
 * closing are separate commands in ExecuteReceipt.
 */
using Brarovo.Front.Api.MelveLio.TremolCashRegisterTypes;

namespace Brarovo.Front.Api.MelveLio.TremolExecuteCommands
{
    internal sealed class ExecuteReceiptFiscal
    {
        internal static void Open(FPcore fPcore, decimal operNum, string operPass, OptionReceiptFormat optionReceiptFormat, OptionFiscalRcpPrintType optionFiscalRcpPrintType)
        {
            fPcore.Do("OpenReceipt",
                new object[]
                {
                    "OperNum", operNum,
                    "OperPass", operPass,
                    "OptionReceiptFormat", optionReceiptFormat,
                    "OptionFiscalRcpPrintType", optionFiscalRcpPrintType,
                }
            );
        }
    }
}
