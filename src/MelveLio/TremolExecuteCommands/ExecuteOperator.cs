/*
 * Programs an operator's name and password on the device by number, and reads them back. The read
 * converts the response with CreateRes into OperatorNamePasswordRes, which it both returns and
 * assigns to its out parameter.
 */
using Brarovo.Front.Api.MelveLio.Models;

namespace Brarovo.Front.Api.MelveLio.TremolExecuteCommands
{
    static class ExecuteOperator
    {
        internal static void ProgOperator(FPcore fPcore, decimal number, string name, string password)
        {
            // The number, name and password are sent exactly as given.
            fPcore.Do("ProgOperator",
                new object[]
                {
                    "Number", number,
                    "Name", name,
                    "Password", password,
                });
        }

        internal static OperatorNamePasswordRes ReadOperatorNamePassword(FPcore fPcore, decimal number, out OperatorNamePasswordRes namePasswordRes)
        {
            return namePasswordRes = fPcore.CreateRes<OperatorNamePasswordRes>(fPcore.Do("ReadOperatorNamePassword",
                new object[]
                {
                    "Number", number
                }));
        }
    }
}
