/*
 * Stand-in for the Windows DLLs that the parts call through P/Invoke (kernel32, user32, advapi32,
 * iphlpapi), for Mono on Linux. Each part's .config maps those DLL names to libAlbenoWin32.so with
 * <dllmap>. Serial calls work on the tty that the port name opens (a socat pty link named COMn);
 * calls given an OVERLAPPED complete at once and return TRUE with the count, as Windows does for
 * an operation that finished immediately. Window calls have no effect, service control answers as
 * for a service that is not installed, and ExitWindowsEx refuses.
 * Failures set errno to the Win32 error code, which Mono hands on as Marshal.GetLastWin32Error.
 */
#include <errno.h>
#include <fcntl.h>
#include <ifaddrs.h>
#include <arpa/inet.h>
#include <net/if.h>
#include <net/if_arp.h>
#include <netpacket/packet.h>
#include <poll.h>
#include <pthread.h>
#include <stdint.h>
#include <string.h>
#include <termios.h>
#include <time.h>
#include <unistd.h>
#include <sys/ioctl.h>

typedef int BOOL;
typedef uint32_t DWORD;

#define MAXDWORD 0xFFFFFFFFu
#define INVALID_HANDLE_VALUE ((intptr_t)-1)
#define ERROR_FILE_NOT_FOUND 2
#define ERROR_ACCESS_DENIED 5
#define ERROR_INVALID_HANDLE 6
#define ERROR_GEN_FAILURE 31
#define ERROR_INVALID_PARAMETER 87
#define ERROR_BUFFER_OVERFLOW 111
#define ERROR_NO_DATA 232
#define ERROR_OPERATION_ABORTED 995
#define ERROR_SERVICE_DOES_NOT_EXIST 1060
#define ERROR_WRITE_FAULT 29
#define EV_RXCHAR 0x0001u
#define SLICE_MS 100

typedef struct { DWORD ReadIntervalTimeout, ReadTotalTimeoutMultiplier, ReadTotalTimeoutConstant,
                 WriteTotalTimeoutMultiplier, WriteTotalTimeoutConstant; } COMMTIMEOUTS;

typedef struct { DWORD DCBlength, BaudRate, fBitFields; uint16_t wReserved, XonLim, XoffLim;
                 uint8_t ByteSize, Parity, StopBits; char XonChar, XoffChar, ErrorChar, EofChar, EvtChar;
                 uint16_t wReserved1; } DCB;

typedef struct { uintptr_t Internal, InternalHigh; DWORD Offset, OffsetHigh; void *hEvent; } OVERLAPPED;

/* Per open port: the timeouts SetCommTimeouts gave and the mask SetCommMask gave. */
#define MAX_PORTS 1024
static struct { COMMTIMEOUTS timeouts; DWORD mask; } ports[MAX_PORTS];

static BOOL fail(int code) { errno = code; return 0; }

static int64_t now_ms(void)
{
    struct timespec ts;
    clock_gettime(CLOCK_MONOTONIC, &ts);
    return (int64_t)ts.tv_sec * 1000 + ts.tv_nsec / 1000000;
}

/* Waits up to ms (-1: no limit) for the port to be readable or writable, in slices so that a
 * handle closed by another thread ends the wait. 1: ready, 0: timed out, -1: handle gone. A pty
 * whose other end has closed is a silent line, not an error. */
static int wait_port(int fd, short events, int64_t ms)
{
    int64_t end = ms < 0 ? -1 : now_ms() + ms;
    for (;;) {
        int64_t left = end < 0 ? SLICE_MS : end - now_ms();
        if (left < 0) left = 0;
        struct pollfd p = { fd, events, 0 };
        int r = poll(&p, 1, left > SLICE_MS ? SLICE_MS : (int)left);
        if (r < 0 && errno != EINTR) return -1;
        if (r > 0 && (p.revents & POLLNVAL)) return -1;
        if (r > 0 && (p.revents & POLLHUP)) usleep(SLICE_MS * 1000);
        else if (r > 0 && (p.revents & events)) return 1;
        if (end >= 0 && now_ms() >= end) return 0;
    }
}

