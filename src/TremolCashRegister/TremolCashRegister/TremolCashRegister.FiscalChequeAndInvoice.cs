/*
 * Prints fiscal receipts and invoices on the cash register. DoFiscalCheque and DoFiscalInvoice run
 * the same steps: open the receipt, send the sales, take a subtotal, print prepayment names when
 * prepayment alone covers the total, close with cash or with the processed payments, then save the
 * order. OpenFiscalReceipt reads the device's last receipt number and fills _fiscalReceiptCount
 * and _unp, which SaveOrderEntity stores afterwards. Device failures surface as
 * PaymentActionFailedException.
 */
namespace Brarovo.Front.Api.TremolCashRegister.TremolCashRegister {
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Brarovo.Front.Api.Data.Device.Results;
    using Brarovo.Front.Api.Data.Device.Tasks;
    using Brarovo.Front.Api.Data.Orders;
    using Brarovo.Front.Api.TremolCashRegister.Helpers;
    using Brarovo.Front.Api.Devices;
    using Brarovo.Front.Api.MelveLio.Helpers;
    using Brarovo.Front.Api.Exceptions;
    using Brarovo.Front.Api.MelveLio.Resourses;
    using Brarovo.Front.Api.MelveLio.TremolCashRegisterTypes;
    using Brarovo.Front.Api.MelveLio.TremolExecuteCommands;
    using Brarovo.Front.Api.MelveLio.Storage;
    sealed partial class TremolCashRegister : ICashRegister
    {
        #region ICashRegister Members


        #region sales

        /// <summary>
        /// Checks one sale's sum and price before it goes on the receipt.
        /// </summary>
        private void ValidateSale(ChequeSale sale)
        {
            // If either check fails, the receipt already open on the device is cancelled before
            // throwing, so no half-built receipt stays open.
            if (!SalesValidator.ValidateSaleSum(sale) || !SalesValidator.ValidateSalePrice(sale))
            {
                PluginHelpers.Debug(PluginContext.Log, $"{System.Reflection.MethodBase.GetCurrentMethod().Name} {DeviceId} ({DeviceName}):: {sale.Name}");
                FiscalCommand(() => ExecuteReceipt.CancelReceipt(fP));
                throw new PaymentActionFailedException(Resource.UnknownTaxRateString, false);
            }
        }

        #endregion

        #region prepayment 
        private static bool IsTherePrepayment(ChequeTask chequeTask)
        {
            // True only when both payment lists exist and are empty and ResultSum equals
            // PrepaymentSum. With empty lists both Sum calls add 0, so ResultSum 50 and
            // PrepaymentSum 50 gives true, while PrepaymentSum 30 gives false. A null task or a
            // null list gives false.
            if (chequeTask is { } && chequeTask.CardPayments is { } && chequeTask.CardPayments.Count == 0 && chequeTask.CashPayments is { } && chequeTask.CashPayments.Count == 0 && chequeTask.ResultSum == chequeTask.PrepaymentSum + chequeTask.CashPayments.Sum(x => x.Sum) + chequeTask.CardPayments.Sum(x => x.Sum))
                return true;
            return false;
        }

        private void AddTextInCheque(List<string> strings)
        {
            foreach (string text in strings)
            {
                // Each string is trimmed and printed after the total as its own fiscal command. A
                // null entry is passed on as null.
                FiscalCommand(() => ExecuteCommands.PrintTextAfterTotal(fP, text?.Trim()));
            }
        }
       #endregion
        
        public CashRegisterResult DoFiscalCheque(ChequeTask chequeTask, Brarovo.Front.Api.UI.IViewManager viewManager, IOperationDataContext operationDataContext)
        {
            PluginHelpers.Debug(PluginContext.Log, $"{System.Reflection.MethodBase.GetCurrentMethod().Name} :: {DeviceId} ({DeviceName}) started.");

            // Must run first, because it sets _fiscalReceiptCount and _unp, which SaveOrderEntity
            // reads at the end.
            OpenFiscalReceipt();
            ProceedSales(chequeTask);
            Subtotal();
        
            if (IsTherePrepayment(chequeTask))
            {
                List<string> namesPrepayments = SalesHelper.GetPrepaymentsName(chequeTask);
                AddTextInCheque(namesPrepayments);
            }

            // When payment is cash only, one command closes the receipt. Otherwise the payments
            // are registered first and the fiscal operation is then ended separately.
            if (SalesHelper.IsPayOnlyCash(chequeTask))
            {
                CashPayCloseReceipt();
            }
            else
            {
                ProcessPayments(chequeTask, false);
                EndFiscalOperation();
            }

            SalesHelper.SaveOrderEntity(chequeTask, _storage, _fiscalReceiptCount, _unp);
            PluginHelpers.Debug(PluginContext.Log, $"{System.Reflection.MethodBase.GetCurrentMethod().Name} :: {DeviceId} ({DeviceName}) finished.");
            return GetCashRegisterData();
        }

