/*
 * Wraps the native USB2ANY.dll for managed callers. Each extern import is paired with an instance
 * method that forwards its arguments and, for device operations, the handle held in the static
 * m_u2aHandle. Open releases any handle still held, suppresses the splash and logs a comment, then
 * opens by serial number, stores a positive result as the handle and sets a receive timeout. Close
 * releases the handle and restores the 65535 marker. Because the handle is static, every U2A
 * instance drives the same device, and device calls made before Open pass 65535. Driver return
 * codes are returned unchanged, except that Open folds positive results to 0.
 */
using System;
using System.Runtime.InteropServices;

namespace EVTARIX.obvoDex.EVM
{

    /// <summary>
    /// U2A keeps no per-instance state. All instances share m_u2aHandle, and the public static
    /// externs can also be called directly with any handle, which bypasses that field.
    /// </summary>
    public class U2A{
        /// <summary>
        /// Holds the handle of the open controller, or 65535 when none is held. Open and Close are
        /// the only code that changes it. Because it is static, a second U2A instance reads and
        /// replaces the same value. The initial 65535 means any device wrapper called before Open
        /// forwards 65535 to the driver.
        /// </summary>
        private static int m_u2aHandle = 65535;

        /// <summary>
        /// This is a read-only instance view of the shared static handle. Callers can only change
        /// the handle through Open or Close.
        /// </summary>
        public int u2aHandle {
            get { return m_u2aHandle; }
        }

        /// <summary>
        /// Each import binds by entry-point name to USB2ANY.dll, and the DLL is resolved at the
        /// first call. A missing DLL or entry point therefore raises DllNotFoundException or
        /// EntryPointNotFoundException at that call, not when U2A is constructed.
        /// </summary>
        [DllImport("USB2ANY.dll")]
        public static extern int u2aFindControllers();

        /// <summary>
        /// No handle is passed, so this can run before Open. The driver's int result is returned as
        /// is.
        /// </summary>
        public int FindControllers()
        {
            return (u2aFindControllers());
        }

        [DllImport("USB2ANY.dll")]
        public static extern int u2aGetSerialNumber(int index, System.Text.StringBuilder SerialNumber);

        /// <summary>
        /// An index of -1 is replaced by the current handle value. With a device opened as handle
        /// 3, the driver receives 3; with none open, it receives 65535. Any other index goes
        /// through unchanged. SerialNumber is overwritten even when ret reports an error.
        /// </summary>
        public int GetSerialNumber(int index, ref string SerialNumber)
        {
            if (index == -1) {
                index = m_u2aHandle;
            }
            // The capacity of 40 sets the character space the marshaler offers the driver for the
            // serial text. ToString then copies out whatever the driver wrote.
            System.Text.StringBuilder tempSb = new System.Text.StringBuilder(40);
            int ret = u2aGetSerialNumber(index, tempSb);
            SerialNumber = tempSb.ToString();
            return (ret);
        }
        
        [DllImport("USB2ANY.dll")]
        public static extern int u2aOpen([MarshalAs(UnmanagedType.LPStr)] string SerialNumber);

        /// <summary>
        /// Returns 0 on success and passes any zero or negative driver result through unchanged.
        /// For example, if u2aOpen returns 7, the handle becomes 7, the receive timeout is set to
        /// 20 and Open returns 0. If it returns -12, the handle stays 65535 and -12 is returned.
        /// </summary>
        public int Open(string SerialNumber)
        {
            int ret = 0;

            // A held handle is closed first, so the earlier handle is released before a new one is
            // requested. The marker is reset before u2aOpen, so a failed open leaves 65535 behind
            // rather than the stale handle.
            if (m_u2aHandle != 65535) {
                u2aClose(m_u2aHandle);
                m_u2aHandle = 65535;
            }

            // The literal 1 is an int, so overload resolution selects the u2aSuppressSplash(int)
            // import, not the bool one. This call and the log comment both run before u2aOpen, and
            // both return values are discarded.
            u2aSuppressSplash(1);
            u2aLogComment("Using USB2ANY_CS.DLL");

            // The [MarshalAs(UnmanagedType.LPStr)] attribute marshals SerialNumber as a
            // null-terminated ANSI string.
            ret = u2aOpen(SerialNumber);
            // Only a positive result is stored as a handle. The 20 goes to SetReceiveTimeout as
            // its milliseconds value, and that call's return value is ignored.
            if (ret > 0) {
                m_u2aHandle = ret;
                SetReceiveTimeout(20);
            }
            // Because positive handles are folded to 0, callers never see the handle number in the
            // return value. They read it through u2aHandle instead.
            if (ret > 0) {
                ret = 0;
            }

            return ret;
        }

        [DllImport("USB2ANY.dll")]
        public static extern int u2aLogComment([MarshalAs(UnmanagedType.LPStr)] string Comment);

        [DllImport("USB2ANY.dll")]
        public static extern int u2aSuppressSplash(bool state);

        [DllImport("USB2ANY.dll")]
        public static extern int u2aStatus_GetErrorCode(int handle);

        /// <summary>
        /// Queries the driver by the shared handle, so before Open the driver is asked about 65535.
        /// The code is returned unchanged; Status_GetText takes a code argument but no handle.
        /// </summary>
        public int Status_GetErrorCode()
        {
            return(u2aStatus_GetErrorCode(m_u2aHandle));
        }

        [DllImport("USB2ANY.dll")]
        public static extern int u2aStatus_GetText(int code, [MarshalAs(UnmanagedType.LPArray)] byte[] buffer, int bufsize);

