/*
 * Holds the totals for one VAT group: its name, percent, tax sum and total sum, each numeric value
 * nullable.
 */
namespace Brarovo.Front.Api.MelveLio
{
    public class Vat
    {
        public string VatName { get; set; }

        public decimal? VatPercent { get; set; }

        public decimal? VatSum { get; set; }

        public decimal? TotalSum { get; set; }
    }
}
