using Brarovo.Front.Api.NormevioCashRegister.NormevioCashRegister;
using Brarovo.Front.Api.MelveLio.Interface;
using Brarovo.Front.Api.MelveLio.NormevioCashRegisterTypes;
using Brarovo.Front.Api.MelveLio.NormevioExecuteCommands;

namespace Brarovo.Front.Api.MelveLio.Strategy.StrategyProcessPayments
{
    /// <summary>
    /// Cash payment; the amount is fixed at construction.
    /// </summary>
    class PaymentCashStrategy : IPaymentProcessingStrategy
    {
        private NormevioCashRegisterTypes.OptionPaymentType _optionPaymentType;
        private readonly decimal _amount;
        private readonly OptionChange _optionChange = OptionChange.Without_Change;
        private NormevioCashRegisterTypes.OptionChangeType? _optionChangeType;

        public PaymentCashStrategy(decimal sum)
        {
            _amount = sum;
        }

        /// <summary>
        /// isRefund is ignored: sales and refunds are both sent as Payment_0 with change given in
        /// cash.
        /// </summary>
        public void Process(FPcore fPcore, bool isRefund)
        {
            _optionPaymentType = NormevioCashRegisterTypes.OptionPaymentType.Payment_0;
            _optionChangeType = OptionChangeType.Change_In_Cash;

            // The Payment command is run inside FiscalCommand rather than called directly.
            NormevioCashRegister.NormevioCashRegister.NormevioCashRegister.FiscalCommand(delegate
            {
                ExecuteReceipt.Payment(fPcore, _optionPaymentType, _optionChange, _amount, _optionChangeType);
            });
        }
    }
}
