/*
 * Covers the command, memory, firmware-version, one-wire and scale calls on the first open
 * adapter, mostly by writing values and reading them back. Data sent under a command byte is held
 * until GetCommandResponse asks for that byte. Each debug log line records a call, its arguments
 * and its result.
 */
using System.Text;
using Xunit;

public class CommandTests : OpenAdapter
{
    [Fact]
    public void CommandResponses()
    {
        byte[] data = new byte[8];
        Assert.Equal(0, u2a.SendCommand(0x20, new byte[] { 1, 2, 3 }, 3));
        // The reply holds the bytes sent, cut to the length asked for: 3 when there is room for 8,
        // then 1 when only 1 is asked for. The first read leaves the data in place for the second.
        Assert.Equal(3, u2a.GetCommandResponse(0x20, data, 8));
        Assert.Equal(new byte[] { 1, 2, 3 }, data[..3]);
        Assert.Equal(1, u2a.GetCommandResponse(0x20, data, 1));

        string[] log = StandInLog.Capture(() => {
            u2a.EnableDebugLogging(true);
            // For the raw senders the first byte is the command: 0x21 carries 9 and 8, and 0x22
            // carries 7.
            Assert.Equal(0, u2a.SendRawData(new byte[] { 0x21, 9, 8 }, 3));
            Assert.Equal(0, u2a.SendRawDataBuf(new byte[] { 0x22, 7 }, 2));
            u2a.EnableDebugLogging(false);
        });
        Assert.StartsWith("u2aSendRawDataBuf(", log[2]);
        Assert.Equal(2, u2a.GetCommandResponse(0x21, data, 8));
        Assert.Equal(new byte[] { 9, 8 }, data[..2]);
        Assert.Equal(1, u2a.GetCommandResponse(0x22, data, 8));
        Assert.Equal(7, data[0]);

        // A command byte with nothing sent under it gives NoData, and a zero length gives
        // OutOfRange.
        Assert.Equal(NoData, u2a.GetCommandResponse(0x23, data, 8));
        Assert.Equal(OutOfRange, u2a.SendRawData(data, 0));
    }

    [Fact]
    public void MSP430Memory()
    {
        byte[] data = new byte[3];
        Assert.Equal(0, u2a.MSP430_WordWrite(0x1000, 0x1234));
        // Memory words are little-endian. A byte write is allowed at 0xFFFF, but a word there, or
        // three bytes from 0xFFFE, would run past the top address.
        Assert.Equal(0x34, u2a.MSP430_ByteRead(0x1000));
        Assert.Equal(0, u2a.MSP430_ByteWrite(0x1001, 0x56));
        Assert.Equal(0x5634, u2a.MSP430_WordRead(0x1000));
        Assert.Equal(0, u2a.MSP430_MemoryWrite(0x2000, 3, new byte[] { 1, 2, 3 }));
        Assert.Equal(3, u2a.MSP430_MemoryRead(0x2000, 3, data));
        Assert.Equal(new byte[] { 1, 2, 3 }, data);
        Assert.Equal(0, u2a.MSP430_ByteWrite(0xFFFF, 5));
        Assert.Equal(OutOfRange, u2a.MSP430_WordWrite(0xFFFF, 1));
        Assert.Equal(OutOfRange, u2a.MSP430_MemoryRead(0xFFFE, 3, data));
    }

    [Fact]
    public void FirmwareVersion()
    {
        byte[] version = new byte[64], small = new byte[4];
        int length = u2a.FirmwareVersion_Read(ref version, 64);
        Assert.True(length > 3);
        // A 4-byte buffer gets only 3 characters, and its last byte holds a zero.
        Assert.Equal(3, u2a.FirmwareVersion_Read(ref small, 4));
        Assert.Equal(Encoding.ASCII.GetString(version, 0, 3) + "\0", Encoding.ASCII.GetString(small));
        Assert.Equal(OutOfRange, u2a.FirmwareVersion_Read(ref small, 0));
    }

    [Fact]
    public void OneWire()
    {
        string[] log = StandInLog.Capture(() => {
            u2a.EnableDebugLogging(true);
            Assert.Equal(0, u2a.OneWire_SetMode(1));
            Assert.Equal(0, u2a.OneWire_PulseSetup(10, 20, 30, 40, 1));
            Assert.Equal(0, u2a.OneWire_PulseWrite(2, 5));
            Assert.Equal(0, u2a.OneWire_PulseWriteEx(2, 300));
            Assert.Equal(0, u2a.OneWire_SetOutput(1));
            u2a.EnableDebugLogging(false);
        });
        Assert.Equal("u2aOneWire_PulseWriteEx(" + u2a.u2aHandle + ", 2, 300) = 0", log[4]);
    }

    [Fact]
    public void EasyScale()
    {
        byte[] read = new byte[4];
        Assert.Equal(NoData, u2a.EasyScale_Read(100, 4, 32, read));
        Assert.Equal(0, u2a.EasyScale_Control(3000, 1000));
        Assert.Equal(0, u2a.EasyScale_Write(new byte[] { 0xA1, 0xB2 }, 2, new byte[0], 0, 100, 1));
        Assert.Equal(2, u2a.EasyScale_Read(100, 4, 32, read));
        Assert.Equal(new byte[] { 0xA1, 0xB2 }, read[..2]);
        // With 12 as the first argument, only two of the three bytes sent come back.
        Assert.Equal(2, u2a.EasyScale_WriteAndRead(12, new byte[] { 0x12, 0x34, 0x56 }, read, 100, 1));
        Assert.Equal(new byte[] { 0x12, 0x34 }, read[..2]);
    }

    [Fact]
    public void DisplayScale()
    {
        byte[] read = new byte[2];
        Assert.Equal(0, u2a.DisplayScale_Setup(1, 100));
        Assert.Equal(0, u2a.DisplayScale_WriteReg(5, 0x77));
        Assert.Equal(0x77, u2a.DisplayScale_ReadReg(5));
        Assert.Equal(2, u2a.DisplayScale_WriteAndRead(12, new byte[] { 0xAB, 0x0C }, read));
        Assert.Equal(new byte[] { 0xAB, 0x0C }, read);
    }

    [Fact]
    public void PegasusReadsBackTheValueWritten()
    {
        Assert.Equal(0x5A, u2a.Pegasus_Test(3, 0x5A));
        Assert.Equal(0xA5, u2a.Pegasus_Test(3, 0xA5));
    }
}
