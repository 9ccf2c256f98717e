/*
 * Wraps one device object, built from a server address, and sends every device call through a
 * single shared lock, so only one command runs at a time across threads. Initialize applies the
 * TCP settings, reads the status and then reads the unit numbers that fill SerialNumber and
 * PINNumber. OpenCreditNote sends PINNumber, so that read has to run before it. Setup and query
 * calls go through ExecuteCommand, which retries once after one second when the failure yields no
 * description. Receipt steps go through FiscalCommand, which cancels the open receipt and throws a
 * DeviceException. Dispose closes the server connection.
 */
using Brarovo.Front.Api.Data.Device.Results;
using Brarovo.Front.Api.Exceptions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using LansaNex;

namespace Brarovo.Front.Api.MelveLio.Tremol
{
    class TremolWorker : IDisposable
    {
        /// <summary>
        /// Resolved from PluginContext on every access rather than cached.
        /// </summary>
        private static ILog Log => PluginContext.Log;
        /// <summary>
        /// The only lock the wrappers take, so every call on fp is serialized on this object.
        /// </summary>
        private readonly object lockExecuteCommand1 = new object();
        private readonly object lockExecuteCommand2 = new object();
        private readonly object lockExecuteCommand3 = new object();
        private readonly object lockExecuteCommand4 = new object();

        FP fp;
        /// <summary>
        /// SerialNumber and PINNumber are set only by ReadCUnumbers and stay null until it
        /// succeeds.
        /// </summary>
        public string SerialNumber;
        public string PINNumber;

        public TremolWorker(string serverAddress)
        {
            serverAddress += serverAddress.EndsWith("/") ? "" : "/";
            fp = new FP
            {
                ServerAddress = serverAddress
            };
            if (PluginHelpers.DebugModeFull)
            {
                fp.useDebugOutput = true; //Optional
            }
            Log.Info("FPCore information:");
            Log.Info($" - VersionDef  : {fp.VersionDef}");
            Log.Info($" - VersionCore : {fp.VersionCore}");
        }

        /// <summary>
        /// The order matters: the TCP settings are applied first, so that the status and
        /// unit-number reads reach that device. Any exception, including a DeviceException from the
        /// wrappers, turns into false, and the wrappers have already logged the cause.
        /// </summary>
        internal bool Initialize(string addr, int port, string password = null)
        {
            try
            {
                this.ServerSetDeviceTcpSettings(addr, port, password);
                this.ReadStatus();
                this.ReadCUnumbers();

                return true;
            }
            catch
            {
                return false;
            }
        }

        public void CancelReceipt()
        {
            ExecuteCommand(() => fp.CancelReceipt());
        }

        /// <summary>
        /// Cancels a fiscal receipt left open, so the next OpenReceipt starts from a closed state.
        /// A failed status read propagates as a DeviceException.
        /// </summary>
        public void CheckStatusBeforeFiscal()
        {
            if (this.ReadStatus().Opened_Fiscal_Receipt)
            {
                Log.Warn("TremolWorker.CheckStatusBeforeFiscal :: Opened Fiscal Receipt already exist. Try close and continue.");
                CancelReceipt();
            }
        }
        public DailyAmountsByVATRes ReadDailyAmountsByVAT()
        {
            return ExecuteCommand(() => {
                Log.Info("ReadDailyAmountsByVAT :: ");
                return fp.ReadDailyAmountsByVAT();
            });
        }
        public void DailyReport()
        {
            ExecuteCommand(() => {
                Log.Info("DailyReport :: ");
                fp.DailyReport();
            });
        }
        public string ServerSetDeviceTcpSettings(string addr, int port, string password)
        {
            return ExecuteCommand(() => {
                Log.Info($"ServerSetDeviceTcpSettings :: Printer TCP settings {addr}, {port}");
                return fp.ServerSetDeviceTcpSettings(addr, port, password);
            });
        }
        public string ServerSetDeviceSerialPortSettings(string serialPort, int baudRate)
        {
            return ExecuteCommand(() => {
                Log.Info($"ServerSetDeviceSerialPortSettings :: Printer Serial settings {serialPort}, {baudRate}");
                return fp.ServerSetDeviceSerialPortSettings(serialPort, baudRate);
            });
        }
        public StatusRes ReadStatus()
        {
            return ExecuteCommand(() => {
                Log.Debug("ReadStatus");
                return fp.ReadStatus();
            });
        }
        public void ReadCUnumbers()
        {
            ExecuteCommand(() => {
                Log.Debug("ReadCUnumbers");
                // Both numbers are copied while the lock is still held, so another command cannot
                // interleave between the read and the assignment.
                var res = fp.ReadCUnumbers();
                this.SerialNumber = res.SerialNumber;
                this.PINNumber = res.PINnumber;
            });
        }

        /// <summary>
        /// Uses FiscalCommand even though it only reads, so a failure here also cancels the current
        /// receipt.
        /// </summary>
        public CurrentReceiptInfoRes ReadCurrentReceiptInfo()
        {
            return FiscalCommand(() =>
            {
                return fp.ReadCurrentReceiptInfo();
            });
        }
        public CloseReceiptRes CloseReceipt()
        {
            return FiscalCommand(() =>
            {
                return fp.CloseReceipt();
            });
        }

