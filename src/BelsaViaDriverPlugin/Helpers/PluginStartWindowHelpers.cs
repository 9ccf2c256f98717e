/*
 * Shows the report-parameters window on its own STA thread and hands back what the user entered.
 * The three static fields are shared state for one window at a time. StartWindow fills them,
 * ThreadJoin waits for the window thread to end, and GetResult then reads the window's Result, so
 * calls must come in that order. A second StartWindow overwrites the previous thread and window.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Brarovo.Front.Api.BelsaViaDriverPlugin.Windows.View;
using Brarovo.Front.Api.MelveLio.TremolCashRegisterTypes;
using Brarovo.Front.Api.MelveLio.Windows.Models;

namespace Brarovo.Front.Api.BelsaViaDriverPlugin.Helpers
{
    internal static class PluginStartWindowHelpers
    {
        private static WindowUsers _windowUsers;
        private static Thread _thread = null;
        private static CancellationTokenSource _cancellationTokenSource;

        public static void StartWindow(DirectIoCommands directIoCommands)
        {

            _cancellationTokenSource = new CancellationTokenSource();

            // The window is built inside the thread, so it belongs to that thread's dispatcher;
            // WPF objects can only be used from the thread that created them.
            _thread = new Thread(() =>
            {
                _windowUsers = new WindowUsers(directIoCommands)
                {
                    ShowActivated = true
                };

                _windowUsers.Closed +=
                 (object sender, EventArgs args) =>
                 {
                     _cancellationTokenSource.Cancel();
                 };

                // Invoke from the dispatcher's own thread runs the action at once, before the
                // dialog opens.
                Dispatcher.CurrentDispatcher.Invoke(new Action(() =>
                {
                    PutWindowForeground(_windowUsers);
                }));

                // Blocks this thread until the window closes; InvokeShutdown then stops the
                // dispatcher so the thread ends and Join returns.
                _windowUsers.ShowDialog();
                Dispatcher.CurrentDispatcher.InvokeShutdown();
            });

            // WPF windows need a single-threaded apartment, and the state must be set before
            // Start.
            _thread.SetApartmentState(ApartmentState.STA);
            _thread.Start();


        }

        public static void ThreadJoin()
        {
            // Throws NullReferenceException if StartWindow was never called.
            _thread.Join();
        }

        public static ReportParameters GetResult()
        {
            // Null when the window was closed without pressing the generate button.
            return _windowUsers.Result;
        }

        private static void PutWindowForeground(Window window)
        {
            // Any failure bringing the window forward is swallowed, so the dialog still opens.
            try
            {
                window.Activate();
                window.Topmost = true;
                window.Focus();
            }
            catch (Exception)
            {
            }
        }
    }
}
