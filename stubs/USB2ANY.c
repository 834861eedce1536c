/*
 * Stand-in for the USB2ANY driver (USB2ANY.dll) and the adapters behind it; not the real driver.
 * It keeps each adapter's state in memory so that U2A can be built, run and tested on Linux with
 * no adapter attached. The adapters attached are the serial numbers listed, comma-separated, in
 * USB2ANY_SERIALS (empty: none); unset, two adapters with the stand-in's own serials.
 */
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define ERR_NOT_FOUND -1
#define ERR_HANDLE -2
#define ERR_RANGE -3
#define ERR_NO_DATA -4

#define PIN_PULL_UP 1
#define PIN_OUTPUT 3

#define VERSION "stand-in 1.0.0"

#define MAX_ADAPTERS 16
#define FIRST_HANDLE 100

/* A target on the I2C bus: 64 KiB of memory whose first 256 bytes are its registers. */
typedef struct {
    unsigned char memory[65536];
    unsigned char pointer;
} target;

typedef struct {
    char serial[40];
    int open;
    int status;
    int i2c[3]; /* speed, address length, pull-ups */
    unsigned short smbus_flags;
    target *targets[1024];
    int pin_function[13], pin_state[13];
    int spi[7]; /* phase, polarity, bit direction, character length, chip select, latch, divider */
    int uart[5]; /* baud rate, parity, bit direction, character length, stop bits */
    unsigned char uart_received[256];
    int uart_count;
    int dac[2][2]; /* operating mode, code */
    int adc[5]; /* the function of inputs 0-3, reference */
    int pwm[4][6];
    int power[2], led, clock[2];
    int response_length[256]; /* the bytes kept as each command's response, plus 1; 0: none */
    unsigned char responses[256][255];
    unsigned char msp430[65536];
    int onewire_mode, onewire_timing[5], onewire_output;
    unsigned long onewire_pulses[256];
    int easyscale[2], easyscale_length; /* bytes last written, plus 1; 0: none yet */
    unsigned char easyscale_written[65535];
    int displayscale[2];
    unsigned char displayscale_registers[256], pegasus_registers[256];
} adapter;

static adapter adapters[MAX_ADAPTERS];
static int adapter_count = -1;
static int receive_timeout, splash_suppressed, logging;
static int detect_enabled, detect_msgno;
static unsigned int detect_hwnd;

static void attach_adapters(void)
{
    const char *list = getenv("USB2ANY_SERIALS");
    if (adapter_count >= 0)
        return;
    adapter_count = 0;
    if (list == NULL)
        list = "STANDIN-0001,STANDIN-0002";
    while (*list && adapter_count < MAX_ADAPTERS) {
        int n = (int)strcspn(list, ",");
        if (n > 0)
            snprintf(adapters[adapter_count++].serial, sizeof adapters[0].serial, "%.*s", n, list);
        list += n;
        if (*list)
            list++;
    }
}

/* The open adapter a handle stands for, or NULL. */
static adapter *find(int handle)
{
    int i = handle - FIRST_HANDLE;
    attach_adapters();
    return i >= 0 && i < adapter_count && adapters[i].open ? &adapters[i] : NULL;
}

/* Keeps ret as the adapter's last status and writes the call's log line while logging is on. */
static int done(adapter *a, int ret, const char *call, ...)
{
    va_list args;
    if (a)
        a->status = ret < 0 ? ret : 0;
    if (logging) {
        va_start(args, call);
        vfprintf(stderr, call, args);
        va_end(args);
        fprintf(stderr, " = %d\n", ret);
    }
    return ret;
}

/* The code of a call that could not be done: invalid handle with no adapter, else out of range. */
static int error(adapter *a)
{
    return a ? ERR_RANGE : ERR_HANDLE;
}

/* Stores n values into kept when each is below its number of choices; returns the call's code. */
static int keep(adapter *a, int n, const int *values, const int *choices, int *kept)
{
    int i;
    if (a == NULL)
        return ERR_HANDLE;
    for (i = 0; i < n; i++)
        if (kept == NULL || values[i] < 0 || values[i] >= choices[i])
            return ERR_RANGE;
    memcpy(kept, values, n * sizeof *values);
    return 0;
}

/* The target at a bus address up to last, allocated the first time it is used; else NULL. */
static target *bus_target(adapter *a, int address, int last)
{
    if (a == NULL || address > last)
        return NULL;
    if (a->targets[address] == NULL)
        a->targets[address] = calloc(1, sizeof(target));
    return a->targets[address];
}

static target *i2c(adapter *a, int address)
{
    return bus_target(a, address, a && a->i2c[1] ? 1023 : 127);
}

static target *smbus(adapter *a, int address)
{
    return bus_target(a, address, 127);
}

/* Moves n bytes between data and the registers from reg on, wrapping at 256; the pointer ends after them. */
static void registers(target *t, unsigned char reg, int n, unsigned char *data, int write)
{
    int i;
    for (i = 0; i < n; i++, reg++) {
        if (write)
            t->memory[reg] = data[i];
        else
            data[i] = t->memory[reg];
    }
    t->pointer = reg;
}