static void complete(OVERLAPPED *ov, DWORD count)
{
    if (ov) { ov->Internal = 0; ov->InternalHigh = count; }
}

/* ---- kernel32 ---- */

intptr_t CreateFile(const char *name, DWORD access, DWORD share, void *security, DWORD disposition,
                    DWORD flags, void *template_file)
{
    if (strncmp(name, "\\\\.\\", 4) == 0) name += 4;
    int fd = open(name, O_RDWR | O_NOCTTY | O_NONBLOCK);
    if (fd < 0) { errno = errno == EACCES ? ERROR_ACCESS_DENIED : ERROR_FILE_NOT_FOUND; return INVALID_HANDLE_VALUE; }
    if (fd < MAX_PORTS) memset(&ports[fd], 0, sizeof ports[fd]);
    return fd;
}

BOOL CloseHandle(intptr_t h)
{
    return close((int)h) == 0 ? 1 : fail(ERROR_INVALID_HANDLE);
}

BOOL CancelIo(intptr_t h) { return 1; }

intptr_t GetCurrentProcess(void) { return -1; }

BOOL SetupComm(intptr_t h, DWORD in_queue, DWORD out_queue) { return 1; }

static const struct { DWORD rate; speed_t speed; } speeds[] = {
    {110, B110}, {300, B300}, {600, B600}, {1200, B1200}, {2400, B2400}, {4800, B4800},
    {9600, B9600}, {19200, B19200}, {38400, B38400}, {57600, B57600}, {115200, B115200}, {230400, B230400}};

BOOL GetCommState(intptr_t h, DCB *dcb)
{
    struct termios t;
    if (tcgetattr((int)h, &t) != 0) return fail(ERROR_INVALID_HANDLE);
    DWORD length = dcb->DCBlength;
    memset(dcb, 0, sizeof *dcb);
    dcb->DCBlength = length;
    speed_t speed = cfgetospeed(&t);
    for (unsigned i = 0; i < sizeof speeds / sizeof speeds[0]; i++)
        if (speeds[i].speed == speed) dcb->BaudRate = speeds[i].rate;
    int size = t.c_cflag & CSIZE;
    dcb->ByteSize = size == CS5 ? 5 : size == CS6 ? 6 : size == CS7 ? 7 : 8;
    dcb->Parity = !(t.c_cflag & PARENB) ? 0 : (t.c_cflag & PARODD) ? 1 : 2;
    dcb->StopBits = (t.c_cflag & CSTOPB) ? 2 : 0;
    /* fBinary, fParity, fOutxCtsFlow, fDtrControl = enable, fOutX, fInX, fRtsControl = enable */
    dcb->fBitFields = 1 | ((t.c_iflag & INPCK) ? 2 : 0) | ((t.c_cflag & CRTSCTS) ? 4 : 0) | 0x10
                    | ((t.c_iflag & IXON) ? 0x100 : 0) | ((t.c_iflag & IXOFF) ? 0x200 : 0) | 0x1000;
    dcb->XonChar = t.c_cc[VSTART];
    dcb->XoffChar = t.c_cc[VSTOP];
    return 1;
}

BOOL SetCommState(intptr_t h, DCB *dcb)
{
    struct termios t;
    if (tcgetattr((int)h, &t) != 0) return fail(ERROR_INVALID_HANDLE);
    cfmakeraw(&t);
    t.c_cflag |= CLOCAL | CREAD;
    t.c_cflag &= ~(CSIZE | PARENB | PARODD | CSTOPB | CRTSCTS);
    t.c_cflag |= dcb->ByteSize == 5 ? CS5 : dcb->ByteSize == 6 ? CS6 : dcb->ByteSize == 7 ? CS7 : CS8;
    if (dcb->Parity == 1) t.c_cflag |= PARENB | PARODD;
    if (dcb->Parity == 2) t.c_cflag |= PARENB;
    if (dcb->StopBits != 0) t.c_cflag |= CSTOPB;
    if (dcb->fBitFields & 4) t.c_cflag |= CRTSCTS;
    if (dcb->fBitFields & 0x100) t.c_iflag |= IXON;
    if (dcb->fBitFields & 0x200) t.c_iflag |= IXOFF;
    t.c_cc[VMIN] = 0;
    t.c_cc[VTIME] = 0;
    for (unsigned i = 0; i < sizeof speeds / sizeof speeds[0]; i++)
        if (speeds[i].rate == dcb->BaudRate) { cfsetispeed(&t, speeds[i].speed); cfsetospeed(&t, speeds[i].speed); }
    return tcsetattr((int)h, TCSANOW, &t) == 0 ? 1 : fail(ERROR_INVALID_PARAMETER);
}

