/*
 * Dialog that collects a report range, either receipt numbers or dates depending on the command
 * passed in, and stores it in Result when the user confirms.
 */
using Brarovo.Front.Api.MelveLio.Resourses;
using Brarovo.Front.Api.MelveLio.TremolCashRegisterTypes;
using Brarovo.Front.Api.MelveLio.Windows.Models;
using System;
using System.Windows;

namespace Brarovo.Front.Api.BelsaViaDriverPlugin.Windows.View
{
    /// <summary>
    /// Логика взаимодействия для WindowUsers.xaml
    /// </summary>
    public partial class WindowUsers : Window
    {
        private void GenerateReportButton_Click(object sender, RoutedEventArgs e)
        {
            // Null, empty or non-numeric text leaves the number at 0; for example "abc" gives
            // StartRcpNum 0.
            int.TryParse(startNumberPicker.Text ?? string.Empty, out int startRcpNum);
            int.TryParse(endNumberPicker.Text ?? string.Empty, out int endRcpNum);
            Result = new ReportParameters
            {
                StartDate = startDatePicker.SelectedDate.GetValueOrDefault(),
                EndDate = endDatePicker.SelectedDate.GetValueOrDefault(),
                StartRcpNum = startRcpNum,
                EndRcpNum = endRcpNum
            };
            // Setting DialogResult on a window opened with ShowDialog closes it.
            DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Closes without setting Result, so it stays null.
            Close();
        }

        internal WindowUsers(DirectIoCommands directIoCommands)
        {
            InitializeComponent();
            // The receipt-number command hides the date panel; every other command hides both
            // number panels, so only one kind of range is shown.
            if (directIoCommands == DirectIoCommands.PrintOrStoreEJByRcpNum)
            {
                dateRangePanel.Visibility = Visibility.Collapsed;
            }
            else
            {
                numberRangePanelEnd.Visibility = numberRangePanelStart.Visibility = Visibility.Collapsed;
            }
            // Both dates start at the current date and time.
            startDatePicker.SelectedDate = DateTime.Now;
            endDatePicker.SelectedDate = DateTime.Now;
        }

        internal ReportParameters Result { get; private set; }
    }
}