        private void OpenFiscalReceipt()
        {
            dynamic lastReceiptNumber = null;
            int lastReceiptNumberInt = 0;
            try
            {
                PluginHelpers.Debug(PluginContext.Log, $"{System.Reflection.MethodBase.GetCurrentMethod().Name} :: started");
                OptionReceiptFormat formatFiscalReceipt = OptionReceiptFormat.Brief;
                OptionFiscalRcpPrintType printTypeFiscal = OptionFiscalRcpPrintType.Step_by_step_printing;
                
                lastReceiptNumber = ExecuteCommands.ReadLastReceiptNum(fP);
                // If the value does not parse, the out value is 0, so the receipt count below
                // becomes "1".
                int.TryParse(lastReceiptNumber, out lastReceiptNumberInt);

                // The UIC is fetched using the last receipt number and the operator password.
                _unp = SalesHelper.GetUIC(fP, lastReceiptNumberInt, OPER_PASS);
                
                // The next receipt's number is one past the last. For example, a last receipt of
                // 41 gives "42".
                _fiscalReceiptCount = (lastReceiptNumberInt + 1).ToString();
              
                FiscalCommand(
                       () =>
                            ExecuteReceiptFiscal.Open(fP,
                            OPER_NUMB,
                            OPER_PASS,
                            formatFiscalReceipt,
                            printTypeFiscal));
                PluginHelpers.Debug(PluginContext.Log, $"{System.Reflection.MethodBase.GetCurrentMethod().Name} :: finished ");
          
            }
            catch (Exception ex)
            {
                // The cancel call is made directly rather than through FiscalCommand. If it
                // throws, its exception propagates in place of the wrapped one below.
                ExecuteReceipt.CancelReceipt(fP);
                throw new PaymentActionFailedException(Resource.ResourceManager.GetString("CommandNotExecutedString") + ", " + ex.Message, false);
            }
        }
        
        public CashRegisterResult DoFiscalInvoice(ChequeTask chequeTask, Brarovo.Front.Api.UI.IViewManager viewManager, IOperationDataContext operationDataContext)
        {
            PluginHelpers.Debug(PluginContext.Log, $"{System.Reflection.MethodBase.GetCurrentMethod().Name} :: {DeviceId} ({DeviceName}) started.");
            // The customer is checked before anything is sent to the device, so a rejected invoice
            // leaves nothing to cancel.
            if (!SalesValidator.ValidateCustomer(chequeTask.CustomerDetailsInfo))
            {
                PluginHelpers.Debug(PluginContext.Log, "This Customer had emptied");
                throw new PaymentActionFailedException(Resource.UnknowInformationAboutClient, false);               
            }

            // The receipt is opened as an invoice using the task and view manager. The remaining
            // steps match DoFiscalCheque.
            InvoiceOpenReceipt(chequeTask, viewManager);
            ProceedSales(chequeTask);
            Subtotal();

            if (IsTherePrepayment(chequeTask))
            {
                List<string> namesPrepayments = SalesHelper.GetPrepaymentsName(chequeTask);
                AddTextInCheque(namesPrepayments);
            }
            if (SalesHelper.IsPayOnlyCash(chequeTask))
            {
                CashPayCloseReceipt();
            }
            else
            {
                ProcessPayments(chequeTask, false);
                EndFiscalOperation();
            }

            // Stores the order with _fiscalReceiptCount and _unp as they stand after the invoice
            // was opened.
            SalesHelper.SaveOrderEntity(chequeTask, _storage, _fiscalReceiptCount, _unp);
            PluginHelpers.Debug(PluginContext.Log, $"{System.Reflection.MethodBase.GetCurrentMethod().Name} :: {DeviceId} ({DeviceName}) finished.");
            return GetCashRegisterData();
        }
   
        #endregion
    }
}
