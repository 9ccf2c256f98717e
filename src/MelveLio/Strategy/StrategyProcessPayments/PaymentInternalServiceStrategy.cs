using Brarovo.Front.Api.MelveLio.Interface;
using Brarovo.Front.Api.MelveLio.TremolCashRegisterTypes;
using Brarovo.Front.Api.MelveLio.TremolExecuteCommands;

namespace Brarovo.Front.Api.MelveLio.Strategy.StrategyProcessPayments
{
    /// <summary>
    /// For a receipt with no cash and no card payment: the rest is paid by the internal service
    /// payment type (an amount of 0 pays what is due).
    /// </summary>
    class PaymentInternalServiceStrategy : IPaymentProcessingStrategy
    {
        public void Process(FPcore fPcore, bool isRefund)
        {
            TremolCashRegister.TremolCashRegister.TremolCashRegister.FiscalCommand(delegate
            {
                ExecuteReceipt.Payment(fPcore, OptionPaymentType.Payment_2, OptionChange.Without_Change, 0m, OptionChangeType.NoChange);
            });
        }
    }
}
