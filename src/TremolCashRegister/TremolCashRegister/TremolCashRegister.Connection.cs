/*
 * Manages the connection lifecycle of a Tremol fiscal cash register driver. The constructor stores
 * the device settings, OpenDevice points the shared device object at either a serial port or a TCP
 * endpoint, and Stop closes that connection and resets the state. Device calls are wrapped in
 * FiscalCommand, which logs them and, on any exception, cancels the current receipt and rethrows
 * as PaymentActionFailedException. CheckStarted and InitInvoice both follow a command with a
 * status read. The device object is a static field, so every instance and the static helpers share
 * one connection.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Brarovo.Front.Api.Data.Device;
using Brarovo.Front.Api.Data.Device.Results;
using Brarovo.Front.Api.Data.Device.Settings;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Print;
using Brarovo.Front.Api.Data.Security;
using Brarovo.Front.Api.Devices;
using Brarovo.Front.Api.Exceptions;
using Brarovo.Front.Api.UI;
using Brarovo.Front.Api.TremolCashRegister.Helpers;
using Brarovo.Front.Api.MelveLio;
using Brarovo.Front.Api.MelveLio.Models;
using Brarovo.Front.Api.MelveLio.Resourses;
using Brarovo.Front.Api.MelveLio.TremolCashRegisterTypes;
using Brarovo.Front.Api.MelveLio.TremolExecuteCommands;
using Brarovo.Front.Api.MelveLio.Windows.Models;

namespace Brarovo.Front.Api.TremolCashRegister.TremolCashRegister
{
    internal sealed partial class TremolCashRegister : ICashRegister
    {
        /// <summary>
        /// Состояние драйвера ККМ
        /// </summary>
        private Data.Device.State _state = Data.Device.State.Stopped;

        /// <summary>
        /// Идентификатор ККМ
        /// </summary>
        public Guid DeviceId { get { return _deviceId; } }

        /// <summary>
        /// Наименование устройства ККМ
        /// </summary>
        public string DeviceName { get { return _cashRegisterSettings.FriendlyName; } }

        /// <summary>
        /// Параметры подключения к ККМ
        /// </summary>
        private string _ipAddress = string.Empty;

        /// <summary>
        /// Название СОМ порта
        /// </summary>
        private string _comPort = string.Empty;

        /// <summary>
        /// Ппроль ККМ
        /// </summary>
        private static string _password = "0000";

        /// <summary>
        /// Объект ККМ Tremol
        /// </summary>
        public static dynamic fP = null;

        private TremolCashRegisterSettings _tremolCashRegisterSettings = null;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="deviceId">Идентификатор ККМ</param>
        /// <param name="cashRegisterSettings">Параметры ККМ</param>
        public TremolCashRegister(Guid deviceId, CashRegisterSettings cashRegisterSettings)
        {
            _deviceId = deviceId;
            _cashRegisterSettings = cashRegisterSettings;
            _storage = new MelveLio.Storage.Storage();
            // Tremol-specific settings are derived from the same generic settings object kept in
            // _cashRegisterSettings.
            _tremolCashRegisterSettings = new TremolCashRegisterSettings(cashRegisterSettings);
        }

        /// <summary>
        /// Подключить ККМ
        /// </summary>
        private void OpenDevice()
        {
            PluginContext.Log.InfoFormat("{0} :: started", MethodBase.GetCurrentMethod().Name);
            try
            {
                // Any existing connection is closed before new port settings are applied, so
                // switching between COM and TCP starts from a closed connection.
                fP.ServerCloseDeviceConnection();

                if (_isCom)
                {
                    PluginContext.Log.Info(MethodBase.GetCurrentMethod().Name + " :: Connecting by COM to " + _comPort + ", baud is " + _baudRate);
                    // The stored port is a number that gets the "COM" prefix, so "3" becomes
                    // "COM3". The baud rate is kept as a string and parsed here, so a non-numeric
                    // value throws FormatException, which the SException handler below does not
                    // catch.
                    fP.ServerSetDeviceSerialPortSettings("COM" + _comPort, int.Parse(_baudRate));
                }
                else
                {
                    PluginContext.Log.Info(string.Format("{0} :: Connecting by TCP/IP to {1}:{2}", MethodBase.GetCurrentMethod().Name, _ipAddress, _ipPort));

                    // The password is sent only with the TCP settings; the serial branch does not
                    // use it.
                    fP.ServerSetDeviceTcpSettings(_ipAddress, _ipPort, _password);
                }
            }
            catch (SException e)
            {
                HandleException.Exception(e);
                // SException is logged through HandleException and then surfaced to callers as
                // DeviceException with the original message.
                throw new DeviceException(Resource.OpenDeviceError + ": " + e.Message);
            }
            PluginContext.Log.Info(MethodBase.GetCurrentMethod().Name + " :: finished.");
        }

        public void Stop()
        {
            PluginHelpers.Debug(PluginContext.Log, MethodBase.GetCurrentMethod().Name + " :: started.");
            try
            {
                // The null check makes Stop repeatable. After the first call fP is null, so later
                // calls, including the one from Dispose, do nothing.
                if (fP != null)
                {
                    fP.ServerCloseDeviceConnection();
                    // fP is static, so clearing it here disconnects every instance that shares it,
                    // not only this one.
                    fP = null;
                    PluginContext.Log.Info(string.Format("{0} :: Device: {1} ({2}) was stopped", MethodBase.GetCurrentMethod().Name, DeviceName, _deviceId));
                    _state = Data.Device.State.Stopped;
                }
            }
            catch (SException e)
            {
                HandleException.Exception(e);
                // This message carries the error type, while OpenDevice carries the exception
                // message.
                throw new DeviceException(String.Format("{0}: {1}", Resource.OpenDeviceError, e.ErrType));
            }
            catch (Exception e)
            {
                PluginContext.Log.Error(String.Format("{0}: {1} ({2}) internal error.", MethodBase.GetCurrentMethod().Name, DeviceName, DeviceId));
                PluginContext.Log.Error(e.Message);
                // Other failures are logged and not rethrown. The state becomes Error, and fP
                // stays set if the close call itself threw.
                _state = Data.Device.State.Error;
            }
            PluginHelpers.Debug(PluginContext.Log, MethodBase.GetCurrentMethod().Name + " :: finished.");
        }

        private void CheckStarted()
        {
            // The precondition is checked before any device traffic, so a stopped or failed driver
            // never sends the status query.
            if (_state != Data.Device.State.Started)
            {
                throw new DeviceNotStartedException(Resource.ResourceManager.GetString("DeviceNotStartedString", CultureInfo.CurrentCulture));
            }
            StatusRes status = null;
            FiscalCommand(() =>
            {
                // The status is assigned inside the lambda through the captured local variable,
                // which is why it is declared null just above.
                ExecuteCommands.ReadStatus(fP, out status);
            });

            // A command failure has already thrown before this point, so status is set here; an
            // open receipt or fiscal memory error left from earlier work is cancelled.
            if (status.FM_error || status.Opened_Fiscal_Receipt)
            {
                ExecuteReceipt.CancelReceipt(fP);
            }
        }

        internal static void FiscalCommand(Action action)
        {
            // The name of the delegate's method is used only to label the started and finished log
            // lines.
            var methodName = PluginHelpers.GetMethodName(action.GetMethodInfo().Name);
            PluginHelpers.Debug(PluginContext.Log, MethodBase.GetCurrentMethod().Name + "." + methodName + " :: started");
            try
            {
                action();
            }
            catch (SException e)
            {
                HandleException.Exception(e);
                // Cancelling the receipt on failure keeps the device from being left with a
                // half-built receipt. The cancel call is outside any handler, so an exception from
                // it replaces the PaymentActionFailedException.
                ExecuteReceipt.CancelReceipt(fP);
                throw new PaymentActionFailedException("Error : " + e.Message + ", " + Resource.ResourceManager.GetString("CommandNotExecutedString"));
            }
            catch (Exception e)
            {
                PluginContext.Log.Error(MethodBase.GetCurrentMethod().Name + " ::", e);
                ExecuteReceipt.CancelReceipt(fP);
                throw new PaymentActionFailedException(Resource.ResourceManager.GetString("CommandNotExecutedString"));
            }
            PluginHelpers.Debug(PluginContext.Log, MethodBase.GetCurrentMethod().Name + "." + methodName + " :: finished");
        }
        internal static void InitInvoice(IViewManager viewManager)
        {
            var invoiceNumberStartResult = (NumberInputDialogResult)viewManager.ShowInputDialog(Resource.EnterBeginningInvoiceNumber,
                InputDialogTypes.IntegerNumber);
            var invoiceNumberEndResult = (NumberInputDialogResult)viewManager.ShowInputDialog(Resource.EnterEndInvoiceNumber, InputDialogTypes.IntegerNumber);

            // Both dialogs are always shown. If either is cancelled and returns null, the method
            // stops with a notification before any device command is sent.
            if (invoiceNumberStartResult == null || invoiceNumberEndResult == null)
            {
                PluginContext.Operations.AddNotificationMessage(Resource.TremolFiscalDriverPluginString, Resource.ButtonTextCancel);
                return;
            }

            var invoiceNumberStart = invoiceNumberStartResult.Number;
            var invoiceNumberEnd = invoiceNumberEndResult.Number;

            // The two numbers are passed to the device exactly as entered, with no ordering check
            // here.
            FiscalCommand(() => ExecuteCommands.SetInvoiceRange(fP, invoiceNumberStart, invoiceNumberEnd));

            StatusRes infoRes = null;
            FiscalCommand(() => ExecuteCommands.ReadStatus(fP, out infoRes));
            // Command failures have already thrown inside FiscalCommand. Reaching this line means
            // the device answered, so an FM_error flag is reported as a warning rather than
            // thrown.
            if (infoRes.FM_error)
            {
                PluginContext.Operations.AddWarningMessage(Resource.TremolFiscalDriverPluginString, Resource.ExecutedNotSuccessfullyString);
                return;
            }

            PluginContext.Operations.AddNotificationMessage(Resource.TremolFiscalDriverPluginString, Resource.ExecutedSuccessfullyString);
        }

        #region IDispose implementation

        public void Dispose()
        {
            // Disposing delegates to Stop, so it closes the shared static connection for all
            // instances.
            Stop();
        }

        #endregion
    }
}