        public int Status_GetText(int code, ref string Text)
        {
            // The text buffer is fixed at 64 bytes, and the same size is passed to the driver as
            // its limit. Text stops at the first NUL the driver wrote.
            byte[] tempBuffer = new byte[64];
            // The driver's return value is kept and returned. The buffer is decoded whatever ret
            // holds.
            int ret = u2aStatus_GetText(code, tempBuffer, 64);
            int length = Array.IndexOf(tempBuffer, (byte)0);
            // For example, if the first zero byte is at index 5, bytes 0 to 4 are decoded and Text
            // has five characters. If the 64 bytes contain no zero, IndexOf gives -1 and all 64
            // bytes are decoded. The ASCII decoder turns any byte above 127 into '?'.
            Text = System.Text.Encoding.ASCII.GetString(tempBuffer, 0, length < 0 ? 64 : length);
            return (ret);
        }

        [DllImport("USB2ANY.dll")]
        public static extern int u2aSetReceiveTimeout(int milliseconds);

        /// <summary>
        /// No handle is passed, so this wrapper does not tie the timeout to m_u2aHandle. Open calls
        /// it with 20 after a successful open, and a later call here passes a new value straight to
        /// the driver.
        /// </summary>
        public int SetReceiveTimeout(int milliseconds)
        {
            return (u2aSetReceiveTimeout(milliseconds));
        }

        [DllImport("USB2ANY.dll")]
        public static extern bool u2aEnableDeviceDetectMsg(bool enable, UInt32 hwnd, int msgno);

        /// <summary>
        /// Both hwnd (an unsigned 32-bit value) and msgno (an int) are forwarded unchanged, and no
        /// handle is involved. The bool result comes straight from the import.
        /// </summary>
        public bool EnableDeviceDetectMsg(bool enable, UInt32 hwnd, int msgno)
        {
            return (u2aEnableDeviceDetectMsg(enable, hwnd, msgno));
        }

        [DllImport("USB2ANY.dll")]
        public static extern bool u2aIsUSB2ANYConnected();

        /// <summary>
        /// This takes no handle and can be called before Open. It returns the driver's bool
        /// unchanged.
        /// </summary>
        public bool IsUSB2ANYConnected()
        {
            return (u2aIsUSB2ANYConnected());
        }

        [DllImport("USB2ANY.dll")]
        public static extern bool u2aEnableDebugLogging(bool enable);

        /// <summary>
        /// Like IsUSB2ANYConnected, this ignores m_u2aHandle and returns the driver's bool
        /// unchanged.
        /// </summary>
        public bool EnableDebugLogging(bool enable)
        {
            return (u2aEnableDebugLogging(enable));
        }

        [DllImport("USB2ANY.dll")]
        public static extern int u2aClose(int handle);

        /// <summary>
        /// u2aClose receives whatever handle is stored, including 65535 when nothing is open. The
        /// marker is restored whatever ret holds, so after any Close the wrapper treats the device
        /// as closed.
        /// </summary>
        public int Close()
        {
            int ret = (u2aClose(m_u2aHandle));
            m_u2aHandle = 65535;
            return (ret);
        }

        [DllImport("USB2ANY.dll")]
        public static extern int u2aSendRawData(int handle, [MarshalAs(UnmanagedType.LPArray)] byte[] Data, Byte nBytes);

        /// <summary>
        /// Like every device wrapper below, this forwards m_u2aHandle and returns the driver's int
        /// unchanged. nBytes is a byte, which limits the count to 0 through 255. It is passed
        /// separately from Data, with no check that Data holds that many bytes.
        /// </summary>
        public int SendRawData(byte[] Data, Byte nBytes)
        {
            return(u2aSendRawData(m_u2aHandle, Data, nBytes));
        }

        [DllImport("USB2ANY.dll")]
        public static extern int u2aSendRawDataBuf(int handle, [MarshalAs(UnmanagedType.LPArray)] byte[] Data, byte nBytes);

        /// <summary>
        /// This differs from SendRawData only in the entry point it calls. The handle, array and
        /// count are forwarded the same way.
        /// </summary>
        public int SendRawDataBuf(byte[] Data, Byte nBytes)
        {
            return (u2aSendRawDataBuf(m_u2aHandle, Data, nBytes));
        }

        [DllImport("USB2ANY.dll")]
        public static extern int u2aSendCommand(int handle, Byte command, [MarshalAs(UnmanagedType.LPArray)] byte[] Data, Byte nBytes);

        /// <summary>
        /// The command byte, the caller's Data array and the nBytes count go to the driver
        /// unchanged. The wrapper allocates nothing and checks no lengths.
        /// </summary>
        public int SendCommand(byte command, byte[] Data, Byte nBytes)
        {
            return (u2aSendCommand(m_u2aHandle, command, Data, nBytes));
        }

        [DllImport("USB2ANY.dll")]
        public static extern int u2aGetCommandResponse(int handle, Byte command, [MarshalAs(UnmanagedType.LPArray)] byte[] Data, Byte nBytes);

        /// <summary>
        /// This takes the same command byte as SendCommand, plus a caller-owned Data array and a
        /// byte count. The wrapper only forwards them; the driver's int is the result.
        /// </summary>
        public int GetCommandResponse(Byte command, byte[] Data, Byte nBytes)
        {
            return (u2aGetCommandResponse(m_u2aHandle, command, Data, nBytes));
        }

        [DllImport("USB2ANY.dll")]
        public static extern int u2aI2C_Control(int handle, I2C_Speed Speed, I2C_AddressLength AddressLength, I2C_PullUps PullUps);

        /// <summary>
        /// The three enum arguments are passed by value as their underlying integers, so any value
        /// cast to these enums reaches the driver unchecked.
        /// </summary>
        public int I2C_Control(I2C_Speed Speed, I2C_AddressLength AddressLength, I2C_PullUps PullUps)
        {
            return (u2aI2C_Control(m_u2aHandle, Speed, AddressLength, PullUps));
        }

        [DllImport("USB2ANY.dll")]
        public static extern int u2aI2C_RegisterRead(int handle, ushort I2C_Address, Byte RegisterAddress);

