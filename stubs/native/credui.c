/*
 * Stand-in for the Windows credui.dll (the system's credential prompts), which does not exist
 * under Mono: only the functions the product's code calls. Mapped with
 * <dllmap dll="credui.dll" target="libprinenexnative.so" /> in the calling assembly's .config
 * (see native.targets).
 */
#include <stdint.h>

enum { ERROR_CANCELLED = 1223 };

/*
 * DWORD CredUIPromptForWindowsCredentials(PCREDUI_INFO pUiInfo, DWORD dwAuthError, ULONG *pulAuthPackage,
 *     LPCVOID pvInAuthBuffer, ULONG ulInAuthBufferSize, LPVOID *ppvOutAuthBuffer, ULONG *pulOutAuthBufferSize,
 *     BOOL *pfSave, DWORD dwFlags)
 * No sign-in dialog of the system is there to show: the prompt answers as a user who cancels it,
 * with ERROR_CANCELLED and no credentials.
 */
uint32_t CredUIPromptForWindowsCredentials(void *pUiInfo, uint32_t dwAuthError, uint32_t *pulAuthPackage,
    const void *pvInAuthBuffer, uint32_t ulInAuthBufferSize, void **ppvOutAuthBuffer,
    uint32_t *pulOutAuthBufferSize, int32_t *pfSave, uint32_t dwFlags)
{
    (void)pUiInfo;
    (void)dwAuthError;
    (void)pulAuthPackage;
    (void)pvInAuthBuffer;
    (void)ulInAuthBufferSize;
    (void)pfSave;
    (void)dwFlags;
    if (ppvOutAuthBuffer)
        *ppvOutAuthBuffer = 0;
    if (pulOutAuthBufferSize)
        *pulOutAuthBufferSize = 0;
    return ERROR_CANCELLED;
}