/* Where the low nIntBytes bytes of an internal address point in a target's memory, or -1. */
static long internal_place(unsigned int address, int nIntBytes, int nBytes)
{
    long place = nIntBytes >= 4 ? (long)address : (long)(address & ((1ul << (8 * nIntBytes)) - 1));
    return nIntBytes > 4 || place + nBytes > 65536 ? -1 : place;
}

int u2aFindControllers(void)
{
    attach_adapters();
    return done(NULL, adapter_count, "u2aFindControllers()");
}

int u2aIsUSB2ANYConnected(void)
{
    attach_adapters();
    return done(NULL, adapter_count > 0, "u2aIsUSB2ANYConnected()");
}

int u2aGetSerialNumber(int index, char *SerialNumber)
{
    adapter *a = find(index);
    int ret = ERR_NOT_FOUND;
    if (a == NULL && index >= 0 && index < adapter_count)
        a = &adapters[index];
    if (a) {
        strcpy(SerialNumber, a->serial);
        ret = 0;
    }
    return done(NULL, ret, "u2aGetSerialNumber(%d, \"%s\")", index, a ? a->serial : "");
}

int u2aOpen(const char *SerialNumber)
{
    int i, ret = ERR_NOT_FOUND;
    attach_adapters();
    for (i = 0; SerialNumber && *SerialNumber && i < adapter_count; i++) {
        if (strcmp(adapters[i].serial, SerialNumber) == 0) {
            adapters[i].open = 1;
            adapters[i].status = 0;
            ret = FIRST_HANDLE + i;
            break;
        }
    }
    return done(NULL, ret, "u2aOpen(\"%s\")", SerialNumber ? SerialNumber : "");
}

int u2aClose(int handle)
{
    adapter *a = find(handle);
    if (a)
        a->open = 0;
    return done(a, a ? 0 : ERR_HANDLE, "u2aClose(%d)", handle);
}

int u2aStatus_GetErrorCode(int handle)
{
    adapter *a = find(handle);
    return done(NULL, a ? a->status : ERR_HANDLE, "u2aStatus_GetErrorCode(%d)", handle);
}

int u2aStatus_GetText(int code, char *buffer, int bufsize)
{
    const char *text = code == 0 ? "OK"
        : code == ERR_NOT_FOUND ? "Adapter not found"
        : code == ERR_HANDLE ? "Invalid handle"
        : code == ERR_RANGE ? "Parameter out of range"
        : code == ERR_NO_DATA ? "No data"
        : "Unknown error";
    if (bufsize > 0)
        snprintf(buffer, (size_t)bufsize, "%s", text);
    return done(NULL, 0, "u2aStatus_GetText(%d, \"%s\", %d)", code, text, bufsize);
}

int u2aSetReceiveTimeout(int milliseconds)
{
    receive_timeout = milliseconds;
    return done(NULL, 0, "u2aSetReceiveTimeout(%d)", milliseconds);
}

/* There is no splash screen here; the request is only kept. */
int u2aSuppressSplash(int suppress)
{
    splash_suppressed = suppress;
    return done(NULL, 0, "u2aSuppressSplash(%d)", suppress);
}

/* There are no windows here to post to; the request is only kept. */
int u2aEnableDeviceDetectMsg(int enable, unsigned int hwnd, int msgno)
{
    detect_enabled = enable;
    detect_hwnd = hwnd;
    detect_msgno = msgno;
    return done(NULL, 1, "u2aEnableDeviceDetectMsg(%d, %u, %d)", enable, hwnd, msgno);
}

int u2aEnableDebugLogging(int enable)
{
    logging = enable;
    return done(NULL, 1, "u2aEnableDebugLogging(%d)", enable);
}

int u2aLogComment(const char *Comment)
{
    if (logging)
        fprintf(stderr, "%s\n", Comment ? Comment : "");
    return 0;
}

int u2aI2C_Control(int handle, int Speed, int AddressLength, int PullUps)
{
    adapter *a = find(handle);
    int values[] = { Speed, AddressLength, PullUps }, choices[] = { 2, 2, 2 };
    return done(a, keep(a, 3, values, choices, a ? a->i2c : NULL), "u2aI2C_Control(%d, %d, %d, %d)", handle, Speed, AddressLength, PullUps);
}

int u2aI2C_RegisterWrite(int handle, unsigned short I2C_Address, unsigned char RegisterAddress, unsigned char Value)
{
    adapter *a = find(handle);
    target *t = i2c(a, I2C_Address);
    if (t)
        registers(t, RegisterAddress, 1, &Value, 1);
    return done(a, t ? 0 : error(a), "u2aI2C_RegisterWrite(%d, %u, %u, %u)", handle, I2C_Address, RegisterAddress, Value);
}

int u2aI2C_RegisterRead(int handle, unsigned short I2C_Address, unsigned char RegisterAddress)
{
    adapter *a = find(handle);
    target *t = i2c(a, I2C_Address);
    unsigned char value = 0;
    if (t)
        registers(t, RegisterAddress, 1, &value, 0);
    return done(a, t ? value : error(a), "u2aI2C_RegisterRead(%d, %u, %u)", handle, I2C_Address, RegisterAddress);
}

