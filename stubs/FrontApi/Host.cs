// Stand-in for the Brarovo Front host API (namespace Brarovo.Front.Api): only the members the
// plug-ins call or implement, worked out from the plug-ins' own code. The services behind
// PluginContext are the plain in-memory Front in Front.cs.
using System;
using System.Collections.Generic;
using System.Globalization;
using Brarovo.Front.Api.Data;
using Brarovo.Front.Api.Data.Device;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Payments;
using Brarovo.Front.Api.Data.Print;
using Brarovo.Front.Api.Devices;

namespace Brarovo.Front.Api
{
    /// <summary>Marker interface of a plug-in class the Front loads.</summary>
    public interface IFrontPlugin { }

    public static class PluginContext
    {
        /// <summary>The host the plug-in runs in; the program that loads the plug-in sets it.</summary>
        public static Front Front { get; set; }
        public static ILog Log => Front.Log;
        public static IOperationService Operations => Front;
        public static INotificationService Notifications => Front;
        public static IIntegrationService Integration => Front;
        public static void Shutdown(string reason) => Front.Shutdown(reason);
    }

    public interface ILog
    {
        void Info(string message);
        void InfoFormat(string format, params object[] args);
        void Warn(string message);
        void WarnFormat(string format, params object[] args);
        void Error(string message);
        void Error(string message, Exception exception);
        void ErrorFormat(string format, params object[] args);
    }

    public interface INotificationService
    {
        /// <summary>Pushes the new (culture, UI culture) pair.</summary>
        IObservable<Tuple<CultureInfo, CultureInfo>> CurrentCultureChanged { get; }
    }

    public interface IIntegrationService
    {
        string GetDataStorageDirectoryPath();
    }

    public interface IOperationService
    {
        IDisposable RegisterCashRegisterFactory(ICashRegisterFactory factory);
        HostTerminalSettings GetHostTerminalSettings();
        ITerminal GetHostTerminal();
        IRestaurant GetHostRestaurant();
        IEnumerable<IPaymentType> GetPaymentTypes();
        IOrder GetOrderById(Guid orderId);
        IProduct TryGetProductById(Guid productId);
        ICashRegisterInfo GetCashRegisterInfoById(Guid deviceId);
        Document GetReportMarkupById(string documentId, ICashRegisterInfo cashRegister);
        IPrinterRef TryGetReceiptChequePrinter(bool useFiscalRegister);
        IPrinterRef TryGetBillPrinter(ITerminal terminal);
        IPrinterRef GetReportPrinter();
        bool Print(IPrinterRef printer, Document document);
#if GEN2
        IDisposable AddButtonToClosedOrderScreen(string caption, Action<(IOrder order, IOperationService operationService, UI.IViewManager viewManager)> callback, string iconGeometry);
        IDisposable RegisterChequeTaskProcessor(IChequeTaskProcessor processor);
        void AddWarningMessage(string message, string caption, TimeSpan? showTime = null);
        void AddNotificationMessage(string message, string caption, TimeSpan? showTime = null);
#endif
    }

    public class HostTerminalSettings
    {
        public CultureInfo Culture { get; set; }
        public CultureInfo UICulture { get; set; }
    }
}

namespace Brarovo.Front.Api.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class PluginLicenseModuleIdAttribute : Attribute
    {
        public PluginLicenseModuleIdAttribute(int moduleId) { ModuleId = moduleId; }
        public int ModuleId { get; }
    }
}

namespace Brarovo.Front.Api.Attributes.JetBrains
{
    [Flags] public enum ImplicitUseTargetFlags { Default = 1, Itself = 1, Members = 2, WithMembers = 3 }
    [Flags] public enum ImplicitUseKindFlags { Default = 7, Access = 1, Assign = 2, InstantiatedWithFixedConstructorSignature = 4, InstantiatedNoFixedConstructorSignature = 8 }

    /// <summary>Marks code used by reflection only.</summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class UsedImplicitlyAttribute : Attribute
    {
        public UsedImplicitlyAttribute(ImplicitUseTargetFlags targetFlags) { }
        public UsedImplicitlyAttribute(ImplicitUseKindFlags useKindFlags) { }
    }
}

namespace Brarovo.Front.Api.Exceptions
{
    public class LicenseRestrictionException : Exception
    {
        public LicenseRestrictionException(string message) : base(message) { }
    }

    public class PaymentSystemRegistrationException : Exception
    {
        public PaymentSystemRegistrationException(string message) : base(message) { }
    }

    public class CannotCreateEntityException : Exception
    {
        public CannotCreateEntityException(string message) : base(message) { }
    }

    public class PaymentActionFailedException : Exception
    {
        public PaymentActionFailedException(string message, bool isRetryAllowed = true) : base(message) { IsRetryAllowed = isRetryAllowed; }
        public bool IsRetryAllowed { get; }
    }

    public class DeviceNotStartedException : DeviceException
    {
        public DeviceNotStartedException(string message) : base(message) { }
    }

    public class DeviceException : Exception
    {
        public DeviceException(string message) : base(message) { }
        public DeviceException(int code, string message) : base(message) { Code = code; }
        public int Code { get; }
    }
}
