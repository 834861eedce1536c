/*
 * Checks adapter discovery, opening and closing by serial number, the status code and text left by
 * the last call, and the debug log lines Open writes. The expected values fix what callers can
 * rely on: two adapters with distinct serials, -1 for a missing adapter, -2 for a bad handle, and
 * 65535 in u2aHandle while nothing is open.
 */
using EVTARIX.obvoDex.EVM;
using Xunit;

// U2A's handle is static and the stand-in keeps its state per process, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class AdapterTests
{
    const int NotFound = -1, InvalidHandle = -2;

    readonly U2A u2a = new U2A();

    [Fact]
    public void Discovery()
    {
        string first = "", second = "", open = "";
        Assert.Equal(2, u2a.FindControllers());
        Assert.True(u2a.IsUSB2ANYConnected());
        Assert.Equal(0, u2a.GetSerialNumber(0, ref first));
        Assert.Equal(0, u2a.GetSerialNumber(1, ref second));
        Assert.NotEqual(first, second);
        Assert.Equal(NotFound, u2a.GetSerialNumber(2, ref open));

        u2a.Open(second);
        // Index -1 asks for the serial of the adapter that is open now, so it fails with NotFound
        // once that adapter is closed.
        Assert.Equal(0, u2a.GetSerialNumber(-1, ref open));
        Assert.Equal(second, open);
        u2a.Close();
        Assert.Equal(NotFound, u2a.GetSerialNumber(-1, ref open));
    }

    [Fact]
    public void OpenAndClose()
    {
        string first = "", second = "";
        u2a.GetSerialNumber(0, ref first);
        u2a.GetSerialNumber(1, ref second);

        Assert.Equal(0, u2a.Open(first));
        int firstHandle = u2a.u2aHandle;
        Assert.NotEqual(65535, firstHandle);
        Assert.Equal(0, u2a.Open(second));
        Assert.NotEqual(firstHandle, u2a.u2aHandle);
        // Opening the second adapter ends the first one's session, so its old handle no longer
        // closes anything.
        Assert.Equal(InvalidHandle, U2A.u2aClose(firstHandle));

        // A failed Open leaves nothing open, even though an Open just before it succeeded.
        Assert.Equal(NotFound, u2a.Open("no such adapter"));
        Assert.Equal(65535, u2a.u2aHandle);
        Assert.Equal(NotFound, u2a.Open(""));
        Assert.Equal(65535, u2a.u2aHandle);

        u2a.Open(first);
        Assert.Equal(0, u2a.Close());
        Assert.Equal(65535, u2a.u2aHandle);
    }

    [Fact]
    public void StatusOfTheLastCall()
    {
        string text = "";
        u2a.Close();
        Assert.Equal(InvalidHandle, u2a.Status_GetErrorCode());
        Assert.Equal(0, u2a.Status_GetText(InvalidHandle, ref text));
        Assert.Equal("Invalid handle", text);
        u2a.Status_GetText(u2a.Open("no such adapter"), ref text);
        Assert.Equal("Adapter not found", text);
    }

    [Fact]
    public void DebugLogShowsTheCallsOpenMakes()
    {
        string serial = "";
        u2a.GetSerialNumber(0, ref serial);
        Assert.Equal(0, u2a.SuppressSplash(0));
        Assert.Equal(0, u2a.SetReceiveTimeout(50));
        Assert.True(u2a.EnableDeviceDetectMsg(true, 0, 1024));

        string[] lines = StandInLog.Capture(() => {
            Assert.True(u2a.EnableDebugLogging(true));
            u2a.Open(serial);
            u2a.EnableDebugLogging(false);
            u2a.Open(serial);
        });
        // Open issues SuppressSplash(1) and SetReceiveTimeout(20) on its own, whatever 0 and 50
        // were set before. Only the first Open is logged, because logging is off for the second.
        Assert.Equal(new[] {
            "u2aEnableDebugLogging(1) = 1",
            "u2aSuppressSplash(1) = 0",
            "Using USB2ANY_CS.DLL",
            "u2aOpen(\"" + serial + "\") = " + u2a.u2aHandle,
            "u2aSetReceiveTimeout(20) = 0",
        }, lines);
        u2a.Close();
    }
}
