/*
 * Wraps single fiscal device commands as static calls on FPcore. Each method passes a command name
 * to fPcore.Do, along with a flat object array of parameters where a command takes any. Methods
 * that read data pass Do's result to CreateRes to get a typed result such as StatusRes or
 * DeviceInfo. The methods share no state, so any ordering between commands is left to the caller.
 */
using System;
using Brarovo.Front.Api.TremolCashRegister.TremolCashRegister;
using Brarovo.Front.Api.MelveLio.Models;
using Brarovo.Front.Api.MelveLio.TremolCashRegisterTypes;

namespace Brarovo.Front.Api.MelveLio.TremolExecuteCommands
{
    class ExecuteCommands
    {
        internal static void PrintDailyReport(FPcore fPcore, OptionZeroing optionZeroing)
        {
            // The array is laid out as name, value, name, value; here "OptionZeroing" is the
            // parameter name and optionZeroing is its value. Every parameter array in these files
            // follows this layout.
            fPcore.Do("PrintDailyReport",
                new object[]
                {
                    "OptionZeroing", optionZeroing,
                });
        }

        internal static void ReadStatus(FPcore fPcore, out StatusRes statusRes)
        {
            statusRes = fPcore.CreateRes<StatusRes>(fPcore.Do("ReadStatus"));
        }
        
        internal static void PrintDiagnostics(FPcore fPcore)
        {
            fPcore.Do("PrintDiagnostics");
        }

        /// <summary>
        /// The assignment expression both fills the out parameter and returns it, so callers get
        /// the same result object either way.
        /// </summary>
        internal static DailyAvailableAmountsRes ReadDailyReceivedSalesAmounts(FPcore fPcore, out DailyAvailableAmountsRes dailyReceived)
        {
            return dailyReceived = fPcore.CreateRes<DailyAvailableAmountsRes>(fPcore.Do("ReadDailyAvailableAmounts"));
        }

        internal static DeviceInfo ReadSerialAndFiscalNums(FPcore fPcore, out DeviceInfo fiscalNumsRes)
        {
            return fiscalNumsRes = fPcore.CreateRes<DeviceInfo>(fPcore.Do("ReadSerialAndFiscalNums"));
        }

        internal static void CashDrawerOpen(FPcore fPcore)
        {
            fPcore.Do("CashDrawerOpen");
        }

        internal static string ReadLastReceiptNum(FPcore fPcore)
        {
            return fPcore.CreateRes<string>(fPcore.Do("ReadLastReceiptNum"));
        }

        /// <summary>
        /// This overload sends the same ReadSerialAndFiscalNums command as the one above, but only
        /// returns the result.
        /// </summary>
        internal static DeviceInfo ReadSerialAndFiscalNums(FPcore fPcore)
        {
            return fPcore.CreateRes<DeviceInfo>(fPcore.Do("ReadSerialAndFiscalNums"));
        }

        internal static void SetInvoiceRange(FPcore fPcore, int startNum, int endNum)
        {
            // startNum and endNum are sent exactly as given, with no range check here.
            fPcore.Do("SetInvoiceRange",
                new object[]
                {
                    "StartNum", startNum,
                    "EndNum", endNum,
                });
        }

        /// <summary>
        /// The command always goes with cash as the pay type.
        /// </summary>
        internal static void ReceivedOnAccount_PaidOut(FPcore fPcore, int operNum, string operPass, string amount, TremolCashRegisterTypes.PrintAvailability printAvailability, string text)
        {
            // Only the operator, the amount, the print option and the text vary per call. The
            // amount is sent as a string, so its number format is whatever the caller produced.
            fPcore.Do("ReceivedOnAccount_PaidOut",
                new object[]
                {
                    "OperNum", operNum,
                    "OperPass", operPass,
                    "OptionPayType", TremolCashRegisterTypes.OptionPayType.Cash,
                    "Amount", amount,
                    "OptionPrintAvailability", printAvailability,
                    "Text", text,
                });
        }

        internal static void ReadFP(FPcore fPcore, out FMfreeRecords fmFreeRecords)
        {
            fmFreeRecords = fPcore.CreateRes<FMfreeRecords>(fPcore.Do("ReadFMfreeRecords"));
        }

        internal static void ReadDailySaleAndStornoAmountsByVAT(FPcore fP, out ReadDailySaleAndStornoAmountsByVAT dailyReceived)
        {
            dailyReceived = fP.CreateRes<ReadDailySaleAndStornoAmountsByVAT>(fP.Do("ReadDailySaleAndStornoAmountsByVAT"));
        }

        internal static void PrintTextAfterTotal(FPcore fPcore, string text)
        {
            // Sends the same PrintText command that ExecuteNonFiscalReceipt.PrintText sends, with
            // the text unchanged.
            fPcore.Do("PrintText",
                new object[]
                {
                    "Text", text
                }
            );
        }

        internal static void PrintDetailedFMReportByDate(FPcore fPcore, DateTime startDate, DateTime endDate)
        {
            // Both dates become day-month-four-digit-year followed by 24-hour time, so day 9 of
            // month 3 at 14:05:07 gives "09-03-YYYY 14:05:07". In a custom format string, ':' is
            // the current culture's time separator.
            fPcore.Do("PrintDetailedFMReportByDate",
                new object[]
                {
                    "StartDate", startDate.ToString("dd-MM-yyyy HH:mm:ss"),
                    "EndDate", endDate.ToString("dd-MM-yyyy HH:mm:ss"),
                });
        }

        internal static void ReadDailyReceivedSalesAmountsByOperator(FPcore fPcore, int operatorNumber, out ReadDailyReceivedSalesAmountsByOperator amountsRes)
        {
            // The operator number is the only parameter, and the response is converted into
            // ReadDailyReceivedSalesAmountsByOperator for the out parameter.
            amountsRes = fPcore.CreateRes<ReadDailyReceivedSalesAmountsByOperator>(fPcore.Do("ReadDailyReceivedSalesAmountsByOperator",
                new object[]
                {
                    "OperNum", operatorNumber
                }));
        }
        
        internal static void PrintBriefFMPaymentsReportByDate(FPcore fPcore, DateTime startDate, DateTime endDate)
        {
            // The DateTime values go into the array as they are, without the string formatting
            // that PrintDetailedFMReportByDate applies.
            fPcore.Do("PrintBriefFMPaymentsReportByDate",
                new object[]
                {
                    "StartDate", startDate,
                    "EndDate", endDate
                });
        }

        internal static void PrintOrStoreEJByRcpNum(FPcore fPcore, int startRcpNum, int endRcpNum)
        {
            // The storage option is fixed to "J1". Only the receipt number range comes from the
            // caller, and it is sent unchecked.
            fPcore.Do("PrintOrStoreEJByRcpNum",
                new object[]
                {
                    "OptionReportStorage", "J1",
                    "StartRcpNum", startRcpNum,
                    "EndRcpNum", endRcpNum
                });
        }
    }
}