        /// <summary>
        /// No buffer is passed. The int the driver returns is the only output, and it goes back
        /// unchanged.
        /// </summary>
        public int I2C_RegisterRead(ushort I2C_Address, byte RegisterAddress)
        {
            return (u2aI2C_RegisterRead(m_u2aHandle, I2C_Address, RegisterAddress));
        }

        [DllImport("USB2ANY.dll")]
        public static extern int u2aI2C_RegisterWrite(int handle, ushort I2C_Address, Byte RegisterAddress, Byte Value);

        /// <summary>
        /// This single-register write sends one Value byte; the result is the driver's int status.
        /// </summary>
        public int I2C_RegisterWrite(ushort I2C_Address, Byte RegisterAddress, Byte Value)
        {
            return (u2aI2C_RegisterWrite(m_u2aHandle, I2C_Address, RegisterAddress, Value));
        }

        [DllImport("USB2ANY.dll")]
        public static extern int u2aI2C_MultiRegisterWrite(int handle, ushort I2C_Address, Byte StartingRegisterAddress, Byte nBytes, [MarshalAs(UnmanagedType.LPArray)] byte[] Data);

        /// <summary>
        /// Here the count precedes Data, while I2C_ReadWithAddress takes Data before nBytes. Each
        /// wrapper keeps its import's argument order, so switching between sibling methods means
        /// reordering arguments.
        /// </summary>
        public int I2C_MultiRegisterWrite(ushort I2C_Address, byte StartingRegisterAddress, byte nBytes, byte[] Data)
        {
            return (u2aI2C_MultiRegisterWrite(m_u2aHandle, I2C_Address, StartingRegisterAddress, nBytes, Data));
        }

        [DllImport("USB2ANY.dll")]
        public static extern int u2aI2C_MultiRegisterRead(int handle, ushort I2C_Address, Byte StartingRegisterAddress, Byte nBytes, [MarshalAs(UnmanagedType.LPArray)] byte[] Data);

        /// <summary>
        /// Data must be supplied by the caller. The wrapper neither allocates it nor compares its
        /// length with nBytes.
        /// </summary>
        public int I2C_MultiRegisterRead(ushort I2C_Address, byte StartingRegisterAddress, byte nBytes, byte[] Data)
        {
            return (u2aI2C_MultiRegisterRead(m_u2aHandle, I2C_Address, StartingRegisterAddress, nBytes, Data));
        }

        [DllImport("USB2ANY.dll")]
        public static extern int u2aI2C_ReadWithAddress(int handle, ushort I2C_Address, Byte RegisterAddress, [MarshalAs(UnmanagedType.LPArray)] byte[] Data, Byte nBytes);

        /// <summary>
        /// RegisterAddress is a single byte, and the array comes before the byte-sized count,
        /// matching the import.
        /// </summary>
        public int I2C_ReadWithAddress(ushort I2C_Address, byte RegisterAddress, byte[] Data, Byte nBytes)
        {
            return (u2aI2C_ReadWithAddress(m_u2aHandle, I2C_Address, RegisterAddress, Data, nBytes));
        }

        [DllImport("USB2ANY.dll")]
        public static extern int u2aI2C_InternalRead(int handle, ushort I2C_Slave_Address, uint InternalAddress, Byte nIntBytes, ushort nBytes, [MarshalAs(UnmanagedType.LPArray)] byte[] Data);

        /// <summary>
        /// InternalAddress is a 32-bit uint, with its byte count given separately in nIntBytes.
        /// nBytes is a ushort, so counts up to 65535 are allowed, unlike the byte-sized counts of
        /// the register calls.
        /// </summary>
        public int I2C_InternalRead(ushort I2C_Slave_Address, uint InternalAddress, Byte nIntBytes, ushort nBytes, byte[] Data)
        {
            return (u2aI2C_InternalRead(m_u2aHandle, I2C_Slave_Address, InternalAddress, nIntBytes, nBytes, Data));
        }

        [DllImport("USB2ANY.dll")]
        public static extern int u2aI2C_InternalWrite(int handle, ushort I2C_Slave_Address, uint InternalAddress, Byte nIntBytes, ushort nBytes, [MarshalAs(UnmanagedType.LPArray)] byte[] Data);

        /// <summary>
        /// This write mirrors I2C_InternalRead argument for argument; only the entry point differs.
        /// </summary>
        public int I2C_InternalWrite(ushort I2C_Slave_Address, uint InternalAddress, Byte nIntBytes, ushort nBytes, byte[] Data)
        {
            return (u2aI2C_InternalWrite(m_u2aHandle, I2C_Slave_Address, InternalAddress, nIntBytes, nBytes, Data));
        }

        [DllImport("USB2ANY.dll")]
        public static extern int u2aI2C_RawWrite(int handle, ushort I2C_Address, Byte nBytes, [MarshalAs(UnmanagedType.LPArray)] byte[] Data);

        /// <summary>
        /// Unlike the register calls, no register address is taken. The count precedes Data, and
        /// both are forwarded as given.
        /// </summary>
        public int I2C_RawWrite(ushort I2C_Address, Byte nBytes, byte[] Data)
        {
            return (u2aI2C_RawWrite(m_u2aHandle, I2C_Address, nBytes, Data));
        }

        [DllImport("USB2ANY.dll")]
        public static extern int u2aI2C_RawRead(int handle, ushort I2C_Address, Byte nBytes, [MarshalAs(UnmanagedType.LPArray)] byte[] Data);

        /// <summary>
        /// The argument order matches I2C_RawWrite, so the same call pattern serves both
        /// directions.
        /// </summary>
        public int I2C_RawRead(ushort I2C_Address, Byte nBytes, byte[] Data)
        {
            return (u2aI2C_RawRead(m_u2aHandle, I2C_Address, nBytes, Data));
        }

