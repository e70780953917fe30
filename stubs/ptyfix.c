/*
 * ptyfix: an LD_PRELOAD shim for running SerialPortControl under Debian's Mono 6.8
 * on a pseudo-terminal (the rangefinder's stand-in, or a test's own line).
 * Mono's SerialPort.Open reads and sets the modem lines with TIOCMGET/TIOCMSET;
 * a pseudo-terminal has no modem lines and answers ENOTTY, so Open throws
 * "Inappropriate ioctl for device". Only those two calls, and only when they fail
 * that way, are made to succeed: no modem signals, TIOCMGET reports 0.
 * Build: gcc -shared -fPIC -o stubs/ptyfix.so stubs/ptyfix.c -ldl
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, void *);
    va_list ap;
    void *arg;
    int ret;

    va_start(ap, request);
    arg = va_arg(ap, void *);
    va_end(ap);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, void *))dlsym(RTLD_NEXT, "ioctl");
    ret = real_ioctl(fd, request, arg);
    if (ret == -1 && errno == ENOTTY && (request == TIOCMGET || request == TIOCMSET)) {
        if (request == TIOCMGET)
            *(int *)arg = 0;
        return 0;
    }
    return ret;
}
