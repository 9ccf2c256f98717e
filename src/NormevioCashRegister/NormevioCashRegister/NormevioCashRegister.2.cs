using Brarovo.Front.Api.Devices;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Device.Settings;
using Brarovo.Front.Api.MelveLio.Models;
using Brarovo.Front.Api.NormevioCashRegister.Helpers;
using Brarovo.Front.Api.MelveLio.Strategy;
using OptionPaymentType = Brarovo.Front.Api.MelveLio.NormevioCashRegisterTypes.OptionPaymentType;
using OptionChange = Brarovo.Front.Api.MelveLio.NormevioCashRegisterTypes.OptionChange;
using PrintAvailability = Brarovo.Front.Api.MelveLio.NormevioCashRegisterTypes.PrintAvailability;
using Brarovo.Front.Api.MelveLio.Strategy.StrategyProcessPayments;
using Brarovo.Front.Api.MelveLio.NormevioCashRegisterTypes;

namespace Brarovo.Front.Api.NormevioCashRegister.NormevioCashRegister
{
    sealed partial class NormevioCashRegister : ICashRegister
    {
    }
}
