// Stand-in for the Brarovo Front host API: device settings, tasks and results, and the cash
// register interfaces a driver plug-in implements.
using System;
using System.Collections.Generic;
using Brarovo.Front.Api.Data.Device;
using Brarovo.Front.Api.Data.Device.Results;
using Brarovo.Front.Api.Data.Device.Settings;
using Brarovo.Front.Api.Data.Device.Tasks;
using Brarovo.Front.Api.Data.Security;
using Brarovo.Front.Api.UI;

namespace Brarovo.Front.Api.Data.Device.Settings
{
    public abstract class DeviceSetting
    {
        public string Name { get; set; }
        public string Label { get; set; }
    }

    public class DeviceStringSetting : DeviceSetting
    {
        public string Value { get; set; }
        public int MaxLength { get; set; }
    }

    public enum DeviceNumberSettingKind { Integer, Decimal }

    public class DeviceNumberSetting : DeviceSetting
    {
        public decimal? Value { get; set; }
        public decimal MinValue { get; set; }
        public decimal MaxValue { get; set; }
        public DeviceNumberSettingKind SettingKind { get; set; }
    }

    public class DeviceCustomEnumSettingValue
    {
        public DeviceCustomEnumSettingValue() { }
        public DeviceCustomEnumSettingValue(string name, string label) { Name = name; Label = label; }
        public string Name { get; set; }
        public string Label { get; set; }
        public bool IsDefault { get; set; }
    }

    /// <summary>The value chosen is the one marked IsDefault.</summary>
    public class DeviceCustomEnumSetting : DeviceSetting
    {
        public List<DeviceCustomEnumSettingValue> Values { get; set; }
        public bool IsList { get; set; }
    }

    public class DeviceSettings
    {
        public string Code { get; set; }
        public List<DeviceSetting> Settings { get; set; }
#if GEN2
        public string FactoryCode { get; set; }
        public string Description { get; set; }
        public string FriendlyName { get; set; }
        /// <summary>The device is started when the Front starts.</summary>
        public bool Autorun { get; set; }
#endif
    }

    public class CashRegisterSettings : DeviceSettings
    {
        public DeviceNumberSetting Font0Width { get; set; }
        public List<FiscalRegisterTaxItem> FiscalRegisterTaxItems { get; set; }
#if GEN2
        public DeviceCustomEnumSetting OfdProtocolVersion { get; set; }
        public List<FiscalRegisterPaymentType> FiscalRegisterPaymentTypes { get; set; }
#endif
    }

    public class CashRegisterDriverParameters
    {
        public bool CanPrintText { get; set; }
        public bool CanPrintBarcode { get; set; }
        public bool CanPrintLogo { get; set; }
        public bool CanPrintQRCode { get; set; }
        public bool CanUseFontSizes { get; set; }
        public int Font0Width { get; set; }
        public int Font1Width { get; set; }
        public int Font2Width { get; set; }
        public bool IsCancellationSupported { get; set; }
        public bool ZeroCashOnClose { get; set; }
        public bool IsBillTaskSupported { get; set; }
        public bool IsRegisterStatusSupported { get; set; }
        public bool SupportsPayInAfterSessionClose { get; set; }
#if GEN2
        public bool PrintNonFiscalPrepayCheque { get; set; }
        public bool PrintDatailedChequeWithPrepay { get; set; }
        public bool IsCustomDuplicateCheckSupported { get; set; }
#endif
    }
}

namespace Brarovo.Front.Api.Data.Device.Results
{
    public class FiscalRegisterTaxItem
    {
        public FiscalRegisterTaxItem(string taxId, bool isEnabled, bool isDefault, decimal taxPercent, string taxName)
        {
            TaxId = taxId; IsEnabled = isEnabled; IsDefault = isDefault; TaxPercent = taxPercent; TaxName = taxName;
        }
        public string TaxId { get; }
        public bool IsEnabled { get; }
        public bool IsDefault { get; }
        public decimal TaxPercent { get; }
        public string TaxName { get; }
    }

