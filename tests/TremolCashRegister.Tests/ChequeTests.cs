/*
 * Drives ICashRegister.DoCheque, DoPayIn, DoPayOut, the X and Z reports, PrintText and the
 * plug-in's receipt-copy button against the device behind Register. It then checks what the device
 * recorded: its closed receipts, journal lines, daily totals and invoice counter. It also checks
 * what the driver wrote to the Front's log, messages and storage. Each test builds a fresh
 * Register and calls Started before any device operation, because Register's constructor resets
 * the shared device state and Started is what creates and starts the driver.
 */
using System.Linq;
using Brarovo.Front.Api;
using Brarovo.Front.Api.Data.Device.Tasks;
using Brarovo.Front.Api.Data.Security;
using Brarovo.Front.Api.Devices;
using Brarovo.Front.Api.Exceptions;
using Brarovo.Front.Api.MelveLio.Resourses;
using Brarovo.Front.Api.TremolCashRegister;
using Brarovo.Front.Api.UI;
using Xunit;

namespace TremolCashRegister.Tests
{
    public class ChequeTests
    {
        [Fact]
        public void SaleByCardAndCashIsPrintedOnceAndStoredWithItsReceiptNumberAndUnp()
        {
            // Sale totals: 10 × 2 − 2 = 18 and 5 × 1 = 5, so the order sums to 23, paid as 14 cash
            // plus 9 card.
            var register = new Register().Started();
            var cheque = register.Cheque(14m, 9m,
                register.Sale("Sparkling mineral water with lemon and ice", 10m, 2m, 20m, discount: 2m),
                register.Sale("Bread", 5m, 1m, 9m));

            var result = register.CashRegister.DoCheque(cheque, null, register.Context);

            var receipt = register.Device.Closed.Single();
            Assert.Equal("RECEIPT", receipt.Kind);
            // The long name is cut on the receipt line to "Sparkling mineral water with lemon",
            // its first 34 characters, and the rest, " and ice", is expected as a journal line of
            // its own.
            Assert.Equal(new[] { "Sparkling mineral water with lemon", "Bread" }, receipt.Lines.Select(l => l.Name));
            // The VAT group follows the product's tax percent: 20% gives 'Б' and 9% gives 'Г', in
            // line with the device rates 0, 20, 20, 9, 0 that RegisterTests expects for groups А
            // to Д.
            Assert.Equal(new[] { 'Б', 'Г' }, receipt.Lines.Select(l => l.VatGroup));
            // The discount of 2 reaches the receipt as a negative line adjustment.
            Assert.Equal(-2m, receipt.Lines[0].Discount);
            Assert.Contains(" and ice", register.Device.Journal);
            // Card (payment type 1) is paid before cash (type 0), and the order of this list is
            // part of the assertion.
            Assert.Equal(new[] { "1 9", "0 14" }, receipt.Payments.Select(p => $"{p.Item1} {p.Item2:0.##}"));
            // A new Storage reads back what the driver stored for the order; OrderNumber is the
            // receipt number 1, not the order number 7 that Register.Cheque sets.
            var stored = new Brarovo.Front.Api.MelveLio.Storage.Storage().TryGetDataContext(cheque.OrderId);
            Assert.Equal(1m, stored.OrderNumber);
            // The UNP starts with the device serial number ZK000001 that RegisterTests reads
            // through GetCashRegisterData.
            Assert.Equal("ZK000001-0001-0000001", stored.UNP);
            Assert.Equal(14m, result.CashSum);
            // CashSum is the 14 taken in cash, while TotalIncomeSum counts both payments, 14 + 9 =
            // 23.
            Assert.Equal(23m, result.TotalIncomeSum);

            // Sending the same cheque again, with the same OrderId, must not print a second
            // receipt.
            register.CashRegister.DoCheque(cheque, null, register.Context);
            Assert.Single(register.Device.Closed);
        }

        [Fact]
        public void CashOnlySaleIsPaidAndClosedInOneStep()
        {
            var register = new Register().Started();

            // With cash only, the driver must pay and close the receipt with one
            // CashPayCloseReceipt command rather than a separate EndFiscalOperation step; the log
            // lines show which path ran.
            register.CashRegister.DoCheque(register.Cheque(20m, 0m, register.Sale("Tea", 10m, 2m, 20m)), null, register.Context);

            Assert.Equal(20m, register.Device.Closed.Single().Payments.Single().Item2);
            Assert.Contains(register.Front.Log.Lines, l => l.Contains("CashPayCloseReceipt :: started"));
            Assert.DoesNotContain(register.Front.Log.Lines, l => l.Contains("EndFiscalOperation :: started"));
        }