        [DllImport("USB2ANY.dll")]
        public static extern int u2aGPIO_WriteControl(int handle, GPIO_PinFunction GPIO0, GPIO_PinFunction GPIO1, GPIO_PinFunction GPIO2, GPIO_PinFunction GPIO3,
            GPIO_PinFunction GPIO4, GPIO_PinFunction GPIO5, GPIO_PinFunction GPIO6, GPIO_PinFunction GPIO7,
            GPIO_PinFunction GPIO8, GPIO_PinFunction GPIO9, GPIO_PinFunction GPIO10, GPIO_PinFunction GPIO11,
            GPIO_PinFunction GPIO12);

        /// <summary>
        /// Thirteen pin arguments, GPIO0 through GPIO12, are forwarded positionally. Swapping two
        /// arguments therefore configures the wrong pins, with no check here.
        /// </summary>
        public int GPIO_Write_Control(GPIO_PinFunction GPIO0, GPIO_PinFunction GPIO1, GPIO_PinFunction GPIO2, GPIO_PinFunction GPIO3,
            GPIO_PinFunction GPIO4, GPIO_PinFunction GPIO5, GPIO_PinFunction GPIO6, GPIO_PinFunction GPIO7,
            GPIO_PinFunction GPIO8, GPIO_PinFunction GPIO9, GPIO_PinFunction GPIO10, GPIO_PinFunction GPIO11,
            GPIO_PinFunction GPIO12)
        {
            return (u2aGPIO_WriteControl(m_u2aHandle, GPIO0, GPIO1, GPIO2, GPIO3, GPIO4, GPIO5, GPIO6, GPIO7,
                GPIO8, GPIO9, GPIO10, GPIO11, GPIO12));
        }

        [DllImport("USB2ANY.dll")]
        public static extern int u2aGPIO_WriteState(int handle, GPIO_OutPinState GPIO0, GPIO_OutPinState GPIO1, GPIO_OutPinState GPIO2, GPIO_OutPinState GPIO3,
            GPIO_OutPinState GPIO4, GPIO_OutPinState GPIO5, GPIO_OutPinState GPIO6, GPIO_OutPinState GPIO7,
            GPIO_OutPinState GPIO8, GPIO_OutPinState GPIO9, GPIO_OutPinState GPIO10, GPIO_OutPinState GPIO11,
            GPIO_OutPinState GPIO12);

        /// <summary>
        /// This takes the same thirteen positional pins as GPIO_Write_Control, but each one is a
        /// GPIO_OutPinState.
        /// </summary>
        public int GPIO_Write_State(GPIO_OutPinState GPIO0, GPIO_OutPinState GPIO1, GPIO_OutPinState GPIO2, GPIO_OutPinState GPIO3,
            GPIO_OutPinState GPIO4, GPIO_OutPinState GPIO5, GPIO_OutPinState GPIO6, GPIO_OutPinState GPIO7,
            GPIO_OutPinState GPIO8, GPIO_OutPinState GPIO9, GPIO_OutPinState GPIO10, GPIO_OutPinState GPIO11,
            GPIO_OutPinState GPIO12)
        {
            return (u2aGPIO_WriteState(m_u2aHandle, GPIO0, GPIO1, GPIO2, GPIO3, GPIO4, GPIO5, GPIO6, GPIO7,
                GPIO8, GPIO9, GPIO10, GPIO11, GPIO12));
        }

        [DllImport("USB2ANY.dll")]
        public static extern int u2aGPIO_ReadState(int handle, Byte nBytes, [MarshalAs(UnmanagedType.LPArray)] byte[] Data);

        /// <summary>
        /// The caller's Data array and byte count are passed to the driver. The return value is the
        /// driver's int.
        /// </summary>
        public int GPIO_Read_State(Byte nBytes, byte[] Data)
        {
            return (u2aGPIO_ReadState(m_u2aHandle, nBytes, Data));
        }


        [DllImport("USB2ANY.dll")]
        public static extern int u2aGPIO_SetPort(int handle, byte GPIO_Port, byte function);

        /// <summary>
        /// Both the port and the function are plain bytes here, not the enums used by
        /// GPIO_Write_Control, so no typed checking applies.
        /// </summary>
        public int GPIO_SetPort(byte GPIO_Port, byte function)
        {
            return (u2aGPIO_SetPort(m_u2aHandle, GPIO_Port, function));
        }

        [DllImport("USB2ANY.dll")]
        public static extern int u2aGPIO_WritePort(int handle, byte GPIO_Port, byte state);

        /// <summary>
        /// The port and state bytes go to the driver unchanged.
        /// </summary>
        public int GPIO_WritePort(byte GPIO_Port, byte state)
        {
            return (u2aGPIO_WritePort(m_u2aHandle, GPIO_Port, state));
        }

        [DllImport("USB2ANY.dll")]
        public static extern int u2aGPIO_ReadPort(int handle, byte GPIO_Port);

        /// <summary>
        /// No buffer is involved; the driver's int return value is the only output.
        /// </summary>
        public int GPIO_ReadPort(byte GPIO_Port)
        {
            return (u2aGPIO_ReadPort(m_u2aHandle, GPIO_Port));
        }

        [DllImport("USB2ANY.dll")]
        public static extern int u2aGPIO_WritePulse(int handle, byte GPIO_Port, byte polarity, ushort duration);

        /// <summary>
        /// duration is a ushort, ranging from 0 to 65535, and polarity is a single byte. Both are
        /// forwarded unchanged.
        /// </summary>
        public int GPIO_WritePulse(byte GPIO_Port, byte polarity, ushort duration)
        {
            return (u2aGPIO_WritePulse(m_u2aHandle, GPIO_Port, polarity, duration));
        }

