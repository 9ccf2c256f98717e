/*
 * Drives a fiscal printer through the device handle fP to open invoice receipts and refunds, and
 * builds the snapshot returned after a refund. InvoiceOpenReceipt and FiscalOpenRefund both read
 * the last receipt number from the device and turn it into a sale code with SalesHelper.GetUIC
 * before opening the document. Refund runs in a fixed order: cash check, storno receipt opening,
 * sale lines, subtotal, then either a cash-only close or the general payment path. It ends by
 * reporting device totals through GetCashRegisterData.
 */
using Brarovo.Front.Api.Data.Device.Results;
using Brarovo.Front.Api.Data.Device.Tasks;
using Brarovo.Front.Api.TremolCashRegister.Helpers;
using Brarovo.Front.Api.MelveLio;
using Brarovo.Front.Api.MelveLio.Helpers;
using Brarovo.Front.Api.MelveLio.Models;
using Brarovo.Front.Api.MelveLio.Resourses;
using Brarovo.Front.Api.MelveLio.TremolCashRegisterTypes;
using Brarovo.Front.Api.MelveLio.TremolExecuteCommands;
using Brarovo.Front.Api.Devices;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Device.Settings;
using Brarovo.Front.Api.MelveLio.Strategy;
using OptionPaymentType = Brarovo.Front.Api.MelveLio.TremolCashRegisterTypes.OptionPaymentType;
using OptionChange = Brarovo.Front.Api.MelveLio.TremolCashRegisterTypes.OptionChange;
using PrintAvailability = Brarovo.Front.Api.MelveLio.TremolCashRegisterTypes.PrintAvailability;
using Brarovo.Front.Api.MelveLio.Strategy.StrategyProcessPayments;
using System;
using System.Runtime.ConstrainedExecution;


namespace Brarovo.Front.Api.TremolCashRegister.TremolCashRegister
{
    internal sealed partial class TremolCashRegister : Devices.ICashRegister
    {
        #region Payment

        /// <summary>
        /// Opens an invoice-type receipt for the order on the device. Nothing is returned, and any
        /// failure reaches the caller as PaymentActionFailedException.
        /// </summary>
        void InvoiceOpenReceipt(ChequeTask chequeTask, UI.IViewManager viewManager)
        {
            Helpers.PluginHelpers.Debug(PluginContext.Log, System.Reflection.MethodBase.GetCurrentMethod().Name + " :: started");

            // Get invoice num and open receipt invoice

            int.TryParse((string)ExecuteCommands.ReadLastReceiptNum(fP), out int lastReceiptInvoiceNumber);
            // A failed TryParse on the device reply is not checked, so lastReceiptInvoiceNumber
            // stays 0 and the code passed to GetUIC is built from 0.
            string uicInvoiceCode = SalesHelper.GetUIC(fP, lastReceiptInvoiceNumber, OPER_PASS);
            try
            {
                // A missing customer name becomes an empty string. A missing code or accounting
                // reason code falls back to DEFAULT_VALUE, and the code is trimmed first.
                ExecuteReceiptInvoice.OpenInvoiceWithFreeCustomerData(
                    fP,
                    OPER_NUMB,
                    OPER_PASS,
                    OptionInvoicePrintType.Step_by_step_printing,
                    chequeTask.OrderNumber.ToString(),
                    chequeTask?.CustomerDetailsInfo?.Name ?? string.Empty,
                    chequeTask?.CustomerDetailsInfo?.Code?.Trim() ?? DEFAULT_VALUE,
                    chequeTask?.CustomerDetailsInfo?.AccountingReasonCode ?? DEFAULT_VALUE,
                    SalesHelper.GetCustomerAddress(chequeTask?.CustomerDetailsInfo),
                    OptionUICType.NRA_Official_Number,
                    uicInvoiceCode
                );
            }
            catch (Exception ex)
            {
                // Any exception from the open is treated as an exhausted invoice range. If the
                // operator confirms the popup, InitInvoice runs, but the method still logs and
                // throws either way, so the current payment fails.
                if (viewManager.ShowOkCancelPopup(Resource.IssueInvoiceString, Resource.RangeInvoiceHasBeenExhausted))
                {
                    InitInvoice(viewManager);
                }
                PluginContext.Log.Error(Resource.RangeInvoiceHasBeenExhausted);
                // The device's own exception message is appended so the underlying cause is kept.
                throw new Exceptions.PaymentActionFailedException($"{Resource.RangeInvoiceHasBeenExhausted}, ERROR: {ex.Message}");
            }
            Helpers.PluginHelpers.Debug(PluginContext.Log, System.Reflection.MethodBase.GetCurrentMethod().Name + " :: finished ");
        }
        #endregion

