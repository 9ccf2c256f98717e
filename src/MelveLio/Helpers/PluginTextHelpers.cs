/*
 * Turns text into receipt lines and prints them. FormatReceiptLines trims each line and cuts it
 * into pieces no wider than the receipt. PrintNonFiscalList opens a non-fiscal receipt, prints the
 * lines exactly as given, and then closes the receipt.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brarovo.Front.Api.MelveLio.TremolCashRegisterTypes;
using Brarovo.Front.Api.MelveLio.TremolExecuteCommands;

namespace Brarovo.Front.Api.MelveLio.Helpers
{
    internal static class PluginTextHelpers
    {
        /// <summary>
        /// The receipt width in characters. For example, a trimmed line of 100 characters becomes
        /// (100+41)/42 = 3 pieces of 42, 42 and 16 characters. An empty line still yields one empty
        /// piece because of Math.Max(1, ...).
        /// </summary>
        private const int LINE_LENGTH = 42;

        /// <summary>Lines trimmed and cut to the receipt's width, a longer one going on over the next lines.</summary>
        internal static List<string> FormatReceiptLines(List<string> lines) =>
            lines.Select(l => l.Trim())
                .SelectMany(l => Enumerable.Range(0, Math.Max(1, (l.Length + LINE_LENGTH - 1) / LINE_LENGTH))
                    .Select(i => l.Substring(i * LINE_LENGTH, Math.Min(LINE_LENGTH, l.Length - i * LINE_LENGTH))))
                .ToList();

        internal static void PrintNonFiscalList(FPcore fP, decimal operNum, string operPass, List<string> lines)
        {
            // The receipt must be opened before any text and closed after the last line. If a
            // PrintText call throws, the close call is not reached.
            ExecuteNonFiscalReceipt.OpenNonFiscalReceipt(fP, operNum, operPass, OptionFiscalRcpPrintType.Step_by_step_printing);
            lines.ForEach(line => ExecuteNonFiscalReceipt.PrintText(fP, line));
            ExecuteNonFiscalReceipt.CloseNonFiscalReceipt(fP);
        }
    }
}
