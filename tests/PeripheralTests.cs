/*
 * Tests GPIO pins and ports, SPI and UART loopback, and the DACs as read through the ADC on the
 * first open adapter. It also covers PWM, the power rails, the LED and the clock settings. Most
 * checks apply a setting and read back its effect, then pass one past the last enum member to get
 * OutOfRange.
 */
using EVTARIX.obvoDex.EVM;
using Xunit;

public class PeripheralTests : OpenAdapter
{
    const GPIO_PinFunction In = GPIO_PinFunction.Input_No_Resistor;
    const GPIO_OutPinState Low = GPIO_OutPinState.Low, High = GPIO_OutPinState.High;

    [Fact]
    public void GPIOPins()
    {
        byte[] levels = new byte[16];
        Assert.Equal(0, u2a.GPIO_Write_Control(GPIO_PinFunction.Output, GPIO_PinFunction.Input_Pull_Up,
            GPIO_PinFunction.Input_Pull_Down, In, GPIO_PinFunction.Output, In, In, In, In, In, In, In, In));
        // Pin 0 is an output driven high and reads 1. Pin 1's pull-up also reads 1, pin 2's
        // pull-down reads 0 and floating pin 3 reads 0. Pin 4 is an output driven low and reads 0.
        Assert.Equal(0, u2a.GPIO_Write_State(High, High, High, High, Low, Low, Low, Low, Low, Low, Low, Low, Low));
        // The read returns all 13 pins, not the 16 there is room for.
        Assert.Equal(13, u2a.GPIO_Read_State(16, levels));
        Assert.Equal(new byte[] { 1, 1, 0, 0, 0 }, levels[..5]);
        Assert.Equal(OutOfRange, u2a.GPIO_Write_Control(In, In, In, In, In, In, In, In, In, In, In, In, (GPIO_PinFunction)4));
    }

    [Fact]
    public void GPIOPorts()
    {
        // After WritePulse the port rests at the level opposite the one given: a pulse of 1 leaves
        // 0 and a pulse of 0 leaves 1.
        Assert.Equal(0, u2a.GPIO_SetPort(3, (byte)GPIO_PinFunction.Output));
        Assert.Equal(0, u2a.GPIO_WritePort(3, 1));
        Assert.Equal(1, u2a.GPIO_ReadPort(3));
        Assert.Equal(0, u2a.GPIO_WritePulse(3, 1, 10));
        Assert.Equal(0, u2a.GPIO_ReadPort(3));
        Assert.Equal(0, u2a.GPIO_WritePulse(3, 0, 10));
        Assert.Equal(1, u2a.GPIO_ReadPort(3));
        // Ports run 0 to 12, one for each pin, so 13 is refused.
        Assert.Equal(OutOfRange, u2a.GPIO_SetPort(13, 0));
    }

    [Fact]
    public void SPILoopsBack()
    {
        byte[] data = { 0x81, 0x42, 0xFF };
        Assert.Equal(0, u2a.SPI_Control(SPI_ClockPhase.Capture_On_First_Edge, SPI_ClockPolarity.Idle_Low,
            SPI_BitDirection.MSB_First, SPI_CharacterLength._8_Bit, SPI_ChipSelectType.Every_Packet, SPI_LatchPolarity.Active_Low, 1, 44));
        // Bytes come back in place, unchanged with 8-bit characters. With 7-bit characters each
        // byte loses its top bit, 0x81 becoming 0x01 and 0xFF becoming 0x7F. Zero for both of the
        // last two arguments is refused.
        Assert.Equal(3, u2a.SPI_WriteAndRead(3, data));
        Assert.Equal(new byte[] { 0x81, 0x42, 0xFF }, data);
        u2a.SPI_Control(SPI_ClockPhase.Capture_On_First_Edge, SPI_ClockPolarity.Idle_Low,
            SPI_BitDirection.MSB_First, SPI_CharacterLength._7_Bit, SPI_ChipSelectType.Every_Packet, SPI_LatchPolarity.Active_Low, 0, 1);
        Assert.Equal(3, u2a.SPI_WriteAndRead(3, data));
        Assert.Equal(new byte[] { 0x01, 0x42, 0x7F }, data);
        Assert.Equal(OutOfRange, u2a.SPI_Control(SPI_ClockPhase.Capture_On_First_Edge, SPI_ClockPolarity.Idle_Low,
            SPI_BitDirection.MSB_First, SPI_CharacterLength._8_Bit, SPI_ChipSelectType.Every_Packet, SPI_LatchPolarity.Active_Low, 0, 0));
    }

