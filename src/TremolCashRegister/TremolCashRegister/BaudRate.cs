namespace Brarovo.Front.Api.TremolCashRegister.TremolCashRegister
{
    /// <summary>
    /// COM baud rates; a name less its first three letters is the number the connection uses.
    /// </summary>
    internal enum BaudRate
    {
        Bd_9600 = 9600,
        Bd_19200 = 19200,
        Bd_38400 = 38400,
        Bd_57600 = 57600,
        Bd_115200 = 115200
    }
}
