/*
 * Stand-in for the Windows mpr.dll (network connections), which does not exist under Mono: only
 * the functions the product's code calls. Mapped with <dllmap dll="mpr.dll" target="libprinenexnative.so" />
 * in the calling assembly's .config (see native.targets).
 */
#include <stdint.h>

enum { ERROR_NOT_CONNECTED = 2250 };

/*
 * DWORD WNetGetUniversalName(LPCTSTR lpLocalPath, DWORD dwInfoLevel, LPVOID lpBuffer, LPDWORD lpBufferSize)
 * No drive here is a redirected network drive: as Windows does for a path on a local drive, the
 * call answers ERROR_NOT_CONNECTED and writes nothing, so the caller keeps the local path.
 */
uint32_t WNetGetUniversalName(const char *lpLocalPath, uint32_t dwInfoLevel, void *lpBuffer, uint32_t *lpBufferSize)
{
    (void)lpLocalPath;
    (void)dwInfoLevel;
    (void)lpBuffer;
    (void)lpBufferSize;
    return ERROR_NOT_CONNECTED;
}
