using System;
using System.Collections.Generic;
using System.Linq;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.MelveLio.Models;
using Brarovo.Front.Api.MelveLio.Resourses;
using Brarovo.Front.Api.MelveLio.TremolCashRegisterTypes;
using Brarovo.Front.Api.MelveLio.TremolExecuteCommands;
using Brarovo.Front.Api.MelveLio.Windows.Models;
using Brarovo.Front.Api.UI;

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
            ExecuteCommands.ReadDailyReceivedSalesAmountsByOperator(fP, operNum, out ReadDailyReceivedSalesAmountsByOperator amounts);
            PluginTextHelpers.PrintNonFiscalList(fP, operNum, operPass, typeof(ReadDailyReceivedSalesAmountsByOperator).GetProperties()
                .Select(p => $"{p.Name}: {SalesHelper.DecimalToFormattedStrings((decimal)p.GetValue(amounts), "F2")}").ToList());
        }
    }

    internal static class PluginTextHelpers
    {
        private const int LineLength = 42;

        /// <summary>Lines trimmed and cut to the receipt's width, a longer one going on over the next lines.</summary>
        internal static List<string> FormatReceiptLines(List<string> lines) =>
            lines.Select(l => l.Trim())
                .SelectMany(l => Enumerable.Range(0, Math.Max(1, (l.Length + LineLength - 1) / LineLength))
                    .Select(i => l.Substring(i * LineLength, Math.Min(LineLength, l.Length - i * LineLength))))
                .ToList();

        internal static void PrintNonFiscalList(FPcore fP, decimal operNum, string operPass, List<string> lines)
        {
            ExecuteNonFiscalReceipt.OpenNonFiscalReceipt(fP, operNum, operPass, OptionFiscalRcpPrintType.Step_by_step_printing);
            lines.ForEach(line => ExecuteNonFiscalReceipt.PrintText(fP, line));
            ExecuteNonFiscalReceipt.CloseNonFiscalReceipt(fP);
        }
    }

    internal static class BtnClosedOrderScreenHelpers
    {
        /// <summary>The button's icon: a printer, as path data.</summary>
        internal const string IconGeometry = "M6,2H18V8H6V2M4,9H20A2,2 0 0,1 22,11V17H18V21H6V17H2V11A2,2 0 0,1 4,9M8,14V19H16V14H8Z";

        /// <summary>
        /// Prints a copy of the closed order's receipt from the electronic journal, by the receipt
        /// number stored for it.
        /// </summary>
        internal static void BtnPrintReceipt(dynamic fP, IOrder order, IOperationService operationService, IViewManager viewManager)
        {
            var entity = new Storage.Storage().TryGetDataContext(order.Id);
            if (fP == null || entity == null)
            {
                operationService.AddWarningMessage(Resource.CommandNotExecutedString, Resource.TremolFiscalDriverPluginString);
                return;
            }
            try
            {
                ExecuteCommands.PrintOrStoreEJByRcpNum((FPcore)fP, (int)entity.OrderNumber, (int)entity.OrderNumber);
            }
            catch (SException e)
            {
                TremolCashRegister.Helpers.HandleException.Exception(e);
                operationService.AddWarningMessage(Resource.CommandNotExecutedString + " " + e.Message, Resource.TremolFiscalDriverPluginString);
            }
        }
    }
}
