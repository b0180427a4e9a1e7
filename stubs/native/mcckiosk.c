/* Stand-in for MccKiosk.dll (the kiosk's keyboard hook) when MccKiosk runs under Mono, mapped by
 * <dllmap> in MccKiosk.exe.config. There is no Windows keyboard to hook here: the calls only
 * report themselves on standard error when Hook was called with trace on. */
#include <stdio.h>

static int tracing;

void Hook(int trace)
{
    tracing = trace;
    if (tracing) fprintf(stderr, "MccKiosk.dll: Hook(trace)\n");
}

void UnHook(void)
{
    if (tracing) fprintf(stderr, "MccKiosk.dll: UnHook()\n");
}

void FreeParameters(void)
{
    if (tracing) fprintf(stderr, "MccKiosk.dll: FreeParameters()\n");
}
