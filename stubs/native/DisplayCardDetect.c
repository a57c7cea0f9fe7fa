/* Stands in for DisplayCardDetect.dll (hardware encoder detection) under Mono on Linux: built into
   libDisplayCardDetect.so. No GPU driver is here, so the answer is the integer in the setting
   PCCHECK_HWENCODER (a sum of 4 Intel, 8 AMD, 16 NVIDIA), or -1 (failure) when it is unset.
   The flags arrive as 4-byte Win32 BOOLs, as the caller's plain bool parameters are marshalled. */
#include <stdlib.h>

int GetAvailableHwEncoder(int intel, int amd, int nvidia)
{
    const char *value = getenv("PCCHECK_HWENCODER");
    (void)intel; (void)amd; (void)nvidia;
    return value != NULL && *value != '\0' ? atoi(value) : -1;
}