    public class FiscalRegisterPaymentType
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }

    public class CashRegisterVatData
    {
        public string Name { get; set; }
        public decimal Sum { get; set; }
    }

    public class CashRegisterResult
    {
        public CashRegisterResult(decimal? cashSum, decimal? totalIncomeSum, int? sessionNumber, string serialNumber,
            int? documentNumber, decimal? revenue, string eklzNumber, string dateTime, string fiscalNumber = null, string fiscalMemoryNumber = null)
        {
            CashSum = cashSum; TotalIncomeSum = totalIncomeSum; SessionNumber = sessionNumber; SerialNumber = serialNumber;
            DocumentNumber = documentNumber; Revenue = revenue; EklzNumber = eklzNumber; DateTime = dateTime;
            FiscalNumber = fiscalNumber; FiscalMemoryNumber = fiscalMemoryNumber;
        }
        public string FiscalNumber { get; }
        public string FiscalMemoryNumber { get; }
        public decimal? CashSum { get; }
        public decimal? TotalIncomeSum { get; }
        public int? SessionNumber { get; }
        public string SerialNumber { get; }
        public int? DocumentNumber { get; }
        public decimal? Revenue { get; }
        public string EklzNumber { get; }
        public string DateTime { get; }
        public List<CashRegisterVatData> ChequeVatTotalizers { get; set; }
    }

    public class DeviceInfo
    {
        public State State { get; set; }
        public string Comment { get; set; }
        public Settings.DeviceSettings Settings { get; set; }
    }

    public class CashRegisterStatus
    {
        public string StatusBarInfo { get; set; }
        public int? SessionStatus { get; set; }
        public int? ErrorCode { get; set; }
    }

    public class SupportedCommand
    {
        public SupportedCommand(string name, string description) { Name = name; Description = description; }
        public string Name { get; }
        public string Description { get; }
    }

    public class QueryInfoResult
    {
        public List<SupportedCommand> SupportedCommands { get; set; }
        public bool CapQueryElectronicJournalByLastSession { get; set; }
    }

    public class CheckFfd12MarkingResult { }

    public class DirectIoResult
    {
        public DirectIoResult() { }
        public DirectIoResult(Print.Document document, string message) { Document = document; Message = message; }
        public Print.Document Document { get; set; }
        public string Message { get; set; }
    }
}

namespace Brarovo.Front.Api.Data.Device.Tasks
{
    public class ChequeSale
    {
        public decimal? DiscountSum { get; set; }
        public decimal? IncreaseSum { get; set; }
        public Guid? ProductId { get; set; }
        public string Name { get; set; }
        public decimal? Price { get; set; }
        public decimal? Amount { get; set; }
        public decimal? Sum { get; set; }
        public string GuestName { get; set; }
        public string TaricCode { get; set; }
    }

    public class ChequePayment
    {
        public string Name { get; set; }
        public decimal Sum { get; set; }
    }

    public class ChequeTask
    {
        public Guid OrderId { get; set; }
        public int OrderNumber { get; set; }
        public string CashierName { get; set; }
        public DateTime OperationTime { get; set; } = DateTime.Now;
        public int TableNumber { get; set; }
        public bool IsRefund { get; set; }
        public bool IsCancellation { get; set; }
        public List<ChequeSale> Sales { get; set; } = new List<ChequeSale>();
        public decimal CashPayment { get; set; }
        public List<ChequePayment> CashPayments { get; set; } = new List<ChequePayment>();
        public List<ChequePayment> CardPayments { get; set; } = new List<ChequePayment>();
        public decimal ConsiderationSum { get; set; }
        public decimal CreditSum { get; set; }
        public decimal PrepaymentSum { get; set; }
        public List<Guid> PrepaymentIds { get; set; }
        public Guid Id { get; set; } = Guid.NewGuid();
        public decimal ResultSum { get; set; }
        public CustomerDetailsInfo CustomerDetailsInfo { get; set; }
    }

    public class CustomerDetailsInfo
    {
        public string Name { get; set; }
        public string Code { get; set; }
        public string AccountingReasonCode { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
    }

