/*
 * Holds a date range and a receipt number range, the same pairs of inputs that the date-based and
 * receipt-number report commands take.
 */
using System;

namespace Brarovo.Front.Api.MelveLio.Windows.Models
{
    internal class ReportParameters
    {
        internal DateTime StartDate { get; set; }
        internal DateTime EndDate { get; set; }

        internal int StartRcpNum { get; set; }
        internal int EndRcpNum { get; set; }
    }
}
