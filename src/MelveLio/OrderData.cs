/*
 * Converts a cheque task, optionally combined with the stored order it refers to, into a flat
 * receipt model of sales lines, VAT groups and payments. The constructor used picks the data
 * source: the cheque alone with a single cash payment, the cheque's lines and payment sums for
 * prepayments, or the loaded order's items and payments otherwise. Both cheque constructors set
 * Multiplier before filling, and the fill helpers read it to negate amounts for refunds and
 * cancellations. The order-item FillSales builds Sale lines and, through FillVats, accumulates
 * per-rate totals into one list passed by reference. The tax helpers map a percent to a configured
 * rate and fall back to the default VAT entry.
 */
using Brarovo.Front.Api;
using Brarovo.Front.Api.Data.Device.Tasks;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Payments;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Brarovo.Front.Api.MelveLio
{
    /// <summary>
    /// Receipt model that is filled once, by the constructor that is called, and then read by the
    /// caller.
    /// </summary>
    public class OrderData
    {
        public Guid OrderId { get; set; }
        public string CashierName { get; set; }
        public DateTime OperationTime { get; set; }
        public int Table { get; set; }
        /// <summary>
        /// Receipt lines in emission order; for order-based receipts modifiers follow the item they
        /// belong to.
        /// </summary>
        public List<Sale> Sales { get; set; }
        public int DocumentNumber { get; set; }
        public List<Payment> Payments { get; set; }
        /// <summary>
        /// One entry per VAT name, built by FillVats; each holds the summed VAT and the summed
        /// signed line total for that rate.
        /// </summary>
        public List<Vat> Vats { get; set; }
        /// <summary>
        /// -1 for refunds and cancellations, 1 otherwise; the fill helpers multiply most prices,
        /// sums and VAT amounts by it, so a refunded line with ResultSum 12.50 is stored as -12.50.
        /// </summary>
        public int Multiplier { get; internal set; }

        /// <summary>
        /// Set only in the prepayment branch of the order-based constructor; otherwise stays false.
        /// </summary>
        public bool isPrepayment { get; internal set; }
        /// <summary>
        /// Only the first of the cheque's prepayment ids is kept; null outside the prepayment
        /// branch.
        /// </summary>
        public Guid? PrepaymentId { get; internal set; }
        /// <summary>
        /// Filled from the loaded order and signed by Multiplier; in the prepayment branch and in
        /// the cash-only constructor both totals stay 0.
        /// </summary>
        public decimal FullSum { get; set; }
        public decimal ResultSum { get; set; }
        /// <summary>
        /// Starts all three collections empty, so a bare instance never holds null lists.
        /// </summary>
        public OrderData()
        {
            this.Sales = new List<Sale>();
            this.Payments = new List<Payment>();
            this.Vats = new List<Vat>();
        }

        /// <summary>
        /// Builds a receipt from the cheque alone, without loading an order: sales come from the
        /// cheque lines and the only payment is one cash entry for CashPayment, signed by
        /// Multiplier. The cash name is taken from the first enabled cash payment type and is null
        /// when none exists. FullSum, ResultSum and the prepayment fields keep their defaults.
        /// </summary>
        public OrderData(ChequeTask chequeTask, bool IsPayInOrPayOut) : this()
        {
            OrderId = chequeTask.OrderId;
            DocumentNumber = chequeTask.OrderNumber;
            CashierName = chequeTask.CashierName;
            OperationTime = chequeTask.OperationTime;
            Table = chequeTask.TableNumber;
            // Multiplier must be set before the fill calls below, which read it.
            Multiplier = (chequeTask.IsRefund || chequeTask.IsCancellation) ? -1 : 1;
            PrepaymentId = null;
            // The cheque-line overload of FillSales leaves this list untouched, so Vats is empty
            // for this kind of receipt.
            var vats = new List<Vat>();
            Sales = FillSales(chequeTask.Sales, this.Multiplier, ref vats);
            Vats = vats;
            Payments = new List<Payment>{
                new Payment{
                    IsPrepay = false,
                    Name = PluginContext.Operations.GetPaymentTypes().FirstOrDefault(x => x.IsEnabled && x.Kind == PaymentTypeKind.Cash)?.Name,
                    PaymentTypeKind = PaymentTypeKind.Cash,
                    Sum = Multiplier * chequeTask.CashPayment
                }
            };
        }

        /// <summary>
        /// Builds a receipt for a cheque tied to an order. When the cheque lists any prepayment
        /// ids, sales and payments come from the cheque itself and the constructor returns early;
        /// otherwise sales, VAT groups, totals and payments are rebuilt from the loaded order.
        /// </summary>
        public OrderData(ChequeTask chequeTask) : this()
        {
            // The order is dereferenced at once for OrderId, before the prepayment check, so it
            // must be found even for a prepayment cheque.
            var o = PluginContext.Operations.GetOrderById(chequeTask.OrderId);
            OrderId = o.Id;
            DocumentNumber = chequeTask.OrderNumber;
            CashierName = chequeTask.CashierName;
            OperationTime = chequeTask.OperationTime;
            Table = chequeTask.TableNumber;
            Multiplier = (chequeTask.IsRefund || chequeTask.IsCancellation) ? -1 : 1;
            PrepaymentId = null;
            var vats = new List<Vat>();
            // A null PrepaymentIds and an empty one both take the order path below.
            if (chequeTask.PrepaymentIds != null && chequeTask.PrepaymentIds.Any())
            {
                isPrepayment = true;
                Sales = FillSales(chequeTask.Sales, this.Multiplier, ref vats);
                Vats = vats;
                PrepaymentId = chequeTask.PrepaymentIds[0];
                // Payment entries here come from the cheque's cash and card lists and its
                // consideration, credit and prepayment totals, all flagged as prepay.
                Payments = FillPayments(chequeTask.CashPayments, chequeTask.CardPayments, chequeTask.ConsiderationSum, chequeTask.CreditSum, chequeTask.PrepaymentSum, this.Multiplier);
                // Returning here skips the order totals, so FullSum and ResultSum remain 0.
                return;
            }

            // Order totals are signed the same way as the lines, so a cancelled order of 40 gives
            // FullSum -40.
            FullSum = Multiplier * o.FullSum;
            ResultSum = Multiplier * o.ResultSum;
            // The cheque is passed along only so each line can look up its TARIC code for HSCode.
            Sales = FillSales(o.Items, this.Multiplier, ref vats, chequeTask);
            Vats = vats;
            // Only payments whose status matches the direction of the receipt are kept; see the
            // overload this calls.
            Payments = FillPayments(o.Payments, Multiplier);
        }

        /// <summary>
        /// Maps cheque lines one to one into Sale entries, all with the same tax resolved from
        /// globalTax and a fixed unit name. Discount is the line sum minus price times amount, e.g.
        /// price 4, amount 3 and sum 10 give -2. s.Sum is nullable and read with .Value for the VAT
        /// amount, so every line must carry a sum.
        /// </summary>
        private List<Sale> FillSales(List<ChequeSale> sales, int multiplier, ref List<Vat> vats)
        {
            // Passed to both tax helpers; unless VatRates holds an entry whose value equals 100,
            // each call falls back to the default VAT rate and logs a warning.
            var globalTax = 100m;
            var tmp = new List<Sale>();
            foreach (var s in sales)
            {
                tmp.Add(new Sale
                {
                    Name = s.Name,
                    Discount = s.Sum - (s.Price * s.Amount),
                    Amount = s.Amount,
                    GuestName = s.GuestName,
                    Price = multiplier * s.Price,
                    Sum = multiplier * s.Sum,
                    TaxId = GetTaxIdOrDefault(globalTax),
                    VatName = GetTaxIdOrDefault(globalTax),
                    VatPercent = GetTaxPercentOrDefault(globalTax),
                    VatSum = multiplier * s.Sum.Value.GetTax(GetTaxPercentOrDefault(globalTax)),
                    MeasuringUnit = "pcs",

                });
            }
            return tmp;
        }

        /// <summary>
        /// Flattens the order's root items into Sale lines, skipping deleted ones, and adds each
        /// line's VAT and signed total to vats through FillVats. Product items emit the product and
        /// then each assigned modifier; compound items emit the primary component, its modifiers,
        /// the compound's common modifiers, then the secondary component and its modifiers; service
        /// items emit one line. Root items of any other kind produce nothing. Modifier and service
        /// VAT values pass through Round, product and component values do not.
        /// </summary>
        private List<Sale> FillSales(IReadOnlyList<IOrderRootItem> items, int multiplier, ref List<Vat> vats, ChequeTask chequeTask)
        {
            var tmp = new List<Sale>();
            // An empty item list returns null rather than an empty list, so Sales can be null
            // after the order path.
            if (items.Any() == false) return null;
            foreach (var rootItem in items)
            {
                // Deleted items are dropped before type dispatch, so neither they nor their
                // modifiers reach the receipt or the VAT totals.
                if (rootItem.Deleted == false)
                {
                    if (rootItem is IOrderProductItem productItem)
                    {
                        // Each emitted line is logged at debug level with its product name, in the
                        // same order the lines are added.
                        PluginContext.Log.Debug("FillSales (IOrderProductItem) :: " + productItem.Product.Name);
                        var sale = new Sale
                        {
                            Name = productItem.Product.Name,
                            Discount = multiplier * (productItem.ResultSum - productItem.Price * productItem.Amount),
                            Amount = productItem.Amount,
                            GuestName = productItem.Guest?.Name ?? string.Empty,
                            Price = multiplier * productItem.Price,
                            Sum = multiplier * productItem.ResultSum,
                            TaxId = GetTaxIdOrDefault(productItem.TaxPercent),
                            VatPercent = GetTaxPercentOrDefault(productItem.TaxPercent),
                            VatSum = multiplier * productItem.ResultSum.GetTax(GetTaxPercentOrDefault(productItem.TaxPercent)),
                            VatName = GetTaxIdOrDefault(productItem.TaxPercent),
                            MeasuringUnit = productItem.Product.MeasuringUnitName,
                            HSCode = (chequeTask.Sales.FirstOrDefault(p => p.ProductId == productItem.Product.Id)?.TaricCode ?? string.Empty).Replace(" ", "."),
                            HSName = ""
                        };

                        tmp.Add(sale);
                        // FillVats receives the same name, percent, VAT amount and signed sum as
                        // the Sale, so the VAT groups add up to the lines.
                        this.FillVats(
                            ref vats,
                            GetTaxIdOrDefault(productItem.TaxPercent),
                            GetTaxPercentOrDefault(productItem.TaxPercent),
                            multiplier * productItem.ResultSum.GetTax(GetTaxPercentOrDefault(productItem.TaxPercent)),
                            multiplier * productItem.ResultSum
                            );

                        // Modifier lines take the guest of their parent product item, since the
                        // guest is read from productItem.
                        if (productItem.AssignedModifiers.Any())
                        {
                            foreach (var modifier in productItem.AssignedModifiers)
                            {
                                PluginContext.Log.Debug("FillSales (IOrderProductItem.AssignedModifiers) :: " + modifier.Product.Name);
                                var mod = new Sale
                                {
                                    Name = modifier.Product.Name,
                                    Discount = multiplier * (modifier.ResultSum - modifier.Price * modifier.Amount),
                                    Amount = modifier.Amount,
                                    GuestName = productItem.Guest?.Name ?? string.Empty,
                                    Price = multiplier * modifier.Price,
                                    Sum = multiplier * modifier.ResultSum,
                                    TaxId = GetTaxIdOrDefault(modifier.TaxPercent),
                                    VatPercent = GetTaxPercentOrDefault(modifier.TaxPercent).Round(),
                                    VatSum = multiplier * modifier.ResultSum.GetTax(GetTaxPercentOrDefault(modifier.TaxPercent)).Round(),
                                    VatName = GetTaxIdOrDefault(modifier.TaxPercent),
                                    MeasuringUnit = modifier.Product.MeasuringUnitName,
                                    HSCode = (chequeTask.Sales.FirstOrDefault(p => p.ProductId == modifier.Product.Id)?.TaricCode ?? string.Empty).Replace(" ", "."),
                                    HSName = ""
                                };
                                tmp.Add(mod);
                                this.FillVats(
                                    ref vats,
                                    GetTaxIdOrDefault(modifier.TaxPercent),
                                    GetTaxPercentOrDefault(modifier.TaxPercent).Round(),
                                    multiplier * modifier.ResultSum.GetTax(GetTaxPercentOrDefault(modifier.TaxPercent)).Round(),
                                    multiplier * modifier.ResultSum
                                    );
                            }
                        }
                    }
                    else if (rootItem is IOrderCompoundItem compoundItem)
                    {
                        // With a secondary component each component counts as half a unit; a lone
                        // primary counts as one. E.g. halves priced 8 and 10 get amount 0.5 each
                        // and list totals 4 and 5, so ResultSums of 4 and 5 give zero discount.
                        var secondAmount = compoundItem.SecondaryComponent == null ? 1M : 0.5M;
                        var primaryComponent = compoundItem.PrimaryComponent;
                        // Without a primary component, its modifiers and the compound's common
                        // modifiers are all skipped.
                        if (primaryComponent != null)
                        {
                            PluginContext.Log.Debug("FillSales (IOrderCompoundItemComponent.PrimaryComponent) :: " + primaryComponent.Product.Name);
                            var sale = new Sale
                            {
                                Name = primaryComponent.Product.Name,
                                Discount = multiplier * (primaryComponent.ResultSum - primaryComponent.Price * secondAmount),
                                Amount = secondAmount,
                                GuestName = compoundItem.Guest?.Name ?? string.Empty,
                                Price = multiplier * primaryComponent.Price,
                                Sum = multiplier * primaryComponent.ResultSum,
                                TaxId = GetTaxIdOrDefault(primaryComponent.TaxPercent),
                                VatPercent = GetTaxPercentOrDefault(primaryComponent.TaxPercent),
                                VatSum = multiplier * primaryComponent.ResultSum.GetTax(GetTaxPercentOrDefault(primaryComponent.TaxPercent)),
                                VatName = GetTaxIdOrDefault(primaryComponent.TaxPercent),
                                MeasuringUnit = primaryComponent.Product.MeasuringUnitName,
                                HSCode = (chequeTask.Sales.FirstOrDefault(p => p.ProductId == primaryComponent.Product.Id)?.TaricCode ?? string.Empty).Replace(" ", "."),
                                HSName = ""
                            };
                            tmp.Add(sale);
                            this.FillVats(
                                ref vats,
                                GetTaxIdOrDefault(primaryComponent.TaxPercent),
                                GetTaxPercentOrDefault(primaryComponent.TaxPercent),
                                multiplier * primaryComponent.ResultSum.GetTax(GetTaxPercentOrDefault(primaryComponent.TaxPercent)),
                                multiplier * primaryComponent.ResultSum
                                );

                            // Component modifiers use their own Amount rather than secondAmount.
                            if (primaryComponent.Modifiers.Any())
                            {
                                foreach (var modifier in primaryComponent.Modifiers)
                                {
                                    PluginContext.Log.Debug("FillSales (IOrderCompoundItemComponent.PrimaryComponent.Modifiers) :: " + modifier.Product.Name);
                                    var mod = new Sale
                                    {
                                        Name = modifier.Product.Name,
                                        Discount = multiplier * (modifier.ResultSum - modifier.Price * modifier.Amount),
                                        Amount = modifier.Amount,
                                        GuestName = compoundItem.Guest?.Name ?? string.Empty,
                                        Price = multiplier * modifier.Price,
                                        Sum = multiplier * modifier.ResultSum,
                                        TaxId = GetTaxIdOrDefault(modifier.TaxPercent),
                                        VatPercent = GetTaxPercentOrDefault(modifier.TaxPercent).Round(),
                                        VatSum = multiplier * (modifier.ResultSum.GetTax(GetTaxPercentOrDefault(modifier.TaxPercent)).Round()),
                                        VatName = GetTaxIdOrDefault(modifier.TaxPercent),
                                        MeasuringUnit = modifier.Product.MeasuringUnitName,
                                        HSCode = (chequeTask.Sales.FirstOrDefault(p => p.ProductId == modifier.Product.Id)?.TaricCode ?? string.Empty).Replace(" ", "."),
                                        HSName = ""
                                    };
                                    tmp.Add(mod);
                                    this.FillVats(
                                        ref vats,
                                        GetTaxIdOrDefault(modifier.TaxPercent),
                                        GetTaxPercentOrDefault(modifier.TaxPercent).Round(),
                                        multiplier * modifier.ResultSum.GetTax(GetTaxPercentOrDefault(modifier.TaxPercent)).Round(),
                                        multiplier * modifier.ResultSum
                                        );
                                }
                            }

                            // Common modifiers sit inside the primary branch, so they are emitted
                            // once per compound item and only when a primary exists.
                            if (compoundItem.CommonModifiers.Any())
                            {
                                foreach (var modifier in compoundItem.CommonModifiers)
                                {
                                    PluginContext.Log.Debug("FillSales (IOrderCompoundItemComponent.CommonModifiers) :: " + modifier.Product.Name);
                                    var mod = new Sale
                                    {
                                        Name = modifier.Product.Name,
                                        Discount = multiplier * (modifier.ResultSum - modifier.Price * modifier.Amount),
                                        Amount = modifier.Amount,
                                        GuestName = compoundItem.Guest?.Name ?? string.Empty,
                                        Price = multiplier * modifier.Price,
                                        Sum = multiplier * modifier.ResultSum,
                                        TaxId = GetTaxIdOrDefault(modifier.TaxPercent),
                                        VatPercent = GetTaxPercentOrDefault(modifier.TaxPercent).Round(),
                                        VatSum = multiplier * (modifier.ResultSum.GetTax(GetTaxPercentOrDefault(modifier.TaxPercent)).Round()),
                                        VatName = GetTaxIdOrDefault(modifier.TaxPercent),
                                        MeasuringUnit = modifier.Product.MeasuringUnitName,
                                        HSCode = (chequeTask.Sales.FirstOrDefault(p => p.ProductId == modifier.Product.Id)?.TaricCode ?? string.Empty).Replace(" ", "."),
                                        HSName = ""
                                    };
                                    tmp.Add(mod);
                                    this.FillVats(
                                        ref vats,
                                        GetTaxIdOrDefault(modifier.TaxPercent),
                                        GetTaxPercentOrDefault(modifier.TaxPercent).Round(),
                                        multiplier * (modifier.ResultSum.GetTax(GetTaxPercentOrDefault(modifier.TaxPercent)).Round()),
                                        multiplier * modifier.ResultSum
                                        );
                                }
                            }
                        }

                        // The secondary half reuses secondAmount, which is always 0.5 once this
                        // branch is reached.
                        var secondaryComponent = compoundItem.SecondaryComponent;
                        if (secondaryComponent != null)
                        {
                            PluginContext.Log.Debug("FillSales (IOrderCompoundItemComponent.SecondaryComponent) :: " + secondaryComponent.Product.Name);
                            var sale = new Sale
                            {
                                Name = secondaryComponent.Product.Name,
                                Discount = multiplier * (secondaryComponent.ResultSum - secondaryComponent.Price * secondAmount),
                                Amount = secondAmount,
                                GuestName = compoundItem.Guest?.Name ?? string.Empty,
                                Price = multiplier * secondaryComponent.Price,
                                Sum = multiplier * secondaryComponent.ResultSum,
                                TaxId = GetTaxIdOrDefault(secondaryComponent.TaxPercent),
                                VatPercent = GetTaxPercentOrDefault(secondaryComponent.TaxPercent),
                                VatSum = multiplier * secondaryComponent.ResultSum.GetTax(GetTaxPercentOrDefault(secondaryComponent.TaxPercent)),
                                VatName = GetTaxIdOrDefault(secondaryComponent.TaxPercent),
                                MeasuringUnit = secondaryComponent.Product.MeasuringUnitName,
                                HSCode = (chequeTask.Sales.FirstOrDefault(p => p.ProductId == secondaryComponent.Product.Id)?.TaricCode ?? string.Empty).Replace(" ", "."),
                                HSName = ""
                            };
                            tmp.Add(sale);
                            this.FillVats(
                                ref vats,
                                GetTaxIdOrDefault(secondaryComponent.TaxPercent),
                                GetTaxPercentOrDefault(secondaryComponent.TaxPercent),
                                multiplier * secondaryComponent.ResultSum.GetTax(GetTaxPercentOrDefault(secondaryComponent.TaxPercent)),
                                multiplier * secondaryComponent.ResultSum
                                );
                            // These modifiers follow the secondary line, keeping each half's
                            // modifiers grouped after it.
                            if (secondaryComponent.Modifiers.Any())
                            {
                                foreach (var modifier in secondaryComponent.Modifiers)
                                {
                                    PluginContext.Log.Debug("FillSales (IOrderCompoundItemComponent.SecondaryComponent.Modifiers) :: " + modifier.Product.Name);
                                    var mod = new Sale
                                    {
                                        Name = modifier.Product.Name,
                                        Discount = multiplier * (modifier.ResultSum - modifier.Price * modifier.Amount),
                                        Amount = modifier.Amount,
                                        GuestName = compoundItem.Guest?.Name ?? string.Empty,
                                        Price = multiplier * modifier.Price,
                                        Sum = multiplier * modifier.ResultSum,
                                        TaxId = GetTaxIdOrDefault(modifier.TaxPercent),
                                        VatPercent = GetTaxPercentOrDefault(modifier.TaxPercent).Round(),
                                        VatSum = multiplier * (modifier.ResultSum.GetTax(GetTaxPercentOrDefault(modifier.TaxPercent)).Round()),
                                        VatName = GetTaxIdOrDefault(modifier.TaxPercent),
                                        MeasuringUnit = modifier.Product.MeasuringUnitName,
                                        HSCode = (chequeTask.Sales.FirstOrDefault(p => p.ProductId == modifier.Product.Id)?.TaricCode ?? string.Empty).Replace(" ", "."),
                                        HSName = ""
                                    };
                                    tmp.Add(mod);
                                    this.FillVats(
                                        ref vats,
                                        GetTaxIdOrDefault(modifier.TaxPercent),
                                        GetTaxPercentOrDefault(modifier.TaxPercent).Round(),
                                        multiplier * (modifier.ResultSum.GetTax(GetTaxPercentOrDefault(modifier.TaxPercent)).Round()),
                                        multiplier * modifier.ResultSum
                                        );
                                }
                            }
                        }
                    }
                    else if (rootItem is IOrderServiceItem serviceItem)
                    {
                        PluginContext.Log.Debug("FillSales (IOrderServiceItem) :: " + serviceItem.Service.Name);
                        // Service lines always count as one unit, so Discount is ResultSum minus
                        // Price, e.g. price 20 and ResultSum 18 give -2.
                        var sale = new Sale
                        {
                            Name = serviceItem.Service.Name,
                            Discount = serviceItem.ResultSum - serviceItem.Price,
                            Amount = 1M,
                            GuestName = serviceItem.Guest?.Name ?? string.Empty,
                            Price = serviceItem.Price,
                            Sum = serviceItem.ResultSum,
                            TaxId = GetTaxIdOrDefault(serviceItem.TaxPercent),
                            VatPercent = GetTaxPercentOrDefault(serviceItem.TaxPercent).Round(),
                            VatSum = serviceItem.ResultSum.GetTax(GetTaxPercentOrDefault(serviceItem.TaxPercent)).Round(),
                            VatName = GetTaxIdOrDefault(serviceItem.TaxPercent),
                            MeasuringUnit = serviceItem.Service.MeasuringUnitName,
                            HSCode = (chequeTask.Sales.FirstOrDefault(p => p.ProductId == serviceItem.Service.Id)?.TaricCode ?? string.Empty).Replace(" ", "."),
                            HSName = ""
                        };
                        tmp.Add(sale);
                        this.FillVats(
                            ref vats,
                            GetTaxIdOrDefault(serviceItem.TaxPercent),
                            GetTaxPercentOrDefault(serviceItem.TaxPercent).Round(),
                            serviceItem.ResultSum.GetTax(GetTaxPercentOrDefault(serviceItem.TaxPercent)).Round(),
                            serviceItem.ResultSum
                            );
                    }
                }
            }
            return tmp;
        }

       
        /// <summary>
        /// Groups VAT by name: the first occurrence of a name adds a new Vat with the given values,
        /// later ones add to VatSum and TotalSum, and the first percent seen is kept. E.g. lines of
        /// 10.00 and 5.00 under one name with VAT 1.67 and 0.83 end as a single entry with VatSum
        /// 2.50 and TotalSum 15.00. Names are compared ordinally and case-sensitively; the list is
        /// changed in place.
        /// </summary>
        private void FillVats(ref List<Vat> vats, string vatName, decimal vatPercent, decimal vatSum, decimal resultSum)
        {
            var vat = vats.FirstOrDefault(v => v.VatName.Equals(vatName));
            if (vat == null)
                vats.Add(new Vat
                {
                    VatName = vatName,
                    VatPercent = vatPercent,
                    VatSum = vatSum,
                    TotalSum = resultSum
                });
            else
            {
                vat.VatSum += vatSum;
                vat.TotalSum += resultSum;
            }
        }

        /// <summary>
        /// Resolves a tax percent to a configured VAT value. The default is the VatList entry named
        /// PluginHelpers.DefaultVAT, and First throws if that entry is missing, even when
        /// taxPercent is null or would match. A non-null percent is compared for exact equality
        /// with each VatValue; a match returns that value, otherwise the default is returned with a
        /// warning. E.g. if 20 is configured, 20 returns 20 while 19.5 returns the default.
        /// </summary>
        private decimal GetTaxPercentOrDefault(decimal? taxPercent)
        {
            var defTax = VatRates.VatList.First(x => x.VatName.Equals(PluginHelpers.DefaultVAT)).VatValue;
            if (taxPercent != null)
            {
                var tax = VatRates.VatList.FirstOrDefault(x => x.VatValue == taxPercent);

                if (tax != null)
                    defTax = tax.VatValue;
                else
                    PluginContext.Log.Warn($"GetTaxPercentOrDefault :: Return default value {defTax}.");
            }
            return defTax;
        }
        /// <summary>
        /// Same lookup as GetTaxPercentOrDefault but returns the entry's VatName, so both helpers
        /// agree for the same input; Sale.TaxId and VatName both take this value, and it is the key
        /// FillVats groups on.
        /// </summary>
        private string GetTaxIdOrDefault(decimal? taxPercent)
        {
            var defTax = VatRates.VatList.First(x => x.VatName.Equals(PluginHelpers.DefaultVAT)).VatName;
            if (taxPercent != null)
            {
                var tax = VatRates.VatList.FirstOrDefault(x => x.VatValue == taxPercent);

                if (tax != null)
                    defTax = tax.VatName;
                else
                    PluginContext.Log.Warn($"GetTaxIdOrDefault :: Return default value {defTax}.");
            }
            return defTax;
        }

        /// <summary>
        /// Builds cheque-side payments for a prepayment receipt. Cash and card lists are enumerated
        /// directly and must not be null; each entry becomes one payment of its kind. Every entry
        /// is marked IsPrepay and signed by multiplier, e.g. a credit of 30 on a refund becomes
        /// -30.
        /// </summary>
        private List<Payment> FillPayments(List<ChequePayment> cashPayments, List<ChequePayment> cardPayments, decimal considerationSum, decimal creditSum, decimal prepaymentSum, int multiplier)
        {
            var tmp = new List<Payment>();
            foreach (var cash in cashPayments)
            {
                tmp.Add(new Payment
                {
                    Name = cash.Name,
                    Sum = multiplier * cash.Sum,
                    IsPrepay = true,
                    PaymentTypeKind = PaymentTypeKind.Cash
                });
            }

            foreach (var card in cardPayments)
            {
                tmp.Add(new Payment
                {
                    Name = card.Name,
                    Sum = multiplier * card.Sum,
                    IsPrepay = true,
                    PaymentTypeKind = PaymentTypeKind.Card
                });
            }

            // Consideration, credit and prepayment totals each add one fixed-name entry only when
            // above zero, so a zero or negative total adds nothing.
            if (considerationSum > 0)
            {
                tmp.Add(new Payment
                {
                    Name = "Consideration",
                    Sum = multiplier * considerationSum,
                    IsPrepay = true,
                    PaymentTypeKind = PaymentTypeKind.Unknown
                });
            }

            if (creditSum > 0)
            {
                tmp.Add(new Payment
                {
                    Name = "Credit",
                    Sum = multiplier * creditSum,
                    IsPrepay = true,
                    PaymentTypeKind = PaymentTypeKind.Credit
                });
            }

            if (prepaymentSum > 0)
            {
                tmp.Add(new Payment
                {
                    Name = "Prepayment",
                    Sum = multiplier * prepaymentSum,
                    IsPrepay = true,
                    PaymentTypeKind = PaymentTypeKind.Unknown
                });
            }

            return tmp;
        }

        /// <summary>
        /// Copies the order's payments, keeping only those whose status fits the direction: Storned
        /// payments when multiplier is negative, Processed ones otherwise; any other status is
        /// skipped. Name and kind come from the payment type, and IsPrepay is carried over
        /// unchanged.
        /// </summary>
        private List<Payment> FillPayments(IReadOnlyList<IPaymentItem> payments, int multiplier)
        {
            var tmp = new List<Payment>();
            var payType = multiplier < 0 ? PaymentStatus.Storned : PaymentStatus.Processed;
            foreach (var payment in payments.Where(p => p.Status == payType))
            {
                tmp.Add(new Payment
                {
                    Name = payment.Type.Name,
                    Sum = multiplier * payment.Sum,
                    IsPrepay = payment.IsPrepay,
                    PaymentTypeKind = payment.Type.Kind
                });
            }
            return tmp;
        }
    }    
}
