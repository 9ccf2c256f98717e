namespace Brarovo.Front.Api.MelveLio.TremolCashRegisterTypes
{
    /// <summary>
    /// Options sent with the device commands; each value is the character code the device reads.
    /// </summary>
    public enum OptionZeroing { Zeroing = 'Z', Without_zeroing = 'X' }
    public enum OptionDisplay { Yes = '1' }
    public enum OptionReceiptFormat { Brief = '0', Detailed = '1', Full = '2' }
    public enum OptionFiscalRcpPrintType { Step_by_step_printing = '0' }
    public enum OptionVATClass { VAT_Class_A = 'А', VAT_Class_B = 'Б', VAT_Class_C = 'В', VAT_Class_D = 'Г' }
    public enum OptionPaymentType { Payment_0 = '0', Payment_1 = '1', Payment_2 = '2' }
    public enum OptionPayType { Cash = '0' }
    public enum OptionChange { Without_Change = '1' }
    public enum OptionChangeType { Change_In_Cash = '0', Change_On_V = '1', NoChange = '2' }
    public enum PrintAvailability { Yes = '1' }
    public enum OptionPrintVAT { Yes = '1' }
    public enum OptionStornoRcpPrintType { StepByStepPrinting = '@' }
    public enum OptionStornoReason { OperatorError = '0' }
    public enum OptionInvoicePrintType { Step_by_step_printing = '@' }
    public enum OptionUICType { NRA_Official_Number = '3' }

    /// <summary>
    /// The factory's payment types; each value is the device's payment type number.
    /// </summary>
    public enum PaymentMode { Cash = 0, Card = 1, InternalService = 2 }

    /// <summary>
    /// DirectIo's commands by name; no member is 0, so a name that parses to none runs no case.
    /// </summary>
    public enum DirectIoCommands
    {
        PrintLastReceipt = 1,
        PrintDiagnosticInfo,
        PrintDetailedReportByDate,
        DailyReceivedSalesAmountsByOperatorRes,
        PrintBriefFMPaymentsReportByDate,
        PrintOrStoreEJByRcpNum
    }
}
