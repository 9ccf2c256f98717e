// Stand-in for the Brarovo Front host API: the data types the plug-ins read and build, with plain
// classes for the Front's own entities (orders, products, payment types) so that a host set up in
// memory can hand them over.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Payments;

namespace Brarovo.Front.Api.Data
{
    public interface ITerminal { string Name { get; } }
    public interface IRestaurant { ICurrency Currency { get; } }
    public interface ICurrency { NumberFormatInfo FormatInfo { get; } }

    public class Terminal : ITerminal { public string Name { get; set; } }
    public class Restaurant : IRestaurant, ICurrency
    {
        public ICurrency Currency => this;
        public NumberFormatInfo FormatInfo { get; set; } = new NumberFormatInfo { NumberDecimalDigits = 2 };
    }
}

namespace Brarovo.Front.Api.Data.Print
{
    public interface IPrinterRef { string Name { get; } }
    /// <summary>A printer; one out of paper prints nothing.</summary>
    public class PrinterRef : IPrinterRef { public string Name { get; set; } public bool OutOfPaper { get; set; } }

    public class Document
    {
        public XElement Markup { get; set; }
    }
}

namespace Brarovo.Front.Api.Data.Security
{
    public interface IUser { string Name { get; } }
    public class User : IUser { public string Name { get; set; } }
}

namespace Brarovo.Front.Api.UI
{
    public enum InputDialogTypes { IntegerNumber, Text }
    public class InputDialogResult { }
    public class NumberInputDialogResult : InputDialogResult { public int Number { get; set; } }

    public interface IViewManager
    {
        /// <summary>Asks the user for a value; null when the user cancels.</summary>
        InputDialogResult ShowInputDialog(string title, InputDialogTypes type);
        bool ShowOkCancelPopup(string title, string message);
    }

    /// <summary>The stand-in's dialogs: they give the answers set up beforehand, in order.</summary>
    public class ViewManager : IViewManager
    {
        public System.Collections.Generic.Queue<object> Answers { get; } = new System.Collections.Generic.Queue<object>();
        public System.Collections.Generic.List<string> Shown { get; } = new System.Collections.Generic.List<string>();
        public InputDialogResult ShowInputDialog(string title, InputDialogTypes type) { Shown.Add(title); return (InputDialogResult)Answers.Dequeue(); }
        public bool ShowOkCancelPopup(string title, string message) { Shown.Add(message); return (bool)Answers.Dequeue(); }
    }
}

namespace Brarovo.Front.Api.Data.Device
{
    public enum State { Inactive, Connecting, Online, Disconnecting, Stopped, Starting, Started, Error, CriticalError }
    public enum CashRegisterStatusField { SessionStatus }
    public interface ICashRegisterInfo { Guid Id { get; } }
    public class CashRegisterInfo : ICashRegisterInfo { public Guid Id { get; set; } }
    public interface ICafeSession { int Number { get; } }
}

namespace Brarovo.Front.Api.Data.Payments
{
    public enum PaymentTypeKind { Unknown, Cash, Card, Credit, Writeoff, External }
    public enum PaymentStatus { New, Processed, Storned }

    public interface IPaymentType { string Name { get; } PaymentTypeKind Kind { get; } bool IsEnabled { get; } }
    public interface IPaymentItem { IPaymentType Type { get; } decimal Sum { get; } bool IsPrepay { get; } PaymentStatus Status { get; } }

    public class PaymentType : IPaymentType
    {
        public string Name { get; set; }
        public PaymentTypeKind Kind { get; set; }
        public bool IsEnabled { get; set; } = true;
    }

    public class PaymentItem : IPaymentItem
    {
        public IPaymentType Type { get; set; }
        public decimal Sum { get; set; }
        public bool IsPrepay { get; set; }
        public PaymentStatus Status { get; set; } = PaymentStatus.Processed;
    }
}

namespace Brarovo.Front.Api.Data.Orders
{
    public interface IProduct { Guid Id { get; } string Name { get; } string MeasuringUnitName { get; } decimal? TaxPercent { get; } }
    public interface IGuest { string Name { get; } }
    public interface IOrderItem { IProduct Product { get; } decimal Amount { get; } decimal Price { get; } decimal ResultSum { get; } decimal? TaxPercent { get; } }
    public interface IOrderModifierItem : IOrderItem { }
    public interface IOrderRootItem { bool Deleted { get; } IGuest Guest { get; } }
    public interface IOrderProductItem : IOrderRootItem, IOrderItem { IReadOnlyList<IOrderModifierItem> AssignedModifiers { get; } }
    public interface IOrderCompoundItemComponent : IOrderItem { IReadOnlyList<IOrderModifierItem> Modifiers { get; } }
    public interface IOrderCompoundItem : IOrderRootItem
    {
        IOrderCompoundItemComponent PrimaryComponent { get; }
        IOrderCompoundItemComponent SecondaryComponent { get; }
        IReadOnlyList<IOrderModifierItem> CommonModifiers { get; }
    }
    public interface IOrderServiceItem : IOrderRootItem { IProduct Service { get; } decimal Price { get; } decimal ResultSum { get; } decimal? TaxPercent { get; } }
    public interface IOrder
    {
        Guid Id { get; }
        int Number { get; }
        decimal FullSum { get; }
        decimal ResultSum { get; }
        IReadOnlyList<IOrderRootItem> Items { get; }
        IReadOnlyList<IPaymentItem> Payments { get; }
    }

    public class Product : IProduct
    {
        public Guid Id { get; set; } = Guid.NewGuid();
        public string Name { get; set; }
        public string MeasuringUnitName { get; set; } = "pcs";
        public decimal? TaxPercent { get; set; }
    }

    public class Guest : IGuest { public string Name { get; set; } }

    public class OrderItem : IOrderModifierItem, IOrderCompoundItemComponent, IOrderProductItem
    {
        public IProduct Product { get; set; }
        public decimal Amount { get; set; } = 1;
        public decimal Price { get; set; }
        public decimal ResultSum { get; set; }
        public decimal? TaxPercent { get; set; }
        public bool Deleted { get; set; }
        public IGuest Guest { get; set; }
        public IReadOnlyList<IOrderModifierItem> AssignedModifiers { get; set; } = new List<IOrderModifierItem>();
        public IReadOnlyList<IOrderModifierItem> Modifiers => AssignedModifiers;
    }

    public class Order : IOrder
    {
        public Guid Id { get; set; } = Guid.NewGuid();
        public int Number { get; set; }
        public decimal FullSum { get; set; }
        public decimal ResultSum { get; set; }
        public IReadOnlyList<IOrderRootItem> Items { get; set; } = new List<IOrderRootItem>();
        public IReadOnlyList<IPaymentItem> Payments { get; set; } = new List<IPaymentItem>();
    }
}
