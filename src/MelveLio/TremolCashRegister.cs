/*
 * Implements ICashRegister for a Tremol device reached through a ZFPLabServer address given in
 * settings. It holds the settings, the TremolWorker connection and a connection state. Start
 * copies several setting values into static PluginHelpers fields and connects; Stop closes the
 * connection; Setup validates new settings and restarts only when a compared value changed.
 * Session status and shift totals come from TremolStorage. Several interface members are empty or
 * return empty results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brarovo.Front.Api.Data.Device;
using Brarovo.Front.Api.Data.Device.Results;
using Brarovo.Front.Api.Data.Device.Tasks;
using Brarovo.Front.Api.Data.Security;
using Brarovo.Front.Api.Devices;
using Brarovo.Front.Api.Exceptions;
using Brarovo.Front.Api.UI;
using Brarovo.Front.Api.MelveLio.Resources;
using Brarovo.Front.Api.MelveLio.Tremol;

namespace Brarovo.Front.Api.MelveLio
{
    internal sealed partial class TremolCashRegister : ICashRegister
    {
        private readonly Guid deviceId;
        /// <summary>
        /// Wrapper view of cashRegisterSettings; Start rebuilds it and Setup replaces it, so the
        /// two are kept in step.
        /// </summary>
        private TremolCashRegisterSettings tremolSettings;
        private Data.Device.Settings.CashRegisterSettings cashRegisterSettings;

        private const string DeviceFriendlyName = "Tremol CashRegister";
        /// <summary>
        /// Null until Start succeeds and set back to null by a successful Stop; every device call
        /// goes through it.
        /// </summary>
        private TremolWorker printer;
        public Guid DeviceId => deviceId;
        public string DeviceName => DeviceFriendlyName;
        /// <summary>
        /// Moves Inactive → Connecting → Online (or back to Inactive on a failed connect), and
        /// Disconnecting → Inactive on Stop.
        /// </summary>
        private State state = State.Inactive;

        public TremolCashRegister(Guid deviceId, Data.Device.Settings.CashRegisterSettings cashRegisterSettings)
        {
            this.deviceId = deviceId;
            this.cashRegisterSettings = cashRegisterSettings;
            this.tremolSettings = new TremolCashRegisterSettings(cashRegisterSettings);
        }

        public Data.Device.Results.CashRegisterResult GetCashRegisterData()
        {
            PluginContext.Log.Debug("GetCashRegisterData :: started.");
            var openedShift = PluginHelpers.TremolStorage.GetOpenedShift();
            // The device clock is read before the shift check, so even with no open shift a
            // connected device is required.
            var dateTime = printer.ReadDateTime();
            if (openedShift == null)
            {
                // With no open shift, every total is null and only the device time is reported.
                return new CashRegisterResult(null, null, null, null, null, null, null, dateTime.ToString());
            }
            PluginContext.Log.Debug("GetCashRegisterData :: finished.");
            return new CashRegisterResult(openedShift.CashSum, openedShift.TotalIncomeSum, openedShift.ShiftNum, printer.SerialNumber,null, null, null, dateTime.ToString());
        }

        public Data.Device.Settings.CashRegisterDriverParameters GetCashRegisterDriverParameters()
        {
            // Fixed capabilities: character widths of 44, 42 and 22 per font. Cancellation and
            // bill tasks are reported as unsupported, matching DoBillCheque and DoCorrection
            // below.
            return new Data.Device.Settings.CashRegisterDriverParameters
            {
                CanPrintText = true,
                CanPrintBarcode = true,
                CanPrintLogo = true,
                CanPrintQRCode = true,
                CanUseFontSizes = true,
                Font0Width = 44,
                Font1Width = 42,
                Font2Width = 22,
                IsCancellationSupported = false,
                ZeroCashOnClose = true,
                IsBillTaskSupported = false,
                IsRegisterStatusSupported = true,
                SupportsPayInAfterSessionClose = false,
            };
        }

        public CashRegisterStatus GetCashRegisterStatus(IReadOnlyCollection<CashRegisterStatusField> statusFields)
        {
            // SessionStatus below is derived only from the stored shift, not from the status read
            // here.
            printer.ReadStatus();
            var status = new CashRegisterStatus();
            status.StatusBarInfo = "🖶";
            // 0 means no open shift, 1 means a shift opened more than a day ago, and 2 means a
            // current open shift. For example, a shift opened 25 hours ago gives 1 and one opened
            // 3 hours ago gives 2.
            var sessionStatus = 0;
            // Сессия закрыта
            var openedShift = PluginHelpers.TremolStorage.GetOpenedShift();
            if (openedShift != null)
            {
                if (openedShift.Opened.AddDays(1) < DateTime.Now)
                {
                    sessionStatus = 1; //Сессия уже просрочена
                }
                else
                {
                    sessionStatus = 2; //Сессия открыта
                }
            }
            status.SessionStatus = sessionStatus;
            return status;
        }

        public Data.Device.Results.DeviceInfo GetDeviceInfo()
        {
            // The comment is the localized online text only when Online; otherwise it is the enum
            // name.
            return new DeviceInfo
            {
                State = this.state,
                Comment = state == State.Online ? Language.GetDeviceInfo_Online : state.ToString(),
                Settings = this.cashRegisterSettings
            };
        }

        public QueryInfoResult GetQueryInfo()
        {
            return new QueryInfoResult();
        }

        public bool IsDrawerOpened()
        {
            // The drawer is always reported as open; OpenDrawer, PrintText and RemoveDevice do
            // nothing.
            return true;
        }

        public void OpenDrawer(IUser cashier, IViewManager viewManager)
        {
        }

        public void PrintText(string text)
        {
        }

        public void RemoveDevice()
        {
        }

        public void Start()
        {
            // Rebuilt from cashRegisterSettings so that values stored by Setup before a restart
            // take effect.
            tremolSettings = new TremolCashRegisterSettings(cashRegisterSettings);

            // With no default value selected, "0" is used. "0" turns both debug flags on, "1"
            // turns on only DebugMode, "2" turns both off, and any other name leaves the flags as
            // they were.
            var debugMode = this.tremolSettings.DebugMode.Values?.FirstOrDefault(x => x.IsDefault)?.Name ?? "0";
            switch (debugMode)
            {
                case "0":
                    PluginHelpers.DebugMode = true;
                    PluginHelpers.DebugModeFull = true;
                    break;
                case "1":
                    PluginHelpers.DebugMode = true;
                    PluginHelpers.DebugModeFull = false;
                    break;
                case "2":
                    PluginHelpers.DebugMode = false;
                    PluginHelpers.DebugModeFull = false;
                    break;
            }
            // These static PluginHelpers values are shared with the rest of the plugin; for
            // example, DefaultVAT is the VAT fallback in TremolWorkerAction. The selection-based
            // values are null when nothing is marked default.
            PluginHelpers.DefaultVAT = this.tremolSettings.DefaultVAT.Values?.FirstOrDefault(x => x.IsDefault)?.Name;
            PluginHelpers.TaxpayerName = this.tremolSettings.TaxpayerName.Value;
            PluginHelpers.Header1 = this.tremolSettings.Header1.Value;
            PluginHelpers.Footer1 = this.tremolSettings.Footer1.Value;
            PluginHelpers.PrinterIiko = this.tremolSettings.PrinterIiko.Values?.FirstOrDefault(x => x.IsDefault)?.Name;

            state = State.Connecting;
            PluginContext.Log.Info("Connect to ZFPLabServer " + this.tremolSettings.ZFPLabServerAddr.Value);
            // A trailing slash is added when missing, so "abc" becomes "abc/" and "abc/" stays
            // unchanged.
            printer = new TremolWorker(this.tremolSettings.ZFPLabServerAddr.Value + (this.tremolSettings.ZFPLabServerAddr.Value.EndsWith("/") ? "" : "/"));
            // Int32.Parse throws on a non-numeric port; Setup rejects such ports before storing
            // them.
            if (!printer.Initialize(tremolSettings.CashRegisterIpAddr.Value, Int32.Parse(this.tremolSettings.CashRegisterPort.Value),
                tremolSettings.CashRegisterPassword.Value))
            {
                PluginContext.Log.Error("Device not started.");
                state = State.Inactive;
                // A refused connection sets the state back to Inactive and surfaces as a
                // DeviceException.
                throw new DeviceException("Device not started.");
            }
            state = State.Online;
            PluginContext.Log.Info("Device started.");
        }

        public void Stop()
        {
            state = State.Disconnecting;
            try
            {
                // Any exception here, including a null printer when Start never succeeded, is
                // logged rather than thrown, and the finally block sets the state to Inactive in
                // every case.
                var err = this.printer.ServerCloseDeviceConnection();
                PluginContext.Log.Info("Device stopped. " + err);
                this.printer = null;
            }
            catch (Exception e)
            {
                PluginContext.Log.Error("Error on stopping device", e);
            }
            finally
            {
                state = State.Inactive;
            }
        }

        public void Setup(Data.Device.Settings.DeviceSettings newSettings)
        {
            // The cast throws if the settings are not CashRegisterSettings.
            var newTremolSettings = new TremolCashRegisterSettings((Data.Device.Settings.CashRegisterSettings)newSettings);
            // The port is checked before anything is changed, so a non-numeric port leaves the old
            // settings and connection in place.
            if (!int.TryParse(newTremolSettings.CashRegisterPort.Value, out _))
            {
                throw new DeviceException(Language.Setup_ValueShouldBeFigure);
            }

            // Compares the connection values and every value Start copies into PluginHelpers,
            // using ordinal string equality; an unselected option compares as an empty string.
            // Settings outside this list, such as Font0Width, are stored without a restart.
            var needRestart = !tremolSettings.CashRegisterPassword.Value.Equals(newTremolSettings.CashRegisterPassword.Value)
                || !tremolSettings.CashRegisterIpAddr.Value.Equals(newTremolSettings.CashRegisterIpAddr.Value)
                || !tremolSettings.CashRegisterPort.Value.Equals(newTremolSettings.CashRegisterPort.Value)
                || !tremolSettings.ZFPLabServerAddr.Value.Equals(newTremolSettings.ZFPLabServerAddr.Value)
                || !tremolSettings.Footer1.Value.Equals(newTremolSettings.Footer1.Value)
                || !tremolSettings.Header1.Value.Equals(newTremolSettings.Header1.Value)
                || !tremolSettings.TaxpayerName.Value.Equals(newTremolSettings.TaxpayerName.Value)
                || (tremolSettings.DebugMode.Values?.FirstOrDefault(x => x.IsDefault)?.Name ?? string.Empty)
                    != (newTremolSettings.DebugMode.Values?.FirstOrDefault(x => x.IsDefault)?.Name ?? string.Empty)
                || (tremolSettings.DefaultVAT.Values?.FirstOrDefault(x => x.IsDefault)?.Name ?? string.Empty)
                    != (newTremolSettings.DefaultVAT.Values?.FirstOrDefault(x => x.IsDefault)?.Name ?? string.Empty)
                || (tremolSettings.PrinterIiko.Values?.FirstOrDefault(x => x.IsDefault)?.Name ?? string.Empty)
                    != (newTremolSettings.PrinterIiko.Values?.FirstOrDefault(x => x.IsDefault)?.Name ?? string.Empty);

            if (needRestart)
            {
                // Stop runs before the fields are swapped and Start runs after, because Start
                // rebuilds tremolSettings from the new cashRegisterSettings.
                Stop();
            }
            cashRegisterSettings = (Data.Device.Settings.CashRegisterSettings)newSettings;
            tremolSettings = newTremolSettings;
            if (needRestart)
            {
                Start();
            }
        }

        public CheckFfd12MarkingResult CheckFfd12Marking(CheckFfd12MarkingTask task)
        {
            return new CheckFfd12MarkingResult();
        }

        public void CustomerDisplayIdle(TimeSpan timeToIdle)
        {
        }

        public void CustomerDisplayText(CustomerDisplayTextTask task)
        {
        }

        public CashRegisterResult DoBillCheque(BillTask billTask, IViewManager viewManager)
        {
            // Bill tasks are reported as unsupported, so this returns an all-null result.
            return new CashRegisterResult(null, null, null, null, null, null, null, null);
        }

        public void DoCorrection(CorrectionTask task, IViewManager viewManager)
        {
            // Corrections always throw, with a localized message.
            throw new NotImplementedException(Language.ThisActionCantBeExecuted);
        }

        public DirectIoResult DirectIo(CommandExecute execute)
        {
            return new DirectIoResult();
        }
    }
}
