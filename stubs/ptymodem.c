/*
 * Stand-in for the modem lines of a real serial port, loaded with LD_PRELOAD=ptymodem.so.
 *
 * Mono's SerialPort reads and sets the modem lines (DTR, RTS, CTS, DSR, CD) with the ioctls
 * TIOCMGET/TIOCMSET/TIOCMBIS/TIOCMBIC, which fail with ENOTTY on a pseudo-terminal, so it
 * refuses to open one. This library lets those calls succeed: setting does nothing and
 * reading reports CTS, DSR and CD as up. Every other ioctl goes to the C library.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdarg.h>
#include <sys/ioctl.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real)(int, unsigned long, void *);
    va_list ap;
    va_start(ap, request);
    void *arg = va_arg(ap, void *);
    va_end(ap);
    if (!real) real = (int (*)(int, unsigned long, void *))dlsym(RTLD_NEXT, "ioctl");
    int r = real(fd, request, arg);
    if (r < 0 && (request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC)) {
        if (request == TIOCMGET) *(int *)arg = TIOCM_CTS | TIOCM_DSR | TIOCM_CD;
        r = 0;
    }
    return r;
}
