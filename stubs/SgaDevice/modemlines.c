/* Stand-in for the modem lines (DTR, RTS, CTS, DSR, CD) of a serial port on a pseudo terminal,
 * which has none: Mono's SerialPort sets DTR and RTS when it opens a port and fails on the pty's
 * ENOTTY. Preloaded (LD_PRELOAD) into mono, this answers the TIOCM* requests a pty refuses and
 * passes every other ioctl on.
 *   gcc -shared -fPIC -o libsgamodemlines.so stubs/SgaDevice/modemlines.c -ldl */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

static int lines = TIOCM_DTR | TIOCM_RTS | TIOCM_CTS | TIOCM_DSR | TIOCM_CD;

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, void *);
    va_list args;
    va_start(args, request);
    int *arg = va_arg(args, int *);
    va_end(args);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, void *))dlsym(RTLD_NEXT, "ioctl");
    int result = real_ioctl(fd, request, arg);
    if (result == -1 && errno == ENOTTY)
    {
        switch (request)
        {
        case TIOCMGET: *arg = lines; return 0;
        case TIOCMSET: lines = *arg; return 0;
        case TIOCMBIS: lines |= *arg; return 0;
        case TIOCMBIC: lines &= ~*arg; return 0;
        }
    }
    return result;
}
