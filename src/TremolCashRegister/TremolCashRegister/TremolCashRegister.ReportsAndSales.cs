/*
 * Prints X and Z daily reports and takes a cheque task through to the fiscal printer, routing it
 * to refund, invoice or ordinary fiscal cheque. Each public method calls CheckStarted first, sends
 * every device command through FiscalCommand on the shared fP handle, and returns
 * GetCashRegisterData. The private helpers each wrap one receipt step: registering items,
 * subtotal, payments and closing. ProceedSales also spreads a prepayment across item lines, so
 * that one line's discount does not spill onto another.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Brarovo.Front.Api.Data.Device;
using Brarovo.Front.Api.Data.Device.Results;
using Brarovo.Front.Api.Data.Device.Tasks;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Security;
using Brarovo.Front.Api.Devices;
using Brarovo.Front.Api.Exceptions;
using Brarovo.Front.Api.TremolCashRegister.Helpers;
using Brarovo.Front.Api.MelveLio;
using Brarovo.Front.Api.MelveLio.Helpers;
using Brarovo.Front.Api.MelveLio.Strategy.StrategyProcessPayments;
using Brarovo.Front.Api.MelveLio.TremolExecuteCommands;
using Brarovo.Front.Api.MelveLio.TremolCashRegisterTypes;
using Brarovo.Front.Api.Data.Payments;
using Newtonsoft.Json;
using Brarovo.Front.Api.MelveLio.Interface;
using Brarovo.Front.Api.UI;

namespace Brarovo.Front.Api.TremolCashRegister.TremolCashRegister
{
    internal sealed partial class TremolCashRegister : ICashRegister
    {
        #region Reports

        /// <summary>
        /// Печать X отчёта по команде с Brarovo
        /// </summary>
        /// <param name="task"></param>
        /// <param name="cashier"></param>
        /// <param name="viewManager"></param>
        /// <returns></returns>
        public CashRegisterResult DoXReport(XReportTask task, IUser cashier, IViewManager viewManager)
        {
            PluginHelpers.Debug(PluginContext.Log, $"{MethodBase.GetCurrentMethod().Name} :: started.");
            CheckStarted();
            // The X report prints the day's totals without zeroing, so the counters keep running
            // afterwards.
            FiscalCommand(() => ExecuteCommands.PrintDailyReport(fP, OptionZeroing.Without_zeroing));
            PluginContext.Log.InfoFormat("Device: '{0} ({1})'. X-Report printed.",
                DeviceName, _deviceId);
            // Result
            PluginHelpers.Debug(PluginContext.Log, $"{MethodBase.GetCurrentMethod().Name} :: finished.");
            return GetCashRegisterData();
        }

        /// <summary>
        /// Печать Z отчёта по команде с Brarovo
        /// </summary>
        /// <param name="cafeSession"></param>
        /// <param name="task"></param>
        /// <param name="cashier"></param>
        /// <param name="viewManager"></param>
        /// <returns></returns>
        public CashRegisterResult DoZReport(ICafeSession cafeSession, ZReportTask task, IUser cashier, IViewManager viewManager)
        {
            PluginHelpers.Debug(PluginContext.Log, $"{MethodBase.GetCurrentMethod().Name} :: started.");
            CheckStarted();
            // The Z report uses the same command with zeroing, which clears the daily totals on
            // the device.
            FiscalCommand(() => ExecuteCommands.PrintDailyReport(fP, OptionZeroing.Zeroing));
            PluginContext.Log.InfoFormat("Device: {0} ({1}). Z-Report printed.", DeviceName, _deviceId);
            // Result
            PluginHelpers.Debug(PluginContext.Log, $"{MethodBase.GetCurrentMethod().Name} :: finished.");
            return GetCashRegisterData();
        }
        #endregion

        #region Sale operation

        public CashRegisterResult DoCheque(ChequeTask chequeTask, IViewManager viewManager, IOperationDataContext context)
        {
            PluginHelpers.Debug(PluginContext.Log, $"{MethodBase.GetCurrentMethod().Name} {DeviceId} ({DeviceName}):: started.");
            CheckStarted();
            // Check cancel operation
            if (IsChequeOperationSuccessful(chequeTask, context)) return GetCashRegisterData();
            // empty number fiscal and FRH Releaver response fields
            SalesHelper.EmptyFields(ref _fiscalReceiptCount, ref _unp);
            PluginHelpers.Debug(PluginContext.Log, chequeTask);
            // Refund?
            if (SalesHelper.IsRefund(chequeTask))
            {
                // Refund is tested before invoice, so a task that meets both tests is handled as a
                // refund.
                return Refund(chequeTask);
            }

            // or Invoice ?
            if (SalesHelper.IsInvoice(chequeTask))
            {
                return DoFiscalInvoice(chequeTask, viewManager, context);
            }

            // or DoFiscalCheque ?
            return DoFiscalCheque(chequeTask, viewManager, context);
        }
            
        private void ProceedSales(ChequeTask chequeTask)
        {
            PluginHelpers.Debug(PluginContext.Log, $"{MethodBase.GetCurrentMethod().Name} :: started");
            // This pool holds the prepayment plus all line discounts and increases, and only the
            // prepayment branch draws on it. Example: prepayment 30, no discounts, lines of 20×1
            // and 50×1 give a pool of 30. The first line takes min(30, 20) = 20, leaving 10, and
            // the second line takes min(10, 50) = 10.
            decimal? totalDiscount = chequeTask.PrepaymentSum + chequeTask.Sales.Sum(x => x.DiscountSum) + chequeTask.Sales.Sum(x => x.IncreaseSum);//чтобы не перетекали скидки с одной позиции на другую и кассирам было проще искать ошибку
            foreach (var sale in chequeTask.Sales)
            {
                PluginHelpers.Debug(PluginContext.Log, $"{MethodBase.GetCurrentMethod().Name} {DeviceId} ({DeviceName}):: chequeTask.Sales:");
                PluginHelpers.Debug(PluginContext.Log, sale);
                // Validate Sale
                ValidateSale(sale);
                // get item tax group
                var vatClass = SalesHelper.GetTaxGroup(chequeTask, "Б", sale);
                // Part Name Sale;
                SalesHelper.PartName(sale.Name, out string firstPartName, out string secondPartName, MAX_LENGTH_IN_LINE);

                // Without a prepayment, each line carries its own discount, from the percent and
                // sum that GetDiscounts gives.
                if (chequeTask.PrepaymentSum == decimal.Zero)
                {
                    double discountPercent; double discountSum;
                    SalesHelper.GetDiscounts(sale, out discountSum, out discountPercent);
                    FiscalCommand(() => ExecuteReceipt.SellPLUSpecifiedVAT(fP, firstPartName, vatClass, sale.Price.Value, sale.Amount, (decimal)discountPercent, (decimal)discountSum));
                }
                else
                {
                    // проверим, чтобы на скидку предоплаты не попала реализация наличкой и наоборот
                    var prepaymentDiscount = Math.Min(totalDiscount.Value, sale.Price.Value * sale.Amount.Value);
                    // The pool shrinks by each line's share, so later lines only get what is left,
                    // and a line never gets more than its own price × amount.
                    totalDiscount -= prepaymentDiscount;
                    // The prepayment share is sent as a negative sum with a zero percent.
                    FiscalCommand(() => ExecuteReceipt.SellPLUSpecifiedVAT(fP, firstPartName, vatClass, sale.Price.Value, sale.Amount, 0, -prepaymentDiscount));
                }
                // Only the first part of a long name goes into the sale line, and the rest is
                // printed as separate text.
                if (sale.Name.Length > MAX_LENGTH_IN_LINE)
                {
                    FiscalCommand(() => ExecuteCommands.PrintTextAfterTotal(fP, secondPartName));//последняя часть надписи чека  
                }
            }
        }
        private void Subtotal()
        {
            PluginHelpers.Debug(PluginContext.Log, $"{MethodBase.GetCurrentMethod().Name} :: started");
            decimal resultSubtotal = 0;
            // The subtotal is shown on the display, and the returned value is only logged.
            FiscalCommand(() => ExecuteReceipt.Subtotal(fP, OptionDisplay.Yes, out resultSubtotal));
            PluginContext.Log.Info(JsonConvert.SerializeObject(resultSubtotal, Newtonsoft.Json.Formatting.Indented));
            PluginHelpers.Debug(PluginContext.Log, $"{MethodBase.GetCurrentMethod().Name} :: finished : deviceCode");
        }

        #region Payments

        private void ProcessPayments(ChequeTask chequeTask, bool isRefund)
        {
            PluginHelpers.Debug(PluginContext.Log, $"{MethodBase.GetCurrentMethod().Name} :: started");
            //платежка
            var strategyList = new List<IPaymentProcessingStrategy>();
            // Strategies are built in a fixed order, card payments first and then cash, one for
            // each payment and carrying its sum.
            chequeTask.CardPayments.ForEach(payment =>
                strategyList.Add(new PaymentCardStrategy(payment.Sum)));
            chequeTask.CashPayments.ForEach(payment =>
                strategyList.Add(new PaymentCashStrategy(payment.Sum)));
            // When there are no card and no cash payments, one internal-service strategy is added,
            // so the payment step still sends something to the device.
            if (chequeTask?.CardPayments?.Count == 0 && chequeTask?.CashPayments?.Count == 0)
            {
                strategyList.Add(new PaymentInternalServiceStrategy());
            }
            // Every strategy is run in list order with the same isRefund flag.
            strategyList.ForEach(strategy => strategy.Process(fP, isRefund));
            PluginHelpers.Debug(PluginContext.Log, $"{MethodBase.GetCurrentMethod().Name} :: finished");
        }

        #endregion

        private void EndFiscalOperation()
        {
            PluginHelpers.Debug(PluginContext.Log, $"{MethodBase.GetCurrentMethod().Name} :: started.");
            // This closes the open receipt with the plain close command.
            FiscalCommand(() => ExecuteReceipt.ReceiptClose(fP));
            // result
            PluginHelpers.Debug(PluginContext.Log, $"{MethodBase.GetCurrentMethod().Name} :: finished.");
        }

        private void CashPayCloseReceipt()
        {
            PluginHelpers.Debug(PluginContext.Log, $"{MethodBase.GetCurrentMethod().Name} :: started.");
            // This closes the receipt with the device's combined cash-pay-and-close command
            // instead of ReceiptClose.
            FiscalCommand(() => ExecuteReceipt.ReceiptCashPayCloseReceipt(fP));
            // result
            PluginHelpers.Debug(PluginContext.Log, $"{MethodBase.GetCurrentMethod().Name} :: finished.");
        }

        #endregion
    }
}
