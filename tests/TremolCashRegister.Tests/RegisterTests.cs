/*
 * Checks the factory's default settings and the driver's lifecycle: starting over TCP/IP or COM,
 * stopping, restarting through Setup and refusing bad connections. It also covers the data,
 * status, query, drawer and bill calls that read the device. Each test builds its own Register,
 * whose constructor resets the shared device, and calls Started only where the device must be
 * running.
 */
using System;
using System.Linq;
using Brarovo.Front.Api.Data.Device;
using Brarovo.Front.Api.Data.Device.Settings;
using Brarovo.Front.Api.Data.Device.Tasks;
using Brarovo.Front.Api.Data.Security;
using Brarovo.Front.Api.Exceptions;
using Tests;
using Xunit;

namespace TremolCashRegister.Tests
{
    public class RegisterTests
    {
        /// <summary>
        /// Fixes the layout a user sees: the five connection settings in this order, so that
        /// settings.Settings[2] is the baud-rate list, plus payment types 0 to 2 and the four tax
        /// groups А to Г.
        /// </summary>
        [Fact]
        public void DefaultSettingsOfferTheConnectionsPaymentTypesAndTaxItems()
        {
            var register = new Register();
            var settings = (CashRegisterSettings)register.Factory.DefaultDeviceSettings;

            Assert.Equal("Tremol Cash Register Driver", settings.FactoryCode);
            Assert.Equal(new[] { "DeviceConnectionChoiceSetting", "ComPortSetting", "TremolCashRegisterCOMBaudRate", "TremolCashIPAddress", "TremolCashIPPort" },
                settings.Settings.Select(s => s.Name));
            Assert.Equal(new[] { "9600", "19200", "38400", "57600", "115200" },
                ((DeviceCustomEnumSetting)settings.Settings[2]).Values.Select(v => v.Label));
            Assert.Equal(42m, settings.Font0Width.Value);
            Assert.Equal("", settings.OfdProtocolVersion.Values.Single().Name);
            Assert.Equal(new[] { "0 Cash", "1 Card", "2 InternalService" }, settings.FiscalRegisterPaymentTypes.Select(p => p.Id + " " + p.Name));
            Assert.Equal(new[] { "А", "Б", "В", "Г" }, settings.FiscalRegisterTaxItems.Select(t => t.TaxName));

            // Create alone, without Start, already provides the device name.
            var cashRegister = register.Factory.Create(register.DeviceId, register.Settings);
            Assert.Equal("Tremol Cash Register Driver", cashRegister.DeviceName);
        }

        [Fact]
        public void StartByTcpWithTheDefaultsKeepsTheDeviceRatesAndStopDisconnects()
        {
            var register = new Register();
            // A second device set to COM port 4 is only created, never started, and the first
            // device must keep working after it.
            var other = Register.Copy(register.Settings);
            SavedSettings.Choose(other, "DeviceConnectionChoiceSetting", "COM");
            Register.Number(other, "ComPortSetting").Value = 4;
            register.Started();
            register.Factory.Create(Guid.NewGuid(), other);
            // Stop followed by Start must bring the same driver back to Started.
            register.CashRegister.Stop();
            register.CashRegister.Start();

            Assert.Equal(State.Started, register.CashRegister.GetDeviceInfo().State);
            // Starting keeps the rates already on the device and prints no VAT RATES line, so a
            // start does not rewrite the rates.
            Assert.Equal(new[] { 0m, 20m, 20m, 9m, 0m }, register.Device.VatRates.Values);
            Assert.DoesNotContain(register.Device.Journal, l => l.StartsWith("VAT RATES"));

            register.CashRegister.Stop();
            // Stop disconnects from the device as well as marking the driver Stopped.
            Assert.False(register.Device.Connected);
            Assert.Equal(State.Stopped, register.CashRegister.GetDeviceInfo().State);
        }

