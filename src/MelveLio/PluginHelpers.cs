/*
 * Builds printer markup as XElement trees for a fiscal sales slip and for X/Z shift reports, then
 * sends them to a host printer through PluginContext.Operations. The two generators are lazy
 * iterators, so they read the shared static settings (TaxpayerName, Header1, Footer1,
 * TremolStorage) only when their sequence is enumerated, not when they are called. PrintSlip
 * enumerates a generated sequence by wrapping it in a "doc" element, then picks a printer through
 * GetPrinter. PrintMarkupDocument instead takes a host report, may append daily VAT totals to it,
 * and also prints through GetPrinter.
 */
using Brarovo.Front.Api.Data;
using Brarovo.Front.Api.Data.Device;
using Brarovo.Front.Api.Data.Print;
using Brarovo.Front.Api.Data.Security;
using Brarovo.Front.Api.Exceptions;
using Brarovo.Front.Api.MelveLio.Resources;
using Brarovo.Front.Api.MelveLio.Sql;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using LansaNex;

namespace Brarovo.Front.Api.MelveLio
{

    /// <summary>
    /// Configuration is kept in public static fields, so every caller in the process shares one set
    /// of values; nothing here synchronizes writes to them.
    /// </summary>
    static class PluginHelpers
    {
        /// <summary>
        /// Order store for the X/Z report; GenerateXzReportSlip calls GetAllOrders on it each time
        /// its sequence is enumerated.
        /// </summary>
        public static TremolContext TremolStorage;

        public static string DefaultVAT;

        /// <summary>
        /// Printed in the f2 element at the top of each sales slip and as a plain left line on X/Z
        /// reports.
        /// </summary>
        public static string TaxpayerName;
        /// <summary>
        /// Split on '|', and each segment becomes its own f0 line in one centered block; for
        /// example "Shop|Main St" gives two lines. When null or empty, the block and the np after
        /// it are left out; Footer1 works the same way at the slip's end.
        /// </summary>
        public static string Header1;
        public static string Footer1;

        /// <summary>
        /// Printer selector read by GetPrinter; only "-1", "1", "2" and "3" pick a printer, and any
        /// other value, including null, gives none.
        /// </summary>
        public static string PrinterIiko;
        public static string VersionDB = "000.2";

        public static bool DebugMode = true;

        public static bool DebugModeFull = false;