        [DllImport("USB2ANY.dll")]
        public static extern int u2aSPI_Control(int handle, SPI_ClockPhase _SPI_ClockPhase, SPI_ClockPolarity _SPI_ClockPolarity, SPI_BitDirection _SPI_BitDirection, SPI_CharacterLength _SPI_CharacterLength, SPI_ChipSelectType _SPI_LatchType, SPI_LatchPolarity _SPI_LatchPolarity, byte _DividerHigh, byte _DividerLow);

        /// <summary>
        /// This forwards eight settings in the import's order. _SPI_LatchType is typed
        /// SPI_ChipSelectType, and the divider arrives as two separate bytes, high then low, which
        /// the wrapper does not combine or validate.
        /// </summary>
        public int SPI_Control(SPI_ClockPhase _SPI_ClockPhase, SPI_ClockPolarity _SPI_ClockPolarity, SPI_BitDirection _SPI_BitDirection, SPI_CharacterLength _SPI_CharacterLength, SPI_ChipSelectType _SPI_LatchType, SPI_LatchPolarity _SPI_LatchPolarity, byte _DividerHigh, byte _DividerLow)
        {
            return (u2aSPI_Control(m_u2aHandle, _SPI_ClockPhase,
                _SPI_ClockPolarity, _SPI_BitDirection, _SPI_CharacterLength, _SPI_LatchType, _SPI_LatchPolarity, _DividerHigh, _DividerLow));
        }
        
        [DllImport("USB2ANY.dll")]
        public static extern int u2aSPI_WriteAndRead(int handle, Byte nBytes, [MarshalAs(UnmanagedType.LPArray)] byte[] Data);

        /// <summary>
        /// A single Data array and a byte count are passed. The signature has no separate receive
        /// buffer.
        /// </summary>
        public int SPI_WriteAndRead(Byte nBytes, byte[] Data)
        {
            return (u2aSPI_WriteAndRead(m_u2aHandle, nBytes, Data));
        }

        [DllImport("USB2ANY.dll")]
        public static extern int u2aUART_Control(int handle, UART_BaudRate _UART_BaudRate, UART_Parity _UART_Parity, UART_BitDirection _UART_BitDirection, UART_CharacterLength _UART_CharacterLength, UART_StopBits _UART_StopBits);

        /// <summary>
        /// All five UART settings are enums forwarded as their underlying integers.
        /// </summary>
        public int UART_Control(UART_BaudRate _UART_BaudRate, UART_Parity _UART_Parity, UART_BitDirection _UART_BitDirection, UART_CharacterLength _UART_CharacterLength, UART_StopBits _UART_StopBits)
        {
            return (u2aUART_Control(m_u2aHandle, _UART_BaudRate, _UART_Parity, _UART_BitDirection, _UART_CharacterLength, _UART_StopBits));
        }

        [DllImport("USB2ANY.dll")]
        public static extern int u2aUART_Write(int handle, byte nBytes, [MarshalAs(UnmanagedType.LPArray)] byte[] Data);

        /// <summary>
        /// The byte count precedes the caller's Data array, matching the import.
        /// </summary>
        public int UART_Write(Byte nBytes, byte[] Data)
        {
            return (u2aUART_Write(m_u2aHandle, nBytes, Data));
        }

        [DllImport("USB2ANY.dll")]
        public static extern int u2aUART_Read(int handle, Byte nBytes, [MarshalAs(UnmanagedType.LPArray)] byte[] Data);

        /// <summary>
        /// This has the same shape as UART_Write; Data is caller-owned.
        /// </summary>
        public int UART_Read(Byte nBytes, byte[] Data)
        {
            return (u2aUART_Read(m_u2aHandle, nBytes, Data));
        }

        [DllImport("USB2ANY.dll")]
        public static extern int u2aDACs_Write(int handle, DACs_WhichDAC _DACs_WhichDAC, DACs_OperatingMode _DACs_OperatingMode, byte _Value);

        /// <summary>
        /// The DAC selector and mode are enums, and _Value is a single byte from 0 to 255.
        /// </summary>
        public int DACs_Write(DACs_WhichDAC _DACs_WhichDAC, DACs_OperatingMode _DACs_OperatingMode, byte _Value)
        {
            return (u2aDACs_Write(m_u2aHandle, _DACs_WhichDAC, _DACs_OperatingMode, _Value));
        }

        [DllImport("USB2ANY.dll")]
        public static extern int u2aADC_Control(int handle, ADC_PinFunction ADC0, ADC_PinFunction ADC1, ADC_PinFunction ADC2, ADC_PinFunction ADC3, ADC_VREF VREF);

        /// <summary>
        /// Four ADC pin functions and a reference setting are forwarded positionally.
        /// </summary>
        public int ADC_Control(ADC_PinFunction ADC0, ADC_PinFunction ADC1, ADC_PinFunction ADC2, ADC_PinFunction ADC3, ADC_VREF VREF)
        {
            return(u2aADC_Control(m_u2aHandle, ADC0, ADC1, ADC2, ADC3, VREF));
        }

        [DllImport("USB2ANY.dll")]
        public static extern int u2aADC_ConvertAndRead(int handle, byte nBytes, [MarshalAs(UnmanagedType.LPArray)] byte[] Data);

        /// <summary>
        /// nBytes is a byte, and the caller supplies Data.
        /// </summary>
        public int ADC_ConvertAndRead(Byte nBytes, byte[] Data)
        {
            return (u2aADC_ConvertAndRead(m_u2aHandle, nBytes, Data));
        }

        [DllImport("USB2ANY.dll")]
        public static extern int u2aPWM_Control(int handle, PWM_ModeControl _ModeControl, PWM_WhichPWM _PWM_WhichPWM, PWM_InputDivider _InputDivider, ushort _CompareRegister0, PWM_OutputMode _OutputMode1, ushort _CompareRegister1, PWM_InputDividerEX _InputDividerEX);

