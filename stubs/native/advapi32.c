/*
 * Stand-in for the Windows advapi32.dll, which does not exist under Mono: only the functions the
 * product's code calls. Mapped with <dllmap dll="advapi32.dll" target="libprinenexnative.so" /> in the
 * calling assembly's .config.
 */

/*
 * BOOL SetServiceStatus(SERVICE_STATUS_HANDLE hServiceStatus, LPSERVICE_STATUS lpServiceStatus)
 * The service host here (mono-service) keeps no status table, so the report is accepted as is.
 */
int SetServiceStatus(void *hServiceStatus, void *lpServiceStatus)
{
    (void)hServiceStatus;
    (void)lpServiceStatus;
    return 1;
}
