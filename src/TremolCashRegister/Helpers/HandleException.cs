namespace Brarovo.Front.Api.TremolCashRegister.Helpers
{
    /// <summary>
    /// Logs what the Tremol library reports of a failed command.
    /// </summary>
    internal static class HandleException
    {
        internal static void Exception(SException e) =>
            PluginContext.Log.Error($"Tremol :: {e.ErrType}: {e.Message} (STE1 = {e.STE1}, STE2 = {e.STE2})");
    }
}