        /// <summary>
        /// Seven settings are forwarded in order. Both compare registers are ushort values.
        /// </summary>
        public int PWM_Control(PWM_ModeControl _ModeControl, PWM_WhichPWM _PWM_WhichPWM, PWM_InputDivider _InputDivider, ushort _CompareRegister0, PWM_OutputMode _OutputMode1, ushort _CompareRegister1, PWM_InputDividerEX _InputDividerEX)
        {
            return(u2aPWM_Control(m_u2aHandle, _ModeControl, _PWM_WhichPWM, _InputDivider, _CompareRegister0, _OutputMode1, _CompareRegister1, _InputDividerEX));
        }       
        
        [DllImport("USB2ANY.dll")]
        public static extern int u2aPower_WriteControl(int handle, Power_3V3 _Power_3V3, Power_5V0 _Power_5V0);

        /// <summary>
        /// The two power settings are enums forwarded as their underlying integers.
        /// </summary>
        public int Power_WriteControl(Power_3V3 _Power_3V3, Power_5V0 _Power_5V0)
        {
            return(u2aPower_WriteControl(m_u2aHandle, _Power_3V3, _Power_5V0));
        }

        [DllImport("USB2ANY.dll")]
        public static extern int u2aPower_ReadStatus(int handle);

        /// <summary>
        /// Only the driver's int is returned; there is no buffer.
        /// </summary>
        public int  Power_ReadStatus()
        {
            return(u2aPower_ReadStatus(m_u2aHandle));
        }

        [DllImport("USB2ANY.dll")]
        public static extern int u2aMSP430_WordWrite(int handle, ushort Address, ushort Value);

        /// <summary>
        /// Address and Value are both 16-bit ushorts.
        /// </summary>
        public int MSP430_WordWrite( ushort Address, ushort Value)
        {
            return(u2aMSP430_WordWrite(m_u2aHandle, Address, Value));
        }

        [DllImport("USB2ANY.dll")]
        public static extern int u2aMSP430_ByteWrite(int handle, ushort Address, byte Value);

        /// <summary>
        /// The address is 16 bits and the value a single byte.
        /// </summary>
        public int MSP430_ByteWrite(ushort Address, byte Value)
        {
            return(u2aMSP430_ByteWrite(m_u2aHandle, Address, Value));
        }

        [DllImport("USB2ANY.dll")]
        public static extern int u2aMSP430_WordRead(int handle, ushort Address);

        /// <summary>
        /// The result arrives as the int return value.
        /// </summary>
        public int MSP430_WordRead(ushort Address)
        {
            return (u2aMSP430_WordRead(m_u2aHandle, Address));
        }

        [DllImport("USB2ANY.dll")]
        public static extern int u2aMSP430_ByteRead(int handle, ushort Address);

        /// <summary>
        /// The result also arrives as the int return value.
        /// </summary>
        public int MSP430_ByteRead(ushort Address)
        {
            return(u2aMSP430_ByteRead(m_u2aHandle, Address));
        }

        [DllImport("USB2ANY.dll")]
        public static extern int u2aMSP430_MemoryRead(int handle, ushort Address, ushort nBytes, [MarshalAs(UnmanagedType.LPArray)] byte[] Data);

        /// <summary>
        /// nBytes is a ushort, allowing counts up to 65535. Data is caller-owned and unchecked
        /// against that count.
        /// </summary>
        public int MSP430_MemoryRead(ushort Address, ushort nBytes, byte[] Data)
        {
            return(u2aMSP430_MemoryRead(m_u2aHandle, Address, nBytes, Data));
        }

        [DllImport("USB2ANY.dll")]
        public static extern int u2aMSP430_MemoryWrite(int handle, ushort Address, ushort nBytes, [MarshalAs(UnmanagedType.LPArray)] byte[] Data);

        /// <summary>
        /// This write mirrors MSP430_MemoryRead argument for argument.
        /// </summary>
        public int MSP430_MemoryWrite(ushort Address, ushort nBytes, byte[] Data)
        {
            return(u2aMSP430_MemoryWrite(m_u2aHandle, Address, nBytes, Data));
        }

        [DllImport("USB2ANY.dll")]
        public static extern int u2aLED_WriteControl(int handle, LED _LED);

        /// <summary>
        /// The LED enum is forwarded as its underlying integer.
        /// </summary>
        public int LED_Write_Control(LED _LED)
        {
            return(u2aLED_WriteControl(m_u2aHandle, _LED));
        }

        [DllImport("USB2ANY.dll")]
        public static extern int u2aFirmwareVersion_Read(int handle, [MarshalAs(UnmanagedType.LPArray)] byte[] szVersion, int bufsize);

        /// <summary>
        /// bufsize is passed separately from buffer.Length. The wrapper never replaces buffer, so
        /// the ref leaves the caller holding the same array it passed.
        /// </summary>
        public int FirmwareVersion_Read(ref byte[] buffer, int bufsize)
        {
            return (u2aFirmwareVersion_Read(m_u2aHandle, buffer, bufsize));
        }

        [DllImport("USB2ANY.dll")]
        public static extern int u2aClock_Control(int handle, ClockDivider1 _ClockDivider1, ClockDivider2 _ClockDivider2);

        /// <summary>
        /// The two divider enums go straight to the driver.
        /// </summary>
        public int Clock_Control(ClockDivider1 _ClockDivider1, ClockDivider2 _ClockDivider2)
        {
            return(u2aClock_Control(m_u2aHandle, _ClockDivider1, _ClockDivider2));
        }

        [DllImport("USB2ANY.dll")]
        public static extern int u2aOneWire_SetMode(int handle, ushort nMode);

        /// <summary>
        /// nMode is a ushort, forwarded unchanged.
        /// </summary>
        public int OneWire_SetMode(ushort nMode)
        {
            return(u2aOneWire_SetMode(m_u2aHandle, nMode));
        }