    [Fact]
    public void UARTLoopsBack()
    {
        byte[] data = new byte[200];
        Assert.Equal(0, u2a.UART_Control(UART_BaudRate._115200, UART_Parity.None, UART_BitDirection.LSB_First,
            UART_CharacterLength._8_Bit, UART_StopBits.One));
        // Reads drain a queue that writes fill: a 2-byte read leaves the third byte for the next
        // read, and an empty queue gives NoData.
        Assert.Equal(NoData, u2a.UART_Read(4, data));
        Assert.Equal(0, u2a.UART_Write(3, new byte[] { 0x81, 2, 3 }));
        Assert.Equal(2, u2a.UART_Read(2, data));
        Assert.Equal(new byte[] { 0x81, 2 }, data[..2]);
        Assert.Equal(1, u2a.UART_Read(4, data));
        Assert.Equal(3, data[0]);
        Assert.Equal(NoData, u2a.UART_Read(4, data));
        // With 200 bytes queued, 100 more are refused, and a single 200-byte read takes them all
        // back.
        Assert.Equal(0, u2a.UART_Write(200, data));
        Assert.Equal(OutOfRange, u2a.UART_Write(100, data));
        Assert.Equal(200, u2a.UART_Read(200, data));
        Assert.Equal(OutOfRange, u2a.UART_Control((UART_BaudRate)5, UART_Parity.None, UART_BitDirection.LSB_First,
            UART_CharacterLength._8_Bit, UART_StopBits.One));
    }

    [Fact]
    public void DACsReadBackThroughTheADC()
    {
        byte[] data = new byte[8];
        Assert.Equal(0, u2a.DACs_Write(DACs_WhichDAC.DAC0, DACs_OperatingMode.Normal, 128));
        Assert.Equal(0, u2a.DACs_Write(DACs_WhichDAC.DAC1, DACs_OperatingMode.Normal, 255));
        Assert.Equal(0, u2a.ADC_Control(ADC_PinFunction.Analog_In, ADC_PinFunction.Analog_In,
            ADC_PinFunction.Analog_In, ADC_PinFunction.Unused, ADC_VREF._2V5));
        // Each channel gives two little-endian bytes, so four channels fill eight bytes, and
        // unused channel 3 reads 0.
        Assert.Equal(8, u2a.ADC_ConvertAndRead(8, data));
        // 128 / 255 * 3.3 V / 2.5 V * 4095 = 2713; 255 gives more than full scale.
        Assert.Equal(new byte[] { 2713 & 0xFF, 2713 >> 8, 0xFF, 0x0F, 0, 0, 0, 0 }, data);

        u2a.DACs_Write(DACs_WhichDAC.DAC0, DACs_OperatingMode.Power_Down, 128);
        // Once DAC0 is powered down, channel 0 reads 0.
        Assert.Equal(2, u2a.ADC_ConvertAndRead(2, data));
        Assert.Equal(0, data[0] | data[1] << 8);
        Assert.Equal(OutOfRange, u2a.DACs_Write((DACs_WhichDAC)2, DACs_OperatingMode.Normal, 1));
    }

    [Fact]
    public void PWMSettings()
    {
        Assert.Equal(0, u2a.PWM_Control(PWM_ModeControl.Up, PWM_WhichPWM.PWM3, PWM_InputDivider.Div_2, 1000,
            PWM_OutputMode.Toggle_Reset, 500, PWM_InputDividerEX.Div_3));
        Assert.Equal(OutOfRange, u2a.PWM_Control(PWM_ModeControl.Up, (PWM_WhichPWM)4, PWM_InputDivider.Div_2, 1000,
            PWM_OutputMode.Toggle_Reset, 500, PWM_InputDividerEX.Div_3));
    }

    [Fact]
    public void PowerStatusFollowsTheRails()
    {
        // Status bit 0 follows the 3.3 V rail and bit 1 the 5 V rail. A refused setting changes
        // neither.
        Assert.Equal(0, u2a.Power_WriteControl(Power_3V3.ON, Power_5V0.OFF));
        Assert.Equal(1, u2a.Power_ReadStatus());
        u2a.Power_WriteControl(Power_3V3.OFF, Power_5V0.ON);
        Assert.Equal(2, u2a.Power_ReadStatus());
        Assert.Equal(OutOfRange, u2a.Power_WriteControl((Power_3V3)2, Power_5V0.OFF));
        Assert.Equal(2, u2a.Power_ReadStatus());
    }

    [Fact]
    public void LEDAndClock()
    {
        Assert.Equal(0, u2a.LED_Write_Control(LED.ON));
        Assert.Equal(0, u2a.LED_Write_Control(LED.TOGGLE));
        Assert.Equal(OutOfRange, u2a.LED_Write_Control((LED)3));
        // ClockDivider2 has four members, so (ClockDivider2)4 is refused.
        Assert.Equal(0, u2a.Clock_Control(ClockDivider1.Div_2, ClockDivider2.Div_8));
        Assert.Equal(OutOfRange, u2a.Clock_Control(ClockDivider1.Div_2, (ClockDivider2)4));
    }
}
