/*
 * Drives the MelveLio cash register plug-in through whole cheques against a started Register. Each
 * test checks three places at once: what the device closed and journalled, what the Front printed,
 * and what PluginHelpers.TremolStorage and the open shift recorded. DoCheque is the one entry
 * point for both sales and refunds, and any failure surfaces as DeviceException. The tests pin
 * down which effects have already happened when a cheque fails. A refused refund leaves nothing
 * behind, while a slip that cannot be printed still leaves the fiscalized cheque stored and
 * counted.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Brarovo.Front.Api.Data.Payments;
using Brarovo.Front.Api.Data.Print;
using Brarovo.Front.Api.Data.Security;
using Brarovo.Front.Api.Exceptions;
using Brarovo.Front.Api.MelveLio;
using Xunit;

namespace MelveLio.Tests
{
    public class ChequeTests
    {
        [Fact]
        public void SaleIsFiscalizedPrintedToTheChosenPrinterAndStored()
        {
            var register = new Register().Started();
            var sale = Orders.Sale(register.Front);

            var result = register.CashRegister.DoCheque(sale, null);

            var receipt = register.Device.Closed.Single();
            Assert.Equal("RECEIPT", receipt.Kind);
            // The trader invoice number on the receipt and the stored OrderNumber are both 17, so
            // the order's number reaches the device as text.
            Assert.Equal("17", receipt.TraderSystemInvNum);
            // The third name is asserted exactly as the device receives it, cut short, so any
            // change in how names are trimmed shows up here.
            Assert.Equal(new[] { "Espresso", "Milk", "Bread  Butter with a very long" }, receipt.Lines.Select(l => l.Name));
            Assert.Equal(new[] { 'A', 'A', 'B' }, receipt.Lines.Select(l => l.VatGroup));
            Assert.Equal(-10m, receipt.Lines[0].Discount);
            Assert.Equal(120m, receipt.Total);
            Assert.Equal(100m, register.Device.DailySales['A']);

            // The device issues one invoice number for the closed receipt, and the slip, the QR
            // code and the stored order must all quote that same number.
            var invoice = register.Device.IssuedInvoices.Single();
            var printed = register.Front.Printed.Single();
            Assert.Same(register.Front.ReceiptPrinter, printed.Item1);
            var slip = printed.Item2.Markup.ToString();
            Assert.Contains(invoice, slip);
            // The QR payload starts with P051234567Z and then the invoice number, each ended by a
            // semicolon, so its exact prefix is fixed.
            Assert.Contains($"<qrcode size=\"small\" correction=\"medium\">P051234567Z;{invoice};", slip);
            Assert.Contains("TOTAL A-16.00%", slip);
            Assert.Contains("TOTAL B-8.00%", slip);
            Assert.Contains("<ct font=\"f1\">120</ct>", slip);
            Assert.Contains("Discount -10 %", slip);

            var stored = PluginHelpers.TremolStorage.GetOrderById(sale.OrderId, false);
            Assert.Equal(invoice, stored.RelatedInvoiceNum);
            Assert.Equal(17, stored.OrderNumber);
            // Cash is 70 of the 120, so the other 50 was paid some other way; the shift and
            // DoCheque's result must report the same two sums.
            Assert.Equal(70m, register.OpenedShift.CashSum);
            Assert.Equal(120m, register.OpenedShift.TotalIncomeSum);
            Assert.Equal(70m, result.CashSum);
            Assert.Equal(120m, result.TotalIncomeSum);
        }

        [Fact]
        public void RefundIssuesACreditNoteForTheStoredSalesInvoice()
        {
            var register = new Register().Started();
            var sale = Orders.Sale(register.Front);
            register.CashRegister.DoCheque(sale, null);
            var invoice = register.Device.IssuedInvoices.Single();

            // The refund is built from the sale cheque'd above, so the device closes a credit note
            // pointing at that sale's invoice and journals the customer line.
            var result = register.CashRegister.DoCheque(Orders.Refund(register.Front, sale), null);

            var creditNote = register.Device.Closed.Last();
            Assert.Equal("CREDIT NOTE", creditNote.Kind);
            Assert.Equal(invoice, creditNote.RelatedInvoiceNum);
            Assert.Contains("CUSTOMER Demo cafe P051234567Z PPP", register.Device.Journal);
            // The refund is found under the sale's order id when the flag is true, whereas the
            // sale itself was read with false.
            Assert.NotNull(PluginHelpers.TremolStorage.GetOrderById(sale.OrderId, true));
            // Cash and income fall from 70 and 120 back to 0, so the refund takes off exactly what
            // the sale added.
            Assert.Equal(0m, result.CashSum);
            Assert.Equal(0m, result.TotalIncomeSum);
        }

        [Fact]
        public void RefundOfAnOrderNeverSoldIsCancelledAndRefused()
        {
            var register = new Register().Started();
            var sale = Orders.Sale(register.Front);

            // This order was never cheque'd, so no stored invoice exists for a credit note to
            // point at.
            Assert.Throws<DeviceException>(() => register.CashRegister.DoCheque(Orders.Refund(register.Front, sale), null));

            // The refusal comes only after the device's receipt is cancelled: none is left open,
            // none is closed and nothing is stored.
            Assert.Null(register.Device.OpenReceipt);
            Assert.Empty(register.Device.Closed);
            Assert.Empty(PluginHelpers.TremolStorage.GetAllOrders());
        }

        [Fact]
        public void SlipNotPrintedIsRefusedAndTheFiscalizedChequeStillStored()
        {
            // With the printer set to "0" no slip reaches the Front, yet the cheque was fiscalized
            // first, so it stays stored as order 17 and its 120 still counts as income.
            var register = new Register(printer: "0").Started();
            var sale = Orders.Sale(register.Front);

            Assert.Throws<DeviceException>(() => register.CashRegister.DoCheque(sale, null));

            Assert.Empty(register.Front.Printed);
            Assert.Equal(17, PluginHelpers.TremolStorage.GetOrderById(sale.OrderId, false).OrderNumber);
            Assert.Equal(120m, register.OpenedShift.TotalIncomeSum);

            // A receipt printer that is out of paper is refused the same way, and the order is
            // still stored.
            var outOfPaper = new Register().Started();
            ((PrinterRef)outOfPaper.Front.ReceiptPrinter).OutOfPaper = true;
            var second = Orders.Sale(outOfPaper.Front);
            Assert.Throws<DeviceException>(() => outOfPaper.CashRegister.DoCheque(second, null));
            Assert.NotNull(PluginHelpers.TremolStorage.GetOrderById(second.OrderId, false));
        }

        [Fact]
        public void PayInAndPayOutMoveTheShiftsCash()
        {
            var register = new Register().Started();

            // Pay-in and pay-out move only the shift's cash, from 0 + 100 = 100 to 100 - 30 = 70,
            // while income stays 0.
            Assert.Equal(100m, register.CashRegister.DoPayIn(100m, new User(), null).CashSum);
            Assert.Equal(70m, register.CashRegister.DoPayOut(30m, new User(), null).CashSum);
            Assert.Equal(0m, register.OpenedShift.TotalIncomeSum);
        }

        [Fact]
        public void XReportAppendsTheDevicesAmountsAndZReportAlsoClosesDayAndShift()
        {
            var register = new Register().Started();
            register.CashRegister.DoCheque(Orders.Sale(register.Front), null);

            register.CashRegister.DoXReport(new User(), null);
            // The X report is the last document printed; the test reads back its centred title and
            // the one pair per VAT group.
            var x = register.Front.Printed.Last().Item2.Markup;
            Assert.Equal("X REPORT", x.Element("center").Value);
            Assert.Contains(x.Elements("pair"), p => (string)p.Attribute("left") == "VAT A" && (string)p.Attribute("right") == "100.00");
            // An X report leaves the device's daily sales as they were, still 100 for A.
            Assert.Equal(100m, register.Device.DailySales['A']);

            // The Z report prints the same layout and runs the device's daily report, which shows
            // in the journal. It also clears group A's daily sales to 0 and closes the shift. It
            // returns that closed shift's 70 of cash and 120 of income.
            var z = register.CashRegister.DoZReport(null, new User(), false, null);
            var zDoc = register.Front.Printed.Last().Item2.Markup;
            Assert.Equal("Z REPORT", zDoc.Element("center").Value);
            Assert.Contains(zDoc.Elements("pair"), p => (string)p.Attribute("left") == "VAT B" && (string)p.Attribute("right") == "20.00");
            Assert.Contains("Z DAILY REPORT", register.Device.Journal);
            Assert.Equal(0m, register.Device.DailySales['A']);
            Assert.Null(register.OpenedShift);
            Assert.Equal(70m, z.CashSum);
            Assert.Equal(120m, z.TotalIncomeSum);
        }

        [Fact]
        public void XzSlipSharesEachOrderOutByItsPaymentsAndTakesAFullyDiscountedOrder()
        {
            var register = new Register().Started();
            register.CashRegister.DoCheque(Orders.Sale(register.Front), null);
            // This fully discounted order has a full sum of 50 and pays 0 in cash. It is written
            // straight to storage as order 18, without going through the device.
            var free = new OrderData { OrderId = Guid.NewGuid(), FullSum = 50m, ResultSum = 0m };
            free.Payments.Add(new Payment { Name = "Cash", Sum = 0m, PaymentTypeKind = PaymentTypeKind.Cash });
            PluginHelpers.TremolStorage.AddChequeToDb(free, 18, false, null, new XElement[0], "ZK000001", "");

            // The slip's pairs are grouped by their left text so each heading can be looked up;
            // Single fails if a heading appears twice.
            var pairs = PluginHelpers.GenerateXzReportSlip(new User(), 1, true).Where(e => e.Name == "pair")
                .ToLookup(p => (string)p.Attribute("left"), p => (string)p.Attribute("right"));

            Assert.Equal("70.00", pairs["Cash NET SALES:"].Single());
            Assert.Equal("54.17", pairs["Card SALES:"].Single());
            // Taking the free order's 50 off each total leaves 130 of sales and 10 of discount for
            // the sale.
            Assert.Equal("180.00", pairs["TOTAL SALES:"].Single());
            Assert.Equal("60.00", pairs["TOTAL DISCOUNT:"].Single());
        }
    }
}
