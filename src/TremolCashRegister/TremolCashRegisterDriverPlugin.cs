/*
 * Entry point the front creates to load the Tremol cash register driver. The constructor first
 * applies the host terminal's culture. It then registers a print-copy button on the closed order
 * screen, the cheque task processor, the cash register factory and a culture-change handler, and
 * keeps each returned IDisposable in _subscriptions so Dispose can release them. If a registration
 * fails with PaymentSystemRegistrationException, the plugin logs the reason, shows a warning and
 * shuts itself down.
 */
namespace Brarovo.Front.Api.TremolCashRegister
{
    using System.Collections.Generic;
    using Brarovo.Front.Api.Attributes;
    using Brarovo.Front.Api.Attributes.JetBrains;
    using Brarovo.Front.Api.TremolCashRegister.TremolCashRegister;
    using Brarovo.Front.Api.MelveLio.ChequeTaskProcessors;
    using Brarovo.Front.Api.MelveLio.Resourses;
    using System;
    using System.Globalization;
    using Brarovo.Front.Api.TremolCashRegister;
    using Brarovo.Front.Api.MelveLio.Helpers;

    /// <summary>
    /// Plugin definition is performed by way of marker interface <see cref="IFrontPlugin" />.
    /// </summary>
    [PluginLicenseModuleId(21064901)]
    [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
    public class TremolCashRegisterDriverPlugin : IFrontPlugin, IDisposable
    {
        #region Construction

        /// <summary>
        /// Default plugin constructor. Called by front to create /initialize new plugin.
        /// </summary>
        [UsedImplicitly(ImplicitUseKindFlags.InstantiatedNoFixedConstructorSignature)]
        public TremolCashRegisterDriverPlugin()
        {
            // Runs before any registration, so resources and strings used afterwards follow the
            // terminal's culture.
            ReinitializeCultureSubscribe();
            // Created before the try block, so Dispose can release whatever was registered before
            // a failure.
            _subscriptions = new List<IDisposable>();

            // Обработчики для всех фабрик, созданных на основе драйвера ККМ
            var cashRegisterFactory = new TremolCashRegisterFactory();

            // Обработчики событий на чеках
            var chequeTaskProcessor = new TremolChequeTaskProcessor();

            // Registrations that succeed before an exception stay in _subscriptions and are still
            // released by Dispose.
            try
            {
                //Регистрация кнопки Печать копии чека
                _subscriptions.Add(PluginContext.Operations.AddButtonToClosedOrderScreen(
                    Resource.PrintReceiptCopy,
                    x => BtnClosedOrderScreenHelpers.BtnPrintReceipt(TremolCashRegister.TremolCashRegister.fP, x.Item1, x.Item2, x.Item3),
                    BtnClosedOrderScreenHelpers.IconGeometry
                ));
                _subscriptions.Add(PluginContext.Operations.RegisterChequeTaskProcessor(chequeTaskProcessor));
                _subscriptions.Add(PluginContext.Operations.RegisterCashRegisterFactory(cashRegisterFactory));
                // Item1 is the new culture and Item2 the new UI culture, passed in the order
                // ReinitializeCultureSubscribe expects.
                _subscriptions.Add(PluginContext.Notifications.CurrentCultureChanged.Subscribe(xc =>
                {
                    ReinitializeCultureSubscribe(xc.Item1, xc.Item2);
                }));
            }
            catch (Exceptions.PaymentSystemRegistrationException psrex)
            {
                // Only PaymentSystemRegistrationException is handled here; any other exception
                // leaves the constructor.
                PluginContext.Log.WarnFormat("TremolCashRegisterDriverPlugin :: '{0}' wasn't registered. Reason: {1}", cashRegisterFactory.FactoryCode, psrex.Message);
                PluginContext.Operations.AddWarningMessage(Resource.DeviceNotStartedString ?? "", "TremolCashRegisterDriverPlugin");
                // Called last, so the log entry and the warning are recorded first.
                PluginContext.Shutdown(null);
            }
        }

        #endregion

        #region Private fields

        private readonly List<IDisposable> _subscriptions;

        #endregion

        #region Private methods

        private void ReinitializeCultureSubscribe(CultureInfo culture = null, CultureInfo uiCulture = null)
        {
            // With no arguments, as at start-up, the terminal settings are the source; a change
            // notification supplies both values and skips this lookup.
            if (culture is null && uiCulture is null)
            {
                var hostTerminalSettings = PluginContext.Operations.GetHostTerminalSettings();
                culture = hostTerminalSettings.Culture;
                uiCulture = hostTerminalSettings.UICulture;
            }
            CultureInfo.CurrentCulture = culture;
            CultureInfo.CurrentUICulture = uiCulture;
            // The Default* properties make threads started later in the process use the same
            // cultures instead of the system ones.
            CultureInfo.DefaultThreadCurrentCulture = culture;
            CultureInfo.DefaultThreadCurrentUICulture = uiCulture;
        }

        #endregion

        #region IDisposable Members
        public void Dispose()
        {
            // Null entries are skipped as well, so one missing subscription does not stop the rest
            // from being released.
            if (!(_subscriptions is null))
            {
                foreach (var subscription in _subscriptions)
                {
                    subscription?.Dispose();
                }
            }
        }

        #endregion
    }
}
