/* Stand-in, not part of the product: makes a socat pty usable as a serial port under Mono.
 * Mono 6.8's SerialPort.Open sets DTR and RTS through ioctl(TIOCMGET/TIOCMSET); a Linux pty has no
 * modem lines and (kernel 5.13 and later) answers ENOTTY, so Open fails with "Inappropriate ioctl
 * for device". Preloaded into mono (LD_PRELOAD), this answers those requests on a pty as a port with
 * all lines low; every other ioctl goes to libc unchanged.
 * Build: gcc -shared -fPIC -o libptyioctl.so ptyioctl.c -ldl */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real)(int, unsigned long, ...);
    va_list ap;
    va_start(ap, request);
    void *arg = va_arg(ap, void *);
    va_end(ap);
    if (!real)
        real = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    int result = real(fd, request, arg);
    if (result == -1 && errno == ENOTTY &&
        (request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC))
    {
        if (request == TIOCMGET)
            *(int *)arg = 0;
        return 0;
    }
    return result;
}
