/* Stand-in for the Win32 console and event entry points (kernel32.dll, user32.dll) that
 * DebugTools P/Invokes, mapped by Mono's dllmap where the OS is not Windows. A process here
 * already writes to the terminal it was started from, so the console calls only report success;
 * an event is a handle of its own until it is closed. */
#include <stdlib.h>

int AttachConsole(int processId) { return 1; }
int AllocConsole(void) { return 1; }
int FreeConsole(void) { return 1; }
void *GetConsoleWindow(void) { return NULL; }
int ShowWindow(void *window, int command) { return 1; }
void *CreateEventW(void *attributes, int manualReset, int initialState, const void *name) { return calloc(1, 1); }
int CloseHandle(void *handle) { free(handle); return 1; }
