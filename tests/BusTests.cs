/*
 * Exercises I2C and SMBus transfers on the first open adapter by writing values and reading them
 * back. A write returns 0 and a read returns its byte count. Arguments outside what the current
 * settings allow return OutOfRange.
 */
using EVTARIX.obvoDex.EVM;
using Xunit;

public class BusTests : OpenAdapter
{
    [Fact]
    public void I2CRegisters()
    {
        byte[] data = new byte[3];
        Assert.Equal(0, u2a.I2C_Control(I2C_Speed._100kHz, I2C_AddressLength._7Bits, I2C_PullUps.ON));
        Assert.Equal(0, u2a.I2C_RegisterWrite(0x48, 5, 0xA5));
        Assert.Equal(0xA5, u2a.I2C_RegisterRead(0x48, 5));

        // Register addresses wrap after 255: 254 gets 1, 255 gets 2 and register 0 gets 3, which
        // I2C_ReadWithAddress at register 0 then returns.
        Assert.Equal(0, u2a.I2C_MultiRegisterWrite(0x48, 254, 3, new byte[] { 1, 2, 3 }));
        Assert.Equal(3, u2a.I2C_MultiRegisterRead(0x48, 254, 3, data));
        Assert.Equal(new byte[] { 1, 2, 3 }, data);
        Assert.Equal(1, u2a.I2C_ReadWithAddress(0x48, 0, data, 1));
        Assert.Equal(3, data[0]);

        // 0x300 needs more than seven address bits, so it is refused and the code is kept as the
        // status. Once I2C_Control picks 10-bit addressing, it is accepted.
        Assert.Equal(OutOfRange, u2a.I2C_RegisterWrite(0x300, 0, 0x5A));
        Assert.Equal(OutOfRange, u2a.Status_GetErrorCode());
        Assert.Equal(OutOfRange, u2a.I2C_Control(I2C_Speed._400kHz, (I2C_AddressLength)2, I2C_PullUps.OFF));
        Assert.Equal(0, u2a.I2C_Control(I2C_Speed._400kHz, I2C_AddressLength._10Bits, I2C_PullUps.OFF));
        Assert.Equal(0, u2a.I2C_RegisterWrite(0x300, 0, 0x5A));
        Assert.Equal(0, u2a.Status_GetErrorCode());
        Assert.Equal(0x5A, u2a.I2C_RegisterRead(0x300, 0));
        u2a.I2C_Control(I2C_Speed._100kHz, I2C_AddressLength._7Bits, I2C_PullUps.ON);
    }

    [Fact]
    public void I2CInternalAndRawTransfers()
    {
        byte[] data = new byte[3];
        Assert.Equal(0, u2a.I2C_InternalWrite(0x50, 0x1234, 2, 3, new byte[] { 7, 8, 9 }));
        Assert.Equal(3, u2a.I2C_InternalRead(0x50, 0x1234, 2, 3, data));
        Assert.Equal(new byte[] { 7, 8, 9 }, data);
        // With one address byte only 0x34 goes on the bus.
        Assert.Equal(0, u2a.I2C_InternalWrite(0x50, 0x1234, 1, 1, new byte[] { 6 }));
        // Two address bytes of 0x0034 find what the one-byte write stored, while 0x1234 still
        // holds 7 from the first write.
        Assert.Equal(1, u2a.I2C_InternalRead(0x50, 0x0034, 2, 1, data));
        Assert.Equal(6, data[0]);
        Assert.Equal(1, u2a.I2C_InternalRead(0x50, 0x1234, 2, 1, data));
        Assert.Equal(7, data[0]);
        Assert.Equal(OutOfRange, u2a.I2C_InternalRead(0x50, 0x1234, 5, 1, data));
        Assert.Equal(OutOfRange, u2a.I2C_InternalWrite(0x50, 0xFFFF, 2, 2, data));

        // The first raw byte sets the register pointer and the rest fill from there, 0xAA into
        // 0x10 and 0xBB into 0x11. A one-byte raw write only moves the pointer back, so the raw
        // read returns 0xAA, 0xBB.
        Assert.Equal(0, u2a.I2C_RawWrite(0x51, 3, new byte[] { 0x10, 0xAA, 0xBB }));
        Assert.Equal(0xBB, u2a.I2C_RegisterRead(0x51, 0x11));
        Assert.Equal(0, u2a.I2C_RawWrite(0x51, 1, new byte[] { 0x10 }));
        Assert.Equal(2, u2a.I2C_RawRead(0x51, 2, data));
        Assert.Equal(new byte[] { 0xAA, 0xBB }, new[] { data[0], data[1] });
    }

    [Fact]
    public void SMBus()
    {
        byte[] data = new byte[3];
        Assert.Equal(0, u2a.SMBUS_Control(1));
        // Words are little-endian: 0x1234 puts 0x34 at 0x10 and 0x12 at 0x11, so writing 0x56 to
        // 0x11 makes the word 0x5634.
        Assert.Equal(0, u2a.SMBUS_WriteWord(0x20, 0x10, 0x1234, 0));
        Assert.Equal(0x34, u2a.SMBUS_ReadByte(0x20, 0x10, 0));
        Assert.Equal(0x1234, u2a.SMBUS_ReadWord(0x20, 0x10, 0));
        Assert.Equal(0, u2a.SMBUS_WriteByte(0x20, 0x11, 0x56, 0));
        Assert.Equal(0x5634, u2a.SMBUS_ReadWord(0x20, 0x10, 0));

        Assert.Equal(0, u2a.SMBUS_WriteBlock(0x20, 0x30, 3, new byte[] { 1, 2, 3 }, 0));
        Assert.Equal(3, u2a.SMBUS_ReadBlock(0x20, 0x30, 3, data, 0));
        Assert.Equal(new byte[] { 1, 2, 3 }, data);
        Assert.Equal(2, u2a.SMBUS_BlockWriteBlockRead(0x20, 0x40, 2, new byte[] { 5, 6 }, 2, data, 0));
        Assert.Equal(new byte[] { 5, 6 }, new[] { data[0], data[1] });

        // SendByte sets the pointer to 0x31 without data. Each ReceiveByte then reads there and
        // advances, giving 2 and then 3 from the block written at 0x30.
        Assert.Equal(0, u2a.SMBUS_SendByte(0x20, 0x31, 0));
        Assert.Equal(2, u2a.SMBUS_ReceiveByte(0x20, 0));
        Assert.Equal(3, u2a.SMBUS_ReceiveByte(0x20, 0));
        Assert.Equal(OutOfRange, u2a.SMBUS_ReadByte(0x80, 0, 0));
    }
}
