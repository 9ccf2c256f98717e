using System;
using Newtonsoft.Json;

namespace Brarovo.Front.Api.MelveLio.Models
{
    /// <summary>
    /// The device answers the commands read, by the names the device gives.
    /// </summary>
    public class StatusRes
    {
        public bool FM_error { get; set; }
        public bool Opened_Fiscal_Receipt { get; set; }
    }

    /// <summary>
    /// The day's takings by payment type; every amount here counts as takings.
    /// </summary>
    public class DailyAvailableAmountsRes
    {
        public decimal AmountPayment0 { get; set; }
        public decimal AmountPayment1 { get; set; }
        public decimal AmountPayment2 { get; set; }
    }

    public class DeviceInfo
    {
        public string SerialNumber { get; set; }
        public string FMNumber { get; set; }
    }

    public class FMfreeRecords
    {
        public string FreeFMrecords { get; set; }
    }

    public class ReadDailySaleAndStornoAmountsByVAT
    {
        public decimal StornoAllVATGr { get; set; }
    }

    public class ReadDailyReceivedSalesAmountsByOperator
    {
        public decimal ReceivedSalesAmountPayment0 { get; set; }
        public decimal ReceivedSalesAmountPayment1 { get; set; }
        public decimal ReceivedSalesAmountPayment2 { get; set; }
    }

    public class OperatorNamePasswordRes
    {
        public string Name { get; set; }
        public string Password { get; set; }
    }

    public class VATratesRes
    {
        public decimal VATrateA { get; set; }
        public decimal VATrateE { get; set; }
        public decimal VATrateJ { get; set; }
        public decimal VATrateK { get; set; }
        public decimal VATrateM { get; set; }
    }

    /// <summary>
    /// The device's takings before a cheque, kept with the operation so that a retry of the same
    /// task can tell whether the cheque was printed.
    /// </summary>
    public class VerifierState
    {
        public decimal? TotalIncomeSum { get; set; }

        public static string SerializeState(VerifierState state) => JsonConvert.SerializeObject(state);

        public static VerifierState DeserializeState(string state) => JsonConvert.DeserializeObject<VerifierState>(state);
    }
}
