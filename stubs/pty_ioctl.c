/*
 * Stand-in glue for a serial port on a pseudo-terminal, for Linux only.
 * Built by stubs/okolje.sh as libpty_ioctl.so and loaded with LD_PRELOAD: a
 * pseudo-terminal has no modem lines, so the TIOCMGET/TIOCMSET/TIOCMBIS/TIOCMBIC
 * calls that Mono's SerialPort makes on open fail there; this lets them succeed
 * (no lines set), so the scale stand-in (stubs/tehtnica.sh) can be opened.
 * A serial port only holds what arrived since it was opened, while a pty keeps what
 * was written before; Mono asks for the modem lines as it opens the port, so that is
 * where the pty's older input is dropped.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdarg.h>
#include <stddef.h>
#include <sys/ioctl.h>
#include <termios.h>

int ioctl(int fd, unsigned long zahteva, ...)
{
    static int (*pravi)(int, unsigned long, void *);
    va_list argumenti;
    void *argument;
    int rezultat;

    va_start(argumenti, zahteva);
    argument = va_arg(argumenti, void *);
    va_end(argumenti);
    if (pravi == NULL)
        pravi = (int (*)(int, unsigned long, void *))dlsym(RTLD_NEXT, "ioctl");

    rezultat = pravi(fd, zahteva, argument);
    if (rezultat != 0 && (zahteva == TIOCMGET || zahteva == TIOCMSET || zahteva == TIOCMBIS || zahteva == TIOCMBIC)) {
        if (zahteva == TIOCMGET)
            *(int *)argument = 0;
        tcflush(fd, TCIFLUSH);
        return 0;
    }
    return rezultat;
}
