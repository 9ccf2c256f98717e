/*
 * Sets up a front plugin that registers a Tremol cash register factory with the host and keeps the
 * thread culture in step with the host terminal. The constructor first calls SQL40.Initialize. It
 * then applies the terminal culture and subscribes to culture changes. Last, it registers the
 * factory, keeping every returned disposable in one list that Dispose releases. A license or
 * registration failure is logged as a warning, shutdown is requested, and the constructor returns
 * early.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using Brarovo.Front.Api.Attributes;
using Brarovo.Front.Api.Exceptions;
using SQLCompact;

namespace Brarovo.Front.Api.MelveLio {
    [PluginLicenseModuleId(21049501)]
    public sealed class MelveLio : IFrontPlugin, IDisposable {
        /// <summary>
        /// Holds the culture-change subscription and the factory registration so both can be
        /// released together.
        /// </summary>
        private List<IDisposable> subscriptions;

        /// <summary>
        /// Only when both arguments are null are both values read from the host terminal settings.
        /// Each value is set for the current thread and as the default for threads started later.
        /// </summary>
        private void ReinitializeCultureSubscribe(CultureInfo culture = null, CultureInfo uiCulture = null) {
            if (null == culture && null == uiCulture) {
                var hostTerminalSettings = PluginContext.Operations.GetHostTerminalSettings();
                culture = hostTerminalSettings.Culture;
                uiCulture = hostTerminalSettings.UICulture;
            }

            CultureInfo.CurrentCulture = culture;
            CultureInfo.CurrentUICulture = uiCulture;

            CultureInfo.DefaultThreadCurrentCulture = culture;
            CultureInfo.DefaultThreadCurrentUICulture = uiCulture;
        }

        public MelveLio() {
            SQL40.Initialize();

            // Unlike ReinitializeCultureSubscribe, the constructor uses the terminal Culture for
            // both the formatting and the UI culture.
            var hostTerminalCulture = PluginContext.Operations.GetHostTerminalSettings().Culture;
            Thread.CurrentThread.CurrentUICulture = hostTerminalCulture;
            Thread.CurrentThread.CurrentCulture = hostTerminalCulture;
            CultureInfo.DefaultThreadCurrentUICulture = hostTerminalCulture;
            CultureInfo.DefaultThreadCurrentCulture = hostTerminalCulture;

            // The list is created before the try block, so Dispose works after an early return and
            // still releases a subscription added before a later step threw.
            subscriptions = new List<IDisposable>();
            var cashRegisterFactory = new TremolCashRegisterFactory();

            try {
                subscriptions.Add(PluginContext.Notifications.CurrentCultureChanged.Subscribe(x => {
                    ReinitializeCultureSubscribe(x.Item1, x.Item2);
                }));

                subscriptions.Add(PluginContext.Operations.RegisterCashRegisterFactory(cashRegisterFactory));
            } catch (LicenseRestrictionException ex) {
                PluginContext.Log.Warn(ex.Message);
                // The return skips the success log below.
                PluginContext.Shutdown(null);
                return;
            } catch (PaymentSystemRegistrationException regFailedEx) {
                PluginContext.Log.WarnFormat("Tremol cash register factory: '{0}' wasn't registered. Reason: {1}", cashRegisterFactory.CodeName, regFailedEx.Message);
                PluginContext.Shutdown(null);
                return;
            }
            PluginContext.Log.InfoFormat("Tremol cash register factory: '{0}' was successfully registered on server.", cashRegisterFactory.CodeName);
        }

        public void Dispose() {
            // The list is not cleared, so a second call disposes the same items again.
            if(subscriptions != null)
            {
                foreach(var sub in subscriptions)
                {
                    sub.Dispose();
                }
            }
        }
    }
}
