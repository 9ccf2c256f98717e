/*
 * Implements ICashRegister for a Tremol fiscal device: the customer-display calls only log,
 * DirectIo maps a task's command name onto a DirectIoCommands value and runs the matching
 * PluginDirectIoHelpers call against fP, and the bill, open-session, pay-in and pay-out tasks each
 * finish by returning GetCashRegisterData. For three report commands DirectIo first opens a
 * parameter window, waits for its thread with ThreadJoin, reads the result, and aborts if that
 * result is null. Every operator-bound device call passes the same operator number and password
 * constants. Pay-in goes through FiscalCommand, while pay-out calls the device directly and
 * handles exceptions itself.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows;
using Brarovo.Front.Api.Data.Device;
using Brarovo.Front.Api.Data.Device.Results;
using Brarovo.Front.Api.Data.Device.Settings;
using Brarovo.Front.Api.Data.Device.Tasks;
using Brarovo.Front.Api.Data.Security;
using Brarovo.Front.Api.Devices;
using Brarovo.Front.Api.Exceptions;
using Brarovo.Front.Api.TremolCashRegister.Helpers;
using Brarovo.Front.Api.MelveLio;
using Brarovo.Front.Api.MelveLio.Helpers;
using Brarovo.Front.Api.MelveLio.Storage;
using Brarovo.Front.Api.MelveLio.TremolCashRegisterTypes;
using Brarovo.Front.Api.MelveLio.TremolExecuteCommands;
using Brarovo.Front.Api.UI;
using Brarovo.Front.Api.BelsaViaDriverPlugin.Helpers;
using Brarovo.Front.Api.MelveLio.Windows.Models;
using Brarovo.Front.Api.MelveLio.Resourses;
using Brarovo.Front.Api.Data.Print;
using TremolCashRegisterTypes = Brarovo.Front.Api.MelveLio.TremolCashRegisterTypes;


namespace Brarovo.Front.Api.TremolCashRegister.TremolCashRegister
// ReSharper restore once CheckNamespace
{
    /// <summary>
    /// внесения\выемки\спецчек\кассовый чек
    /// </summary>
    internal sealed partial class TremolCashRegister : ICashRegister
    {
        // Максимальная длина строки из всех символов с учетом пробелов, для рассчетов
        private const int MAX_LENGTH_IN_LINE = 34;
        private const string _address = "http://LocalHost:4444/";

        /// <summary>
        /// Set once and used with DeviceName in log lines so each entry names the device instance.
        /// </summary>
        private readonly Guid _deviceId;
        private CashRegisterSettings _cashRegisterSettings;
        private bool _isCom;
        private int _ipPort;
        private string _baudRate;
        private readonly Storage _storage;
        private string _fiscalReceiptCount = "";
        private string _unp = "";
        private const string FR_PROCESS_NAME = "FPcore";
        private const int PERCENTAGE_DISCOUNT_DEFAULT = 0;
        private const string PARTIAL_PAYMENT_VAT_DEFAULT = "Б";

        // '1'-'30' OPERATOR NO.
        const int OPER_NUMB = 1;
        // '0000'-'9999' PASSWORD
        const string OPER_PASS = "0000";

        const string DEFAULT_VALUE = "0000000000000";

        #region Implementation of ICashRegister
        /// <summary>
        /// Вызывается, когда отсутствуют задания на кассовый аппарат.
        /// </summary>
        /// <param name="timeToIdle"> Таймаут (время в состоянии IDLE) для кассового аппарата по умолчанию. </param>
        public void CustomerDisplayIdle(TimeSpan timeToIdle)
        {
            // for example
            PluginContext.Log.InfoFormat(MethodBase.GetCurrentMethod().Name + " :: Device: {0} ({1}).", DeviceName, _deviceId);
        }

        /// <summary>
        /// Выводит текст на экран кассового аппарата.
        /// </summary>
        public void CustomerDisplayText(CustomerDisplayTextTask task)
        {
            // for example
            PluginContext.Log.InfoFormat(MethodBase.GetCurrentMethod().Name + " :: Device: {0} ({1}).", DeviceName, _deviceId);
        }

        /// <summary>
        /// The result starts as "OK" and is returned unchanged on success; any exception is logged
        /// and rethrown, so the caller never receives a failure result from the return.
        /// </summary>
        public DirectIoResult DirectIo(DirectIoTask task, IUser cashier)
        {
            // Определяем команду
            if (task.Command == null)
            {
                // nameof(task.Command) evaluates to "Command", which becomes the exception's
                // parameter name.
                throw new ArgumentNullException(nameof(task.Command));
            }

            DirectIoResult directIoResult = new DirectIoResult(new Document(), "OK");

            PluginContext.Log.Info($"{MethodBase.GetCurrentMethod().Name} :: '{DeviceName} ({DeviceId})' started.");
            try
            {
                // The TryParse return value is ignored, so a name that doesn't parse leaves
                // command at the enum's zero value and the switch runs with that value.
                Enum.TryParse(task.Command.Name, out TremolCashRegisterTypes.DirectIoCommands command);
                // A command with no case here performs no device action, and the method still
                // returns the "OK" result.
                switch (command)
                {
                    case TremolCashRegisterTypes.DirectIoCommands.PrintLastReceipt:
                        PluginContext.Log.Info($"{MethodBase.GetCurrentMethod().Name} (PrintLastReceipt) :: '{DeviceName} ({DeviceId})' started.");
                        PluginDirectIoHelpers.PrintDuplicateReceipt(fP);
                        break;
                    case TremolCashRegisterTypes.DirectIoCommands.PrintDiagnosticInfo:
                        PluginDirectIoHelpers.PrintDiagnosticInformation(fP);
                        break;
                    case TremolCashRegisterTypes.DirectIoCommands.PrintDetailedReportByDate:

                        // Параметры для отчёта
                        PluginStartWindowHelpers.StartWindow(command);
                        // Blocks the calling thread until the parameter window's thread ends;
                        // GetResult must only be read after this join.
                        PluginStartWindowHelpers.ThreadJoin();
                        var resultDetailedReport = PluginStartWindowHelpers.GetResult();
                        // A null result means no parameters came back from the window, so no
                        // report is printed and the command fails.
                        if (resultDetailedReport == null)
                        {
                            throw new PaymentActionFailedException(Resource.CommandUnSuccessfulString ?? "", false);
                        }

                        // Uses the overload without a command argument, unlike the other two
                        // report cases, which pass their command explicitly.
                        PluginDirectIoHelpers.PrintReport(fP, resultDetailedReport);
                        break;
                    // Runs straight away with the fixed operator number and password, with no
                    // parameter window.
                    case TremolCashRegisterTypes.DirectIoCommands.DailyReceivedSalesAmountsByOperatorRes:
                        PluginDirectIoHelpers.DailyReceivedSalesAmountsByOperatorRes(fP, OPER_NUMB, OPER_PASS);
                        break;
                    case TremolCashRegisterTypes.DirectIoCommands.PrintBriefFMPaymentsReportByDate:

                        // Параметры для отчёта
                        PluginStartWindowHelpers.StartWindow(command);
                        PluginStartWindowHelpers.ThreadJoin();
                        var resultBriefFMPayments = PluginStartWindowHelpers.GetResult();
                        if (resultBriefFMPayments == null)
                        {
                            throw new PaymentActionFailedException(Resource.CommandUnSuccessfulString ?? "", false);
                        }

                        // The command value tells PrintReport which report to produce from the
                        // same window result type.
                        PluginDirectIoHelpers.PrintReport(fP, resultBriefFMPayments, TremolCashRegisterTypes.DirectIoCommands.PrintBriefFMPaymentsReportByDate);
                        break;
                    case TremolCashRegisterTypes.DirectIoCommands.PrintOrStoreEJByRcpNum:

                        // Параметры для отчёта
                        PluginStartWindowHelpers.StartWindow(command);
                        PluginStartWindowHelpers.ThreadJoin();
                        var resultOrStoreEJByRcpNum = PluginStartWindowHelpers.GetResult();
                        if (resultOrStoreEJByRcpNum == null)
                        {
                            throw new PaymentActionFailedException(Resource.CommandUnSuccessfulString ?? "", false);
                        }

                        PluginDirectIoHelpers.PrintReport(fP, resultOrStoreEJByRcpNum, TremolCashRegisterTypes.DirectIoCommands.PrintOrStoreEJByRcpNum);
                        break;
                }
            }
            catch (Exception e)
            {
                // Combines the localized failure text for the current UI culture with the
                // exception's message on a new line.
                directIoResult.Message =
                    Resource.ResourceManager.GetString("CommandUnSuccessfulString", CultureInfo.CurrentCulture) + Environment.NewLine + e.Message;
                PluginContext.Log.Error($"{MethodBase.GetCurrentMethod().Name} ::  {DeviceName} ({DeviceId})", e);
                // Rethrows with the original stack trace after logging.
                throw;
            }

            return directIoResult;
        }

        /// <summary>
        /// Prints nothing on the device; it only logs and returns the current register data.
        /// </summary>
        public CashRegisterResult DoBillCheque(BillTask billTask, IViewManager viewManager)
        {
            PluginContext.Log.InfoFormat(MethodBase.GetCurrentMethod().Name + " :: Device: {0} ({1}).", DeviceName, _deviceId);

            return GetCashRegisterData();
        }

        /// <summary>
        /// Перед этой задачей касса закрыта, поэтому метод обязательно должен открыть сессию.
        /// </summary>
        /// <param name="task">
        /// Содержит информацию о выполняемом задании.
        /// Если запускается создание сессии по Z-отчету автоматически, то в задании будет переменная автоматического режима;
        /// Если задание вызвано для печати Z-отчета, то задание будет пустое (null);
        /// Если задание вызвано для открытия сессии при начале работы
        ///  (по умолчанию автоматически создаётся задание на открытие сессии для каждого предпринятого действия с кассой (PayIn, PayOut, печать документов)),
        /// то в задании будет переменная отсутствия режима (any of the AutomodeInfo properties will be equal to null);
        /// </param>
        /// <param name="cashier">Оператор, для которого открывается сессия.</param>
        /// <param name="viewManager">Менеджер, который следит за диспетчеризацией потока.</param>
        /// <returns> Информация о касcовом аппарате в определенный момент времени и список платежей на этом аппарате </returns>
        public CashRegisterResult DoOpenSession(OpenSessionTask task, IUser cashier, IViewManager viewManager)
        {
            PluginHelpers.Debug(PluginContext.Log, MethodBase.GetCurrentMethod().Name + " :: started.");

            // Runs before the "Session opened" log, so that line is written only after
            // CheckStarted returns without throwing.
            CheckStarted();

            PluginContext.Log.InfoFormat("Device: {0} ({1}). Session opened.", DeviceName, _deviceId);

            PluginHelpers.Debug(PluginContext.Log, MethodBase.GetCurrentMethod().Name + " :: finished.");
            return GetCashRegisterData();
        }

        public CashRegisterResult DoPayIn(PayInTask task, IUser cashier, IViewManager viewManager)
        {
            PluginHelpers.Debug(PluginContext.Log, $"{MethodBase.GetCurrentMethod().Name} {task.Sum} :: started.");

            // The "F2" format string requests two decimal places for the deposited amount.
            var cash = SalesHelper.DecimalToFormattedStrings(task.Sum, "F2");

            // Unlike DoPayOut, the device call is wrapped in FiscalCommand, and this method has no
            // catch blocks of its own.
            FiscalCommand(() =>
            {
                ExecuteCommands.ReceivedOnAccount_PaidOut(fP, OPER_NUMB, OPER_PASS, cash, TremolCashRegisterTypes.PrintAvailability.Yes, "In");
            });

            PluginContext.Log.InfoFormat("Device: '{0} ({1})'. PayIn.", DeviceName, _deviceId);
            PluginHelpers.Debug(PluginContext.Log, $"{MethodBase.GetCurrentMethod().Name} {task.Sum} :: finished. cash : {cash}");

            return GetCashRegisterData();
        }

        public CashRegisterResult DoPayOut(PayOutTask task, IUser cashier, IViewManager viewManager)
        {
            PluginHelpers.Debug(PluginContext.Log, $"{MethodBase.GetCurrentMethod().Name} {task.Sum} :: started.");

            // Pay-out reuses the same device command as pay-in, but passes the formatted amount
            // with a leading minus sign and "Out" in place of "In".
            var cash = "-" + SalesHelper.DecimalToFormattedStrings(task.Sum, "F2");

            try
            {
                ExecuteCommands.ReceivedOnAccount_PaidOut(fP, OPER_NUMB, OPER_PASS, cash, TremolCashRegisterTypes.PrintAvailability.Yes, "Out");
            }
            catch (SException exception)
            {
                PluginContext.Log.Error($"{MethodBase.GetCurrentMethod().Name} ::", exception);
                HandleException.Exception(exception);
                PluginContext.Operations.AddWarningMessage("ERROR :" + exception.Message, "TremolCashRegisterDriverPlugin", null);
            }
            catch (System.Exception exception)
            {
                PluginContext.Log.Error($"{MethodBase.GetCurrentMethod().Name} ::", exception);
                throw new PaymentActionFailedException(Resource.ResourceManager.GetString("CommandNotExecutedString"), false);
            }

            PluginContext.Log.InfoFormat("Device: '{0} ({1})'. PaidOut.", DeviceName, _deviceId);
            PluginHelpers.Debug(PluginContext.Log, $"{MethodBase.GetCurrentMethod().Name} {task.Sum} :: finished. cash : {cash}");

            // Reached after success or after a handled SException, so the caller receives fresh
            // register data in both cases.
            return GetCashRegisterData();
        }
        #endregion
    }
}