BOOL SetCommTimeouts(intptr_t h, COMMTIMEOUTS *timeouts)
{
    if (h < 0 || h >= MAX_PORTS) return fail(ERROR_INVALID_HANDLE);
    ports[h].timeouts = *timeouts;
    return 1;
}

BOOL SetCommMask(intptr_t h, DWORD mask)
{
    if (h < 0 || h >= MAX_PORTS) return fail(ERROR_INVALID_HANDLE);
    ports[h].mask = mask;
    return 1;
}

BOOL PurgeComm(intptr_t h, DWORD flags)
{
    if (flags & (2 | 8)) tcflush((int)h, TCIFLUSH);  /* PURGE_RXABORT, PURGE_RXCLEAR */
    if (flags & (1 | 4)) tcflush((int)h, TCOFLUSH);  /* PURGE_TXABORT, PURGE_TXCLEAR */
    return 1;
}

/* Reads with the Windows COMMTIMEOUTS rules: a total limit of multiplier * n + constant (none when
 * both are 0), an interval limit between bytes (none when 0), and an interval of MAXDWORD meaning
 * "return what is there", waiting up to the constant for the first byte when one is set. */
BOOL ReadFile(intptr_t h, uint8_t *buffer, DWORD n, DWORD *read_count, OVERLAPPED *ov)
{
    int fd = (int)h;
    COMMTIMEOUTS t = {0};
    if (fd >= 0 && fd < MAX_PORTS) t = ports[fd].timeouts;
    int any = t.ReadIntervalTimeout == MAXDWORD;
    int64_t total = (t.ReadTotalTimeoutMultiplier == 0 && t.ReadTotalTimeoutConstant == 0) ? (any ? 0 : -1)
                  : any ? t.ReadTotalTimeoutConstant
                  : (int64_t)t.ReadTotalTimeoutMultiplier * n + t.ReadTotalTimeoutConstant;
    int64_t end = total < 0 ? -1 : now_ms() + total;
    DWORD got = 0;
    *read_count = 0;
    while (got < n) {
        int64_t wait = end < 0 ? -1 : end - now_ms();
        if (wait < 0 && end >= 0) wait = 0;
        if (got > 0 && !any && t.ReadIntervalTimeout != 0 && (wait < 0 || wait > t.ReadIntervalTimeout))
            wait = t.ReadIntervalTimeout;
        int r = wait_port(fd, POLLIN, got > 0 && any ? 0 : wait);
        if (r < 0) { *read_count = got; return fail(got ? ERROR_OPERATION_ABORTED : ERROR_INVALID_HANDLE); }
        if (r == 0) break;
        ssize_t k = read(fd, buffer + got, n - got);
        if (k < 0 && errno != EAGAIN && errno != EINTR && errno != EIO) { *read_count = got; return fail(ERROR_GEN_FAILURE); }
        if (k > 0) got += (DWORD)k;
    }
    *read_count = got;
    complete(ov, got);
    return 1;
}

