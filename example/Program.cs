using System;
using EVTARIX.obvoDex.EVM;

class Program
{
    static void Main()
    {
        U2A u2a = new U2A();
        int count = u2a.FindControllers();
        Console.WriteLine("Adapters found: " + count);
        string serial = "";
        for (int i = 0; i < count; i++) {
            u2a.GetSerialNumber(i, ref serial);
            Console.WriteLine("  " + i + ": " + serial);
        }
        if (count > 0) {
            u2a.GetSerialNumber(0, ref serial);
            Console.WriteLine("Open " + serial + ": " + u2a.Open(serial) + ", handle " + u2a.u2aHandle);
            Console.WriteLine("Close: " + u2a.Close());
        }

        string text = "";
        int code = u2a.Status_GetErrorCode();
        u2a.Status_GetText(code, ref text);
        Console.WriteLine("Status with no adapter open: " + code + " (" + text + ")");
    }
}
