// Stand-in for ZFPLabServer and the Tremol fiscal device behind it, in-process. It keeps the
// device's state (open receipt and its lines, daily totals by VAT group, invoice numbers, the CU
// serial and PIN, the clock), answers each command from that state, refuses what a device refuses,
// and writes what it would print to Journal.
using System;
using System.Collections.Generic;
using System.Linq;

namespace LansaNex
{
    public class Device
    {
        private static readonly char[] Groups = { 'A', 'B', 'C', 'D', 'E' };

        /// <summary>The device reached through this machine's ZFPLabServer.</summary>
        public static Device Current { get; private set; } = new Device();

        /// <summary>A device fresh from the box: nothing sold, nothing open, not connected.</summary>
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
            public string TraderSystemInvNum;
            public string RelatedInvoiceNum;
            public List<Line> Lines = new List<Line>();
            public decimal Total => Lines.Sum(l => l.Total);
        }

        public string SerialNumber { get; set; } = "ZK000001";
        public string PINnumber { get; set; } = "P051234567Z";
        /// <summary>The device's address on the network: this machine.</summary>
        public string IPaddress { get; set; } = "127.0.0.1";
        public bool Connected { get; private set; }
        public Receipt OpenReceipt { get; private set; }
        public List<Receipt> Closed { get; } = new List<Receipt>();
        public List<string> IssuedInvoices { get; } = new List<string>();
        public Dictionary<char, decimal> DailySales { get; } = Groups.ToDictionary(g => g, g => 0m);
        public Dictionary<char, decimal> DailyRefunds { get; } = Groups.ToDictionary(g => g, g => 0m);
        public List<string> Journal { get; } = new List<string>();

        private static SException Refuse(string why) => new SException(SErrorType.FPException, why, 0x33, 0x31);

        private void Print(string line) => Journal.Add(line);

        private static string Text(Dictionary<string, object> args, string name) =>
            args.TryGetValue(name, out var value) ? Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture) : null;

        private static decimal Number(Dictionary<string, object> args, string name) =>
            args.TryGetValue(name, out var value) ? Convert.ToDecimal(value, System.Globalization.CultureInfo.InvariantCulture) : 0m;

        private static Dictionary<string, object> Answer(params object[] nameValuePairs)
        {
            var answer = new Dictionary<string, object>();
            for (var i = 0; i + 1 < nameValuePairs.Length; i += 2)
            {
                answer[(string)nameValuePairs[i]] = nameValuePairs[i + 1];
            }
            return answer;
        }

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
                    return Answer("Opened_Fiscal_Receipt", OpenReceipt != null, "CU_fiscalized", true);
                case "ReadCUnumbers":
                    return Answer("SerialNumber", SerialNumber, "PINnumber", PINnumber);
                case "ReadDateTime":
                    return Answer("DateTime", DateTime.Now);
                case "OpenReceipt":
                    Open(new Receipt { Kind = "RECEIPT", TraderSystemInvNum = Text(args, "TraderSystemInvNum") });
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
                case "SellPLUfromExtDB":
                    var line = new Line
                    {
                        Name = Text(args, "NamePLU"),
                        VatGroup = (char)(int)(OptionVATClass)args["OptionVATClass"],
                        Price = Number(args, "Price"),
                        Quantity = Number(args, "Quantity"),
                        Discount = Number(args, "DiscAddV")
                    };
                    Sell(line);
                    return Answer();
                case "ReadCurrentReceiptInfo":
                    var info = Answer("OptionIsReceiptOpened", OpenReceipt != null ? OptionIsReceiptOpened.Yes : OptionIsReceiptOpened.No,
                        "SalesNumber", (OpenReceipt?.Lines.Count ?? 0).ToString(), "OptionReceiptFormat", OptionReceiptFormat.Brief);
                    foreach (var group in Groups)
                    {
                        info["SubtotalAmountVATG" + group] = OpenReceipt?.Lines.Where(l => l.VatGroup == group).Sum(l => l.Total) ?? 0m;
                    }
                    return info;
                case "CloseReceipt":
                    var closed = Close();
                    var invoiceNum = SerialNumber + (IssuedInvoices.Count + 1).ToString("0000000000");
                    IssuedInvoices.Add(invoiceNum);
                    Print("CU INVOICE " + invoiceNum);
                    return Answer("InvoiceNum", invoiceNum, "QRcode", $"{PINnumber};{invoiceNum};{DateTime.Now:yyyyMMddHHmmss};{closed.Total:0.00} ");
                case "CancelReceipt":
                    if (OpenReceipt != null)
                    {
                        Print("RECEIPT CANCELLED");
                        OpenReceipt = null;
                    }
                    return Answer();
                case "ReadDailyAmountsByVAT":
                    var amounts = Answer("TurnoverAmountVAT", DailySales.Values.Sum(), "TurnoverRefAmountVAT", DailyRefunds.Values.Sum());
                    foreach (var group in Groups)
                    {
                        amounts["SaleAmountVATGr" + group] = DailySales[group];
                        amounts["RefundAmountVATGr" + group] = DailyRefunds[group];
                    }
                    return amounts;
                case "DailyReport":
                    if (OpenReceipt != null)
                    {
                        throw Refuse("A receipt is open.");
                    }
                    Print("Z DAILY REPORT");
                    foreach (var group in Groups)
                    {
                        Print($"VAT {group} SALES {DailySales[group]:0.00} REFUNDS {DailyRefunds[group]:0.00}");
                        DailySales[group] = 0m;
                        DailyRefunds[group] = 0m;
                    }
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
            if (OpenReceipt == null)
            {
                throw Refuse("No receipt is open.");
            }
            OpenReceipt.Lines.Add(line);
            Print($"{line.Name} {line.Quantity:0.###} x {line.Price:0.00} = {line.Price * line.Quantity:0.00} {line.VatGroup}");
            if (line.Discount != 0)
            {
                Print($"{(line.Discount < 0 ? "DISCOUNT" : "SURCHARGE")} {line.Discount:0.00}");
            }
        }

        private Receipt Close()
        {
            var receipt = OpenReceipt ?? throw Refuse("No receipt is open.");
            var totals = receipt.Kind == "CREDIT NOTE" ? DailyRefunds : DailySales;
            foreach (var line in receipt.Lines)
            {
                totals[line.VatGroup] += line.Total;
            }
            Print($"TOTAL {receipt.Total:0.00}");
            Closed.Add(receipt);
            OpenReceipt = null;
            return receipt;
        }
    }
}