    public class Command { public string Name { get; set; } }
    public class DirectIoTask { public Command Command { get; set; } }
    public class XReportTask { }
    public class ZReportTask { }
    public class OpenSessionTask { }
    public class GetCashRegisterStatusTask { }
    public class PayInTask { public decimal Sum { get; set; } }
    public class PayOutTask { public decimal Sum { get; set; } }
    public class PrintTextTask { public string Document { get; set; } }

    public class BillTask { }
    public class CorrectionTask { }
    public class CheckFfd12MarkingTask { }
    public class CustomerDisplayTextTask { }
    public class CommandExecute { }
}

namespace Brarovo.Front.Api.Devices
{
    /// <summary>The Front's record of an operation, kept across a retry of the same task.</summary>
    public interface IOperationDataContext
    {
        string GetCustomData();
        void SetCustomData(string data);
    }

    public class OperationDataContext : IOperationDataContext
    {
        private string data;
        public string GetCustomData() => data;
        public void SetCustomData(string data) => this.data = data;
    }

    /// <summary>Sees each cheque task before the Front hands it to the cash register.</summary>
    public interface IChequeTaskProcessor
    {
        ChequeTask BeforeDoCheque(ChequeTask chequeTask, Guid cashRegisterId);
    }

    public interface ICashRegisterFactory
    {
#if GEN2
        string FactoryCode { get; }
        string Description { get; }
#else
        string CodeName { get; }
#endif
        DeviceSettings DefaultDeviceSettings { get; }
        ICashRegister Create(Guid deviceId, CashRegisterSettings settings);
    }

    public interface ICashRegister
    {
        Guid DeviceId { get; }
        string DeviceName { get; }
        void Start();
        void Stop();
        void Setup(DeviceSettings newSettings);
        void RemoveDevice();
        DeviceInfo GetDeviceInfo();
        QueryInfoResult GetQueryInfo();
        CashRegisterResult GetCashRegisterData();
        CashRegisterDriverParameters GetCashRegisterDriverParameters();
        CashRegisterResult DoBillCheque(BillTask billTask, IViewManager viewManager);
        void CustomerDisplayIdle(TimeSpan timeToIdle);
        void CustomerDisplayText(CustomerDisplayTextTask task);
        bool IsDrawerOpened();
        void OpenDrawer(IUser cashier, IViewManager viewManager);
#if GEN2
        CashRegisterStatus GetCashRegisterStatus(GetCashRegisterStatusTask task);
        CashRegisterResult DoCheque(ChequeTask chequeTask, IViewManager viewManager, IOperationDataContext context);
        CashRegisterResult DoOpenSession(OpenSessionTask task, IUser cashier, IViewManager viewManager);
        CashRegisterResult DoPayIn(PayInTask task, IUser cashier, IViewManager viewManager);
        CashRegisterResult DoPayOut(PayOutTask task, IUser cashier, IViewManager viewManager);
        CashRegisterResult DoXReport(XReportTask task, IUser cashier, IViewManager viewManager);
        CashRegisterResult DoZReport(ICafeSession cafeSession, ZReportTask task, IUser cashier, IViewManager viewManager);
        CashRegisterResult PrintText(PrintTextTask task, IUser cashier);
        DirectIoResult DirectIo(DirectIoTask task, IUser cashier);
#else
        CashRegisterStatus GetCashRegisterStatus(IReadOnlyCollection<CashRegisterStatusField> statusFields);
        CashRegisterResult DoCheque(ChequeTask chequeTask, IViewManager viewManager);
        void DoCorrection(CorrectionTask task, IViewManager viewManager);
        void DoOpenSession(IUser cashier, IViewManager viewManager);
        CashRegisterResult DoPayIn(decimal sum, IUser cashier, IViewManager viewManager);
        CashRegisterResult DoPayOut(decimal sum, IUser cashier, IViewManager viewManager);
        CashRegisterResult DoXReport(IUser cashier, IViewManager viewManager);
        CashRegisterResult DoZReport(ICafeSession cafeSession, IUser cashier, bool printEklzReport, IViewManager viewManager);
        CheckFfd12MarkingResult CheckFfd12Marking(CheckFfd12MarkingTask task);
        void PrintText(string text);
        DirectIoResult DirectIo(CommandExecute execute);
#endif
    }
}