BOOL WriteFile(intptr_t h, const uint8_t *buffer, DWORD n, DWORD *written, OVERLAPPED *ov)
{
    int fd = (int)h;
    COMMTIMEOUTS t = {0};
    if (fd >= 0 && fd < MAX_PORTS) t = ports[fd].timeouts;
    int64_t total = (t.WriteTotalTimeoutMultiplier == 0 && t.WriteTotalTimeoutConstant == 0) ? -1
                  : (int64_t)t.WriteTotalTimeoutMultiplier * n + t.WriteTotalTimeoutConstant;
    int64_t end = total < 0 ? -1 : now_ms() + total;
    DWORD put = 0;
    *written = 0;
    while (put < n) {
        int64_t wait = end < 0 ? -1 : end - now_ms();
        int r = wait_port(fd, POLLOUT, end >= 0 && wait < 0 ? 0 : wait);
        if (r < 0) return fail(ERROR_INVALID_HANDLE);
        if (r == 0) break;
        ssize_t k = write(fd, buffer + put, n - put);
        if (k < 0 && errno != EAGAIN && errno != EINTR) { *written = put; return fail(ERROR_WRITE_FAULT); }
        if (k > 0) put += (DWORD)k;
    }
    *written = put;
    complete(ov, put);
    return 1;
}

/* Waits until bytes are there and reports EV_RXCHAR, the one event that the mask can ask for here. */
BOOL WaitCommEvent(intptr_t h, DWORD *event_mask, OVERLAPPED *ov)
{
    if (h < 0 || h >= MAX_PORTS) return fail(ERROR_INVALID_HANDLE);
    if (!(ports[h].mask & EV_RXCHAR)) return fail(ERROR_INVALID_PARAMETER);
    if (wait_port((int)h, POLLIN, -1) < 0) return fail(ERROR_OPERATION_ABORTED);
    *event_mask = EV_RXCHAR;
    complete(ov, 0);
    return 1;
}

BOOL GetOverlappedResult(intptr_t h, OVERLAPPED *ov, DWORD *transferred, BOOL wait)
{
    *transferred = (DWORD)ov->InternalHigh;
    return ov->Internal == 0 ? 1 : fail((int)ov->Internal);
}

/* ---- user32: window calls remember the value set for a window and index, and touch nothing ---- */

static struct { intptr_t hwnd; int index; int value; } window_longs[256];
static pthread_mutex_t window_lock = PTHREAD_MUTEX_INITIALIZER;

static int window_long(intptr_t hwnd, int index, int set, int value)
{
    int old = 0, slot = -1;
    pthread_mutex_lock(&window_lock);
    for (int i = 0; i < 256 && slot < 0; i++)
        if (window_longs[i].hwnd == hwnd && window_longs[i].index == index) slot = i;
    if (slot >= 0) old = window_longs[slot].value;
    if (set && slot < 0)
        for (int i = 0; i < 256 && slot < 0; i++)
            if (window_longs[i].hwnd == 0) slot = i;
    if (set && slot >= 0) { window_longs[slot].hwnd = hwnd; window_longs[slot].index = index; window_longs[slot].value = value; }
    pthread_mutex_unlock(&window_lock);
    errno = 0;
    return old;
}

int GetWindowLong(intptr_t hwnd, int index) { return window_long(hwnd, index, 0, 0); }

int SetWindowLong(intptr_t hwnd, int index, int value) { return window_long(hwnd, index, 1, value); }

/* The previous parent of a top-level window is the desktop; 1 stands for it here. */
intptr_t SetParent(intptr_t child, intptr_t parent) { return 1; }

BOOL ExitWindowsEx(int flags, int reason) { return fail(ERROR_ACCESS_DENIED); }

/* SCO.Taskbar looks for the desktop's task bar: this desktop has none, so FindWindow finds no window. */
intptr_t FindWindow(const char *class_name, const char *window_name) { return 0; }

BOOL ShowWindow(intptr_t hwnd, int command) { return 0; }

/* ---- advapi32 ---- */

intptr_t OpenSCManager(const char *machine, const char *database, DWORD access) { return 1; }

intptr_t OpenService(intptr_t manager, const char *name, DWORD access)
{
    errno = ERROR_SERVICE_DOES_NOT_EXIST;
    return 0;
}

BOOL ChangeServiceConfig(intptr_t service, DWORD type, DWORD start, DWORD error_control, const char *path,
                         const char *group, const char *tag, const char *dependencies, const char *start_name,
                         const char *password, const char *display_name)
{
    return fail(ERROR_INVALID_HANDLE);
}