        /// <summary>
        /// Performs a full return sale on the device and returns totals read back afterwards.
        /// </summary>
        public CashRegisterResult Refund(ChequeTask chequeTask)
        {
            Helpers.PluginHelpers.Debug(PluginContext.Log, $"{System.Reflection.MethodBase.GetCurrentMethod().Name} :: {DeviceId} ({DeviceName}) started.");

            // Checked before any device command, so a shortage of cash leaves no storno receipt
            // open.
            if (!SalesValidator.IsEnoughCash(chequeTask))
            {
                throw new Exceptions.PaymentActionFailedException(Resource.NotEnoughCash);
            }

            // The storno receipt must be open before sale lines are sent, and the subtotal comes
            // after all lines.
            FiscalOpenRefund(chequeTask.OrderId);
            ProceedSales(chequeTask);
            Subtotal();

            // Cash-only refunds close through CashPayCloseReceipt and return early, which skips
            // the closing debug log.
            if (SalesHelper.IsPayOnlyCash(chequeTask))
            {
                CashPayCloseReceipt();
                return GetCashRegisterData();
            }

            // Other payment mixes go through ProcessPayments, and EndFiscalOperation then finishes
            // the fiscal document.
            ProcessPayments(chequeTask, true);
            EndFiscalOperation();

            Helpers.PluginHelpers.Debug(PluginContext.Log, $"{System.Reflection.MethodBase.GetCurrentMethod().Name} :: {DeviceId} ({DeviceName}) finished.");
            return GetCashRegisterData();
        }

        /// <summary>
        /// Opens a storno receipt that refers to the original order's number and open time, which
        /// are loaded from _storage.
        /// </summary>
        private void FiscalOpenRefund(Guid OrderId)
        {
            PluginHelpers.Debug(PluginContext.Log, System.Reflection.MethodBase.GetCurrentMethod().Name + " :: started.");

            // An unknown order id throws here, before any device command. The ?? "" keeps the
            // exception message non-null if the resource is missing.
            var orderEntity = _storage.TryGetDataContext(OrderId) ?? throw new Exceptions.PaymentActionFailedException(Resource.ReturnErrorString ?? "");

            var optionReceiptFormat = OptionReceiptFormat.Detailed;

            // The free fiscal-memory record count is read first because the storno opening takes
            // it as an argument.
            ExecuteCommands.ReadFP(fP, out FMfreeRecords FreeRecord);

            int.TryParse((string)ExecuteCommands.ReadLastReceiptNum(fP), out int lastReceiptNumber);
            string UNP = SalesHelper.GetUIC(fP, lastReceiptNumber, OPER_PASS);

            FiscalCommand(() =>
            {
                ExecuteReceipt.OpenStornoReceipt(
                    fP,
                    OPER_NUMB,
                    OPER_PASS,
                    optionReceiptFormat,
                    OptionPrintVAT.Yes,
                    OptionStornoRcpPrintType.StepByStepPrinting,
                    OptionStornoReason.OperatorError,
                    orderEntity.OrderNumber,
                    orderEntity.OpenTime,
                    FreeRecord.FreeFMrecords,
                    UNP);
            });

            PluginHelpers.Debug(PluginContext.Log, System.Reflection.MethodBase.GetCurrentMethod().Name + " :: finished.");
        }

        /// <summary>
        /// Reads serial and fiscal memory numbers plus cash sums from the device and packs them
        /// into a CashRegisterResult.
        /// </summary>
        public CashRegisterResult GetCashRegisterData()
        {
            Helpers.PluginHelpers.Debug(PluginContext.Log, System.Reflection.MethodBase.GetCurrentMethod().Name + " :: started.");

            MelveLio.Models.DeviceInfo serial = null;
            FiscalCommand(() =>
            {
                // serial is assigned inside the lambda, so it holds a value only after
                // FiscalCommand has run the read.
                ExecuteCommands.ReadSerialAndFiscalNums(fP, out serial);
            });

            GetCashAndTotalIncomeSums(out decimal cashInCashRegister, out decimal cashIncome, true);
            // _fiscalReceiptCount is kept as a string, and an unparseable value gives receipt
            // number 0.
            int.TryParse(_fiscalReceiptCount, out int rcpNum);

            // Only income, cash in drawer, serial number, receipt number, the current local time
            // as text and the fiscal memory number are filled; the other slots are null.
            var result = new CashRegisterResult(
                cashIncome,
                cashInCashRegister,
                null,
                serial.SerialNumber,
                rcpNum,
                null,
                null,
                DateTime.Now.ToString(),
                null,
                serial.FMNumber) ;
            Helpers.PluginHelpers.Debug(PluginContext.Log, result.ToString());
            Helpers.PluginHelpers.Debug(PluginContext.Log, System.Reflection.MethodBase.GetCurrentMethod().Name + " :: finished.");
            return result;
        }
    }
}
