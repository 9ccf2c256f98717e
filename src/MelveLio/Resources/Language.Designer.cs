namespace Brarovo.Front.Api.MelveLio.Resources {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс был автоматически создан средством StronglyTypedResourceBuilder
    // класс с помощью таких средств, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, изменить файл. ResX и перезапустить ResGen
    // с параметром /str или перестроить свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Language {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Language() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Brarovo.Front.Api.MelveLio.Resources.Language", typeof(Language).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Переопределяет свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгой типизацией.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string BeforeDoChequeSubscribe_OperationNotCompleted {
            get {
                return ResourceManager.GetString("BeforeDoChequeSubscribe_OperationNotCompleted", resourceCulture);
            }
        }
        
        public static string DoCheque_CashRegisterOperationFailedSeeLog {
            get {
                return ResourceManager.GetString("DoCheque_CashRegisterOperationFailedSeeLog", resourceCulture);
            }
        }
        
        public static string GetDeviceInfo_Online {
            get {
                return ResourceManager.GetString("GetDeviceInfo_Online", resourceCulture);
            }
        }
        
        public static string InitDefaultDeviceSettings_SymbolsInRow {
            get {
                return ResourceManager.GetString("InitDefaultDeviceSettings_SymbolsInRow", resourceCulture);
            }
        }
        
        public static string PrintSlip_ReceiptPrinterNotConfigured {
            get {
                return ResourceManager.GetString("PrintSlip_ReceiptPrinterNotConfigured", resourceCulture);
            }
        }
        
        public static string Setup_ValueShouldBeFigure {
            get {
                return ResourceManager.GetString("Setup_ValueShouldBeFigure", resourceCulture);
            }
        }
        
        public static string Setup_ZFPLabServerAddNoLastSlash {
            get {
                return ResourceManager.GetString("Setup_ZFPLabServerAddNoLastSlash", resourceCulture);
            }
        }
        
        public static string ThisActionCantBeExecuted {
            get {
                return ResourceManager.GetString("ThisActionCantBeExecuted", resourceCulture);
            }
        }
        
        public static string TremolCashRegisterSettings_CashRegisterAddr {
            get {
                return ResourceManager.GetString("TremolCashRegisterSettings_CashRegisterAddr", resourceCulture);
            }
        }
        
        public static string TremolCashRegisterSettings_CashRegisterPort {
            get {
                return ResourceManager.GetString("TremolCashRegisterSettings_CashRegisterPort", resourceCulture);
            }
        }
        
        public static string TremolCashRegisterSettings_CashRegisterPwd {
            get {
                return ResourceManager.GetString("TremolCashRegisterSettings_CashRegisterPwd", resourceCulture);
            }
        }
        
        public static string TremolCashRegisterSettings_ServerAddress {
            get {
                return ResourceManager.GetString("TremolCashRegisterSettings_ServerAddress", resourceCulture);
            }
        }
        
        public static string TremolCashRegisterSettings_ZFPLabServerAddr {
            get {
                return ResourceManager.GetString("TremolCashRegisterSettings_ZFPLabServerAddr", resourceCulture);
            }
        }
    }
}
