/*
 * Holds the data for one payment: its name, an optional sum, a prepay flag and its payment type
 * kind.
 */
using Brarovo.Front.Api.Data.Payments;

namespace Brarovo.Front.Api.MelveLio
{
    public class Payment
    {
        public string Name { get; set; }

        public decimal? Sum { get; set; }

        public bool IsPrepay { get; set; }

        public PaymentTypeKind PaymentTypeKind { get; set; }
    }
}
