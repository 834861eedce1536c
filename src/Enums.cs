/*
 * Defines the option sets passed to the adapter's bus, GPIO, analog, PWM, power, LED and clock
 * settings. No member is given an explicit value, so each takes its position counted from zero:
 * I2C_Speed._100kHz is 0 and _400kHz is 1.
 */
namespace EVTARIX.obvoDex.EVM
{

    public enum I2C_Speed { _100kHz, _400kHz }

    public enum I2C_AddressLength { _7Bits, _10Bits }

    public enum I2C_PullUps { OFF, ON }

    /// <summary>
    /// Output is 3, and PeripheralTests casts it to a byte for GPIO_SetPort, so reordering these
    /// members changes what that call sends.
    /// </summary>
    public enum GPIO_PinFunction { Input_No_Resistor, Input_Pull_Up, Input_Pull_Down, Output }

    public enum GPIO_OutPinState { Low, High }

    public enum SPI_ClockPhase { Change_On_First_Edge, Capture_On_First_Edge }

    public enum SPI_ClockPolarity { Idle_Low, Idle_High }

    public enum SPI_BitDirection { LSB_First, MSB_First }

    /// <summary>
    /// _8_Bit comes first, so 0 selects eight-bit characters and 1 seven-bit ones.
    /// </summary>
    public enum SPI_CharacterLength { _8_Bit, _7_Bit }

    public enum SPI_ChipSelectType { Every_Byte, Every_Packet }

    public enum SPI_LatchPolarity { Active_Low, Active_High }

    /// <summary>
    /// The members are positions, not rates: _115200 is 4, and (UART_BaudRate)5 is the first value
    /// past the end.
    /// </summary>
    public enum UART_BaudRate { _9600, _19200, _38400, _57600, _115200 }

    public enum UART_Parity { None, Even, Odd }

    public enum UART_BitDirection { LSB_First, MSB_First }

    public enum UART_CharacterLength { _8_Bit, _7_Bit }

    public enum UART_StopBits { One, Two }

    public enum DACs_WhichDAC { DAC0, DAC1 }

    public enum DACs_OperatingMode { Normal, Power_Down }

    public enum ADC_PinFunction { Unused, Analog_In }

    public enum ADC_VREF { _1V5, _2V5, _3V3, External }

    public enum PWM_ModeControl { Stop, Up, Continuous, Up_Down }

    public enum PWM_WhichPWM { PWM0, PWM1, PWM2, PWM3 }

    public enum PWM_InputDivider { Div_1, Div_2, Div_4, Div_8 }

    /// <summary>
    /// PWM_InputDivider steps by powers of two, but this set counts every divider from 1 to 8, so
    /// Div_3 is 2 and Div_8 is 7.
    /// </summary>
    public enum PWM_InputDividerEX { Div_1, Div_2, Div_3, Div_4, Div_5, Div_6, Div_7, Div_8 }

    public enum PWM_OutputMode { Output_Bit, Set, Toggle_Reset, Set_Reset, Toggle, Reset, Toggle_Set, Reset_Set }

    public enum Power_3V3 { OFF, ON }

    public enum Power_5V0 { OFF, ON }

    public enum LED { OFF, ON, TOGGLE }

    public enum ClockDivider1 { Div_1, Div_2, Div_4, Div_8 }

    public enum ClockDivider2 { Div_1, Div_2, Div_4, Div_8 }

}
