using System;
using EVTARIX.obvoDex.EVM;
using Xunit;

/// <summary>
/// Each test of a class built on this runs with the first adapter open, and closes it after.
/// </summary>
public abstract class OpenAdapter : IDisposable
{
    protected const int OutOfRange = -3, NoData = -4;

    protected readonly U2A u2a = new U2A();

    protected OpenAdapter()
    {
        string serial = "";
        u2a.GetSerialNumber(0, ref serial);
        Assert.Equal(0, u2a.Open(serial));
    }

    public void Dispose()
    {
        u2a.Close();
    }
}
