/* Stands in for LibNvEncCheck.dll (NVIDIA hardware encoder check) under Mono on Linux: built into
   libLibNvEncCheck.so. No GPU driver is here, so the answer comes from the setting PCCHECK_NVENC:
   "1" means the encoder is supported, anything else or unset means it is not. */
#include <stdbool.h>
#include <stdlib.h>
#include <string.h>

bool isNvEncSupport(const char *name)
{
    const char *value = getenv("PCCHECK_NVENC");
    (void)name;
    return value != NULL && strcmp(value, "1") == 0;
}
