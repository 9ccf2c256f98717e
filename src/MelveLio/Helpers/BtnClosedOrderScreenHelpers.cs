using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.MelveLio.Resourses;
using Brarovo.Front.Api.MelveLio.TremolExecuteCommands;
using Brarovo.Front.Api.UI;

namespace Brarovo.Front.Api.MelveLio.Helpers
{
    internal static class BtnClosedOrderScreenHelpers
    {
        /// <summary>The button's icon: a printer, as path data.</summary>
        internal const string IconGeometry = "M6,2H18V8H6V2M4,9H20A2,2 0 0,1 22,11V17H18V21H6V17H2V11A2,2 0 0,1 4,9M8,14V19H16V14H8Z";

        /// <summary>
        /// Prints a copy of the closed order's receipt from the electronic journal, by the receipt
        /// number stored for it.
        /// </summary>
        internal static void BtnPrintReceipt(dynamic fP, IOrder order, IOperationService operationService, IViewManager viewManager)
        {
            var entity = new Storage.Storage().TryGetDataContext(order.Id);
            if (fP == null || entity == null)
            {
                operationService.AddWarningMessage(Resource.CommandNotExecutedString, Resource.TremolFiscalDriverPluginString);
                return;
            }
            try
            {
                ExecuteCommands.PrintOrStoreEJByRcpNum((FPcore)fP, (int)entity.OrderNumber, (int)entity.OrderNumber);
            }
            catch (SException e)
            {
                TremolCashRegister.Helpers.HandleException.Exception(e);
                operationService.AddWarningMessage(Resource.CommandNotExecutedString + " " + e.Message, Resource.TremolFiscalDriverPluginString);
            }
        }
    }
}
