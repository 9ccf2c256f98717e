/*
 * Reads daily sales totals and status from the fiscal device, reports the driver's fixed
 * capabilities and supported direct commands, and opens the drawer, prints non-fiscal text and
 * applies new settings. Each device read is a lambda passed to FiscalCommand that calls an
 * ExecuteCommands method on fP and fills a captured out variable. Cheque verification keeps the
 * device's total income in the operation's custom data on the first attempt and compares it with a
 * fresh reading on a later attempt. Setup compares the old and new connection settings and only
 * stops and restarts the device when the connection changed and Autorun is set.
 */
using Brarovo.Front.Api.Data.Device;
using Brarovo.Front.Api.Data.Device.Results;
using Brarovo.Front.Api.Data.Device.Settings;
using Brarovo.Front.Api.Data.Device.Tasks;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Security;
using Brarovo.Front.Api.Devices;
using System;
using Brarovo.Front.Api.UI;
using System.Collections.Generic;
using System.Linq;
using Brarovo.Front.Api.MelveLio;
using Brarovo.Front.Api.MelveLio.Resourses;
using System.Reflection;
using Brarovo.Front.Api.MelveLio.Models;
using Brarovo.Front.Api.TremolCashRegister.Helpers;
using Brarovo.Front.Api.MelveLio.Helpers;
using Brarovo.Front.Api.MelveLio.TremolCashRegisterTypes;
using Brarovo.Front.Api.MelveLio.TremolExecuteCommands;

namespace Brarovo.Front.Api.TremolCashRegister.TremolCashRegister
{
    internal sealed partial class TremolCashRegister : ICashRegister, IDisposable
    {
        #region implementation of IDevice

        /// <summary>
        /// Получить количество денег в кассе и общую сумму выручки
        /// </summary>
        internal static void GetCashAndTotalIncomeSums(out decimal totalIncomeSum, out decimal cashSum, bool isNeedCashSum)
        {
            // Starts as null and is assigned through the out argument inside the lambda given to
            // FiscalCommand, so it is only read after that call returns.
            DailyAvailableAmountsRes dailyReceived = null;
            FiscalCommand(() => ExecuteCommands.ReadDailyReceivedSalesAmounts(fP, out dailyReceived));
            // The total is the sum of every public decimal property of DailyAvailableAmountsRes,
            // found by reflection, so adding a decimal property to that type changes the total.
            // For example, AmountPayment0 = 100 and one other decimal amount = 50 gives 150.
            totalIncomeSum = typeof(DailyAvailableAmountsRes).GetProperties().Where(x => x.PropertyType == typeof(decimal)).Sum(p => (decimal)p.GetValue(dailyReceived));
            if (isNeedCashSum)
            {
                ReadDailySaleAndStornoAmountsByVAT readDailySaleAndStornoAmountsByVAT = null;
                FiscalCommand(() => ExecuteCommands.ReadDailySaleAndStornoAmountsByVAT(fP, out readDailySaleAndStornoAmountsByVAT));
                // Cash is the AmountPayment0 amount minus the storno total over all VAT groups.
                // For example, 500 − 120 gives 380.
                cashSum = dailyReceived.AmountPayment0 - readDailySaleAndStornoAmountsByVAT.StornoAllVATGr;
            }
            else
            {
                // When the cash sum is not needed, the second device read is skipped and cashSum
                // is zero. GetCurrentState always takes this branch.
                cashSum = default(decimal);
            }
        }

        /// <summary>
        /// Returns constant capability flags and per-font line widths. Nothing is read from the
        /// device.
        /// </summary>
        public CashRegisterDriverParameters GetCashRegisterDriverParameters()
        {
            return new CashRegisterDriverParameters()
            {
                CanPrintText = true,
                CanPrintBarcode = true,
                CanPrintLogo = true,
                CanPrintQRCode = true,
                CanUseFontSizes = false,
                Font0Width = 44,
                Font1Width = 42,
                Font2Width = 22,
                IsCancellationSupported = false,
                ZeroCashOnClose = false,
                IsBillTaskSupported = true,
                IsRegisterStatusSupported = false,
                SupportsPayInAfterSessionClose = false,
                PrintNonFiscalPrepayCheque = false,
                PrintDatailedChequeWithPrepay = true,
                IsCustomDuplicateCheckSupported = true
            };
        }

