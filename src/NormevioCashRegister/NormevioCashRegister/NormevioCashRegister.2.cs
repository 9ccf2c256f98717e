using Brarovo.Front.Api.Devices;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Device.Settings;
using Brarovo.Front.Api.MelveLio.Models;
using Brarovo.Front.Api.TremolCashRegister.Helpers;
using Brarovo.Front.Api.MelveLio.Strategy;
using OptionPaymentType = Brarovo.Front.Api.MelveLio.TremolCashRegisterTypes.OptionPaymentType;
using OptionChange = Brarovo.Front.Api.MelveLio.TremolCashRegisterTypes.OptionChange;
using PrintAvailability = Brarovo.Front.Api.MelveLio.TremolCashRegisterTypes.PrintAvailability;
using Brarovo.Front.Api.MelveLio.Strategy.StrategyProcessPayments;
using Brarovo.Front.Api.MelveLio.TremolCashRegisterTypes;

namespace Brarovo.Front.Api.TremolCashRegister.TremolCashRegister
{
    sealed partial class TremolCashRegister : ICashRegister
    {
    }
}