        /// <summary>
        /// Yields the slip top to bottom: taxpayer name, optional header, PIN, cheque name, item
        /// table, VAT table, payment table, control unit block with QR code, receipt number and
        /// date, optional footer. Two times are used: dt for the control unit block and
        /// algobox.OperationTime for the receipt block.
        /// </summary>
        public static IEnumerable<XElement> GenerateSlip(
            OrderData algobox,
            string chequeName,
            string taxpayerpin,
            CloseReceiptRes receiptRes,
            string printerNumber,
            DateTime dt)
        {
            yield return new XElement("np");
            yield return new XElement("center",
               new XElement("f2", TaxpayerName));
            yield return new XElement("np");

            if (!string.IsNullOrEmpty(Header1))
            {
                var result = new XElement("center");
                foreach (var item in Header1.Split('|'))
                {
                    result.Add(new XElement("f0", item));
                }
                yield return result;
                yield return new XElement("np");
            }

            yield return new XElement("line");
            yield return new XElement("center", new XElement("f0", $"PIN: {taxpayerpin}"));
            yield return new XElement("line");
            yield return new XElement("center", new XElement("f1", chequeName));
            yield return new XElement("line");
            yield return new XElement("np");

            // The item table has five columns, and every row below adds cells whose colspans add
            // up to five: the name row spans 5, the price row is 2+1+1+1, the discount row 3+1+1,
            // and the total row 1+2+1+1. A new cell group that breaks this sum would shift every
            // later cell.
            var s1 = new XElement("table",
                new XElement("columns",
                    new XElement("column", new XAttribute("align", "left"), new XAttribute("width", 4)),
                    new XElement("column", new XAttribute("align", "center")),
                    new XElement("column", new XAttribute("align", "right"), new XAttribute("width", 3)),
                    new XElement("column", new XAttribute("align", "right"), new XAttribute("width", 9)),
                    new XElement("column", new XAttribute("align", "left"), new XAttribute("width", 4))
                ));

            s1.Add(new XElement("cells"));

            // One "cells" element was added just above, so this lookup finds it and the null check
            // never fails here.
            var cells1 = s1.Descendants("cells").LastOrDefault();
            if (cells1 != null)
            {
                foreach (var sale in algobox.Sales)
                {
                    cells1.Add(new XElement("ct", new XAttribute("colspan", 5), new XAttribute("formatter", "wrap"), sale.Name));
                    // The absolute value makes refund lines with negative prices print as
                    // positive; a null price prints 0.
                    cells1.Add(new XElement("ct", new XAttribute("colspan", 2), Math.Abs(sale.Price ?? 0)));
                    cells1.Add(new XElement("ct", sale.Amount));
                    // If Amount or Price is null the product is null and prints 0; for example
                    // amount 2 and price -15.5 print 31 after Round.
                    cells1.Add(new XElement("ct", Math.Abs(((sale.Amount * sale.Price) ?? 0).Round())));

                    cells1.Add(new XElement("ct", sale.VatName));

                    // A null Discount also enters this branch, because a lifted comparison of null
                    // with 0 is not equal, and it then prints as 0 %.
                    if (sale.Discount != 0)
                    {
                        // The percent is Discount*100/(Amount*Price), and the label depends on the
                        // signs: with a positive price a positive Discount reads "Surcharge", and
                        // with a non-positive or null price the test flips. For example amount 2,
                        // price 50 and discount -10 give -10*100/100, printed as "Discount -10 %".
                        cells1.Add(new XElement("ct", new XAttribute("colspan", 3),
                            (sale.Price > 0
                                ? string.Format("{0} {1} %", (sale.Discount > 0 ? "Surcharge" : "Discount"),
                                    ((sale.Discount ?? 0) * 100 / ((sale.Amount ?? 0) * (sale.Price ?? 0))).Round())
                                : string.Format("{0} {1} %", (sale.Discount < 0 ? "Surcharge" : "Discount"),
                                    ((sale.Discount ?? 0) * 100 / ((sale.Amount ?? 0) * (sale.Price ?? 0))).Round()))));

                        // The sale's own Sum, taken as an absolute value, follows the percent
                        // label, and an empty cell closes the five-column row.
                        cells1.Add(new XElement("ct", Math.Abs(sale.Sum ?? 0)));
                        cells1.Add(new XElement("ct", string.Empty));
                    }
                }

                // A dash separator row, then the TOTAL row with the absolute ResultSum in the sum
                // column, then a blank separator row.
                cells1.Add(new XElement("linecell", new XAttribute("symbols", "-")));

                cells1.Add(new XElement("ct", new XAttribute("font", "f1")));
                cells1.Add(new XElement("ct", new XAttribute("colspan", 2), new XAttribute("font", "f1"), "TOTAL"));
                cells1.Add(new XElement("ct", new XAttribute("font", "f1"), Math.Abs((algobox.ResultSum).Round())));
                cells1.Add(new XElement("ct", new XAttribute("font", "f1")));

                cells1.Add(new XElement("linecell", new XAttribute("symbols", " ")));
            }

            yield return s1;
            yield return new XElement("np");


            // Four-column table; each row below adds exactly four cells: blank, label,
            // right-aligned amount, blank.
            var s2 = new XElement("table",
                new XElement("columns",
                    new XElement("column", new XAttribute("width", 4)),
                    new XElement("column", new XAttribute("align", "left")),
                    new XElement("column", new XAttribute("align", "right"), new XAttribute("width", 9)),
                    new XElement("column", new XAttribute("width", 4))
                ));

            s2.Add(new XElement("cells"));

            var cells2 = s2.Descendants("cells").LastOrDefault();

            if (cells2 != null)
            {
                // All three passes sort by VatName, so the taxable, total and tax blocks list the
                // groups in the same order. Taxable is TotalSum minus VatSum; for example total
                // 116 and VAT 16 print 100.
                foreach (var vat in algobox.Vats.OrderBy(x => x.VatName))
                {
                    cells2.Add(new XElement("ct"));
                    cells2.Add(new XElement("ct", "TAXABLE AMT " + vat.VatName));
                    cells2.Add(new XElement("ct", string.Format("{0}", Math.Abs(((vat.TotalSum ?? 0) - (vat.VatSum ?? 0))))));
                    cells2.Add(new XElement("ct"));
                }

                foreach (var vat in algobox.Vats.OrderBy(x => x.VatName))
                {
                    cells2.Add(new XElement("ct"));
                    cells2.Add(new XElement("ct", string.Format("TOTAL {0}-{1}%", vat.VatName, vat.VatPercent)));
                    cells2.Add(new XElement("ct", string.Format("{0}", Math.Abs(vat.TotalSum ?? 0))));
                    cells2.Add(new XElement("ct"));
                }

                foreach (var vat in algobox.Vats.OrderBy(x => x.VatName))
                {
                    // The negated test skips zero and negative tax but keeps a null VatSum, since
                    // null <= 0 is false, and that row then prints 0.
                    if (!(vat.VatSum <= 0))
                    {
                        cells2.Add(new XElement("ct"));
                        cells2.Add(new XElement("ct", "TOTAL TAX " + vat.VatName));
                        cells2.Add(new XElement("ct", string.Format("{0}", Math.Abs(vat.VatSum ?? 0))));
                        cells2.Add(new XElement("ct"));
                    }
                }

                cells2.Add(new XElement("ct", new XAttribute("font", "f1")));
                cells2.Add(new XElement("ct", new XAttribute("font", "f1"), "TOTAL TAX"));
                // The grand tax sums VatSum over every group, including those skipped above; null
                // VatSum values add nothing, and null Vats gives 0.
                cells2.Add(new XElement("ct", new XAttribute("font", "f1"), string.Format("{0}", Math.Abs((algobox.Vats?.Sum(x => x.VatSum) ?? 0).Round()))));
                cells2.Add(new XElement("ct", new XAttribute("font", "f1")));
            }
            yield return s2;

            yield return new XElement("line");


            var s3 = new XElement("table",
                new XElement("columns",
                    new XElement("column", new XAttribute("width", 4)),
                    new XElement("column", new XAttribute("align", "left")),
                    new XElement("column", new XAttribute("align", "right"), new XAttribute("width", 9)),
                    new XElement("column", new XAttribute("width", 4))
                ));
            s3.Add(new XElement("cells"));

            var cells3 = s3.Descendants("cells").LastOrDefault();

            if (cells3 != null)
            {
                // Payments are ordered by the numeric value of PaymentTypeKind, not by name.
                foreach (var payItems in algobox.Payments.OrderBy(x => (int)x.PaymentTypeKind))
                {
                    cells3.Add(new XElement("ct"));
                    cells3.Add(new XElement("ct", payItems.Name ?? ""));
                    cells3.Add(new XElement("ct", string.Format("{0}", Math.Abs(payItems.Sum ?? 0))));
                    cells3.Add(new XElement("ct"));
                }

                cells3.Add(new XElement("ct"));
                cells3.Add(new XElement("ct", "ITEMS NUMBER"));
                // Counts sale lines, not item quantities.
                cells3.Add(new XElement("ct", string.Format("{0}", algobox.Sales.Count)));
                cells3.Add(new XElement("ct"));
            }

            yield return s3;

            yield return new XElement("line");
            yield return new XElement("center", "Control Unit Info");
            yield return new XElement("pair",
                new XAttribute("left", string.Format("Date {0}", dt.ToString("dd/MM/yyyy"))),
                new XAttribute("right", string.Format("Time {0}", dt.ToString("HH:mm:ss"))));
            yield return new XElement("pair",
                new XAttribute("left", "CU Serial No:"),
                new XAttribute("right", printerNumber));

            // The invoice number comes from the fiscal device's close-receipt result, while the
            // date and time above come from dt.
            yield return new XElement("f1", new XElement("pair",
                new XAttribute("left", "CU Invoice Number:"),
                new XAttribute("right", receiptRes.InvoiceNum)));

            // The QR payload is trimmed, so whitespace around it is not encoded.
            yield return new XElement("qrcode",
                new XAttribute("size", "small"),
                new XAttribute("correction", "medium"),
                receiptRes.QRcode.Trim());

            yield return new XElement("line");
            yield return new XElement("pair",
                new XAttribute("left", "RECEIPT NUMBER:"),
                new XAttribute("right", algobox.DocumentNumber));

            // This date and time come from the order's OperationTime, which can differ from dt in
            // the control unit block.
            yield return new XElement("pair",
                new XAttribute("left", string.Format("Date {0}", algobox.OperationTime.ToString("dd/MM/yyyy"))),
                new XAttribute("right", string.Format("Time {0}", algobox.OperationTime.ToString("HH:mm:ss"))));

            yield return new XElement("line");

            if (!string.IsNullOrEmpty(Footer1))
            {
                var result = new XElement("center");
                foreach (var item in Footer1.Split('|'))
                {
                    result.Add(new XElement("f0", item));
                }
                yield return result;
                yield return new XElement("np");
            }
        }

