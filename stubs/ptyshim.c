/*
 * Radio cable stand-in, part 2 of 2 (part 1 is cable.sh): an LD_PRELOAD shim.
 * The cable is a socat pty pair. Mono's SerialPort.Open sets DTR/RTS with ioctl
 * TIOCMGET/TIOCMSET, which a pty refuses with ENOTTY; this answers those two
 * from a stored value when the real call fails so, and passes all else on.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

static int modem_lines;

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list ap;
    void *arg;
    int ret;

    va_start(ap, request);
    arg = va_arg(ap, void *);
    va_end(ap);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    ret = real_ioctl(fd, request, arg);
    if (ret == -1 && errno == ENOTTY && (request == TIOCMGET || request == TIOCMSET)) {
        if (request == TIOCMGET)
            *(int *)arg = modem_lines;
        else
            modem_lines = *(int *)arg;
        return 0;
    }
    return ret;
}