        [DllImport("USB2ANY.dll")]
        public static extern int u2aOneWire_PulseSetup(int handle, ushort timeSetup, ushort timeLow, ushort timeHigh, ushort timeStore, int flags);

        /// <summary>
        /// Four ushort timings and an int flags value are forwarded in order.
        /// </summary>
        public int OneWire_PulseSetup(ushort timeSetup, ushort timeLow, ushort timeHigh, ushort timeStore, int flags)
        {
            return(u2aOneWire_PulseSetup(m_u2aHandle, timeSetup, timeLow, timeHigh, timeStore, flags));
        }

        [DllImport("USB2ANY.dll")]
        public static extern int u2aOneWire_PulseWrite(int handle, byte address, byte pulses);

        /// <summary>
        /// pulses is a byte here, from 0 to 255.
        /// </summary>
        public int OneWire_PulseWrite(byte address, byte pulses)
        {
            return(u2aOneWire_PulseWrite(m_u2aHandle, address, pulses));
        }

        [DllImport("USB2ANY.dll")]
        public static extern int u2aOneWire_PulseWriteEx(int handle, byte address, UInt16 pulses);

        /// <summary>
        /// This is the same call as OneWire_PulseWrite, but pulses is a ushort, allowing counts up
        /// to 65535.
        /// </summary>
        public int OneWire_PulseWriteEx(byte address, ushort pulses)
        {
            return(u2aOneWire_PulseWriteEx(m_u2aHandle, address, pulses));
        }

        [DllImport("USB2ANY.dll")]
        public static extern int u2aOneWire_SetOutput(int handle, byte state);

        public int OneWire_SetOutput(byte state)
        {
            // The state is a single byte, forwarded unchanged.
            return(u2aOneWire_SetOutput(m_u2aHandle, state));
        }

        [DllImport("USB2ANY.dll")]
        public static extern int u2aSuppressSplash(int suppress);

        /// <summary>
        /// This calls the int overload, takes no handle and can run before Open. Open already
        /// issues it with 1.
        /// </summary>
        public int SuppressSplash(int suppress)
        {
            return(u2aSuppressSplash(suppress));
        }

        [DllImport("USB2ANY.dll")]
        public static extern int u2aEasyScale_Control(int handle, ushort UpperThreshold, ushort LowerThreshold);

        public int EasyScale_Control(ushort upperThreshold, ushort lowerThreshold)
        {
            // The upper and lower thresholds are ushorts, passed in that order.
            return (u2aEasyScale_Control(m_u2aHandle, upperThreshold, lowerThreshold));
        }

        [DllImport("USB2ANY.dll")]
        public static extern int u2aEasyScale_Read(int handle, ushort ReadSpeed, ushort nBytes, ushort nBits, [MarshalAs(UnmanagedType.LPArray)] byte[] DataBuffer);

        public int EasyScale_Read(ushort readSpeed, ushort bytes, ushort bits, byte[] DataBuffer)
        {
            // The byte and bit counts are separate ushorts, and DataBuffer is caller-owned.
            return (u2aEasyScale_Read(m_u2aHandle, readSpeed, bytes, bits, DataBuffer));
        }

        [DllImport("USB2ANY.dll")]
        public static extern int u2aEasyScale_Write(int handle, [MarshalAs(UnmanagedType.LPArray)] byte[] DataBytes, ushort nBytes, [MarshalAs(UnmanagedType.LPArray)] byte[] DataBits, ushort nBits, ushort WriteSpeed, ushort WriteACK);

        public int EasyScale_Write(byte[] dataBytes, ushort bytes, byte[] dataBits, ushort bits, ushort writeSpeed, ushort writeACK)
        {
            // dataBytes and dataBits each come with their own count, followed by the speed and ACK
            // values.
            return (u2aEasyScale_Write(m_u2aHandle, dataBytes, bytes, dataBits, bits, writeSpeed, writeACK));
        }

        [DllImport("USB2ANY.dll")]
        public static extern int u2aEasyScale_WriteAndRead(int handle, ushort nBits, [MarshalAs(UnmanagedType.LPArray)] byte[] writeData, [MarshalAs(UnmanagedType.LPArray)] byte[] readData, ushort writeSpeed, ushort writeACK);

        public int EasyScale_WriteAndRead(ushort nBits, byte[] writeData, byte[] readData, ushort writeSpeed, ushort writeACK)
        {
            // nBits is the only count given for both writeData and readData.
            return (u2aEasyScale_WriteAndRead(m_u2aHandle, nBits, writeData, readData, writeSpeed, writeACK));
        }

        [DllImport("USB2ANY.dll")]
        public static extern int u2aDisplayScale_Setup(int handle, ushort options, ushort speed);

        public int DisplayScale_Setup(ushort options, ushort speed)
        {
            // options and speed are ushorts, forwarded unchanged.
            return (u2aDisplayScale_Setup(m_u2aHandle, options, speed));
        }

        [DllImport("USB2ANY.dll")]
        public static extern int u2aDisplayScale_ReadReg(int handle, byte address);

        public int DisplayScale_ReadReg(byte address)
        {
            // No buffer is used; the driver's int is the output.
            return (u2aDisplayScale_ReadReg(m_u2aHandle, address));
        }

        [DllImport("USB2ANY.dll")]
        public static extern int u2aDisplayScale_WriteReg(int handle, byte address, byte data);

        public int DisplayScale_WriteReg(byte address, byte data)
        {
            // The address and data are single bytes.
            return (u2aDisplayScale_WriteReg(m_u2aHandle, address, data));
        }

        [DllImport("USB2ANY.dll")]
        public static extern int u2aDisplayScale_WriteAndRead(int handle, ushort nBits, [MarshalAs(UnmanagedType.LPArray)] byte[] writeData, [MarshalAs(UnmanagedType.LPArray)] byte[] readData);

