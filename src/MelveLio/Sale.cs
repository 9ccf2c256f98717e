/*
 * Holds the data for one sold line: name, amount, price, discount, sum, guest, tax and VAT values,
 * unit and HS classification. Every numeric value is nullable.
 */
namespace Brarovo.Front.Api.MelveLio
{
    public class Sale
    {
        public string Name { get; set; }

        public decimal? Amount { get; set; }

        public decimal? Discount { get; set; }

        public string GuestName { get; set; }

        public decimal? Price { get; set; }

        public decimal? Sum { get; set; }

        public string TaxId { get; set; }

        public decimal? VatPercent { get; set; }

        public decimal? VatSum { get; set; }

        /// <summary>
        /// Unlike the other properties, this one can only be set from within the same assembly.
        /// </summary>
        public string VatName { get; internal set; }

        public string MeasuringUnit { get; set; }

        public string HSCode { get; set; }

        public string HSName { get; set; }
    }
}
