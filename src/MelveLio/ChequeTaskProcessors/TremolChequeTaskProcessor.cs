using System;
using Brarovo.Front.Api.Data.Device.Tasks;
using Brarovo.Front.Api.Devices;

namespace Brarovo.Front.Api.MelveLio.ChequeTaskProcessors
{
    /// <summary>
    /// Registered with the front to see each cheque task before the cash register does; it changes
    /// none.
    /// </summary>
    internal sealed class TremolChequeTaskProcessor : IChequeTaskProcessor
    {
        public ChequeTask BeforeDoCheque(ChequeTask chequeTask, Guid cashRegisterId)
        {
            PluginContext.Log.InfoFormat("TremolChequeTaskProcessor :: cheque task {0} for {1}.", chequeTask.Id, cashRegisterId);
            return chequeTask;
        }
    }
}