        /// <summary>
        /// IsZReport only changes the letter printed; nothing here closes a session or clears
        /// stored orders. Orders are read once, then summed per host payment type and per VAT rate
        /// in VatRates.VatList, followed by grand totals.
        /// </summary>
        public static IEnumerable<XElement> GenerateXzReportSlip(IUser cashier, int sessionNumber, bool IsZReport = false, string taxpayerpin = null)
        {
            yield return new XElement("np");

            yield return new XElement("left", new XElement("f2", $"{(IsZReport ? "Z" : "X")}"));
            yield return new XElement("np");
            yield return new XElement("f1", $"{PluginContext.Operations.GetHostTerminal().Name}");
            yield return new XElement("np");
            yield return new XElement("left", TaxpayerName);
            yield return new XElement("np");

            // The session number is zero-padded to seven digits, so 42 prints as 0000042.
            yield return new XElement("center", new XElement("f1", string.Format("{0}  R E P O R T : {1}", (IsZReport ? "Z" : "X"), sessionNumber.ToString("0000000"))));

            yield return new XElement("line", new XAttribute("symbols", "="));

            var orders = TremolStorage.GetAllOrders();

            // Orders are matched to a payment type by exact, case-sensitive name equality, and
            // only the first payment with that name in each order is counted.
            foreach (var payItems in PluginContext.Operations.GetPaymentTypes())
            {
                decimal resultSumP = 0, totalSumP = 0;

                foreach (var item in orders)
                {
                    if (item != null)
                    {
                        var S = item.Payments.FirstOrDefault(pp => pp.Name.Equals(payItems.Name));
                        if (S != null)
                        {
                            resultSumP += S.Sum ?? 0;

                            // k is this payment's share of the order's paid sum. It is used to
                            // split the order's gross sum across the payments in proportion. For
                            // example, with gross 120, result 100 and card 40, k is 0.4, so card
                            // sales are 48, discount 8 and net 40. An order with nothing to pay
                            // has no share to split, so k is 0.
                            var k = item.ResultSum == 0 ? 0 : (S.Sum ?? 0) / item.ResultSum;

                            totalSumP += item.FullSum * k;
                        }
                    }
                }

                // Payment types with no gross share in any order are left out of the report.
                if (totalSumP == 0) continue;

                yield return new XElement("pair",
                    new XAttribute("left", payItems.Name + " SALES:"),
                    new XAttribute("right", totalSumP.RoundStr()));
                // Discount is the payment's gross share minus what it paid; in the example above,
                // 48 minus 40 gives 8.
                yield return new XElement("pair",
                    new XAttribute("left", payItems.Name + " DISCOUNT:"),
                    new XAttribute("right", (totalSumP - resultSumP).RoundStr()));
                yield return new XElement("pair",
                    new XAttribute("left", payItems.Name + " NET SALES:"),
                    new XAttribute("right", resultSumP.RoundStr()));
                yield return new XElement("line");
            }

            // These totals cover every order regardless of payment type, and a null order counts
            // as 0.
            var fullSum = orders?.Sum(x => x?.FullSum ?? 0) ?? 0;
            var resultSum = orders?.Sum(x => x?.ResultSum ?? 0) ?? 0;

            yield return new XElement("pair",
                new XAttribute("left", "TOTAL SALES:"),
                new XAttribute("right", fullSum.RoundStr()));
            yield return new XElement("pair",
                new XAttribute("left", "TOTAL DISCOUNT:"),
                new XAttribute("right", (fullSum - resultSum).RoundStr()));
            yield return new XElement("pair",
                new XAttribute("left", "TOTAL NET SALES:"),
                new XAttribute("right", resultSum.RoundStr()));
            yield return new XElement("np");

            yield return new XElement("center", new XElement("f1", $@"V A T  A N A L Y S I S"));

            yield return new XElement("line", new XAttribute("symbols", "="));

            // Per VAT rate, resultSumP collects VAT amounts and totalSumP collects gross amounts
            // from the orders' groups matched by VatName.
            foreach (var vatItem in VatRates.VatList)
            {
                decimal totalSumP = 0, resultSumP = 0;

                foreach (var item in orders)
                {
                    if (item != null)
                    {
                        var S = item.Vats.FirstOrDefault(vt => vt.VatName.Equals(vatItem.VatName));
                        if (S != null)
                        {
                            resultSumP += S.VatSum ?? 0;
                            totalSumP += S.TotalSum ?? 0;
                        }
                    }
                }

                // Rates with no gross amount in any order are left out.
                if (totalSumP == 0) continue;

                yield return new XElement("left", new XElement("f1", $"VAT {vatItem.VatName} = {vatItem.VatValue}%"));


                yield return new XElement("pair",
                    new XAttribute("left", "RECEIPT AMOUNT:"),
                    new XAttribute("right", totalSumP.RoundStr()));
                // Taxable amount is gross minus VAT; for example 116 gross with 16 VAT prints 100.
                yield return new XElement("pair",
                    new XAttribute("left", "TAXABLE AMOUNT:"),
                    new XAttribute("right", (totalSumP - resultSumP).RoundStr()));
                yield return new XElement("pair",
                    new XAttribute("left", "VAT AMOUNT    :"),
                    new XAttribute("right", resultSumP.RoundStr()));
            }

            yield return new XElement("table", new XAttribute("right", ""));
        }