        public CashRegisterStatus GetCashRegisterStatus(GetCashRegisterStatusTask task)
        {
            PluginHelpers.Debug(PluginContext.Log, $"{MethodBase.GetCurrentMethod().Name} :: started.");

            StatusRes infoRes = null;
            // Only FM_error from the status reply is used. It becomes ErrorCode through
            // Convert.ToInt32, and every other field of CashRegisterStatus keeps its default.
            FiscalCommand(() => ExecuteCommands.ReadStatus(fP, out infoRes));

            CashRegisterStatus result = new CashRegisterStatus();
            result.ErrorCode = Convert.ToInt32(infoRes.FM_error);
            PluginHelpers.Debug(PluginContext.Log, $"{MethodBase.GetCurrentMethod().Name} :: finished.");
            return result;
        }

        public Data.Device.Results.DeviceInfo GetDeviceInfo()
        {
            PluginContext.Log.Info(string.Format("{0}: {1} ({2})", MethodBase.GetCurrentMethod().Name, DeviceName, DeviceId));

            // Built from the cached state and settings fields without contacting the device.
            return new Data.Device.Results.DeviceInfo
            {
                State = _state,
                Comment = _state.ToString(),
                Settings = _cashRegisterSettings
            };
        }

        public QueryInfoResult GetQueryInfo()
        {
            PluginContext.Log.InfoFormat("Device: '{0} ({1})'. Get query info.", DeviceName, _deviceId);
            // Each command is identified by the string name of its DirectIoCommands value and
            // paired with its resource text.
            return new QueryInfoResult()
            {
                SupportedCommands = new List<SupportedCommand>
                {
                    new SupportedCommand(DirectIoCommands.PrintLastReceipt.ToString(), Resource.PrintLastReceiptString),
                    new SupportedCommand(DirectIoCommands.PrintDiagnosticInfo.ToString(), Resource.PrintDiagnosticInformation),
                    new SupportedCommand(DirectIoCommands.PrintDetailedReportByDate.ToString(), Resource.PrintDetailedReportByDate),
                    new SupportedCommand(DirectIoCommands.DailyReceivedSalesAmountsByOperatorRes.ToString(), Resource.DailyReceivedSalesAmountsByOperatorRes),
                    new SupportedCommand(DirectIoCommands.PrintBriefFMPaymentsReportByDate.ToString(), Resource.PrintBriefFMPaymentsReportByDate),
                    new SupportedCommand(DirectIoCommands.PrintOrStoreEJByRcpNum.ToString(), Resource.PrintOrStoreEJByRcpNum)
                },
                CapQueryElectronicJournalByLastSession = false
            };
        }

        public bool IsDrawerOpened()
        {
            // Always reports the drawer as closed without asking the device.
            return false;
        }

        public void OpenDrawer(IUser cashier, IViewManager viewManager)
        {
            PluginHelpers.Debug(PluginContext.Log, $"{MethodBase.GetCurrentMethod().Name}:: started.");
            // CheckStarted runs before the drawer command. That command is sent directly rather
            // than through FiscalCommand, unlike the read operations above.
            CheckStarted();

            ExecuteCommands.CashDrawerOpen(fP);
            PluginContext.Log.InfoFormat($"{MethodBase.GetCurrentMethod().Name} :: {{0}} ({{1}}). Drawer is open.", DeviceName, _deviceId);
            PluginHelpers.Debug(PluginContext.Log, $"{MethodBase.GetCurrentMethod().Name} :: finished.");
        }

        #endregion

        #region Чек

        /// <summary>
        /// Returns true only when an earlier attempt of this operation left a stored state and the
        /// device totals show that attempt took effect. On a first attempt it stores the current
        /// state and returns false.
        /// </summary>
        private bool IsChequeOperationSuccessful(ChequeTask chequeTask, IOperationDataContext operationDataContext)
        {
            var stateBefore = GetStateBefore(operationDataContext);
            var currentState = GetCurrentState();

            if (stateBefore != null)
            {
                if (IsChequeOperationSuccessful(chequeTask, stateBefore, currentState))
                {
                    PluginContext.Log.InfoFormat($"Checking success for operation {chequeTask.Id}, previous operation attempt successful.");
                    return true;
                }
                else
                {
                    PluginContext.Log.InfoFormat($"Checking success for operation {chequeTask.Id}, previous operation attempt unsuccessful, continuing.");
                }
            }
            else
            {
                PluginContext.Log.InfoFormat($"stateBefore == null, setting customData for operation {chequeTask.Id}");
                // Stores the current total income as serialized custom data, so a later call for
                // the same operation context finds it through GetStateBefore and compares against
                // it.
                operationDataContext.SetCustomData(VerifierState.SerializeState(currentState));
            }

            return false;
        }

