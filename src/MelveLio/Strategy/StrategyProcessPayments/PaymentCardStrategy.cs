/*
 * Sends one Payment command to the fiscal device for the amount fixed at construction, choosing
 * the payment type and change type by whether the operation is a refund. Process sets the two
 * option fields first and then hands FiscalCommand a delegate that reads those fields to build the
 * command.
 */
using Brarovo.Front.Api.TremolCashRegister.TremolCashRegister;
using Brarovo.Front.Api.MelveLio.Interface;
using Brarovo.Front.Api.MelveLio.TremolCashRegisterTypes;
using Brarovo.Front.Api.MelveLio.TremolExecuteCommands;

namespace Brarovo.Front.Api.MelveLio.Strategy.StrategyProcessPayments
{
    class PaymentCardStrategy : IPaymentProcessingStrategy
    {
        private TremolCashRegisterTypes.OptionPaymentType _optionPaymentType;
        private readonly decimal _amount;
        private readonly OptionChange _optionChange = OptionChange.Without_Change;
        private TremolCashRegisterTypes.OptionChangeType? _optionChangeType;

        public PaymentCardStrategy(decimal sum)
        {
            _amount = sum;
        }

        public void Process(FPcore fPcore, bool isRefund)
        {
            // A refund sends Payment_0 with NoChange, and a sale sends Payment_1 with Change_On_V.
            // Both fields are reassigned on every call, so the last call's choice is what the
            // delegate sees.
            _optionPaymentType = isRefund ? TremolCashRegisterTypes.OptionPaymentType.Payment_0 : TremolCashRegisterTypes.OptionPaymentType.Payment_1;
            _optionChangeType = isRefund ? OptionChangeType.NoChange : OptionChangeType.Change_On_V;

            TremolCashRegister.TremolCashRegister.TremolCashRegister.FiscalCommand(delegate
            {
                ExecuteReceipt.Payment(fPcore, _optionPaymentType, _optionChange, _amount, _optionChangeType);
            });
        }
    }
}
