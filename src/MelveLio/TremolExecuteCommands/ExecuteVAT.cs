using Brarovo.Front.Api.MelveLio.Models;

namespace Brarovo.Front.Api.MelveLio.TremolExecuteCommands
{
    /// <summary>
    /// Programs and reads the device VAT rates.
    /// </summary>
    internal sealed class ExecuteVAT
    {
        /// <summary>
        /// Five rates are set in a single command, so every rate must be supplied even when only
        /// one changes.
        /// </summary>
        internal static void ProgVATrates(FPcore fPcore, string password, decimal vATrateA, decimal vATrateE, decimal vATrateJ, decimal vATrateK, decimal vATrateM)
        {
            fPcore.Do("ProgVATrates",
                new object[]
                {
                    "Password", password,
                    "VATrateA", vATrateA,
                    "VATrateE", vATrateE,
                    "VATrateJ", vATrateJ,
                    "VATrateK", vATrateK,
                    "VATrateM", vATrateM,
                }
            );
        }

        /// <summary>
        /// Assigns the out parameter and returns the same result.
        /// </summary>
        internal static VATratesRes ReadVATrates(FPcore fPcore, out VATratesRes vATratesRes)
        {
            return vATratesRes = fPcore.CreateRes<VATratesRes>(fPcore.Do("ReadVATrates"));
        }
    }
}