int u2aI2C_MultiRegisterWrite(int handle, unsigned short I2C_Address, unsigned char StartingRegisterAddress, unsigned char nBytes, unsigned char *Data)
{
    adapter *a = find(handle);
    target *t = i2c(a, I2C_Address);
    if (t)
        registers(t, StartingRegisterAddress, nBytes, Data, 1);
    return done(a, t ? 0 : error(a), "u2aI2C_MultiRegisterWrite(%d, %u, %u, %u)", handle, I2C_Address, StartingRegisterAddress, nBytes);
}

int u2aI2C_MultiRegisterRead(int handle, unsigned short I2C_Address, unsigned char StartingRegisterAddress, unsigned char nBytes, unsigned char *Data)
{
    adapter *a = find(handle);
    target *t = i2c(a, I2C_Address);
    if (t)
        registers(t, StartingRegisterAddress, nBytes, Data, 0);
    return done(a, t ? nBytes : error(a), "u2aI2C_MultiRegisterRead(%d, %u, %u, %u)", handle, I2C_Address, StartingRegisterAddress, nBytes);
}

int u2aI2C_ReadWithAddress(int handle, unsigned short I2C_Address, unsigned char RegisterAddress, unsigned char *Data, unsigned char nBytes)
{
    adapter *a = find(handle);
    target *t = i2c(a, I2C_Address);
    if (t)
        registers(t, RegisterAddress, nBytes, Data, 0);
    return done(a, t ? nBytes : error(a), "u2aI2C_ReadWithAddress(%d, %u, %u, %u)", handle, I2C_Address, RegisterAddress, nBytes);
}

int u2aI2C_InternalWrite(int handle, unsigned short I2C_Slave_Address, unsigned int InternalAddress, unsigned char nIntBytes, unsigned short nBytes, unsigned char *Data)
{
    adapter *a = find(handle);
    target *t = i2c(a, I2C_Slave_Address);
    long place = internal_place(InternalAddress, nIntBytes, nBytes);
    if (t && place >= 0)
        memcpy(t->memory + place, Data, nBytes);
    return done(a, t && place >= 0 ? 0 : error(a), "u2aI2C_InternalWrite(%d, %u, %u, %u, %u)", handle, I2C_Slave_Address, InternalAddress, nIntBytes, nBytes);
}

int u2aI2C_InternalRead(int handle, unsigned short I2C_Slave_Address, unsigned int InternalAddress, unsigned char nIntBytes, unsigned short nBytes, unsigned char *Data)
{
    adapter *a = find(handle);
    target *t = i2c(a, I2C_Slave_Address);
    long place = internal_place(InternalAddress, nIntBytes, nBytes);
    if (t && place >= 0)
        memcpy(Data, t->memory + place, nBytes);
    return done(a, t && place >= 0 ? nBytes : error(a), "u2aI2C_InternalRead(%d, %u, %u, %u, %u)", handle, I2C_Slave_Address, InternalAddress, nIntBytes, nBytes);
}

/* No register address is sent: the target takes the first byte as its pointer and stores the rest. */
int u2aI2C_RawWrite(int handle, unsigned short I2C_Address, unsigned char nBytes, unsigned char *Data)
{
    adapter *a = find(handle);
    target *t = i2c(a, I2C_Address);
    if (t && nBytes > 0)
        registers(t, Data[0], nBytes - 1, Data + 1, 1);
    return done(a, t ? 0 : error(a), "u2aI2C_RawWrite(%d, %u, %u)", handle, I2C_Address, nBytes);
}

int u2aI2C_RawRead(int handle, unsigned short I2C_Address, unsigned char nBytes, unsigned char *Data)
{
    adapter *a = find(handle);
    target *t = i2c(a, I2C_Address);
    if (t)
        registers(t, t->pointer, nBytes, Data, 0);
    return done(a, t ? nBytes : error(a), "u2aI2C_RawRead(%d, %u, %u)", handle, I2C_Address, nBytes);
}

int u2aSMBUS_Control(int handle, unsigned short Flags)
{
    adapter *a = find(handle);
    if (a)
        a->smbus_flags = Flags;
    return done(a, a ? 0 : ERR_HANDLE, "u2aSMBUS_Control(%d, %u)", handle, Flags);
}

int u2aSMBUS_SendByte(int handle, unsigned char I2C_Address, unsigned char CommandCode, unsigned short Flags)
{
    adapter *a = find(handle);
    target *t = smbus(a, I2C_Address);
    if (t)
        registers(t, CommandCode, 0, NULL, 0);
    return done(a, t ? 0 : error(a), "u2aSMBUS_SendByte(%d, %u, %u, %u)", handle, I2C_Address, CommandCode, Flags);
}

int u2aSMBUS_ReceiveByte(int handle, unsigned char I2C_Address, unsigned short Flags)
{
    adapter *a = find(handle);
    target *t = smbus(a, I2C_Address);
    unsigned char value = 0;
    if (t)
        registers(t, t->pointer, 1, &value, 0);
    return done(a, t ? value : error(a), "u2aSMBUS_ReceiveByte(%d, %u, %u)", handle, I2C_Address, Flags);
}

int u2aSMBUS_WriteByte(int handle, unsigned char I2C_Address, unsigned char CommandCode, unsigned char Data, unsigned short Flags)
{
    adapter *a = find(handle);
    target *t = smbus(a, I2C_Address);
    if (t)
        registers(t, CommandCode, 1, &Data, 1);
    return done(a, t ? 0 : error(a), "u2aSMBUS_WriteByte(%d, %u, %u, %u, %u)", handle, I2C_Address, CommandCode, Data, Flags);
}