        private bool IsChequeOperationSuccessful(ChequeTask chequeTask, VerifierState stateBefore, VerifierState currentState)
        {
            // Cash must change by the cash payment, and total income by cash plus all card
            // payments. For example, cash 30 with cards 20 and 50 expects +100, or −100 for a
            // refund.
            var expectedCashSumDiff = chequeTask.CashPayment;
            var expectedTotalIncomeSumDiff = chequeTask.CashPayment + chequeTask.CardPayments.Sum((item) => item.Sum);

            if (chequeTask.IsRefund)
            {
                expectedCashSumDiff = -expectedCashSumDiff;
                expectedTotalIncomeSumDiff = -expectedTotalIncomeSumDiff;
            }

            return IsChequeOperationSuccessful(stateBefore, currentState, expectedCashSumDiff, expectedTotalIncomeSumDiff);
        }

        private bool IsChequeOperationSuccessful(VerifierState stateBefore, VerifierState currentState, decimal expectedCashSumDiff, decimal expectedTotalIncomeSumDiff)
        {
            // The check passes when either total is unknown (null), or when the actual change
            // equals the expected one exactly. For example, 1000 before and 1100 now with 100
            // expected gives true. Only total income is compared.
            if (currentState.TotalIncomeSum == null || stateBefore.TotalIncomeSum == null
                || (currentState.TotalIncomeSum - stateBefore.TotalIncomeSum) == expectedTotalIncomeSumDiff)
            {
                if (currentState.TotalIncomeSum != null && stateBefore.TotalIncomeSum != null)
                {
                    PluginContext.Log.InfoFormat("Total income sum deviation: expected diff: {0}, but actual diff is: {1}",
                        expectedTotalIncomeSumDiff,
                        currentState.TotalIncomeSum.Value - stateBefore.TotalIncomeSum.Value
                    );
                }
                return true;
            }

            return false;
        }

        private VerifierState GetCurrentState()
        {
            decimal totalIncomeSum;
            decimal cashSum;
            // Passes false, so only the total income read is made and the state carries no cash
            // sum.
            GetCashAndTotalIncomeSums(out totalIncomeSum, out cashSum, false);
            return new VerifierState()
            {
                TotalIncomeSum = totalIncomeSum
            };
        }

        private static VerifierState GetStateBefore(IOperationDataContext operationDataContext)
        {
            // Null or empty custom data means no earlier attempt was recorded, which makes the
            // caller treat this as a first attempt.
            if (string.IsNullOrEmpty(operationDataContext.GetCustomData()))
            {
                return null;
            }
            else
            {
                return VerifierState.DeserializeState(operationDataContext.GetCustomData());
            }
        }
        #endregion

        #region Печать

        /// <summary>
        /// Печать текста на устройстве
        /// </summary>
        public CashRegisterResult PrintText(PrintTextTask task, IUser cashier)
        {
            PluginContext.Log.Info(string.Format("PrintText :: Text: {0}",
                task.Document));


            // Splits on CRLF before CR and LF so a Windows line break counts as one break.
            // StringSplitOptions.None keeps empty entries, so blank lines survive as blank receipt
            // lines.
            var receiptText = PluginTextHelpers.FormatReceiptLines(task.Document.ToString().Split(new[] { "\r\n", "\r", "\n" },
                    StringSplitOptions.None).ToList());

            // The formatted lines are printed as a non-fiscal document using the OPER_NUMB and
            // OPER_PASS constants.
            PluginTextHelpers.PrintNonFiscalList(
                fP,
                OPER_NUMB,
                OPER_PASS,
                receiptText
            );

            // The result returned to the caller comes from GetCashRegisterData after printing.
            return GetCashRegisterData();
        }

        #endregion
        #region Отмена/Инициализация устройства

