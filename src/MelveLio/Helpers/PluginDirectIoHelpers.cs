/*
 * Sends each direct I/O request to the fiscal device through the FPcore it is given. Depending on
 * the request, it reprints the last receipt, prints diagnostics, prints one of three reports
 * chosen by command, or reads an operator's daily takings and prints them on a non-fiscal receipt
 * through PluginTextHelpers. The class keeps no state between calls.
 */
using System.Linq;
using Brarovo.Front.Api.MelveLio.Models;
using Brarovo.Front.Api.MelveLio.TremolCashRegisterTypes;
using Brarovo.Front.Api.MelveLio.TremolExecuteCommands;
using Brarovo.Front.Api.MelveLio.Windows.Models;

namespace Brarovo.Front.Api.MelveLio.Helpers
{
    /// <summary>
    /// DirectIo's commands, each sent as the device commands that do it.
    /// </summary>
    internal static class PluginDirectIoHelpers
    {
        internal static void PrintDuplicateReceipt(FPcore fP) => ExecuteReceipt.PrintLastReceiptDuplicate(fP);

        internal static void PrintDiagnosticInformation(FPcore fP) => ExecuteCommands.PrintDiagnostics(fP);

        internal static void PrintReport(FPcore fP, ReportParameters parameters, DirectIoCommands command = DirectIoCommands.PrintDetailedReportByDate)
        {
            // Only two commands are matched, so any other value, including the default, prints the
            // detailed fiscal memory report by date. The date reports read StartDate and EndDate,
            // the journal report reads StartRcpNum and EndRcpNum, and the rest of the parameters
            // are left unused.
            switch (command)
            {
                case DirectIoCommands.PrintBriefFMPaymentsReportByDate:
                    ExecuteCommands.PrintBriefFMPaymentsReportByDate(fP, parameters.StartDate, parameters.EndDate);
                    break;
                case DirectIoCommands.PrintOrStoreEJByRcpNum:
                    ExecuteCommands.PrintOrStoreEJByRcpNum(fP, parameters.StartRcpNum, parameters.EndRcpNum);
                    break;
                default:
                    ExecuteCommands.PrintDetailedFMReportByDate(fP, parameters.StartDate, parameters.EndDate);
                    break;
            }
        }

        /// <summary>The operator's takings of the day by payment type, printed on a non-fiscal receipt.</summary>
        internal static void DailyReceivedSalesAmountsByOperatorRes(FPcore fP, int operNum, string operPass)
        {
            // The amounts are read first. Every public property of the result type then becomes
            // one line, "Name: value", in the order reflection gives. Each property value is
            // unboxed to decimal, so a property of any other type makes the cast throw.
            ExecuteCommands.ReadDailyReceivedSalesAmountsByOperator(fP, operNum, out ReadDailyReceivedSalesAmountsByOperator amounts);
            PluginTextHelpers.PrintNonFiscalList(fP, operNum, operPass, typeof(ReadDailyReceivedSalesAmountsByOperator).GetProperties()
                .Select(p => $"{p.Name}: {SalesHelper.DecimalToFormattedStrings((decimal)p.GetValue(amounts), "F2")}").ToList());
        }
    }
}