        public int DisplayScale_WriteAndRead(ushort nBits, byte[] writeData, byte[] readData)
        {
            // One bit count covers both arrays, as in the EasyScale variant.
            return (u2aDisplayScale_WriteAndRead(m_u2aHandle, nBits, writeData, readData));
        }

        [DllImport("USB2ANY.dll")]
        public static extern int u2aPegasus_Test(int handle, byte address, byte value);

        public int Pegasus_Test(byte address, byte value)
        {
            // Two bytes are forwarded, and the driver's int is returned.
            return (u2aPegasus_Test(m_u2aHandle, address, value));
        }

        [DllImport("USB2ANY.dll")]
        public static extern int u2aSMBUS_SendByte(int handle, byte I2C_Address, byte CommandCode, ushort Flags);

        public int SMBUS_SendByte(byte I2C_Address, byte CommandCode, ushort Flags)
        {
            // In these SMBus wrappers the address is a byte and Flags a ushort, each forwarded
            // unchanged.
            return (u2aSMBUS_SendByte(m_u2aHandle, I2C_Address, CommandCode, Flags));
        }

        [DllImport("USB2ANY.dll")]
        public static extern int u2aSMBUS_WriteByte(int handle, byte I2C_Address, byte CommandCode, byte Data, ushort Flags);

        public int SMBUS_WriteByte(byte I2C_Address, byte CommandCode, byte Data, ushort Flags)
        {
            // A single Data byte is written after the command code.
            return (u2aSMBUS_WriteByte(m_u2aHandle, I2C_Address, CommandCode, Data, Flags));
        }

        [DllImport("USB2ANY.dll")]
        public static extern int u2aSMBUS_WriteWord(int handle, byte I2C_Address, byte CommandCode, ushort Data, ushort Flags);

        public int SMBUS_WriteWord(byte I2C_Address, byte CommandCode, ushort Data, ushort Flags)
        {
            // Data is a 16-bit ushort.
            return (u2aSMBUS_WriteWord(m_u2aHandle, I2C_Address, CommandCode, Data, Flags));
        }

        [DllImport("USB2ANY.dll")]
        public static extern int u2aSMBUS_WriteBlock(int handle, byte I2C_Address, byte CommandCode, byte Length, [MarshalAs(UnmanagedType.LPArray)] byte[] DataToWrite, ushort Flags);

        public int SMBUS_WriteBlock(byte I2C_Address, byte CommandCode, byte Length, byte[] DataToWrite, ushort Flags)
        {
            // Length is a byte, from 0 to 255, and it is not compared with DataToWrite.Length.
            return (u2aSMBUS_WriteBlock(m_u2aHandle, I2C_Address, CommandCode, Length, DataToWrite, Flags));
        }

        [DllImport("USB2ANY.dll")]
        public static extern int u2aSMBUS_ReceiveByte(int handle, byte I2C_Address, ushort Flags);

        public int SMBUS_ReceiveByte(byte I2C_Address, ushort Flags)
        {
            // No command code is sent; the result comes back through the int return value.
            return (u2aSMBUS_ReceiveByte(m_u2aHandle, I2C_Address, Flags));
        }

        [DllImport("USB2ANY.dll")]
        public static extern int u2aSMBUS_ReadByte(int handle, byte I2C_Address, byte CommandCode, ushort Flags);

        public int SMBUS_ReadByte(byte I2C_Address, byte CommandCode, ushort Flags)
        {
            // The result comes back through the int return value.
            return (u2aSMBUS_ReadByte(m_u2aHandle, I2C_Address, CommandCode, Flags));
        }

        [DllImport("USB2ANY.dll")]
        public static extern int u2aSMBUS_ReadWord(int handle, byte I2C_Address, byte CommandCode, ushort Flags);

        public int SMBUS_ReadWord(byte I2C_Address, byte CommandCode, ushort Flags)
        {
            // The word read comes back through the int return value.
            return (u2aSMBUS_ReadWord(m_u2aHandle, I2C_Address, CommandCode, Flags));
        }

        [DllImport("USB2ANY.dll")]
        public static extern int u2aSMBUS_ReadBlock(int handle, byte I2C_Address, byte CommandCode, byte Length, [MarshalAs(UnmanagedType.LPArray)] byte[] DataRead, ushort Flags);

        public int SMBUS_ReadBlock(byte I2C_Address, byte CommandCode, byte Length, byte[] DataRead, ushort Flags)
        {
            // DataRead is caller-owned, with Length as the byte count.
            return (u2aSMBUS_ReadBlock(m_u2aHandle, I2C_Address, CommandCode, Length, DataRead, Flags));
        }

        [DllImport("USB2ANY.dll")]
        public static extern int u2aSMBUS_Control(int handle, ushort Flags);

        public int SMBUS_Control(ushort Flags)
        {
            // Only Flags and the handle are passed.
            return (u2aSMBUS_Control(m_u2aHandle, Flags));
        }

        [DllImport("USB2ANY.dll")]
        public static extern int u2aSMBUS_BlockWriteBlockRead(int handle, ushort I2C_Address, byte CmdCode, byte nWriteBytes, [MarshalAs(UnmanagedType.LPArray)] byte[] WriteData, byte nReadBytes, [MarshalAs(UnmanagedType.LPArray)] byte[] ReadData, ushort Flags);

        public int SMBUS_BlockWriteBlockRead(ushort I2C_Address, byte CmdCode, byte nWriteBytes, byte[] WriteData, byte nReadBytes, byte[] ReadData, ushort Flags)
        {
            // Unlike the other SMBus wrappers, I2C_Address is a ushort here. Write and read counts
            // and buffers are passed separately, in the import's order.
            return(u2aSMBUS_BlockWriteBlockRead(m_u2aHandle, I2C_Address, CmdCode, nWriteBytes, WriteData, nReadBytes, ReadData, Flags));
        }


    }

}