        /// <summary>
        /// Maps PrinterIiko to a host printer reference and returns null for unknown values. The
        /// log lines are written at lookup time, before anything is printed.
        /// </summary>
        internal static IPrinterRef GetPrinter()
        {
            IPrinterRef printer = null;
            switch (PrinterIiko)
            {
                // This case waits one second before and after the lookup, so it blocks the calling
                // thread for about two seconds.
                case "-1"://Test fiscal printer
                    Thread.Sleep(1000);
                    printer = PluginContext.Operations.TryGetReceiptChequePrinter(true);
                    PluginContext.Log.Info("Printed to ReceiptChequePrinter in test mode");
                    Thread.Sleep(1000);
                    break;
                default:
                    PluginContext.Log.Info("Printer not selected");
                    break;
                case "1":
                    printer = PluginContext.Operations.TryGetReceiptChequePrinter(true);
                    PluginContext.Log.Info("Printed to ReceiptChequePrinter");
                    break;
                case "2":
                    printer = PluginContext.Operations.TryGetBillPrinter(null);
                    PluginContext.Log.Info("Printed to BillPrinter");
                    break;
                case "3":
                    printer = PluginContext.Operations.GetReportPrinter();
                    PluginContext.Log.Info("Printed to ReportPrinter");
                    break;
            }
            return printer;
        }