BOOL CloseServiceHandle(intptr_t handle) { return handle != 0 ? 1 : fail(ERROR_INVALID_HANDLE); }

BOOL OpenProcessToken(intptr_t process, int access, intptr_t *token) { *token = 1; errno = 0; return 1; }

BOOL LookupPrivilegeValue(const char *host, const char *name, int64_t *luid) { *luid = 19; errno = 0; return 1; }

BOOL AdjustTokenPrivileges(intptr_t token, BOOL disable_all, void *state, int length, void *previous, void *returned)
{
    errno = 0;
    return 1;
}

/* ---- iphlpapi: this machine's adapters in the IP_ADAPTER_INFO layout that the callers marshal ---- */

typedef struct IP_ADDR_STRING { struct IP_ADDR_STRING *Next; char IpAddress[16]; char IpMask[16]; int Context; } IP_ADDR_STRING;

typedef struct IP_ADAPTER_INFO {
    struct IP_ADAPTER_INFO *Next;
    int ComboIndex;
    char AdapterName[260];
    char AdapterDescription[132];
    unsigned AddressLength;
    uint8_t Address[8];
    int Index;
    unsigned Type;
    unsigned DhcpEnabled;
    IP_ADDR_STRING *CurrentIpAddress;
    IP_ADDR_STRING IpAddressList, GatewayList, DhcpServer;
    BOOL HaveWins;
    IP_ADDR_STRING PrimaryWinsServer, SecondaryWinsServer;
    int LeaseObtained, LeaseExpires;
} IP_ADAPTER_INFO;

int GetAdaptersInfo(IP_ADAPTER_INFO *info, int64_t *length)
{
    if (!length) return ERROR_INVALID_PARAMETER;
    struct ifaddrs *list, *a, *b;
    if (getifaddrs(&list) != 0) return ERROR_NO_DATA;
    int count = 0;
    for (a = list; a; a = a->ifa_next)
        if (a->ifa_addr && a->ifa_addr->sa_family == AF_PACKET) count++;
    int64_t need = (int64_t)count * sizeof(IP_ADAPTER_INFO);
    if (count == 0 || !info || *length < need) {
        freeifaddrs(list);
        if (count == 0) return ERROR_NO_DATA;
        *length = need;
        return ERROR_BUFFER_OVERFLOW;
    }
    memset(info, 0, need);
    int i = 0;
    for (a = list; a; a = a->ifa_next) {
        if (!a->ifa_addr || a->ifa_addr->sa_family != AF_PACKET) continue;
        struct sockaddr_ll *ll = (struct sockaddr_ll *)a->ifa_addr;
        IP_ADAPTER_INFO *e = &info[i];
        e->Next = ++i < count ? &info[i] : NULL;
        e->Index = e->ComboIndex = (int)if_nametoindex(a->ifa_name);
        strncpy(e->AdapterName, a->ifa_name, sizeof e->AdapterName - 1);
        strncpy(e->AdapterDescription, a->ifa_name, sizeof e->AdapterDescription - 1);
        e->AddressLength = ll->sll_halen > 8 ? 8 : ll->sll_halen;
        memcpy(e->Address, ll->sll_addr, e->AddressLength);
        e->Type = ll->sll_hatype == ARPHRD_ETHER ? 6 : ll->sll_hatype == ARPHRD_LOOPBACK ? 24 : 1;
        strcpy(e->IpAddressList.IpAddress, "0.0.0.0");
        strcpy(e->IpAddressList.IpMask, "0.0.0.0");
        for (b = list; b; b = b->ifa_next)
            if (b->ifa_addr && b->ifa_addr->sa_family == AF_INET && strcmp(a->ifa_name, b->ifa_name) == 0) {
                inet_ntop(AF_INET, &((struct sockaddr_in *)b->ifa_addr)->sin_addr, e->IpAddressList.IpAddress, 16);
                if (b->ifa_netmask)
                    inet_ntop(AF_INET, &((struct sockaddr_in *)b->ifa_netmask)->sin_addr, e->IpAddressList.IpMask, 16);
                break;
            }
    }
    freeifaddrs(list);
    return 0;
}
