namespace Brarovo.Front.Api.MelveLio.Resourses {
    /// <summary>
    ///   Strongly typed resource class for looking up localized strings, like Language.Designer.cs.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resource {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resource() {
        }

        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Brarovo.Front.Api.MelveLio.Resourses.Resource", typeof(Resource).Assembly);
                }
                return resourceMan;
            }
        }

        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        public static string BaudRateString {
            get {
                return ResourceManager.GetString("BaudRateString", resourceCulture);
            }
        }

        public static string ButtonTextCancel {
            get {
                return ResourceManager.GetString("ButtonTextCancel", resourceCulture);
            }
        }

        public static string COMObjectNotFoundString {
            get {
                return ResourceManager.GetString("COMObjectNotFoundString", resourceCulture);
            }
        }

        public static string COMPortNumberString {
            get {
                return ResourceManager.GetString("COMPortNumberString", resourceCulture);
            }
        }

        public static string CommandNotExecutedString {
            get {
                return ResourceManager.GetString("CommandNotExecutedString", resourceCulture);
            }
        }

        public static string CommandUnSuccessfulString {
            get {
                return ResourceManager.GetString("CommandUnSuccessfulString", resourceCulture);
            }
        }

        public static string ConnectionFailedString {
            get {
                return ResourceManager.GetString("ConnectionFailedString", resourceCulture);
            }
        }

        public static string ConnectionTypeString {
            get {
                return ResourceManager.GetString("ConnectionTypeString", resourceCulture);
            }
        }

        public static string DailyReceivedSalesAmountsByOperatorRes {
            get {
                return ResourceManager.GetString("DailyReceivedSalesAmountsByOperatorRes", resourceCulture);
            }
        }

        public static string DeviceNotStartedString {
            get {
                return ResourceManager.GetString("DeviceNotStartedString", resourceCulture);
            }
        }

        public static string EnterBeginningInvoiceNumber {
            get {
                return ResourceManager.GetString("EnterBeginningInvoiceNumber", resourceCulture);
            }
        }

        public static string EnterEndInvoiceNumber {
            get {
                return ResourceManager.GetString("EnterEndInvoiceNumber", resourceCulture);
            }
        }

        public static string ExecutedNotSuccessfullyString {
            get {
                return ResourceManager.GetString("ExecutedNotSuccessfullyString", resourceCulture);
            }
        }

        public static string ExecutedSuccessfullyString {
            get {
                return ResourceManager.GetString("ExecutedSuccessfullyString", resourceCulture);
            }
        }

        public static string IPAddressString {
            get {
                return ResourceManager.GetString("IPAddressString", resourceCulture);
            }
        }

        public static string IPPortString {
            get {
                return ResourceManager.GetString("IPPortString", resourceCulture);
            }
        }

        public static string IssueInvoiceString {
            get {
                return ResourceManager.GetString("IssueInvoiceString", resourceCulture);
            }
        }

        public static string NotEnoughCash {
            get {
                return ResourceManager.GetString("NotEnoughCash", resourceCulture);
            }
        }

        public static string OfdString {
            get {
                return ResourceManager.GetString("OfdString", resourceCulture);
            }
        }

        public static string OpenDeviceError {
            get {
                return ResourceManager.GetString("OpenDeviceError", resourceCulture);
            }
        }

        public static string PrintBriefFMPaymentsReportByDate {
            get {
                return ResourceManager.GetString("PrintBriefFMPaymentsReportByDate", resourceCulture);
            }
        }

        public static string PrintDetailedReportByDate {
            get {
                return ResourceManager.GetString("PrintDetailedReportByDate", resourceCulture);
            }
        }

        public static string PrintDiagnosticInformation {
            get {
                return ResourceManager.GetString("PrintDiagnosticInformation", resourceCulture);
            }
        }

        public static string PrintLastReceiptString {
            get {
                return ResourceManager.GetString("PrintLastReceiptString", resourceCulture);
            }
        }

        public static string PrintOrStoreEJByRcpNum {
            get {
                return ResourceManager.GetString("PrintOrStoreEJByRcpNum", resourceCulture);
            }
        }

        public static string PrintReceiptCopy {
            get {
                return ResourceManager.GetString("PrintReceiptCopy", resourceCulture);
            }
        }

        public static string RangeInvoiceHasBeenExhausted {
            get {
                return ResourceManager.GetString("RangeInvoiceHasBeenExhausted", resourceCulture);
            }
        }

        public static string ReturnErrorString {
            get {
                return ResourceManager.GetString("ReturnErrorString", resourceCulture);
            }
        }

        public static string SymbolsPerRowString {
            get {
                return ResourceManager.GetString("SymbolsPerRowString", resourceCulture);
            }
        }

        public static string TremolFiscalDriverPluginString {
            get {
                return ResourceManager.GetString("TremolFiscalDriverPluginString", resourceCulture);
            }
        }

        public static string UnknowInformationAboutClient {
            get {
                return ResourceManager.GetString("UnknowInformationAboutClient", resourceCulture);
            }
        }

        public static string UnknownTaxRateString {
            get {
                return ResourceManager.GetString("UnknownTaxRateString", resourceCulture);
            }
        }
    }
}