int u2aSMBUS_ReadByte(int handle, unsigned char I2C_Address, unsigned char CommandCode, unsigned short Flags)
{
    adapter *a = find(handle);
    target *t = smbus(a, I2C_Address);
    unsigned char value = 0;
    if (t)
        registers(t, CommandCode, 1, &value, 0);
    return done(a, t ? value : error(a), "u2aSMBUS_ReadByte(%d, %u, %u, %u)", handle, I2C_Address, CommandCode, Flags);
}

int u2aSMBUS_WriteWord(int handle, unsigned char I2C_Address, unsigned char CommandCode, unsigned short Data, unsigned short Flags)
{
    adapter *a = find(handle);
    target *t = smbus(a, I2C_Address);
    unsigned char word[2] = { Data & 0xFF, Data >> 8 };
    if (t)
        registers(t, CommandCode, 2, word, 1);
    return done(a, t ? 0 : error(a), "u2aSMBUS_WriteWord(%d, %u, %u, %u, %u)", handle, I2C_Address, CommandCode, Data, Flags);
}

int u2aSMBUS_ReadWord(int handle, unsigned char I2C_Address, unsigned char CommandCode, unsigned short Flags)
{
    adapter *a = find(handle);
    target *t = smbus(a, I2C_Address);
    unsigned char word[2] = { 0, 0 };
    if (t)
        registers(t, CommandCode, 2, word, 0);
    return done(a, t ? word[0] | word[1] << 8 : error(a), "u2aSMBUS_ReadWord(%d, %u, %u, %u)", handle, I2C_Address, CommandCode, Flags);
}

int u2aSMBUS_WriteBlock(int handle, unsigned char I2C_Address, unsigned char CommandCode, unsigned char Length, unsigned char *DataToWrite, unsigned short Flags)
{
    adapter *a = find(handle);
    target *t = smbus(a, I2C_Address);
    if (t)
        registers(t, CommandCode, Length, DataToWrite, 1);
    return done(a, t ? 0 : error(a), "u2aSMBUS_WriteBlock(%d, %u, %u, %u, %u)", handle, I2C_Address, CommandCode, Length, Flags);
}

int u2aSMBUS_ReadBlock(int handle, unsigned char I2C_Address, unsigned char CommandCode, unsigned char Length, unsigned char *DataRead, unsigned short Flags)
{
    adapter *a = find(handle);
    target *t = smbus(a, I2C_Address);
    if (t)
        registers(t, CommandCode, Length, DataRead, 0);
    return done(a, t ? Length : error(a), "u2aSMBUS_ReadBlock(%d, %u, %u, %u, %u)", handle, I2C_Address, CommandCode, Length, Flags);
}

int u2aSMBUS_BlockWriteBlockRead(int handle, unsigned short I2C_Address, unsigned char CmdCode, unsigned char nWriteBytes, unsigned char *WriteData, unsigned char nReadBytes, unsigned char *ReadData, unsigned short Flags)
{
    adapter *a = find(handle);
    target *t = smbus(a, I2C_Address);
    if (t) {
        registers(t, CmdCode, nWriteBytes, WriteData, 1);
        registers(t, CmdCode, nReadBytes, ReadData, 0);
    }
    return done(a, t ? nReadBytes : error(a), "u2aSMBUS_BlockWriteBlockRead(%d, %u, %u, %u, %u, %u)", handle, I2C_Address, CmdCode, nWriteBytes, nReadBytes, Flags);
}

/* An output pin's level is its output state; an input reads high only when pulled up. */
static int level(adapter *a, int pin)
{
    int function = a->pin_function[pin];
    return function == PIN_OUTPUT ? a->pin_state[pin] : function == PIN_PULL_UP;
}

static const int pin_functions[13] = { 4, 4, 4, 4, 4, 4, 4, 4, 4, 4, 4, 4, 4 };
static const int pin_states[13] = { 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2 };

int u2aGPIO_WriteControl(int handle, int GPIO0, int GPIO1, int GPIO2, int GPIO3, int GPIO4, int GPIO5, int GPIO6,
    int GPIO7, int GPIO8, int GPIO9, int GPIO10, int GPIO11, int GPIO12)
{
    adapter *a = find(handle);
    int values[] = { GPIO0, GPIO1, GPIO2, GPIO3, GPIO4, GPIO5, GPIO6, GPIO7, GPIO8, GPIO9, GPIO10, GPIO11, GPIO12 };
    return done(a, keep(a, 13, values, pin_functions, a ? a->pin_function : NULL),
        "u2aGPIO_WriteControl(%d, %d, %d, %d, %d, %d, %d, %d, %d, %d, %d, %d, %d, %d)", handle, GPIO0, GPIO1, GPIO2,
        GPIO3, GPIO4, GPIO5, GPIO6, GPIO7, GPIO8, GPIO9, GPIO10, GPIO11, GPIO12);
}

