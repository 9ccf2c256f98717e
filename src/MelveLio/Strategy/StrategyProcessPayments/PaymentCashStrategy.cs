/*
 * Sends one Payment command to the fiscal device for the amount fixed at construction, always as
 * Payment_0 with change in cash. Process ignores isRefund, so a refund and a sale send identical
 * options.
 */
using Brarovo.Front.Api.TremolCashRegister.TremolCashRegister;
using Brarovo.Front.Api.MelveLio.Interface;
using Brarovo.Front.Api.MelveLio.TremolCashRegisterTypes;
using Brarovo.Front.Api.MelveLio.TremolExecuteCommands;

namespace Brarovo.Front.Api.MelveLio.Strategy.StrategyProcessPayments
{
    class PaymentCashStrategy : IPaymentProcessingStrategy
    {
        private TremolCashRegisterTypes.OptionPaymentType _optionPaymentType;
        private readonly decimal _amount;
        private readonly OptionChange _optionChange = OptionChange.Without_Change;
        private TremolCashRegisterTypes.OptionChangeType? _optionChangeType;

        public PaymentCashStrategy(decimal sum)
        {
            _amount = sum;
        }

        public void Process(FPcore fPcore, bool isRefund)
        {
            _optionPaymentType = TremolCashRegisterTypes.OptionPaymentType.Payment_0;
            _optionChangeType = OptionChangeType.Change_In_Cash;

            // The delegate reads the fields set just above, and it always passes Without_Change as
            // the change option.
            TremolCashRegister.TremolCashRegister.TremolCashRegister.FiscalCommand(delegate
            {
                ExecuteReceipt.Payment(fPcore, _optionPaymentType, _optionChange, _amount, _optionChangeType);
            });
        }
    }
}