        [Fact]
        public void SaleWithAnInvalidPriceIsCancelledAndRefused()
        {
            var register = new Register().Started();

            // A price of 0 is refused, and the receipt already opened for it must be cancelled so
            // the device is not left holding an open receipt.
            Assert.Throws<PaymentActionFailedException>(() =>
                register.CashRegister.DoCheque(register.Cheque(10m, 0m, register.Sale("Tea", 0m, 1m, 20m)), null, register.Context));

            Assert.Null(register.Device.OpenReceipt);
            Assert.Contains("RECEIPT CANCELLED", register.Device.Journal);
            Assert.Empty(register.Device.Closed);
        }

        [Fact]
        public void PrepaidSaleOffsetsItsLinesAndPrintsThePrepayment()
        {
            var register = new Register().Started();
            // No cash or card is given: the whole 20 + 50 = 70 is covered by the prepayment set
            // below.
            var cheque = register.Cheque(0m, 0m, register.Sale("Tea", 20m, 1m, 20m), register.Sale("Cake", 50m, 1m, 20m));
            cheque.PrepaymentSum = 70m;

            register.CashRegister.DoCheque(cheque, null, register.Context);

            var receipt = register.Device.Closed.Single();
            // Each line is discounted by its full sum, so the lines come to zero and the
            // prepayment appears as a journal line instead.
            Assert.Equal(new[] { -20m, -50m }, receipt.Lines.Select(l => l.Discount));
            Assert.Contains("Prepayment 70.00", register.Device.Journal);
            // The single payment uses type 2, the third fiscal payment type in the default
            // settings.
            Assert.Equal(2, receipt.Payments.Single().Item1);
        }

        [Fact]
        public void RefundIsAStornoOfTheStoredReceiptAndIsRefusedWithoutItOrWithoutCash()
        {
            var register = new Register().Started();
            var sale = register.Cheque(30m, 0m, register.Sale("Tea", 15m, 2m, 20m));
            register.CashRegister.DoCheque(sale, null, register.Context);

            var neverSold = register.Cheque(5m, 0m, register.Sale("Cake", 5m, 1m, 20m));
            neverSold.IsRefund = true;
            // This order was never sold, so no stored receipt exists for it and the refund is
            // refused with ReturnErrorString; a fresh OperationDataContext keeps the sale's
            // context out of the refund.
            var unknown = Assert.Throws<PaymentActionFailedException>(() => register.CashRegister.DoCheque(neverSold, null, new OperationDataContext()));
            Assert.Equal(Resource.ReturnErrorString, unknown.Message);

            // This refund of 100 points at the real sale but exceeds the 30 in cash the device
            // holds after it, so it is refused with NotEnoughCash.
            var tooMuch = register.Cheque(100m, 0m, register.Sale("Tea", 50m, 2m, 20m));
            tooMuch.OrderId = sale.OrderId;
            tooMuch.IsRefund = true;
            var noCash = Assert.Throws<PaymentActionFailedException>(() => register.CashRegister.DoCheque(tooMuch, null, new OperationDataContext()));
            Assert.Equal(Resource.NotEnoughCash, noCash.Message);

            // Refunding the original cheque prints a storno linked to today's receipt 1; the 30
            // goes to DailyStorno and leaves cash at 30 − 30 = 0.
            sale.IsRefund = true;
            var result = register.CashRegister.DoCheque(sale, null, new OperationDataContext());

            var storno = register.Device.Closed.Last();
            Assert.Equal("STORNO", storno.Kind);
            Assert.Contains(register.Device.Journal, l => l.StartsWith($"RELATED RECEIPT 1 {System.DateTime.Now:dd-MM-yyyy}"));
            Assert.Equal(30m, register.Device.DailyStorno);
            Assert.Equal(0m, result.CashSum);
        }

        [Fact]
        public void InvoiceNeedsTheCustomerAndOffersANewRangeWhenTheRangeIsExhausted()
        {
            var register = new Register().Started();
            var viewManager = new ViewManager();
            var customer = new CustomerDetailsInfo { Name = "Acme Ltd", Code = "BG123456789", Address = "1 Main St", City = "Sofia" };

            var anonymous = register.Cheque(10m, 0m, register.Sale("Tea", 10m, 1m, 20m));
            anonymous.CustomerDetailsInfo = new CustomerDetailsInfo();
            // An empty CustomerDetailsInfo is refused before any invoice header reaches the
            // journal.
            Assert.Throws<PaymentActionFailedException>(() => register.CashRegister.DoCheque(anonymous, viewManager, new OperationDataContext()));
            Assert.DoesNotContain(register.Device.Journal, l => l.StartsWith("INVOICE"));

            // The invoice range is set to 1..1 on the device, so only one invoice can be issued
            // before the range runs out.
            register.OnDevice("SetInvoiceRange", "StartNum", 1, "EndNum", 1);
            var first = register.Cheque(10m, 0m, register.Sale("Tea", 10m, 1m, 20m));
            first.CustomerDetailsInfo = customer;
            register.CashRegister.DoCheque(first, viewManager, new OperationDataContext());
            Assert.Equal("INVOICE", register.Device.Closed.Single().Kind);
            // The buyer line joins the name, the code, a fixed field, and the address and city
            // separated by a comma.
            Assert.Contains("BUYER Acme Ltd BG123456789 0000000000000 1 Main St, Sofia", register.Device.Journal);

            var second = register.Cheque(10m, 0m, register.Sale("Tea", 10m, 1m, 20m));
            second.CustomerDetailsInfo = customer;
            // Answers are consumed in order: accept the offer of a new range, then its start 200
            // and end 300. The cheque still fails on this attempt, but the device's next invoice
            // number becomes 200.
            viewManager.Answers.Enqueue(true);
            viewManager.Answers.Enqueue(new NumberInputDialogResult { Number = 200 });
            viewManager.Answers.Enqueue(new NumberInputDialogResult { Number = 300 });
            Assert.Throws<PaymentActionFailedException>(() => register.CashRegister.DoCheque(second, viewManager, new OperationDataContext()));
            Assert.Contains(Resource.RangeInvoiceHasBeenExhausted, viewManager.Shown);
            Assert.Equal(200, register.Device.NextInvoice);

            // Retrying the same cheque now prints invoice 200, zero-padded to ten digits.
            register.CashRegister.DoCheque(second, viewManager, new OperationDataContext());
            Assert.Contains("INVOICE 0000000200", register.Device.Journal);
        }