        /// <summary>
        /// Enumerating the elements here runs the lazy generators. Unlike PrintMarkupDocument, a
        /// missing printer throws instead of only being logged; a failed print throws as there.
        /// </summary>
        public static void PrintSlip(IEnumerable<XElement> elements)
        {


            // The XElement constructor enumerates the sequence here, so an exception from a
            // generator surfaces before any printer lookup.
            var xml = new XElement("doc", elements);
            var document = new Document
            {
                Markup = xml
            };

            var printer = GetPrinter();

            if (printer == null)
            {
                PluginContext.Log.Error("PrintSlip :: Receipt printer not configured.");
                throw new DeviceException(Language.PrintSlip_ReceiptPrinterNotConfigured);
            }
            if (!PluginContext.Operations.Print(printer, document))
            {
                // Uses the same error code 1001 as PrintMarkupDocument for a failed print.
                throw new DeviceException(1001, "Slip not printed. Printing device failed.");
            }
        }

        /// <summary>
        /// Builds one label/value pair, with the value formatted through RoundStr.
        /// </summary>
        private static XElement PrintVats(string Name, decimal Value)
        {
            return new XElement("pair",
                new XAttribute("left", Name),
            new XAttribute("right", Value.RoundStr()));
        }

        /// <summary>
        /// Fetches a host report by id and, when rezult is not null, appends sale, refund and
        /// turnover VAT amounts for groups A to E before printing; with a null rezult the report
        /// prints unchanged. A missing printer is only logged, while a failed print throws.
        /// </summary>
        public static void PrintMarkupDocument(string documentName, ICashRegisterInfo cashRegister, DailyAmountsByVATRes rezult)
        {
            // The additions below change the returned document's Markup in place.
            var document = PluginContext.Operations.GetReportMarkupById(documentName, cashRegister);
            if (rezult != null)
            {
                document.Markup.Add(new XElement("np"));
                document.Markup.Add(new XElement("line", new XAttribute("symbols", "=")));
                document.Markup.Add(new XElement("center", new XElement("f1", $"Tremol VAT's")));
                document.Markup.Add(new XElement("np"));

                document.Markup.Add(new XElement("left", new XElement("f1", $"Sale amount")));
                document.Markup.Add(new XElement("line"));

                document.Markup.Add(PrintVats("VAT A", rezult.SaleAmountVATGrA));
                document.Markup.Add(PrintVats("VAT B", rezult.SaleAmountVATGrB));
                document.Markup.Add(PrintVats("VAT C", rezult.SaleAmountVATGrC));
                document.Markup.Add(PrintVats("VAT D", rezult.SaleAmountVATGrD));
                document.Markup.Add(PrintVats("VAT E", rezult.SaleAmountVATGrE));
                document.Markup.Add(new XElement("line"));

                document.Markup.Add(new XElement("np"));
                document.Markup.Add(new XElement("left", new XElement("f1", $"Refund amount")));
                document.Markup.Add(new XElement("line"));
                document.Markup.Add(PrintVats("VAT A", rezult.RefundAmountVATGrA));
                document.Markup.Add(PrintVats("VAT B", rezult.RefundAmountVATGrB));
                document.Markup.Add(PrintVats("VAT C", rezult.RefundAmountVATGrC));
                document.Markup.Add(PrintVats("VAT D", rezult.RefundAmountVATGrD));
                document.Markup.Add(PrintVats("VAT E", rezult.RefundAmountVATGrE));
                document.Markup.Add(new XElement("line"));


                document.Markup.Add(new XElement("np"));
                document.Markup.Add(new XElement("left", new XElement("f1", $"Turnover")));
                document.Markup.Add(new XElement("line"));

                document.Markup.Add(PrintVats("Amount VAT", rezult.TurnoverAmountVAT));
                document.Markup.Add(PrintVats("Refund amount VAT", rezult.TurnoverRefAmountVAT));
                document.Markup.Add(new XElement("line"));

                document.Markup.Add(new XElement("np"));
                document.Markup.Add(new XElement("line", new XAttribute("symbols", "=")));
                document.Markup.Add(new XElement("np"));
            }

            // The printer is looked up only after the markup is complete, so the appended sections
            // are part of what is printed.
            var printer = GetPrinter();
            if (printer != null)
            {
                if (!PluginContext.Operations.Print(printer, document))
                {
                    throw new DeviceException(1001, documentName + " not printed. Printing device failed.");
                }

                PluginContext.Log.Info("PrintMarkupDocument." + documentName + " :: printed.");
            }
            else
            {
                PluginContext.Log.Error("PrintMarkupDocument." + documentName + " :: Printer not configured.");
            }
        }
    }
}
