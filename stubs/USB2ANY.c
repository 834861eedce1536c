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

#define MAX_ADAPTERS 16
#define FIRST_HANDLE 100

typedef struct {
    char serial[40];
    int open;
    int status;
} adapter;

static adapter adapters[MAX_ADAPTERS];
static int adapter_count = -1;
static int receive_timeout, splash_suppressed, logging;
static int detect_enabled, detect_msgno;
static unsigned int detect_hwnd;

static void bench(void)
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
    bench();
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

int u2aFindControllers(void)
{
    bench();
    return done(NULL, adapter_count, "u2aFindControllers()");
}

int u2aIsUSB2ANYConnected(void)
{
    bench();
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
    bench();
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