int u2aGPIO_WriteState(int handle, int GPIO0, int GPIO1, int GPIO2, int GPIO3, int GPIO4, int GPIO5, int GPIO6,
    int GPIO7, int GPIO8, int GPIO9, int GPIO10, int GPIO11, int GPIO12)
{
    adapter *a = find(handle);
    int values[] = { GPIO0, GPIO1, GPIO2, GPIO3, GPIO4, GPIO5, GPIO6, GPIO7, GPIO8, GPIO9, GPIO10, GPIO11, GPIO12 };
    return done(a, keep(a, 13, values, pin_states, a ? a->pin_state : NULL),
        "u2aGPIO_WriteState(%d, %d, %d, %d, %d, %d, %d, %d, %d, %d, %d, %d, %d, %d)", handle, GPIO0, GPIO1, GPIO2,
        GPIO3, GPIO4, GPIO5, GPIO6, GPIO7, GPIO8, GPIO9, GPIO10, GPIO11, GPIO12);
}

int u2aGPIO_ReadState(int handle, unsigned char nBytes, unsigned char *Data)
{
    adapter *a = find(handle);
    int i, n = nBytes < 13 ? nBytes : 13;
    for (i = 0; a && i < n; i++)
        Data[i] = (unsigned char)level(a, i);
    return done(a, a ? n : ERR_HANDLE, "u2aGPIO_ReadState(%d, %u)", handle, nBytes);
}

int u2aGPIO_SetPort(int handle, unsigned char GPIO_Port, unsigned char function)
{
    adapter *a = find(handle);
    int value = function;
    return done(a, keep(a, 1, &value, pin_functions, a && GPIO_Port < 13 ? &a->pin_function[GPIO_Port] : NULL),
        "u2aGPIO_SetPort(%d, %u, %u)", handle, GPIO_Port, function);
}

int u2aGPIO_WritePort(int handle, unsigned char GPIO_Port, unsigned char state)
{
    adapter *a = find(handle);
    int value = state;
    return done(a, keep(a, 1, &value, pin_states, a && GPIO_Port < 13 ? &a->pin_state[GPIO_Port] : NULL),
        "u2aGPIO_WritePort(%d, %u, %u)", handle, GPIO_Port, state);
}

int u2aGPIO_ReadPort(int handle, unsigned char GPIO_Port)
{
    adapter *a = find(handle);
    return done(a, a && GPIO_Port < 13 ? level(a, GPIO_Port) : error(a), "u2aGPIO_ReadPort(%d, %u)", handle, GPIO_Port);
}

/* Drives the pin to polarity for duration, and leaves it at the other level. */
int u2aGPIO_WritePulse(int handle, unsigned char GPIO_Port, unsigned char polarity, unsigned short duration)
{
    adapter *a = find(handle);
    int ok = a && GPIO_Port < 13 && polarity <= 1;
    if (ok) {
        a->pin_function[GPIO_Port] = PIN_OUTPUT;
        a->pin_state[GPIO_Port] = !polarity;
    }
    return done(a, ok ? 0 : error(a), "u2aGPIO_WritePulse(%d, %u, %u, %u)", handle, GPIO_Port, polarity, duration);
}

int u2aSPI_Control(int handle, int ClockPhase, int ClockPolarity, int BitDirection, int CharacterLength,
    int LatchType, int LatchPolarity, unsigned char DividerHigh, unsigned char DividerLow)
{
    adapter *a = find(handle);
    int divider = DividerHigh * 256 + DividerLow;
    int values[] = { ClockPhase, ClockPolarity, BitDirection, CharacterLength, LatchType, LatchPolarity, divider };
    int choices[] = { 2, 2, 2, 2, 2, 2, 65536 };
    return done(a, keep(a, 7, values, choices, a && divider ? a->spi : NULL),
        "u2aSPI_Control(%d, %d, %d, %d, %d, %d, %d, %u, %u)", handle, ClockPhase, ClockPolarity, BitDirection,
        CharacterLength, LatchType, LatchPolarity, DividerHigh, DividerLow);
}

/* MOSI is wired to MISO: each byte comes back as sent, cut to 7 bits with a 7-bit character length. */
int u2aSPI_WriteAndRead(int handle, unsigned char nBytes, unsigned char *Data)
{
    adapter *a = find(handle);
    int i;
    for (i = 0; a && i < nBytes; i++)
        Data[i] &= a->spi[3] ? 0x7F : 0xFF;
    return done(a, a ? nBytes : ERR_HANDLE, "u2aSPI_WriteAndRead(%d, %u)", handle, nBytes);
}

int u2aUART_Control(int handle, int BaudRate, int Parity, int BitDirection, int CharacterLength, int StopBits)
{
    adapter *a = find(handle);
    int values[] = { BaudRate, Parity, BitDirection, CharacterLength, StopBits }, choices[] = { 5, 3, 2, 2, 2 };
    return done(a, keep(a, 5, values, choices, a ? a->uart : NULL), "u2aUART_Control(%d, %d, %d, %d, %d, %d)",
        handle, BaudRate, Parity, BitDirection, CharacterLength, StopBits);
}

/* TX is wired to RX: what is written waits in the receive buffer. */
int u2aUART_Write(int handle, unsigned char nBytes, unsigned char *Data)
{
    adapter *a = find(handle);
    int i, ok = a && a->uart_count + nBytes <= 256;
    for (i = 0; ok && i < nBytes; i++)
        a->uart_received[a->uart_count++] = Data[i] & (a->uart[3] ? 0x7F : 0xFF);
    return done(a, ok ? 0 : error(a), "u2aUART_Write(%d, %u)", handle, nBytes);
}