        /// <summary>
        /// Вызывается перед удалением устройства перед удалением.
        /// </summary>
        public void RemoveDevice()
        {
            PluginContext.Log.InfoFormat($"{MethodBase.GetCurrentMethod().Name} :: Device: {{0}} ({{1}}) was removed.", DeviceName, _deviceId);
            // Stop is called so the device is shut down before it is removed.
            Stop();
        }

        /// <summary>
        /// Применение настроек
        /// </summary>
        public void Setup(DeviceSettings newSettings)
        {
            PluginHelpers.Debug(PluginContext.Log, $"{MethodBase.GetCurrentMethod().Name} :: started.");

            // The cast requires newSettings to be a CashRegisterSettings, otherwise an
            // InvalidCastException is thrown before any state changes.
            TremolCashRegisterSettings tremolCashRegisterSettings = new TremolCashRegisterSettings((CashRegisterSettings)newSettings);

            string currentComPort = string.Empty;
            // Takes the name of the default connection choice, leaving an empty string when there
            // are no values or no default entry.
            if (_tremolCashRegisterSettings.DeviceConnectionChoiceSetting.Values?.FirstOrDefault(x => x.IsDefault)?.Name != null)
                currentComPort = _tremolCashRegisterSettings.DeviceConnectionChoiceSetting.Values?.FirstOrDefault(x => x.IsDefault)?.Name;
            string newComPort = string.Empty;

            if (tremolCashRegisterSettings.DeviceConnectionChoiceSetting.Values?.FirstOrDefault(x => x.IsDefault)?.Name != null)
                newComPort = tremolCashRegisterSettings.DeviceConnectionChoiceSetting.Values?.FirstOrDefault(x => x.IsDefault)?.Name;

            // A restart needs both a changed connection setting (connection choice, baud rate, COM
            // port, IP address or IP port) and Autorun. Without Autorun, changed connection
            // settings are stored but the device is not restarted here.
            if (((currentComPort != newComPort) || ((_tremolCashRegisterSettings.TremolCashRegisterCOMBaudRate.Values?.FirstOrDefault(x => x.IsDefault)?.Name ?? string.Empty)
                != (tremolCashRegisterSettings.TremolCashRegisterCOMBaudRate.Values?.FirstOrDefault(x => x.IsDefault)?.Name ?? string.Empty)) ||
                (_tremolCashRegisterSettings.ComPortSetting.Value != tremolCashRegisterSettings.ComPortSetting.Value) ||
                (_tremolCashRegisterSettings.TremolCashIPAddress.Value != tremolCashRegisterSettings.TremolCashIPAddress.Value) ||
                (_tremolCashRegisterSettings.TremolCashIPPort.Value != tremolCashRegisterSettings.TremolCashIPPort.Value)) &&
                (newSettings.Autorun)) //полная перезагрузка после смены порта
            {
                // Stop runs while the old settings are still in place, and Start runs only after
                // both settings fields hold the new values.
                Stop();
                _cashRegisterSettings = (CashRegisterSettings)newSettings;
                _tremolCashRegisterSettings = tremolCashRegisterSettings;
                Start();
            }
            else
            {
                _cashRegisterSettings = (CashRegisterSettings)newSettings;
                _tremolCashRegisterSettings = tremolCashRegisterSettings;
            }

            PluginContext.Log.InfoFormat($"{MethodBase.GetCurrentMethod().Name} :: Device: '{DeviceName} ({_deviceId})' was setup");

            // Logs the applied connection settings. An IP port of 0 is shown as an empty string.
            PluginContext.Log.InfoFormat("Device Settings :: Connection type: " + _tremolCashRegisterSettings.DeviceConnectionChoiceSetting.Values?.FirstOrDefault(x => x.IsDefault)?.Name
                    + $", COM Port: {_tremolCashRegisterSettings.ComPortSetting.Value}, Baud Rate: {_tremolCashRegisterSettings.TremolCashRegisterCOMBaudRate.Values?.FirstOrDefault(x => x.IsDefault)?.Label}" +
                    $", IP Address: {_tremolCashRegisterSettings.TremolCashIPAddress.Value}, IP Port: {(_tremolCashRegisterSettings.TremolCashIPPort.Value == 0 ? "" : (object)_tremolCashRegisterSettings.TremolCashIPPort.Value)}"
            );

            PluginHelpers.Debug(PluginContext.Log, $"{MethodBase.GetCurrentMethod().Name} :: finished.");
        }

        #endregion
    }
}
