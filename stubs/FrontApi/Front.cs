// Stand-in for the Brarovo Front itself: a plain in-memory host behind PluginContext. The program
// that loads a plug-in (the example, the tests) sets it up: terminal culture, data folder, orders,
// payment types, printers and report documents. Printing writes the document's markup out and keeps
// it; a printer out of paper prints nothing. Its licence server always refuses, so
// RegisterCashRegisterFactory throws.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reactive.Subjects;
using System.Xml.Linq;
using Brarovo.Front.Api.Attributes;
using Brarovo.Front.Api.Data;
using Brarovo.Front.Api.Data.Device;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Payments;
using Brarovo.Front.Api.Data.Print;
using Brarovo.Front.Api.Devices;
using Brarovo.Front.Api.Exceptions;

namespace Brarovo.Front.Api
{
    public class Front : IOperationService, INotificationService, IIntegrationService
    {
        private readonly Subject<Tuple<CultureInfo, CultureInfo>> cultureChanged = new Subject<Tuple<CultureInfo, CultureInfo>>();

        public Front(string dataFolder)
        {
            DataFolder = dataFolder;
        }

        public ConsoleLog Log { get; } = new ConsoleLog();
        public string DataFolder { get; set; }
        public HostTerminalSettings TerminalSettings { get; set; } = new HostTerminalSettings { Culture = CultureInfo.InvariantCulture, UICulture = CultureInfo.InvariantCulture };
        public Terminal Terminal { get; set; } = new Terminal { Name = "Terminal 1" };
        public Restaurant Restaurant { get; set; } = new Restaurant();
        public Dictionary<Guid, IOrder> Orders { get; } = new Dictionary<Guid, IOrder>();
        public List<IPaymentType> PaymentTypes { get; } = new List<IPaymentType>();
        public List<IProduct> Products { get; } = new List<IProduct>();
        public IPrinterRef ReceiptPrinter { get; set; } = new PrinterRef { Name = "Receipt printer" };
        public IPrinterRef BillPrinter { get; set; } = new PrinterRef { Name = "Bill printer" };
        public IPrinterRef ReportPrinter { get; set; } = new PrinterRef { Name = "Report printer" };
        /// <summary>Report documents (X_REPORT, Z_REPORT, ...) by id; each request gets a copy.</summary>
        public Dictionary<string, XElement> ReportDocuments { get; } = new Dictionary<string, XElement>();
        public List<Tuple<IPrinterRef, Document>> Printed { get; } = new List<Tuple<IPrinterRef, Document>>();
        public string ShutdownReason { get; private set; }
        public bool ShutdownRequested { get; private set; }

        public void Shutdown(string reason)
        {
            ShutdownRequested = true;
            ShutdownReason = reason;
            Log.Info("Front :: plug-in asked for shutdown.");
        }

        /// <summary>The terminal's culture changes; subscribers get the new pair.</summary>
        public void ChangeCulture(CultureInfo culture, CultureInfo uiCulture)
        {
            TerminalSettings = new HostTerminalSettings { Culture = culture, UICulture = uiCulture };
            cultureChanged.OnNext(Tuple.Create(culture, uiCulture));
        }

        public IObservable<Tuple<CultureInfo, CultureInfo>> CurrentCultureChanged => cultureChanged;

        public string GetDataStorageDirectoryPath() => DataFolder;

        /// <summary>The licence of the calling plug-in's module is checked with the licence server, which refuses.</summary>
        public IDisposable RegisterCashRegisterFactory(ICashRegisterFactory factory) => CheckLicence(factory.GetType());

        protected IDisposable CheckLicence(Type pluginPart)
        {
            Type[] types;
            try
            {
                types = pluginPart.Assembly.GetTypes();
            }
            catch (System.Reflection.ReflectionTypeLoadException e)
            {
                types = e.Types.Where(t => t != null).ToArray();
            }
            var moduleId = types
                .Select(t => (PluginLicenseModuleIdAttribute)Attribute.GetCustomAttribute(t, typeof(PluginLicenseModuleIdAttribute)))
                .FirstOrDefault(a => a != null)?.ModuleId;
            throw new LicenseRestrictionException($"Licence server: no licence for module {moduleId}.");
        }

