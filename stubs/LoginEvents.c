/* Stand-in for LoginEvents.dll: prints each event that the program signals on stdout. */
#include <stdio.h>

void signal_login(const char *user, const char *group)
{
	printf("signal_login(%s, %s)\n", user, group);
	fflush(stdout);
}

void send_log(const char *source, const char *message)
{
	printf("send_log(%s, %s)\n", source, message);
	fflush(stdout);
}
