/*
 * Programs and reads the device's VAT rates. The programming call sends a password and exactly
 * five rates, named A, E, J, K and M in that order, so all five must be supplied together. The
 * read converts the response into VATratesRes, which it both returns and assigns to its out
 * parameter.
 */
using Brarovo.Front.Api.MelveLio.Models;

namespace Brarovo.Front.Api.MelveLio.TremolExecuteCommands
{
    internal sealed class ExecuteVAT
    {
        internal static void ProgVATrates(FPcore fPcore, string password, decimal vatRateA, decimal vatRateE, decimal vatRateJ, decimal vatRateK, decimal vatRateM)
        {
            fPcore.Do("ProgVATrates",
                new object[]
                {
                    "Password", password,
                    "VATrateA", vatRateA,
                    "VATrateE", vatRateE,
                    "VATrateJ", vatRateJ,
                    "VATrateK", vatRateK,
                    "VATrateM", vatRateM,
                }
            );
        }

        internal static VATratesRes ReadVATrates(FPcore fPcore, out VATratesRes vatRatesRes)
        {
            return vatRatesRes = fPcore.CreateRes<VATratesRes>(fPcore.Do("ReadVATrates"));
        }
    }
}