        [Fact]
        public void PayInAndPayOutMoveTheDevicesCash()
        {
            var register = new Register().Started();

            // A pay-in of 100 raises cash from 0 to 100, and paying out 30 then leaves 70.
            Assert.Equal(100m, register.CashRegister.DoPayIn(new PayInTask { Sum = 100m }, new User(), null).CashSum);
            Assert.Contains("RECEIVED ON ACCOUNT 100.00", register.Device.Journal);
            Assert.Contains("In", register.Device.Journal);
            Assert.Equal(70m, register.CashRegister.DoPayOut(new PayOutTask { Sum = 30m }, new User(), null).CashSum);

            // Paying out 500 when only 70 is held does not throw; it raises a WARNING message on
            // the Front and leaves the cash at 70.
            register.CashRegister.DoPayOut(new PayOutTask { Sum = 500m }, new User(), null);
            Assert.Contains(register.Front.Messages, m => m.StartsWith("WARNING"));
            Assert.Equal(70m, register.CashRegister.GetCashRegisterData().CashSum);
        }

        [Fact]
        public void XReportKeepsTheDayAndZReportZeroesIt()
        {
            var register = new Register().Started();
            // Tea at 10 × 2 with 20% tax puts 20 into group 'Б'.
            register.CashRegister.DoCheque(register.Cheque(20m, 0m, register.Sale("Tea", 10m, 2m, 20m)), null, register.Context);

            // The X report prints without clearing the day's totals. The Z report then zeroes
            // them, stores one Z report and returns TotalIncomeSum 0.
            register.CashRegister.DoXReport(new XReportTask(), new User(), null);
            Assert.Contains("X DAILY REPORT", register.Device.Journal);
            Assert.Equal(20m, register.Device.DailySales['Б']);

            var z = register.CashRegister.DoZReport(null, new ZReportTask(), new User(), null);
            Assert.Contains("Z DAILY REPORT", register.Device.Journal);
            Assert.Equal(0m, register.Device.DailySales['Б']);
            Assert.Single(register.Device.ZReports);
            Assert.Equal(0m, z.TotalIncomeSum);
        }

        [Fact]
        public void PrintTextPrintsTheDocumentsLinesOnANonFiscalReceipt()
        {
            var register = new Register().Started();

            // Each line of Document is trimmed and printed between the non-fiscal header and
            // footer, so the last four journal lines are exactly these, and no fiscal receipt is
            // closed.
            register.CashRegister.PrintText(new PrintTextTask { Document = "Table 5\n  Thank you  " }, new User());

            var journal = register.Device.Journal;
            Assert.Equal(new[] { "NON-FISCAL ", "Table 5", "Thank you", "END NON-FISCAL" }, journal.Skip(journal.Count - 4));
            Assert.Empty(register.Device.Closed);
        }

        [Fact]
        public void PrintReceiptCopyButtonReprintsTheClosedOrdersReceiptFromTheJournal()
        {
            var register = new Register();
            // The plug-in constructor throws on the licence, but only after adding its
            // receipt-copy button to the Front, as StartTests also shows.
            Assert.Throws<LicenseRestrictionException>(() => new TremolCashRegisterDriverPlugin());
            register.Started();
            var sale = register.Cheque(20m, 0m, register.Sale("Tea", 10m, 2m, 20m));
            register.CashRegister.DoCheque(sale, null, register.Context);

            // Item2 is the button's action. It is called with the order, the Front and a view
            // manager, and it reprints receipt 1 through the device's EJ receipt command.
            register.Front.Buttons.Single().Item2((register.Front.Orders[sale.OrderId], register.Front, new ViewManager()));

            Assert.Contains("EJ RECEIPT No 1", register.Device.Journal);
        }
    }
}
