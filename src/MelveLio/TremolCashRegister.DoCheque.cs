/*
 * Fiscalises sales and credit notes on a Tremol device through a TremolWorker, and handles shift
 * cash movements and X/Z reports. TremolWorkerAction opens a receipt or credit note, registers
 * each non-zero sale line, reads the device clock and closes the receipt; on any exception it
 * cancels the receipt and throws a DeviceException. DoCheque then builds a slip from the close
 * data, stores the cheque in TremolStorage, prints the slip and returns current shift totals.
 * Pay-in and pay-out change only the stored shift. The reports read daily VAT amounts from the
 * device and print a markup document. Every method that touches printer needs Start to have
 * connected it first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Brarovo.Front.Api.Data.Device;
using Brarovo.Front.Api.Data.Device.Results;
using Brarovo.Front.Api.Data.Device.Tasks;
using Brarovo.Front.Api.Data.Security;
using Brarovo.Front.Api.Exceptions;
using Brarovo.Front.Api.UI;
using Brarovo.Front.Api.MelveLio.Sql;
using Brarovo.Front.Api.MelveLio.Resources;
using LansaNex;

namespace Brarovo.Front.Api.MelveLio
{
    partial class TremolCashRegister
    {
        /// <summary>
        /// Returns the order, the receipt type text, the device's close data, the device time and
        /// the VAT totalizer list. The try block either assigns result or throws, so the initial
        /// default tuple is never handed back to a caller.
        /// </summary>
        public (OrderData order, string formatXml, LansaNex.CloseReceiptRes invoiceOrReceiptData, DateTime zFPDateTime, List<CashRegisterVatData> ChequeVatTotalizers)
            TremolWorkerAction(ChequeTask chequeTask, bool doPayOut = false)
        {
            (OrderData order, string formatXml, LansaNex.CloseReceiptRes invoiceOrReceiptData, DateTime zFPDateTime, List<CashRegisterVatData> ChequeVatTotalizers) result
                    = (null, String.Empty, null, DateTime.Now, null);

            var chequeVatTotalizers = new List<CashRegisterVatData>();
            try
            {
                // The device status is checked before any receipt is opened, so a device fault
                // stops the operation at this point and goes straight to the catch.
                printer.CheckStatusBeforeFiscal();
                var typeOfReceipt = "FISCAL RECEIPT";
                // Cancellations and refunds both print as a credit note; only the opening call and
                // the type text differ from a sale.
                if (chequeTask.IsCancellation || chequeTask.IsRefund)
                {
                    typeOfReceipt = "CREDIT NOTE RECEIPT";
                    Orders order = null;
                    if (doPayOut)
                    {
                        // For a pay-out there is no stored order, so the number is the digits of
                        // the current day, month, year, hour, minute and second. If that text does
                        // not parse as an int, number stays 0.
                        int.TryParse(DateTime.Now.ToString("ddMMyyHHmmss"), out int number);
                        order = new Orders
                        {
                            OrderNumber = number,
                            RelatedInvoiceNum = string.Empty
                        };
                    }
                    else
                        order = PluginHelpers.TremolStorage.GetOrderById(chequeTask.OrderId, false);

                    // The credit note carries the stored order's related invoice number, or an
                    // empty one for a pay-out. A null order throws here, and the catch turns that
                    // into a DeviceException.
                    printer.OpenCreditNote("PPP", chequeTask.OrderNumber.ToString(), order.RelatedInvoiceNum);
                }
                else
                    printer.OpenReceipt(chequeTask.OrderNumber.ToString());

                OrderData orderData = null;
                if (doPayOut)
                    orderData = new OrderData(chequeTask, true);
                else
                    orderData = new OrderData(chequeTask);
                // Item lines are sent only for ordinary sales; a credit note is closed in this
                // method without registering any lines.
                if (!chequeTask.IsCancellation && !chequeTask.IsRefund)
                    foreach (var sale in orderData.Sales)
                    {
                        // Lines whose sum is zero are not sent to the device.
                        if (sale.Sum != 0)
                        {
                            var itemName = sale.Name;
                            // Keeps only ASCII letters, digits and spaces. For example,
                            // "Café-latte #2" becomes "Caflatte 2".
                            itemName = Regex.Replace(itemName, "[^0-9a-zA-Z ]+", "");
                            // Names longer than 30 characters are cut to 30, e.g. a 35-character
                            // name prints its first 30.
                            if (itemName.Length > 30)
                                itemName = itemName.Substring(0, 30);

                            // Looks up the VAT entry by the sale's TaxId and falls back to
                            // PluginHelpers.DefaultVAT, which Start sets. If neither matches,
                            // vatRates is null, the next call throws and the receipt is cancelled.
                            var vatRates = VatRates.VatList.FirstOrDefault(x => x.VatName.Equals(sale.TaxId));
                            if (vatRates == null)
                                vatRates = VatRates.VatList.FirstOrDefault(x => x.VatName.Equals(PluginHelpers.DefaultVAT));

                            // A missing price, amount or discount is sent as 0.
                            this.printer.SellPLUfromExtDB(itemName, vatRates.VATClass, sale.Price ?? 0, sale.MeasuringUnit, sale.HSCode,
                                sale.HSName, vatRates.VatValue, sale.Amount ?? 0, sale.Discount ?? 0);
                        }
                    }

                // The current receipt info is read only so it can be logged before the receipt is
                // closed.
                var receiptCurrentInfo = printer.ReadCurrentReceiptInfo();
                PluginContext.Log.Debug(receiptCurrentInfo);
                // The device clock is read before closing, and this value becomes the receipt time
                // on the slip.
                var zFPDateTime = printer.ReadDateTime();
                var closeReceiptInfo = printer.CloseReceipt();
                result = (orderData, typeOfReceipt, closeReceiptInfo, zFPDateTime, chequeVatTotalizers);
            }
            catch (Exception e)
            {
                // Cancels the open receipt so the device is not left mid-receipt. If CancelReceipt
                // itself throws, that exception propagates and the log and DeviceException lines
                // below do not run.
                printer.CancelReceipt();

                PluginContext.Log.Error("DoCheque", e);
                throw new DeviceException(Language.DoCheque_CashRegisterOperationFailedSeeLog);
            }
            return result;
        }

        /// <summary>
        /// The cheque is stored and the slip printed only after the device has closed the receipt;
        /// it is stored before printing, so a failure in printing loses no fiscalised cheque.
        /// </summary>
        public CashRegisterResult DoCheque(ChequeTask chequeTask, IViewManager viewManager)
        {
            // Called without doPayOut, so the order always comes from storage for credit notes
            // here.
            var (order, formatXml, checkCloseInfo, zFPDateTime, vatTotalizers) = TremolWorkerAction(chequeTask);
            var element = PluginHelpers.GenerateSlip(order, formatXml, printer.PINNumber, checkCloseInfo, printer.SerialNumber, zFPDateTime);
            // The last argument is the invoice number the device returned on close; the boolean
            // marks the cheque as a refund or cancellation.
            PluginHelpers.TremolStorage.AddChequeToDb(order, chequeTask.OrderNumber,
                chequeTask.IsCancellation || chequeTask.IsRefund,
                null, element, printer.SerialNumber, checkCloseInfo.InvoiceNum);
            PluginHelpers.PrintSlip(element);

            // Shift totals are reread from storage, and GetCashRegisterData also reads the device
            // clock.
            var result = GetCashRegisterData();
            result.ChequeVatTotalizers = vatTotalizers;
            return result;
        }

        public void DoOpenSession(IUser cashier, IViewManager viewManager)
        {
            PluginContext.Log.Info("DoOpenSession :: opening session...");
            // Opening a session records shift 0 in local storage only; no command is sent to the
            // device.
            PluginHelpers.TremolStorage.OpenShift(shiftNum: 0);
            PluginContext.Log.Info("DoOpenSession ::  session opened.");
        }

        public CashRegisterResult DoPayIn(decimal sum, IUser cashier, IViewManager viewManager)
        {
            PluginContext.Log.Info("DoPayIn :: Started");
            // Pay-in updates only the stored shift; the device is contacted only for the clock
            // read in GetCashRegisterData.
            PluginHelpers.TremolStorage.PayIn(sum);
            PluginContext.Log.Info("DoPayIn :: finished.");
            return GetCashRegisterData();
        }

        public CashRegisterResult DoPayOut(decimal sum, IUser cashier, IViewManager viewManager)
        {
            PluginContext.Log.Info("DoPayOut :: started...");
            PluginHelpers.TremolStorage.PayOut(sum);
            PluginContext.Log.Info("DoPayOut :: finished.");
            return GetCashRegisterData();
        }

        public CashRegisterResult DoXReport(IUser cashier, IViewManager viewManager)
        {
            // The X report reads the day's VAT amounts without running the device's daily report,
            // then prints them as a markup document.
            var currentInfo = printer.ReadDailyAmountsByVAT();
            PluginContext.Log.Debug(currentInfo);
            var deviceInfo = PluginContext.Operations.GetCashRegisterInfoById(deviceId);
            PluginHelpers.PrintMarkupDocument("X_REPORT", deviceInfo, currentInfo);

            return GetCashRegisterData();
        }

        public CashRegisterResult DoZReport(ICafeSession cafeSession, IUser cashier, bool printEklzReport, IViewManager viewManager)
        {
            PluginContext.Log.Info("DoZReport :: Session closing...");
            // Amounts are read before DailyReport, so the printed Z document shows what the device
            // held just before its daily report ran.
            var currentInfo = printer.ReadDailyAmountsByVAT();
            PluginContext.Log.Debug(currentInfo);
            printer.DailyReport();
            var deviceInfo = PluginContext.Operations.GetCashRegisterInfoById(deviceId);
            PluginHelpers.PrintMarkupDocument("Z_REPORT", deviceInfo, currentInfo);
            // The stored shift is closed only after the device report and printout. With no open
            // shift, shift is null and the next line throws after the device report has already
            // run.
            var shift = PluginHelpers.TremolStorage.GetOpenedShift();
            var newShift = PluginHelpers.TremolStorage.CloseShift(shift.CashSum ?? 0, shift.TotalIncomeSum ?? 0);
            PluginContext.Log.Info("DoZReport :: Session closed.");
            // Unlike GetCashRegisterData, this result carries the local clock rather than the
            // device clock.
            return new CashRegisterResult(newShift.CashSum, newShift.TotalIncomeSum, newShift.ShiftNum, printer.SerialNumber, null, null, null, DateTime.Now.ToString());
        }
    }
}
