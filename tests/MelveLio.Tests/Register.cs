using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Brarovo.Front.Api;
using Brarovo.Front.Api.Data.Device.Settings;
using Brarovo.Front.Api.Data.Payments;
using Brarovo.Front.Api.Devices;
using Brarovo.Front.Api.MelveLio;
using Brarovo.Front.Api.MelveLio.Sql;
using LansaNex;
using Tests;

namespace MelveLio.Tests
{
    /// <summary>
    /// What the Front does behind the licence: its host set up in memory, the plug-in's factory, the
    /// settings a user fills in, Create, then Start.
    /// </summary>
    internal sealed class Register
    {
        public Front Front { get; }
        public TremolCashRegisterFactory Factory { get; }
        public CashRegisterSettings Settings { get; }
        public Guid DeviceId { get; } = Guid.NewGuid();
        public ICashRegister CashRegister { get; private set; }
        public Device Device => Device.Current;

        public Register(string printer = "1")
        {
            Device.Reset();
            CultureInfo.CurrentCulture = CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
            Factory = new TremolCashRegisterFactory();
            Front = new Front(Path.Combine(Path.GetTempPath(), "melvelio-tests", Guid.NewGuid().ToString()));
            Front.PaymentTypes.Add(new PaymentType { Name = "Cash", Kind = PaymentTypeKind.Cash });
            Front.PaymentTypes.Add(new PaymentType { Name = "Card", Kind = PaymentTypeKind.Card });
            Front.ReportDocuments["X_REPORT"] = new XElement("doc", new XElement("center", "X REPORT"));
            Front.ReportDocuments["Z_REPORT"] = new XElement("doc", new XElement("center", "Z REPORT"));
            PluginContext.Front = Front;
            // The storage is one per process; each test is a new process to the plug-in.
            typeof(TremolContext).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);

            Settings = Copy((CashRegisterSettings)Factory.DefaultDeviceSettings);
            Set(Settings, "CashRegisterIpAddr", "127.0.0.1");
            Set(Settings, "CashRegisterPort", "8000");
            Set(Settings, "CashRegisterPassword", "0000");
            SavedSettings.Choose(Settings, "PrinterIiko", printer);
        }

        public Register Started()
        {
            CashRegister = Factory.Create(DeviceId, Settings);
            CashRegister.Start();
            return this;
        }

        /// <summary>The settings as the Front hands them back once a user has saved them: its own copy.</summary>
        public static CashRegisterSettings Copy(CashRegisterSettings settings) => new CashRegisterSettings
        {
            Code = settings.Code,
            Font0Width = settings.Font0Width,
            FiscalRegisterTaxItems = settings.FiscalRegisterTaxItems,
            Settings = SavedSettings.Copy(settings.Settings)
        };

        public static void Set(CashRegisterSettings settings, string name, string value) =>
            ((DeviceStringSetting)settings.Settings.Single(s => s.Name == name)).Value = value;

        public Shifts OpenedShift => PluginHelpers.TremolStorage.GetOpenedShift();
    }
}

namespace MelveLio.Tests
{
    using System.Collections.Generic;
    using Brarovo.Front.Api.Data.Device.Tasks;
    using Brarovo.Front.Api.Data.Orders;

    internal static class Orders
    {
        /// <summary>
        /// An order of 120 paid 70 cash and 50 card: two espressos (16 %, A) at 50 with 10 off and a
        /// milk modifier, and one item (8 %, B) whose name the device can't print as it is.
        /// </summary>
        public static ChequeTask Sale(Front front, int number = 17)
        {
            var order = new Order
            {
                Number = number,
                FullSum = 130m,
                ResultSum = 120m,
                Items = new List<IOrderRootItem>
                {
                    new OrderItem
                    {
                        Product = new Product { Name = "Espresso" }, Amount = 2, Price = 50, ResultSum = 90, TaxPercent = 16,
                        AssignedModifiers = new List<IOrderModifierItem> { new OrderItem { Product = new Product { Name = "Milk" }, Amount = 2, Price = 5, ResultSum = 10, TaxPercent = 16 } }
                    },
                    new OrderItem { Product = new Product { Name = "Bread & Butter! with a very long description" }, Amount = 1, Price = 20, ResultSum = 20, TaxPercent = 8 }
                },
                Payments = new List<IPaymentItem>
                {
                    new PaymentItem { Type = front.PaymentTypes[0], Sum = 70 },
                    new PaymentItem { Type = front.PaymentTypes[1], Sum = 50 }
                }
            };
            front.Orders[order.Id] = order;
            return new ChequeTask { OrderId = order.Id, OrderNumber = number, CashierName = "Anna" };
        }

        /// <summary>The refund of a sold order, its payments storned as the Front does.</summary>
        public static ChequeTask Refund(Front front, ChequeTask sale)
        {
            foreach (PaymentItem payment in front.Orders[sale.OrderId].Payments)
            {
                payment.Status = Brarovo.Front.Api.Data.Payments.PaymentStatus.Storned;
            }
            return new ChequeTask { OrderId = sale.OrderId, OrderNumber = sale.OrderNumber, CashierName = "Anna", IsRefund = true };
        }
    }
}