        [Fact]
        public void StartByComAndSetupRestartsOnAChangedConnection()
        {
            var register = new Register("COM");
            register.Started();
            Assert.Equal(State.Started, register.CashRegister.GetDeviceInfo().State);

            var settings = Register.Copy(register.Settings);
            SavedSettings.Choose(settings, "DeviceConnectionChoiceSetting", "TCP/IP");
            // Setup with a changed connection restarts the driver over TCP/IP, as the log line
            // shows, and leaves it Started.
            register.CashRegister.Setup(settings);

            Assert.Contains(register.Front.Log.Lines, l => l.Contains("Connecting by TCP/IP to 127.0.0.1:8000"));
            Assert.Equal(State.Started, register.CashRegister.GetDeviceInfo().State);

            var wrongPort = new Register("COM");
            Register.Number(wrongPort.Settings, "ComPortSetting").Value = 4;
            // With port 4, Start throws DeviceNotStartedException and the state stays Stopped.
            Assert.Throws<DeviceNotStartedException>(() => wrongPort.Started());
            Assert.Equal(State.Stopped, wrongPort.CashRegister.GetDeviceInfo().State);

            var noBaudRate = new Register("COM");
            // Clearing the baud-rate choice also makes a COM start fail.
            SavedSettings.Choose(noBaudRate.Settings, "TremolCashRegisterCOMBaudRate", null);
            Assert.Throws<DeviceNotStartedException>(() => noBaudRate.Started());
        }

        [Fact]
        public void OpenSessionCancelsAReceiptLeftOpenAndIsRefusedWhenStopped()
        {
            var register = new Register().Started();
            // Another program opens a receipt on the device, and opening a session must cancel it
            // first.
            register.OnDevice("OpenReceipt", "OperNum", 1m, "OperPass", "0000");

            register.CashRegister.DoOpenSession(new OpenSessionTask(), new User(), null);
            Assert.Null(register.Device.OpenReceipt);
            Assert.Contains("RECEIPT CANCELLED", register.Device.Journal);

            register.CashRegister.Stop();
            // Once stopped, the driver refuses to open a session.
            Assert.Throws<DeviceNotStartedException>(() => register.CashRegister.DoOpenSession(new OpenSessionTask(), new User(), null));
        }

        [Fact]
        public void DataStatusInfoQueryParametersDrawerAndBillComeFromTheDevice()
        {
            var register = new Register().Started();
            var cashRegister = register.CashRegister;
            // One cash sale of Tea at 15 × 2 = 30, so both cash and income are 30 and it is
            // document 1.
            cashRegister.DoCheque(register.Cheque(30m, 0m, register.Sale("Tea", 15m, 2m, 20m)), null, register.Context);

            var data = cashRegister.GetCashRegisterData();
            Assert.Equal("ZK000001", data.SerialNumber);
            Assert.Equal("50163145", data.FiscalMemoryNumber);
            Assert.Equal(30m, data.CashSum);
            Assert.Equal(30m, data.TotalIncomeSum);
            Assert.Equal(1, data.DocumentNumber);

            Assert.Equal(0, cashRegister.GetCashRegisterStatus(new GetCashRegisterStatusTask()).ErrorCode);
            // A fiscal memory error on the device turns ErrorCode from 0 to 1; the flag is cleared
            // afterwards so the calls that follow are not affected.
            register.Device.FMError = true;
            Assert.Equal(1, cashRegister.GetCashRegisterStatus(new GetCashRegisterStatusTask()).ErrorCode);
            register.Device.FMError = false;

            Assert.Equal("Started", cashRegister.GetDeviceInfo().Comment);
            // The supported query commands and their order are both part of what is checked here.
            Assert.Equal(new[] { "PrintLastReceipt", "PrintDiagnosticInfo", "PrintDetailedReportByDate", "DailyReceivedSalesAmountsByOperatorRes", "PrintBriefFMPaymentsReportByDate", "PrintOrStoreEJByRcpNum" },
                cashRegister.GetQueryInfo().SupportedCommands.Select(c => c.Name));
            Assert.True(cashRegister.GetCashRegisterDriverParameters().IsCustomDuplicateCheckSupported);

            cashRegister.OpenDrawer(new User(), null);
            Assert.True(register.Device.DrawerOpened);
            // DoBillCheque reports the cash held on the device, which is still 30.
            Assert.Equal(30m, cashRegister.DoBillCheque(new BillTask(), null).CashSum);
        }
    }
}
