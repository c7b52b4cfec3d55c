/*
 * Stand-in for winmm.dll, which these machines lack: AlarmDialog's PlaySound plays nothing here,
 * reports on stderr the file it was asked to play, and returns success. Built into libwinmm.so,
 * which Mono loads for "winmm.dll".
 */
#include <stdio.h>
#include <stdint.h>

int PlaySound(const char *name, void *module, uint32_t flags)
{
	fprintf(stderr, "PlaySound: %s\n", name);
	return 1;
}
