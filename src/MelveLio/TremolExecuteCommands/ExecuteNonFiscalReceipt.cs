/*
 * Wraps the device commands that open a non-fiscal receipt with an operator number and password,
 * print text lines on it, and close it. Each method sends one command through fPcore.Do and keeps
 * no state, so the caller must keep the open, print, close order.
 */
using Brarovo.Front.Api.MelveLio.TremolCashRegisterTypes;

namespace Brarovo.Front.Api.MelveLio.TremolExecuteCommands
{
    internal sealed class ExecuteNonFiscalReceipt
    {
        internal static void OpenNonFiscalReceipt(FPcore fPcore, decimal operNum, string operPass, OptionFiscalRcpPrintType option)
        {
            fPcore.Do("OpenNonFiscalReceipt",
                new object[]
                {
                    "OperNum", operNum,
                    "OperPass", operPass,
                    "OptionNonFiscalPrintType", option,
                });
        }

        internal static void PrintText(FPcore fPcore, string text)
        {
            fPcore.Do("PrintText",
                new object[]
                {
                    "Text", text,
                }
            );
        }

        internal static void CloseNonFiscalReceipt(FPcore fPcore)
        {
            fPcore.Do("CloseNonFiscalReceipt");
        }
    }
}
