/*
 * Part of the infrared device stand-in: lets Mono's SerialPort open a pseudo-terminal as a serial
 * port. A pseudo-terminal has no modem lines: Linux answers the modem-line requests on it with
 * ENOTTY, and Mono's serial helper then fails the open. Preloaded into the tool (LD_PRELOAD), this
 * gives every terminal that lacks them a set of virtual modem lines, kept per file descriptor, that
 * the four modem-line requests read and change. Every other call goes through unchanged.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>
#include <unistd.h>

#define MAX_FD 4096

static int modem_lines[MAX_FD];

int ioctl(int fd, unsigned long request, ...)
{
	static int (*real_ioctl)(int, unsigned long, void *) = 0;
	va_list args;
	void *argument;
	int result;
	int *lines;

	va_start(args, request);
	argument = va_arg(args, void *);
	va_end(args);
	if (!real_ioctl)
		real_ioctl = (int (*)(int, unsigned long, void *))dlsym(RTLD_NEXT, "ioctl");

	result = real_ioctl(fd, request, argument);
	if (result == -1 && errno == ENOTTY && fd >= 0 && fd < MAX_FD && isatty(fd) &&
	    (request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC)) {
		lines = (int *)argument;
		if (request == TIOCMGET)
			*lines = modem_lines[fd];
		else if (request == TIOCMSET)
			modem_lines[fd] = *lines;
		else if (request == TIOCMBIS)
			modem_lines[fd] |= *lines;
		else
			modem_lines[fd] &= ~*lines;
		errno = 0;
		result = 0;
	}
	return result;
}
