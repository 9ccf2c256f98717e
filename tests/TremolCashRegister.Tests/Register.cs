/*
 * Builds what each test needs to reach the driver. That is a Front host in its own temp folder
 * with cash and card payment types, the factory's default settings copied and set for TCP/IP or
 * COM, and helpers that add products, orders and cheques to that host. The constructor resets
 * Device.Current and the culture. Started then creates and starts the ICashRegister, so settings
 * may be changed between the two calls.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Brarovo.Front.Api;
using Brarovo.Front.Api.Data.Device.Results;
using Brarovo.Front.Api.Data.Device.Settings;
using Brarovo.Front.Api.Data.Device.Tasks;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Payments;
using Brarovo.Front.Api.Devices;
using Brarovo.Front.Api.TremolCashRegister;
using LansaNex;
using Tests;

namespace TremolCashRegister.Tests
{
    /// <summary>
    /// What the Front does behind the licence: its host set up in memory, the plug-in's factory, the
    /// settings a user fills in (TCP or COM), Create, then Start.
    /// </summary>
    internal sealed class Register
    {
        public Front Front { get; }
        public TremolCashRegisterFactory Factory { get; }
        public CashRegisterSettings Settings { get; }
        public Guid DeviceId { get; } = Guid.NewGuid();
        public ICashRegister CashRegister { get; private set; }
        /// <summary>
        /// Device.Current is shared by every Register in the process, which is why the constructor
        /// resets it and the test assembly turns off parallel runs.
        /// </summary>
        public Device Device => Device.Current;
        public OperationDataContext Context { get; } = new OperationDataContext();

        public Register(string connection = "TCP/IP")
        {
            Device.Reset();
            // The invariant culture formats decimals with a dot, which journal assertions such as
            // "Prepayment 70.00" rely on.
            CultureInfo.CurrentCulture = CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
            // A new folder for each Register keeps every host's files apart.
            Front = new Front(Path.Combine(Path.GetTempPath(), "tremol-tests", Guid.NewGuid().ToString()));
            // The names Cash and Card match the ChequePayment names that Cheque creates.
            Front.PaymentTypes.Add(new PaymentType { Name = "Cash", Kind = PaymentTypeKind.Cash });
            Front.PaymentTypes.Add(new PaymentType { Name = "Card", Kind = PaymentTypeKind.Card });
            // This is set before the factory and driver are created here, so they are built with
            // this host in place.
            PluginContext.Front = Front;

            Factory = new TremolCashRegisterFactory();
            // The defaults are copied so that changes made here never alter the factory's
            // DefaultDeviceSettings, which RegisterTests reads unchanged.
            Settings = Copy((CashRegisterSettings)Factory.DefaultDeviceSettings);
            Settings.Autorun = true;
            // The connection choice is the label "TCP/IP" or "COM", and only COM also gets a baud
            // rate.
            SavedSettings.Choose(Settings, "DeviceConnectionChoiceSetting", connection);
            if (connection == "COM")
            {
                SavedSettings.Choose(Settings, "TremolCashRegisterCOMBaudRate", "115200");
            }
            // Both transports are filled in whatever the choice. Port 3 is the COM port that
            // starts successfully, while port 4 fails in RegisterTests; the TCP host and port 8000
            // show up in the driver's connection log.
            Number(Settings, "ComPortSetting").Value = 3;
            ((DeviceStringSetting)Settings.Settings.Single(s => s.Name == "TremolCashIPAddress")).Value = "127.0.0.1";
            Number(Settings, "TremolCashIPPort").Value = 8000;
        }

        public Register Started()
        {
            // CashRegister is assigned before Start, so after a failed start the instance can
            // still be asked for GetDeviceInfo.
            CashRegister = Factory.Create(DeviceId, Settings);
            CashRegister.Start();
            return this;
        }

        /// <summary>The settings as the Front hands them back once a user has saved them: its own copy.</summary>
        public static CashRegisterSettings Copy(CashRegisterSettings settings) => new CashRegisterSettings
        {
            FactoryCode = settings.FactoryCode,
            Description = settings.Description,
            FriendlyName = settings.FriendlyName,
            Autorun = settings.Autorun,
            Font0Width = settings.Font0Width,
            FiscalRegisterTaxItems = settings.FiscalRegisterTaxItems.ToList(),
            Settings = SavedSettings.Copy(settings.Settings)
        };

        public static DeviceNumberSetting Number(CashRegisterSettings settings, string name) => (DeviceNumberSetting)settings.Settings.Single(s => s.Name == name);

        /// <summary>A product the Front knows, with its tax percent.</summary>
        public ChequeSale Sale(string name, decimal price, decimal amount, decimal taxPercent, decimal discount = 0m)
        {
            // The product is registered with the Front so that its TaxPercent can be found by
            // ProductId.
            var product = new Product { Name = name, TaxPercent = taxPercent };
            Front.Products.Add(product);
            // Sum is net of the discount: price 10, amount 2 and discount 2 give 18.
            return new ChequeSale { ProductId = product.Id, Name = name, Price = price, Amount = amount, DiscountSum = discount, Sum = price * amount - discount };
        }

        /// <summary>A cheque for a new order the Front holds, paid as given.</summary>
        public ChequeTask Cheque(decimal cash, decimal card, params ChequeSale[] sales)
        {
            // Every order gets number 7, and ResultSum is the total of the sale sums.
            var order = new Order { Number = 7, ResultSum = sales.Sum(s => s.Sum.Value) };
            Front.Orders[order.Id] = order;
            // A zero cash or card amount gives an empty payment list rather than a payment of
            // zero.
            return new ChequeTask
            {
                OrderId = order.Id,
                OrderNumber = order.Number,
                Sales = sales.ToList(),
                ResultSum = order.ResultSum,
                CashPayment = cash,
                CashPayments = cash == 0 ? new List<ChequePayment>() : new List<ChequePayment> { new ChequePayment { Name = "Cash", Sum = cash } },
                CardPayments = card == 0 ? new List<ChequePayment>() : new List<ChequePayment> { new ChequePayment { Name = "Card", Sum = card } }
            };
        }

        /// <summary>Sends a command to the device as another program on the machine would.</summary>
        public void OnDevice(string command, params object[] nameValuePairs) => new FP { ServerAddress = "http://localhost:4444/" }.Do(command, nameValuePairs);
    }
}