        public void SellPLUfromExtDB(string productName, OptionVATClass vatName, decimal resultSum, string measureUnit, string hsCode, string hsName, decimal vatGr, decimal amount, decimal discount)
        {
            FiscalCommand(() =>
            {
                fp.SellPLUfromExtDB(productName, vatName, resultSum, measureUnit, hsCode, hsName, vatGr, amount, discount);
            });
        }
        /// <summary>
        /// The taxpayer name comes from PluginHelpers and the PIN comes from the earlier
        /// ReadCUnumbers call. The other customer fields are sent as empty strings.
        /// </summary>
        public void OpenCreditNote(string address, string orderNumber, string relatedInvoiceNum)
        {
            FiscalCommand(() =>
            {
                fp.OpenCreditNoteWithFreeCustomerData(
                    PluginHelpers.TaxpayerName,
                    this.PINNumber,
                    string.Empty,
                    address,
                    string.Empty,
                    string.Empty,
                    relatedInvoiceNum,
                    orderNumber
                );
            });
        }

        public DateTime ReadDateTime()
        {
            // Passes the method group directly, because it already matches Func<DateTime>.
            return FiscalCommand(fp.ReadDateTime);
        }

        public void OpenReceipt(string orderNumber)
        {
            FiscalCommand(() =>
            {
                fp.OpenReceipt(OptionReceiptFormat.Brief, orderNumber);
            });
        }
        public string ServerCloseDeviceConnection()
        {
            return ExecuteCommand(() =>
                        {
                            Log.Debug("ServerCloseDeviceConnection");
                            return fp.ServerCloseDeviceConnection();
                        });
        }

        /// <summary>
        /// A failure while closing surfaces from Dispose as a DeviceException.
        /// </summary>
        public void Dispose()
        {
            this.ServerCloseDeviceConnection();
        }

        /// <summary>
        /// Makes no retry. On any exception it logs through HandleException and cancels the
        /// receipt. It then throws a DeviceException whose message is the descriptions joined by
        /// newlines, which is an empty message when the list is empty.
        /// </summary>
        private void FiscalCommand(Action action)
        {
            try
            {
                
                lock (lockExecuteCommand1)
                {
                    action.Invoke();
                }
            }
            catch (Exception x)
            {
                var desc = HandleException(x);

                // The cancel goes through ExecuteCommand. If the cancel also fails, its
                // DeviceException propagates instead of the one built below.
                ExecuteCommand(() => fp.CancelReceipt());
                throw new DeviceException(string.Join("\n", desc));
            }
        }

        private T FiscalCommand<T>(Func<T> func)
        {
            try
            {
                lock (lockExecuteCommand1)
                {
                    return func.Invoke();
                }
            }
            catch (Exception x)
            {
                var desc = HandleException(x);
                ExecuteCommand(() => fp.CancelReceipt());
                throw new DeviceException(string.Join("\n", desc));
            }
        }

        /// <summary>
        /// The description list is empty only for an FPException whose STE1 and STE2 are both zero.
        /// In that case the action is tried once more after a one-second pause. Any other failure
        /// throws immediately.
        /// </summary>
        private void ExecuteCommand(Action action)
        {
            try
            {
                lock (lockExecuteCommand1)
                {
                    action.Invoke();
                }

            }
            catch (Exception x)
            {
                var desc = HandleException(x);

                if (desc.Any())
                    throw new DeviceException(string.Join("\n", desc));
                else
                {
                    // The lock was released when the exception left the lock block, so other
                    // threads can use the device during this pause.
                    Thread.Sleep(1000);
                    try
                    {
                        lock (lockExecuteCommand1)
                        {
                            action.Invoke();
                        }
                    }
                    catch(Exception)
                    {
                        PluginContext.Log.Error("ExecuteCommand", x);
                        var desc2 = HandleException(x);
                        throw new DeviceException(string.Join("\n", desc2));
                    }
                }
            }
        }

        private T ExecuteCommand<T>(Func<T> func)
        {
            try
            {
                lock (lockExecuteCommand1)
                {
                    return func.Invoke();
                }
            }
            catch (Exception x)
            {
                // HandleException logs the same exception again, so a failure here appears twice
                // in the log.
                PluginContext.Log.Error("ExecuteCommand", x);
                var desc = HandleException(x);
                
                if (desc.Any())
                    throw new DeviceException(string.Join("\n", desc));
                else
                {
                    Thread.Sleep(1000);
                    try
                    {
                        lock (lockExecuteCommand1)
                        {
                            return func.Invoke();
                        }
                    }
                    catch(Exception)
                    {
                        PluginContext.Log.Error("ExecuteCommand", x);
                        var desc2 = HandleException(x);
                        throw new DeviceException(string.Join("\n", desc2));
                    }
                }
            }
        }
        /// <summary>
        /// Returns at most one description. For example, an FPException with STE1 = 3 and STE2 = 0
        /// gives "STE1 = 3, STE2 = 0". The same exception type with both values at 0 gives an empty
        /// list, which triggers the retry in ExecuteCommand. Any other exception contributes its
        /// Message.
        /// </summary>
        private List<string> HandleException(Exception x)
        {
            Log.Error("Printer Exception", x);

            var outDesc = new List<string>();
            switch (x)
            {
                case SException ex:
                    switch (ex.ErrType)
                    {
                        case SErrorType.FPException:
                            if (ex.STE1 != 0 || ex.STE2 != 0)
                            {
                                outDesc.Add(string.Format("STE1 = {0}, STE2 = {1}", ex.STE1, ex.STE2));
                            }
                            break;

                        default:
                            outDesc.Add(ex.Message);
                            break;
                    }
                    break;

                default:
                    outDesc.Add(x.Message);
                    break;
            }
            return outDesc;
        }
    }
}
