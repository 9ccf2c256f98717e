/*
 * Covers the register's life cycle through CashRegister. Started connects to the device, and Setup
 * validates new settings before restarting. Stop disconnects, and status and data queries read
 * from the stored shift and the device. GetDeviceInfo's State shows whether the device is running,
 * and the tests check that it stays as it was when a start or a setup is refused.
 */
using System;
using Brarovo.Front.Api.Data.Device;
using Brarovo.Front.Api.Data.Security;
using Brarovo.Front.Api.Exceptions;
using Brarovo.Front.Api.MelveLio;
using Brarovo.Front.Api.MelveLio.Resources;
using Xunit;

namespace MelveLio.Tests
{
    public class RegisterTests
    {
        [Fact]
        public void StartConnectsSetupRestartsOnChangeAndRefusesANonNumericPortStopDisconnects()
        {
            var register = new Register().Started();
            var cashRegister = register.CashRegister;
            Assert.Equal(State.Online, cashRegister.GetDeviceInfo().State);
            Assert.True(register.Device.Connected);

            var settings = Register.Copy(register.Settings);
            Register.Set(settings, "CashRegisterPort", "80a");
            // A port of "80a" is rejected with the Setup_ValueShouldBeFigure message before
            // anything is stopped, so the device stays Online.
            var refused = Assert.Throws<DeviceException>(() => cashRegister.Setup(settings));
            Assert.Equal(Language.Setup_ValueShouldBeFigure, refused.Message);
            Assert.Equal(State.Online, cashRegister.GetDeviceInfo().State);

            Register.Set(settings, "CashRegisterPort", "8000");
            Register.Set(settings, "Header1", "New header");
            // A valid change restarts the device: the log shows it stopping, the new header
            // reaches PluginHelpers.Header1, and the device is connected again.
            cashRegister.Setup(settings);
            Assert.Contains(register.Front.Log.Lines, l => l.StartsWith("INFO  Device stopped."));
            Assert.Equal("New header", PluginHelpers.Header1);
            Assert.True(register.Device.Connected);

            cashRegister.Stop();
            Assert.False(register.Device.Connected);
            Assert.Equal(State.Inactive, cashRegister.GetDeviceInfo().State);
        }

        [Fact]
        public void StartAgainstAnAddressWhereNoDeviceAnswersFails()
        {
            var register = new Register();
            // The .invalid top-level domain is reserved and never resolves, so no device can
            // answer, and the state stays Inactive after the failed start.
            Register.Set(register.Settings, "CashRegisterIpAddr", "fiscal-printer.invalid");
            Assert.Throws<DeviceException>(() => register.Started());
            Assert.Equal(State.Inactive, register.CashRegister.GetDeviceInfo().State);
        }

        [Fact]
        public void OpenSessionOpensANewShift()
        {
            var register = new Register().Started();
            var first = register.OpenedShift.Id;

            register.CashRegister.DoOpenSession(new User(), null);

            // DoOpenSession replaces the open shift with a new one that has a higher id and
            // ShiftNum 0.
            Assert.True(register.OpenedShift.Id > first);
            Assert.Equal(0, register.OpenedShift.ShiftNum);
        }

        [Fact]
        public void DataStatusAndInfoComeFromTheShiftAndTheDevice()
        {
            var register = new Register().Started();
            var cashRegister = register.CashRegister;
            cashRegister.DoPayIn(25m, new User(), null);

            var data = cashRegister.GetCashRegisterData();
            Assert.Equal(25m, data.CashSum);
            Assert.Equal("ZK000001", data.SerialNumber);
            Assert.NotNull(data.DateTime);
            // SessionStatus is 2 for a shift opened just now, 1 once it was opened more than a day
            // ago, and 0 when no shift is open.
            Assert.Equal(2, cashRegister.GetCashRegisterStatus(null).SessionStatus);

            var shift = register.OpenedShift;
            // Back-dating by a day and a minute passes the one-day mark, and SubmitChanges saves
            // that change before the status is read again.
            shift.Opened = DateTime.Now.AddDays(-1).AddMinutes(-1);
            PluginHelpers.TremolStorage.SubmitChanges();
            Assert.Equal(1, cashRegister.GetCashRegisterStatus(null).SessionStatus);

            cashRegister.DoZReport(null, new User(), false, null);
            Assert.Equal(0, cashRegister.GetCashRegisterStatus(null).SessionStatus);
            // With no shift open, the cash sum is null rather than 0.
            Assert.Null(cashRegister.GetCashRegisterData().CashSum);

            Assert.Equal(Language.GetDeviceInfo_Online, cashRegister.GetDeviceInfo().Comment);
            Assert.NotNull(cashRegister.GetQueryInfo());
            var parameters = cashRegister.GetCashRegisterDriverParameters();
            Assert.Equal(42, parameters.Font1Width);
            Assert.True(parameters.IsRegisterStatusSupported);
        }
    }
}