int u2aUART_Read(int handle, unsigned char nBytes, unsigned char *Data)
{
    adapter *a = find(handle);
    int n = a && a->uart_count < nBytes ? a->uart_count : nBytes;
    int ret = a == NULL ? ERR_HANDLE : a->uart_count == 0 ? ERR_NO_DATA : n;
    if (ret >= 0) {
        memcpy(Data, a->uart_received, n);
        a->uart_count -= n;
        memmove(a->uart_received, a->uart_received + n, a->uart_count);
    }
    return done(a, ret, "u2aUART_Read(%d, %u)", handle, nBytes);
}

int u2aDACs_Write(int handle, int WhichDAC, int OperatingMode, unsigned char Value)
{
    adapter *a = find(handle);
    int values[] = { OperatingMode, Value }, choices[] = { 2, 256 };
    return done(a, keep(a, 2, values, choices, a && WhichDAC >= 0 && WhichDAC < 2 ? a->dac[WhichDAC] : NULL),
        "u2aDACs_Write(%d, %d, %d, %u)", handle, WhichDAC, OperatingMode, Value);
}

int u2aADC_Control(int handle, int ADC0, int ADC1, int ADC2, int ADC3, int VREF)
{
    adapter *a = find(handle);
    int values[] = { ADC0, ADC1, ADC2, ADC3, VREF }, choices[] = { 2, 2, 2, 2, 4 };
    return done(a, keep(a, 5, values, choices, a ? a->adc : NULL), "u2aADC_Control(%d, %d, %d, %d, %d, %d)",
        handle, ADC0, ADC1, ADC2, ADC3, VREF);
}

/* DACs 0 and 1 (8 bits, 3.3 V full scale) drive inputs 0 and 1; inputs 2 and 3 are at 0 V. Each input
   gives volts / reference * 4095, at most 4095, as two bytes, low byte first. */
int u2aADC_ConvertAndRead(int handle, unsigned char nBytes, unsigned char *Data)
{
    static const long reference_tenths[] = { 15, 25, 33, 33 };
    adapter *a = find(handle);
    int i, n = nBytes < 8 ? nBytes : 8;
    for (i = 0; a && i < n; i++) {
        int input = i / 2, driven = input < 2 && a->adc[input] && a->dac[input][0] == 0;
        long count = driven ? a->dac[input][1] * 33L * 4095 / (255 * reference_tenths[a->adc[4]]) : 0;
        count = count > 4095 ? 4095 : count;
        Data[i] = (unsigned char)(i % 2 ? count >> 8 : count & 0xFF);
    }
    return done(a, a ? n : ERR_HANDLE, "u2aADC_ConvertAndRead(%d, %u)", handle, nBytes);
}

int u2aPWM_Control(int handle, int ModeControl, int WhichPWM, int InputDivider, unsigned short CompareRegister0,
    int OutputMode1, unsigned short CompareRegister1, int InputDividerEX)
{
    adapter *a = find(handle);
    int values[] = { ModeControl, InputDivider, CompareRegister0, OutputMode1, CompareRegister1, InputDividerEX };
    int choices[] = { 4, 4, 65536, 8, 65536, 8 };
    return done(a, keep(a, 6, values, choices, a && WhichPWM >= 0 && WhichPWM < 4 ? a->pwm[WhichPWM] : NULL),
        "u2aPWM_Control(%d, %d, %d, %d, %u, %d, %u, %d)", handle, ModeControl, WhichPWM, InputDivider,
        CompareRegister0, OutputMode1, CompareRegister1, InputDividerEX);
}

int u2aPower_WriteControl(int handle, int Power_3V3, int Power_5V0)
{
    adapter *a = find(handle);
    int values[] = { Power_3V3, Power_5V0 }, choices[] = { 2, 2 };
    return done(a, keep(a, 2, values, choices, a ? a->power : NULL), "u2aPower_WriteControl(%d, %d, %d)",
        handle, Power_3V3, Power_5V0);
}

int u2aPower_ReadStatus(int handle)
{
    adapter *a = find(handle);
    return done(a, a ? a->power[0] | a->power[1] << 1 : ERR_HANDLE, "u2aPower_ReadStatus(%d)", handle);
}

int u2aLED_WriteControl(int handle, int LED)
{
    adapter *a = find(handle);
    int on = a && LED == 2 ? !a->led : LED, choices[] = { 2 };
    return done(a, keep(a, 1, &on, choices, a ? &a->led : NULL), "u2aLED_WriteControl(%d, %d)", handle, LED);
}

int u2aClock_Control(int handle, int ClockDivider1, int ClockDivider2)
{
    adapter *a = find(handle);
    int values[] = { ClockDivider1, ClockDivider2 }, choices[] = { 4, 4 };
    return done(a, keep(a, 2, values, choices, a ? a->clock : NULL), "u2aClock_Control(%d, %d, %d)",
        handle, ClockDivider1, ClockDivider2);
}

/* The adapter answers a command with the command's own payload: it is kept as the response. */
static int keep_response(adapter *a, unsigned char command, const unsigned char *Data, int nBytes)
{
    if (a == NULL)
        return ERR_HANDLE;
    memcpy(a->responses[command], Data, nBytes);
    a->response_length[command] = nBytes + 1;
    return 0;
}

