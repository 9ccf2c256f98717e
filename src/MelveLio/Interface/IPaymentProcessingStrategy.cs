namespace Brarovo.Front.Api.MelveLio.Interface
{
    /// <summary>
    /// Sends one payment of the open receipt to the device.
    /// </summary>
    internal interface IPaymentProcessingStrategy
    {
        void Process(FPcore fPcore, bool isRefund);
    }
}
