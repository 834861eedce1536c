/*
 * Lists each adapter found by its serial number, then opens the first one. It reads the firmware
 * version and writes an I2C register and reads it back, then closes the adapter. Last, it prints
 * the status code and text left by the last call.
 */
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
            byte[] version = new byte[64];
            int length = u2a.FirmwareVersion_Read(ref version, version.Length);
            // FirmwareVersion_Read returns a negative code on failure, and GetString throws on a
            // negative count, so Math.Max turns any failure into an empty string.
            Console.WriteLine("Firmware version: " + System.Text.Encoding.ASCII.GetString(version, 0, Math.Max(length, 0)));
            u2a.I2C_RegisterWrite(0x48, 0x01, 0x5A);
            Console.WriteLine("I2C 0x48 register 0x01 reads back 0x" + u2a.I2C_RegisterRead(0x48, 0x01).ToString("X2"));
            Console.WriteLine("Close: " + u2a.Close());
        }

        string text = "";
        int code = u2a.Status_GetErrorCode();
        u2a.Status_GetText(code, ref text);
        Console.WriteLine("Status with no adapter open: " + code + " (" + text + ")");
    }
}