int u2aSendCommand(int handle, unsigned char command, unsigned char *Data, unsigned char nBytes)
{
    adapter *a = find(handle);
    return done(a, keep_response(a, command, Data, nBytes), "u2aSendCommand(%d, %u, %u)", handle, command, nBytes);
}

/* Data[0] is the command code and the rest its payload. */
static int send_raw(const char *call, int handle, unsigned char *Data, unsigned char nBytes)
{
    adapter *a = find(handle);
    int ret = nBytes ? keep_response(a, Data[0], Data + 1, nBytes - 1) : error(a);
    return done(a, ret, "%s(%d, %u)", call, handle, nBytes);
}

int u2aSendRawData(int handle, unsigned char *Data, unsigned char nBytes)
{
    return send_raw("u2aSendRawData", handle, Data, nBytes);
}

int u2aSendRawDataBuf(int handle, unsigned char *Data, unsigned char nBytes)
{
    return send_raw("u2aSendRawDataBuf", handle, Data, nBytes);
}

int u2aGetCommandResponse(int handle, unsigned char command, unsigned char *Data, unsigned char nBytes)
{
    adapter *a = find(handle);
    int kept = a ? a->response_length[command] - 1 : 0, n = kept < nBytes ? kept : nBytes;
    if (n > 0)
        memcpy(Data, a->responses[command], n);
    return done(a, a == NULL ? ERR_HANDLE : kept < 0 ? ERR_NO_DATA : n, "u2aGetCommandResponse(%d, %u, %u)",
        handle, command, nBytes);
}

/* Moves n bytes between data and the MSP430 memory from address on; nothing may pass 0xFFFF. */
static int msp430(adapter *a, long address, long n, unsigned char *data, int write)
{
    if (a == NULL || address + n > 65536)
        return error(a);
    memcpy(write ? a->msp430 + address : data, write ? data : a->msp430 + address, n);
    return 0;
}

int u2aMSP430_ByteWrite(int handle, unsigned short Address, unsigned char Value)
{
    adapter *a = find(handle);
    return done(a, msp430(a, Address, 1, &Value, 1), "u2aMSP430_ByteWrite(%d, %u, %u)", handle, Address, Value);
}

int u2aMSP430_ByteRead(int handle, unsigned short Address)
{
    adapter *a = find(handle);
    unsigned char value;
    int ret = msp430(a, Address, 1, &value, 0);
    return done(a, ret ? ret : value, "u2aMSP430_ByteRead(%d, %u)", handle, Address);
}

int u2aMSP430_WordWrite(int handle, unsigned short Address, unsigned short Value)
{
    adapter *a = find(handle);
    unsigned char word[2] = { Value & 0xFF, Value >> 8 };
    return done(a, msp430(a, Address, 2, word, 1), "u2aMSP430_WordWrite(%d, %u, %u)", handle, Address, Value);
}

int u2aMSP430_WordRead(int handle, unsigned short Address)
{
    adapter *a = find(handle);
    unsigned char word[2];
    int ret = msp430(a, Address, 2, word, 0);
    return done(a, ret ? ret : word[0] | word[1] << 8, "u2aMSP430_WordRead(%d, %u)", handle, Address);
}

int u2aMSP430_MemoryWrite(int handle, unsigned short Address, unsigned short nBytes, unsigned char *Data)
{
    adapter *a = find(handle);
    return done(a, msp430(a, Address, nBytes, Data, 1), "u2aMSP430_MemoryWrite(%d, %u, %u)", handle, Address, nBytes);
}

int u2aMSP430_MemoryRead(int handle, unsigned short Address, unsigned short nBytes, unsigned char *Data)
{
    adapter *a = find(handle);
    int ret = msp430(a, Address, nBytes, Data, 0);
    return done(a, ret ? ret : nBytes, "u2aMSP430_MemoryRead(%d, %u, %u)", handle, Address, nBytes);
}

int u2aFirmwareVersion_Read(int handle, char *szVersion, int bufsize)
{
    adapter *a = find(handle);
    if (a && bufsize >= 1)
        snprintf(szVersion, (size_t)bufsize, "%s", VERSION);
    return done(a, a && bufsize >= 1 ? (int)strlen(szVersion) : error(a), "u2aFirmwareVersion_Read(%d, %d)",
        handle, bufsize);
}

int u2aOneWire_SetMode(int handle, unsigned short nMode)
{
    adapter *a = find(handle);
    if (a)
        a->onewire_mode = nMode;
    return done(a, a ? 0 : ERR_HANDLE, "u2aOneWire_SetMode(%d, %u)", handle, nMode);
}

int u2aOneWire_PulseSetup(int handle, unsigned short timeSetup, unsigned short timeLow, unsigned short timeHigh,
    unsigned short timeStore, int flags)
{
    adapter *a = find(handle);
    int values[] = { timeSetup, timeLow, timeHigh, timeStore, flags };
    if (a)
        memcpy(a->onewire_timing, values, sizeof values);
    return done(a, a ? 0 : ERR_HANDLE, "u2aOneWire_PulseSetup(%d, %u, %u, %u, %u, %d)", handle, timeSetup, timeLow,
        timeHigh, timeStore, flags);
}

