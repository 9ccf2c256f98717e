using Brarovo.Front.Api.NormevioCashRegister.NormevioCashRegister;
using Brarovo.Front.Api.MelveLio.Interface;
using Brarovo.Front.Api.MelveLio.NormevioCashRegisterTypes;
using Brarovo.Front.Api.MelveLio.NormevioExecuteCommands;

namespace Brarovo.Front.Api.MelveLio.Strategy.StrategyProcessPayments
{
    /// <summary>
    /// Card payment; the amount is fixed at construction and the type and change option are picked
    /// per call.
    /// </summary>
    class PaymentCardStrategy : IPaymentProcessingStrategy
    {
        private NormevioCashRegisterTypes.OptionPaymentType _optionPaymentType;
        private readonly decimal _amount;
        private readonly OptionChange _optionChange = OptionChange.Without_Change;
        private NormevioCashRegisterTypes.OptionChangeType? _optionChangeType;

        public PaymentCardStrategy(decimal sum)
        {
            _amount = sum;
        }

        public void Process(FPcore fPcore, bool isRefund)
        {
            // A refund is paid as Payment_0 with no change; a sale is paid as Payment_1 with
            // Change_On_V.
            _optionPaymentType = isRefund ? NormevioCashRegisterTypes.OptionPaymentType.Payment_0 : NormevioCashRegisterTypes.OptionPaymentType.Payment_1;
            _optionChangeType = isRefund ? OptionChangeType.NoChange : OptionChangeType.Change_On_V;

            // The Payment command is run inside FiscalCommand rather than called directly.
            NormevioCashRegister.NormevioCashRegister.NormevioCashRegister.FiscalCommand(delegate
            {
                ExecuteReceipt.Payment(fPcore, _optionPaymentType, _optionChange, _amount, _optionChangeType);
            });
        }
    }
}
