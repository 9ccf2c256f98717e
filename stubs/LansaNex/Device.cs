// Stand-in for ZFPLabServer and the Tremol fiscal device behind it, in-process. It keeps the
// device's state (open receipt with its lines and payments, daily totals by VAT group and payment
// type, storno totals, receipt and invoice numbers, fiscal-memory records, VAT rates, the CU serial,
// FM number and PIN, the clock), answers each command from that state, refuses what a device
// refuses, and writes what it would print to Journal.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace LansaNex
{
    /// <summary>
    /// An in-process imitation of a fiscal device and its server. Server returns the shared Current
    /// instance only for a loopback address, and Reset replaces it. Execute dispatches on the
    /// command name. The three connection commands are handled first, and every other command
    /// throws unless a connection command has set Connected. A receipt goes through Open, Sell and
    /// Pay on the single OpenReceipt, and Close then adds its lines to the daily sale or refund
    /// totals by VAT group and its payments to the received and available totals, numbers it and
    /// moves it to Closed. A zeroing report empties those totals and records a Z report. Everything
    /// the device would print is appended to Journal.
    /// </summary>
    public class Device
    {
        private static readonly char[] Groups = { 'A', 'B', 'C', 'D', 'E' };
        private const int FMRecords = 1800;

        /// <summary>The device reached through this machine's ZFPLabServer.</summary>
        public static Device Current { get; private set; } = new Device();

        /// <summary>A device as it comes: fiscalized with its VAT rates, nothing sold, nothing open, not connected.</summary>
        public static void Reset() => Current = new Device();

        /// <summary>The server runs on this machine; an address elsewhere is not reached.</summary>
        public static Device Server(string serverAddress)
        {
            if (string.IsNullOrEmpty(serverAddress))
            {
                throw new SException(SErrorType.ServerAddressNotSet, "ZFPLabServer address is not set.");
            }
            if (!Uri.TryCreate(serverAddress, UriKind.Absolute, out var uri) || !uri.IsLoopback)
            {
                throw new SException(SErrorType.ServerConnectionError, "ZFPLabServer not reached at " + serverAddress);
            }
            return Current;
        }

        public class Line
        {
            public string Name;
            public char VatGroup;
            public decimal Price;
            public decimal Quantity;
            public decimal Discount;
            public decimal Total => Price * Quantity + Discount;
        }

        public class Receipt
        {
            public string Kind;
            public int Number;
            public DateTime Opened = DateTime.Now;
            public string TraderSystemInvNum;
            public string RelatedInvoiceNum;
            public List<Line> Lines = new List<Line>();
            /// <summary>Payment type number and amount, net of change.</summary>
            public List<Tuple<int, decimal>> Payments = new List<Tuple<int, decimal>>();
            public decimal Total => Lines.Sum(l => l.Total);
            public decimal Due => Total - Payments.Sum(p => p.Item2);
        }

        public string SerialNumber { get; set; } = "ZK000001";
        public string PINnumber { get; set; } = "P051234567Z";
        public string FMNumber { get; set; } = "50163145";
        /// <summary>The device's address on the network: this machine; and its serial port.</summary>
        public string IPaddress { get; set; } = "127.0.0.1";
        public string SerialPort { get; set; } = "COM3";
        public bool Connected { get; private set; }
        /// <summary>The fiscal memory reports an error.</summary>
        public bool FMError { get; set; }
        /// <summary>VAT rates by name, as a fiscalized device holds them until they are programmed again.</summary>
        public Dictionary<string, decimal> VatRates { get; private set; } = new Dictionary<string, decimal>
        {
            ["VATrateA"] = 0m, ["VATrateE"] = 20m, ["VATrateJ"] = 20m, ["VATrateK"] = 9m, ["VATrateM"] = 0m
        };
        public int LastReceiptNum { get; private set; }
        public int InvoiceRangeEnd { get; private set; } = 100;
        public int NextInvoice { get; private set; } = 1;
        public bool DrawerOpened { get; private set; }
        public Receipt OpenReceipt { get; private set; }
        public List<Receipt> Closed { get; } = new List<Receipt>();
        public List<string> IssuedInvoices { get; } = new List<string>();
        public Dictionary<char, decimal> DailySales { get; } = new Dictionary<char, decimal>();
        public Dictionary<char, decimal> DailyRefunds { get; } = new Dictionary<char, decimal>();
        /// <summary>By payment type: what sales took in (net of change), and with received on account and paid out.</summary>
        public Dictionary<int, decimal> DailyReceived { get; } = new Dictionary<int, decimal>();
        public Dictionary<int, decimal> DailyAvailable { get; } = new Dictionary<int, decimal>();
        public decimal DailyStorno { get; private set; }
        public List<DateTime> ZReports { get; } = new List<DateTime>();
        public List<string> Journal { get; } = new List<string>();

        private static SException Refuse(string why) => new SException(SErrorType.FPException, why, 0x33, 0x31);

        private void Print(string line) => Journal.Add(line);

        private static void Add<TKey>(Dictionary<TKey, decimal> totals, TKey key, decimal amount) =>
            totals[key] = (totals.TryGetValue(key, out var total) ? total : 0m) + amount;

        private static void Zero<TKey>(Dictionary<TKey, decimal> totals) => totals.Keys.ToList().ForEach(key => totals[key] = 0m);

        private static decimal Of<TKey>(Dictionary<TKey, decimal> totals, TKey key) => totals.TryGetValue(key, out var total) ? total : 0m;

        private static string Text(Dictionary<string, object> args, string name) =>
            args.TryGetValue(name, out var value) ? Convert.ToString(value, CultureInfo.InvariantCulture) : null;

        private static decimal Number(Dictionary<string, object> args, string name) =>
            args.TryGetValue(name, out var value) && value != null ? Convert.ToDecimal(value, CultureInfo.InvariantCulture) : 0m;

        /// <summary>An option is sent as the character code of its value.</summary>
        private static char Option(Dictionary<string, object> args, string name) => (char)Convert.ToInt32(args[name]);

        private static DateTime Date(Dictionary<string, object> args, string name) => args[name] is DateTime date
            ? date
            : DateTime.ParseExact(Text(args, name), "dd-MM-yyyy HH:mm:ss", CultureInfo.InvariantCulture);

        private static Dictionary<string, object> Answer(params object[] nameValuePairs)
        {
            var answer = new Dictionary<string, object>();
            for (var i = 0; i + 1 < nameValuePairs.Length; i += 2)
            {
                answer[(string)nameValuePairs[i]] = nameValuePairs[i + 1];
            }
            return answer;
        }

        private static Dictionary<string, object> ByPaymentType(string prefix, Dictionary<int, decimal> totals) =>
            Enumerable.Range(0, 3).ToDictionary(type => prefix + type, type => (object)Of(totals, type));

        public Dictionary<string, object> Execute(string command, Dictionary<string, object> args)
        {
            switch (command)
            {
                case "ServerSetDeviceTcpSettings":
                    var address = Text(args, "IPaddress");
                    if (string.IsNullOrEmpty(address) || address != IPaddress && address != "localhost")
                    {
                        throw new SException(SErrorType.ServerDeviceNotConnected, "No device answers at '" + address + "'.");
                    }
                    Connected = true;
                    return Answer("Result", "OK");
                case "ServerSetDeviceSerialPortSettings":
                    if (Text(args, "SerialPort") != SerialPort)
                    {
                        throw new SException(SErrorType.ServerDeviceNotConnected, "No device answers on " + Text(args, "SerialPort") + ".");
                    }
                    Connected = true;
                    return Answer("Result", "OK");
                case "ServerCloseDeviceConnection":
                    Connected = false;
                    return Answer("Result", "OK");
            }
            if (!Connected)
            {
                throw new SException(SErrorType.ServerDeviceNotConnected, "The device is not connected.");
            }
            switch (command)
            {
                case "ReadStatus":
                    return Answer("Opened_Fiscal_Receipt", OpenReceipt != null && OpenReceipt.Kind != "NON-FISCAL", "FM_error", FMError, "CU_fiscalized", true);
                case "ReadCUnumbers":
                    return Answer("SerialNumber", SerialNumber, "PINnumber", PINnumber);
                case "ReadSerialAndFiscalNums":
                    return Answer("SerialNumber", SerialNumber, "FMNumber", FMNumber);
                case "ReadDateTime":
                    return Answer("DateTime", DateTime.Now);
                case "ReadVATrates":
                    return VatRates.ToDictionary(r => r.Key, r => (object)r.Value);
                case "ProgVATrates":
                    VatRates = args.Where(a => a.Key.StartsWith("VATrate")).ToDictionary(a => a.Key, a => Number(args, a.Key));
                    Print("VAT RATES " + string.Join(" ", VatRates.Values.Select(v => v.ToString("0.00", CultureInfo.InvariantCulture))));
                    return Answer();
                case "ReadLastReceiptNum":
                    return Answer("LastReceiptNum", LastReceiptNum.ToString(CultureInfo.InvariantCulture));
                case "ReadFMfreeRecords":
                    return Answer("FreeFMrecords", (FMRecords - ZReports.Count).ToString(CultureInfo.InvariantCulture));
                case "OpenReceipt":
                    Open(new Receipt { Kind = "RECEIPT", TraderSystemInvNum = Text(args, "TraderSystemInvNum") });
                    return Answer();
                case "OpenInvoiceWithFreeCustomerData":
                    if (NextInvoice > InvoiceRangeEnd)
                    {
                        throw Refuse("The invoice range is exhausted.");
                    }
                    Open(new Receipt { Kind = "INVOICE", TraderSystemInvNum = Text(args, "Recipient") });
                    Print($"INVOICE {NextInvoice++:0000000000}");
                    Print($"BUYER {Text(args, "Buyer")} {Text(args, "VATNumber")} {Text(args, "UIC")} {Text(args, "Address")}");
                    return Answer();
                case "SetInvoiceRange":
                    if (Number(args, "StartNum") > Number(args, "EndNum"))
                    {
                        throw Refuse("The invoice range ends before it starts.");
                    }
                    NextInvoice = (int)Number(args, "StartNum");
                    InvoiceRangeEnd = (int)Number(args, "EndNum");
                    return Answer();
                case "OpenCreditNoteWithFreeCustomerData":
                    var related = Text(args, "RelatedInvoiceNum");
                    if (!IssuedInvoices.Contains(related))
                    {
                        throw Refuse("No invoice " + related + " to credit.");
                    }
                    Open(new Receipt { Kind = "CREDIT NOTE", TraderSystemInvNum = Text(args, "TraderSystemInvNum"), RelatedInvoiceNum = related });
                    Print("CUSTOMER " + Text(args, "CompanyName") + " " + Text(args, "ClientPINnum") + " " + Text(args, "Address"));
                    Print("RELATED INVOICE " + related);
                    return Answer();
                case "OpenStornoReceipt":
                    var relatedNumber = (int)Number(args, "RelatedToRcpNum");
                    var relatedDate = Date(args, "RelatedToRcpDateTime").Date;
                    if (!Closed.Any(r => (r.Kind == "RECEIPT" || r.Kind == "INVOICE") && r.Number == relatedNumber && r.Opened.Date == relatedDate))
                    {
                        throw Refuse($"No receipt {relatedNumber} of {relatedDate:dd-MM-yyyy} to storno.");
                    }
                    Open(new Receipt { Kind = "STORNO" });
                    Print($"RELATED RECEIPT {relatedNumber} {relatedDate:dd-MM-yyyy} FM {Text(args, "FMNum")} UNP {Text(args, "RelatedToURN")}");
                    return Answer();
                case "OpenNonFiscalReceipt":
                    Open(new Receipt { Kind = "NON-FISCAL" });
                    return Answer();
                case "SellPLUfromExtDB":
                    Sell(new Line
                    {
                        Name = Text(args, "NamePLU"),
                        VatGroup = Option(args, "OptionVATClass"),
                        Price = Number(args, "Price"),
                        Quantity = Number(args, "Quantity"),
                        Discount = Number(args, "DiscAddV")
                    });
                    return Answer();
                case "SellPLUwithSpecifiedVAT":
                    var price = Number(args, "Price");
                    var quantity = args["Quantity"] == null ? 1m : Number(args, "Quantity");
                    Sell(new Line
                    {
                        Name = Text(args, "NamePLU"),
                        VatGroup = Option(args, "OptionVATClass"),
                        Price = price,
                        Quantity = quantity,
                        Discount = Math.Round(price * quantity * Number(args, "DiscAddP") / 100m, 2) + Number(args, "DiscAddV")
                    });
                    return Answer();
                case "PrintText":
                    if (OpenReceipt == null)
                    {
                        throw Refuse("No receipt is open.");
                    }
                    Print(Text(args, "Text"));
                    return Answer();
                case "ReadCurrentReceiptInfo":
                    var info = Answer("OptionIsReceiptOpened", OpenReceipt != null ? OptionIsReceiptOpened.Yes : OptionIsReceiptOpened.No,
                        "SalesNumber", (OpenReceipt?.Lines.Count ?? 0).ToString(), "OptionReceiptFormat", OptionReceiptFormat.Brief);
                    foreach (var group in Groups)
                    {
                        info["SubtotalAmountVATG" + group] = OpenReceipt?.Lines.Where(l => l.VatGroup == group).Sum(l => l.Total) ?? 0m;
                    }
                    return info;
                case "Subtotal":
                    var subtotal = (OpenReceipt ?? throw Refuse("No receipt is open.")).Total;
                    Print($"SUBTOTAL {subtotal:0.00}");
                    return Answer("SubtotalValue", subtotal);
                case "Payment":
                    Pay(Option(args, "OptionPaymentType") - '0', Number(args, "Amount"));
                    return Answer();
                case "CashPayCloseReceipt":
                    Pay(0, 0m);
                    Close();
                    return Answer();
                case "CloseReceipt":
                    var closed = Close();
                    var invoiceNum = SerialNumber + (IssuedInvoices.Count + 1).ToString("0000000000");
                    IssuedInvoices.Add(invoiceNum);
                    Print("CU INVOICE " + invoiceNum);
                    return Answer("InvoiceNum", invoiceNum, "QRcode", $"{PINnumber};{invoiceNum};{DateTime.Now:yyyyMMddHHmmss};{closed.Total:0.00} ");
                case "CloseNonFiscalReceipt":
                    if (OpenReceipt?.Kind != "NON-FISCAL")
                    {
                        throw Refuse("No non-fiscal receipt is open.");
                    }
                    Print("END NON-FISCAL");
                    OpenReceipt = null;
                    return Answer();
                case "CancelReceipt":
                    if (OpenReceipt != null)
                    {
                        Print("RECEIPT CANCELLED");
                        OpenReceipt = null;
                    }
                    return Answer();
                case "ReceivedOnAccount_PaidOut":
                    if (OpenReceipt != null)
                    {
                        throw Refuse("A receipt is open.");
                    }
                    var amount = Number(args, "Amount");
                    var type = Option(args, "OptionPayType") - '0';
                    if (Of(DailyAvailable, type) + amount < 0)
                    {
                        throw Refuse("Not enough cash to pay out.");
                    }
                    Add(DailyAvailable, type, amount);
                    Print($"{(amount < 0 ? "PAID OUT" : "RECEIVED ON ACCOUNT")} {Math.Abs(amount):0.00}");
                    if (Option(args, "OptionPrintAvailability") == '1')
                    {
                        Print(Text(args, "Text"));
                    }
                    return Answer();
                case "ReadDailyAmountsByVAT":
                    var amounts = Answer("TurnoverAmountVAT", DailySales.Values.Sum(), "TurnoverRefAmountVAT", DailyRefunds.Values.Sum());
                    foreach (var group in Groups)
                    {
                        amounts["SaleAmountVATGr" + group] = Of(DailySales, group);
                        amounts["RefundAmountVATGr" + group] = Of(DailyRefunds, group);
                    }
                    return amounts;
                case "ReadDailyAvailableAmounts":
                    return ByPaymentType("AmountPayment", DailyAvailable);
                case "ReadDailyReceivedSalesAmountsByOperator":
                    return ByPaymentType("ReceivedSalesAmountPayment", DailyReceived);
                case "ReadDailySaleAndStornoAmountsByVAT":
                    return Answer("StornoAllVATGr", DailyStorno);
                case "DailyReport":
                    Report(true);
                    return Answer();
                case "PrintDailyReport":
                    Report(Option(args, "OptionZeroing") == 'Z');
                    return Answer();
                case "PrintLastReceiptDuplicate":
                    PrintCopy("DUPLICATE", Closed.LastOrDefault() ?? throw Refuse("No receipt to copy."));
                    return Answer();
                case "PrintOrStoreEJByRcpNum":
                    var copies = Closed.Where(r => r.Number >= Number(args, "StartRcpNum") && r.Number <= Number(args, "EndRcpNum")).ToList();
                    if (copies.Count == 0)
                    {
                        throw Refuse("No receipt in that range in the electronic journal.");
                    }
                    copies.ForEach(r => PrintCopy("EJ", r));
                    return Answer();
                case "PrintDetailedFMReportByDate":
                case "PrintBriefFMPaymentsReportByDate":
                    var from = Date(args, "StartDate");
                    var to = Date(args, "EndDate");
                    Print($"FM REPORT {from:dd-MM-yyyy} - {to:dd-MM-yyyy}: {ZReports.Count(z => z >= from && z <= to)} Z REPORTS");
                    return Answer();
                case "PrintDiagnostics":
                    Print($"DIAGNOSTICS {SerialNumber} FM {FMNumber} FREE RECORDS {FMRecords - ZReports.Count}");
                    return Answer();
                case "CashDrawerOpen":
                    DrawerOpened = true;
                    Print("DRAWER OPENED");
                    return Answer();
                default:
                    throw Refuse("Unknown command " + command + ".");
            }
        }

        private void Open(Receipt receipt)
        {
            if (OpenReceipt != null)
            {
                throw Refuse("A receipt is open already.");
            }
            OpenReceipt = receipt;
            Print(receipt.Kind + " " + receipt.TraderSystemInvNum);
        }

        private void Sell(Line line)
        {
            if (OpenReceipt == null || OpenReceipt.Kind == "NON-FISCAL")
            {
                throw Refuse("No fiscal receipt is open.");
            }
            OpenReceipt.Lines.Add(line);
            Print($"{line.Name} {line.Quantity:0.###} x {line.Price:0.00} = {line.Price * line.Quantity:0.00} {line.VatGroup}");
            if (line.Discount != 0)
            {
                Print($"{(line.Discount < 0 ? "DISCOUNT" : "SURCHARGE")} {line.Discount:0.00}");
            }
        }

        /// <summary>An amount of 0 pays what is due; more than is due gives the rest back as change.</summary>
        private void Pay(int type, decimal amount)
        {
            var receipt = OpenReceipt ?? throw Refuse("No receipt is open.");
            var due = receipt.Due;
            amount = amount == 0m ? due : amount;
            Print($"PAYMENT {type} {amount:0.00}");
            if (amount > due)
            {
                Print($"CHANGE {amount - due:0.00}");
                amount = due;
            }
            receipt.Payments.Add(Tuple.Create(type, amount));
        }

        private Receipt Close()
        {
            var receipt = OpenReceipt ?? throw Refuse("No receipt is open.");
            if (receipt.Payments.Count > 0 && receipt.Due > 0)
            {
                throw Refuse("The receipt is not paid.");
            }
            var storno = receipt.Kind == "CREDIT NOTE" || receipt.Kind == "STORNO";
            foreach (var line in receipt.Lines)
            {
                Add(storno ? DailyRefunds : DailySales, line.VatGroup, line.Total);
            }
            if (storno)
            {
                DailyStorno += receipt.Total;
            }
            else
            {
                receipt.Payments.ForEach(p => Add(DailyReceived, p.Item1, p.Item2));
                receipt.Payments.ForEach(p => Add(DailyAvailable, p.Item1, p.Item2));
            }
            receipt.Number = ++LastReceiptNum;
            Print($"TOTAL {receipt.Total:0.00}");
            Print($"RECEIPT No {receipt.Number}");
            Closed.Add(receipt);
            OpenReceipt = null;
            return receipt;
        }

        private void Report(bool zeroing)
        {
            if (OpenReceipt != null)
            {
                throw Refuse("A receipt is open.");
            }
            Print(zeroing ? "Z DAILY REPORT" : "X DAILY REPORT");
            foreach (var group in DailySales.Keys.Union(DailyRefunds.Keys).OrderBy(g => g))
            {
                Print($"VAT {group} SALES {Of(DailySales, group):0.00} REFUNDS {Of(DailyRefunds, group):0.00}");
            }
            if (zeroing)
            {
                Zero(DailySales);
                Zero(DailyRefunds);
                Zero(DailyReceived);
                Zero(DailyAvailable);
                DailyStorno = 0m;
                ZReports.Add(DateTime.Now);
            }
        }

        private void PrintCopy(string title, Receipt receipt)
        {
            Print($"{title} {receipt.Kind} No {receipt.Number}");
            receipt.Lines.ForEach(l => Print($"{l.Name} {l.Total:0.00} {l.VatGroup}"));
            Print($"TOTAL {receipt.Total:0.00}");
        }
    }
}