int u2aOneWire_PulseWriteEx(int handle, unsigned char address, unsigned short pulses)
{
    adapter *a = find(handle);
    if (a)
        a->onewire_pulses[address] += pulses;
    return done(a, a ? 0 : ERR_HANDLE, "u2aOneWire_PulseWriteEx(%d, %u, %u)", handle, address, pulses);
}

int u2aOneWire_PulseWrite(int handle, unsigned char address, unsigned char pulses)
{
    adapter *a = find(handle);
    if (a)
        a->onewire_pulses[address] += pulses;
    return done(a, a ? 0 : ERR_HANDLE, "u2aOneWire_PulseWrite(%d, %u, %u)", handle, address, pulses);
}

int u2aOneWire_SetOutput(int handle, unsigned char state)
{
    adapter *a = find(handle);
    if (a)
        a->onewire_output = state;
    return done(a, a ? 0 : ERR_HANDLE, "u2aOneWire_SetOutput(%d, %u)", handle, state);
}

int u2aEasyScale_Control(int handle, unsigned short UpperThreshold, unsigned short LowerThreshold)
{
    adapter *a = find(handle);
    int values[] = { UpperThreshold, LowerThreshold }, choices[] = { 65536, 65536 };
    return done(a, keep(a, 2, values, choices, a ? a->easyscale : NULL), "u2aEasyScale_Control(%d, %u, %u)",
        handle, UpperThreshold, LowerThreshold);
}

/* The line is looped back: the data bytes sent are kept for the next read. */
int u2aEasyScale_Write(int handle, unsigned char *DataBytes, unsigned short nBytes, unsigned char *DataBits,
    unsigned short nBits, unsigned short WriteSpeed, unsigned short WriteACK)
{
    adapter *a = find(handle);
    (void)DataBits;
    if (a) {
        memcpy(a->easyscale_written, DataBytes, nBytes);
        a->easyscale_length = nBytes + 1;
    }
    return done(a, a ? 0 : ERR_HANDLE, "u2aEasyScale_Write(%d, %u, %u, %u, %u)", handle, nBytes, nBits, WriteSpeed,
        WriteACK);
}

int u2aEasyScale_Read(int handle, unsigned short ReadSpeed, unsigned short nBytes, unsigned short nBits,
    unsigned char *DataBuffer)
{
    adapter *a = find(handle);
    int kept = a ? a->easyscale_length - 1 : 0, n = kept < nBytes ? kept : nBytes;
    if (n > 0)
        memcpy(DataBuffer, a->easyscale_written, n);
    return done(a, a == NULL ? ERR_HANDLE : kept < 0 ? ERR_NO_DATA : n, "u2aEasyScale_Read(%d, %u, %u, %u)",
        handle, ReadSpeed, nBytes, nBits);
}

/* On the looped line readData gets writeData's (nBits + 7) / 8 bytes back. */
static int loop_back(adapter *a, unsigned short nBits, const unsigned char *writeData, unsigned char *readData)
{
    int n = (nBits + 7) / 8;
    if (a == NULL)
        return ERR_HANDLE;
    memcpy(readData, writeData, n);
    return n;
}

int u2aEasyScale_WriteAndRead(int handle, unsigned short nBits, unsigned char *writeData, unsigned char *readData,
    unsigned short writeSpeed, unsigned short writeACK)
{
    adapter *a = find(handle);
    return done(a, loop_back(a, nBits, writeData, readData), "u2aEasyScale_WriteAndRead(%d, %u, %u, %u)", handle,
        nBits, writeSpeed, writeACK);
}

int u2aDisplayScale_Setup(int handle, unsigned short options, unsigned short speed)
{
    adapter *a = find(handle);
    int values[] = { options, speed }, choices[] = { 65536, 65536 };
    return done(a, keep(a, 2, values, choices, a ? a->displayscale : NULL), "u2aDisplayScale_Setup(%d, %u, %u)",
        handle, options, speed);
}

int u2aDisplayScale_WriteReg(int handle, unsigned char address, unsigned char data)
{
    adapter *a = find(handle);
    if (a)
        a->displayscale_registers[address] = data;
    return done(a, a ? 0 : ERR_HANDLE, "u2aDisplayScale_WriteReg(%d, %u, %u)", handle, address, data);
}

int u2aDisplayScale_ReadReg(int handle, unsigned char address)
{
    adapter *a = find(handle);
    return done(a, a ? a->displayscale_registers[address] : ERR_HANDLE, "u2aDisplayScale_ReadReg(%d, %u)", handle,
        address);
}

int u2aDisplayScale_WriteAndRead(int handle, unsigned short nBits, unsigned char *writeData, unsigned char *readData)
{
    adapter *a = find(handle);
    return done(a, loop_back(a, nBits, writeData, readData), "u2aDisplayScale_WriteAndRead(%d, %u)", handle, nBits);
}

/* Writes value to the test register at address and returns what reads back from it. */
int u2aPegasus_Test(int handle, unsigned char address, unsigned char value)
{
    adapter *a = find(handle);
    if (a)
        a->pegasus_registers[address] = value;
    return done(a, a ? a->pegasus_registers[address] : ERR_HANDLE, "u2aPegasus_Test(%d, %u, %u)", handle, address,
        value);
}
