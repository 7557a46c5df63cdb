/* Stand-in for the Windows API that Shutdown calls to power the computer off (kernel32,
 * advapi32, user32): built as libkernel32.so, libadvapi32.so and libuser32.so, found through
 * LD_LIBRARY_PATH and JaltemexService.exe.config's dllmap. Each call is recorded in winapi.log in
 * the working directory, and nothing is shut down. */
#include <stdio.h>

static void record(const char *call, int a, int b)
{
    FILE *log = fopen("winapi.log", "a");
    if (log) {
        fprintf(log, "%s %d %d\n", call, a, b);
        fclose(log);
    }
}

void *GetCurrentProcess(void)
{
    record("GetCurrentProcess", 0, 0);
    return (void *)-1;
}

int OpenProcessToken(void *process, int access, void **token)
{
    record("OpenProcessToken", access, 0);
    *token = (void *)1;
    return 1;
}

int LookupPrivilegeValue(const char *system, const char *name, long long *luid)
{
    record("LookupPrivilegeValue", 0, 0);
    *luid = 19;
    return 1;
}

int AdjustTokenPrivileges(void *token, int disable, void *state, int length, void *previous, void *returned)
{
    record("AdjustTokenPrivileges", disable, length);
    return 1;
}

int CloseHandle(void *handle)
{
    record("CloseHandle", 0, 0);
    return 1;
}

int ExitWindowsEx(int flags, int reason)
{
    record("ExitWindowsEx", flags, reason);
    return 1;
}
