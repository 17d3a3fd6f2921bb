/*
 * Stand-in for the instrument on the serial port: a loopback device on a pseudo-terminal.
 *
 *   serialdevice LINK [FILE]
 *
 * Opens a pseudo-terminal pair, makes LINK a symbolic link to the slave side (the port name a
 * driver uses) and prints the slave's name. Once a program opens the port, it first sends the
 * lines of FILE (if given), then writes back every byte it receives, until it is killed.
 * Run the program that opens the port with LD_PRELOAD=ptymodem.so (see ptymodem.c).
 */
#define _XOPEN_SOURCE 600
#define _DEFAULT_SOURCE
#include <fcntl.h>
#include <poll.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <termios.h>
#include <unistd.h>

static void put(int fd, const char *buf, ssize_t n)
{
    while (n > 0) {
        ssize_t w = write(fd, buf, n);
        if (w < 0) return;
        buf += w;
        n -= w;
    }
}

int main(int argc, char **argv)
{
    if (argc < 2) {
        fprintf(stderr, "usage: %s LINK [FILE]\n", argv[0]);
        return 2;
    }
    int m = posix_openpt(O_RDWR | O_NOCTTY);
    if (m < 0 || grantpt(m) || unlockpt(m)) { perror("pty"); return 1; }
    const char *name = ptsname(m);

    /* raw mode on the slave; the settings stay with the pty while the master is open */
    int s = open(name, O_RDWR | O_NOCTTY);
    struct termios t;
    tcgetattr(s, &t);
    cfmakeraw(&t);
    tcsetattr(s, TCSANOW, &t);
    close(s);

    unlink(argv[1]);
    if (symlink(name, argv[1])) { perror("symlink"); return 1; }
    printf("%s\n", name);
    fflush(stdout);

    /* the master reports a hang-up while no program has the slave open */
    struct pollfd p = { m, POLLIN, 0 };
    for (;;) {
        poll(&p, 1, 50);
        if (!(p.revents & POLLHUP)) break;
        usleep(50000);
    }
    if (argc > 2) {
        FILE *f = fopen(argv[2], "r");
        char line[4096];
        while (f && fgets(line, sizeof line, f)) put(m, line, (ssize_t)strlen(line));
        if (f) fclose(f);
    }

    char buf[4096];
    for (;;) {
        if (poll(&p, 1, 1000) <= 0) continue;
        if (p.revents & POLLHUP) { usleep(50000); continue; } /* closed; wait for the next open */
        ssize_t n = read(m, buf, sizeof buf);
        if (n > 0) put(m, buf, n);
    }
}