        public HostTerminalSettings GetHostTerminalSettings() => TerminalSettings;
        public ITerminal GetHostTerminal() => Terminal;
        public IRestaurant GetHostRestaurant() => Restaurant;
        public IEnumerable<IPaymentType> GetPaymentTypes() => PaymentTypes;
        public IOrder GetOrderById(Guid orderId) => Orders[orderId];
        public IProduct TryGetProductById(Guid productId) => Products.FirstOrDefault(p => p.Id == productId);
        public ICashRegisterInfo GetCashRegisterInfoById(Guid deviceId) => new CashRegisterInfo { Id = deviceId };
        public Document GetReportMarkupById(string documentId, ICashRegisterInfo cashRegister) => new Document { Markup = new XElement(ReportDocuments[documentId]) };
        public IPrinterRef TryGetReceiptChequePrinter(bool useFiscalRegister) => ReceiptPrinter;
        public IPrinterRef TryGetBillPrinter(ITerminal terminal) => BillPrinter;
        public IPrinterRef GetReportPrinter() => ReportPrinter;

#if GEN2
        /// <summary>Buttons on the closed order screen: caption, what a press runs, icon path data.</summary>
        public List<Tuple<string, Action<(IOrder order, IOperationService operationService, UI.IViewManager viewManager)>, string>> Buttons { get; } =
            new List<Tuple<string, Action<(IOrder order, IOperationService operationService, UI.IViewManager viewManager)>, string>>();
        public List<IChequeTaskProcessor> ChequeTaskProcessors { get; } = new List<IChequeTaskProcessor>();
        public List<string> Messages { get; } = new List<string>();

        public IDisposable AddButtonToClosedOrderScreen(string caption, Action<(IOrder order, IOperationService operationService, UI.IViewManager viewManager)> callback, string iconGeometry)
        {
            var button = Tuple.Create(caption, callback, iconGeometry);
            Buttons.Add(button);
            Log.Info($"Front :: button '{caption}' added to the closed order screen.");
            return System.Reactive.Disposables.Disposable.Create(() => Buttons.Remove(button));
        }

        public IDisposable RegisterChequeTaskProcessor(IChequeTaskProcessor processor)
        {
            ChequeTaskProcessors.Add(processor);
            Log.Info("Front :: cheque task processor registered: " + processor.GetType().Name);
            return System.Reactive.Disposables.Disposable.Create(() => ChequeTaskProcessors.Remove(processor));
        }

        public void AddWarningMessage(string message, string caption, TimeSpan? showTime = null) => Messages.Add($"WARNING {caption}: {message}");
        public void AddNotificationMessage(string message, string caption, TimeSpan? showTime = null) => Messages.Add($"NOTE {caption}: {message}");
#endif

        public bool Print(IPrinterRef printer, Document document)
        {
            if (printer is PrinterRef { OutOfPaper: true })
            {
                return false;
            }
            Console.WriteLine($"--- printed to {printer.Name} ---{Environment.NewLine}{document.Markup}");
            Printed.Add(Tuple.Create(printer, document));
            return true;
        }
    }

    /// <summary>Writes log lines to the console and keeps them.</summary>
    public class ConsoleLog : ILog
    {
        public List<string> Lines { get; } = new List<string>();

        private void Write(string level, string message)
        {
            var line = $"{level} {message}";
            Lines.Add(line);
            Console.WriteLine(line);
        }

        public void Info(string message) => Write("INFO ", message);
        public void InfoFormat(string format, params object[] args) => Info(string.Format(format, args));
        public void Warn(string message) => Write("WARN ", message);
        public void WarnFormat(string format, params object[] args) => Warn(string.Format(format, args));
        public void Error(string message) => Write("ERROR", message);
        public void Error(string message, Exception exception) => Error(message + " " + exception.Message);
        public void ErrorFormat(string format, params object[] args) => Error(string.Format(format, args));
    }
}
