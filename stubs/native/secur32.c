/*
 * Stand-in for the Windows secur32.dll, which does not exist under Mono: only the functions the
 * product's code calls. Mapped with <dllmap dll="secur32.dll" target="libprinenexnative.so" /> in
 * the calling assembly's .config (see native.targets).
 */
#include <pwd.h>
#include <stdint.h>
#include <stdio.h>
#include <string.h>
#include <unistd.h>

enum { NameDisplay = 3, NameSamCompatible = 2, NameUserPrincipal = 8 };

/* The signed-in user's name in the asked format, from the system's user database: SAM-compatible
   "HOST\user", the display name (the GECOS full name, else the login), or "user@host". Other
   formats are not known here: 0 is returned, as Windows does for an unavailable format. */
static int user_name(int format, char *out, size_t size)
{
    struct passwd *pw = getpwuid(getuid());
    const char *login = pw && pw->pw_name ? pw->pw_name : "user";
    char host[256] = "localhost";
    gethostname(host, sizeof(host) - 1);
    host[sizeof(host) - 1] = 0;
    switch (format)
    {
        case NameSamCompatible:
            return snprintf(out, size, "%s\\%s", host, login);
        case NameUserPrincipal:
            return snprintf(out, size, "%s@%s", login, host);
        case NameDisplay:
        {
            const char *gecos = pw && pw->pw_gecos && pw->pw_gecos[0] ? pw->pw_gecos : login;
            size_t length = strcspn(gecos, ",");
            return snprintf(out, size, "%.*s", (int)length, gecos);
        }
        default:
            return -1;
    }
}

/* BOOLEAN GetUserNameEx(EXTENDED_NAME_FORMAT, LPSTR, PULONG): size counts characters with the
   terminating zero; a buffer too small gets nothing and learns the size needed. */
int32_t GetUserNameEx(int32_t format, char *buffer, uint32_t *size)
{
    char name[512];
    int length = user_name(format, name, sizeof(name));
    if (length < 0 || size == 0)
        return 0;
    if (buffer == 0 || *size < (uint32_t)length + 1)
    {
        *size = (uint32_t)length + 1;
        return 0;
    }
    memcpy(buffer, name, (size_t)length + 1);
    *size = (uint32_t)length;
    return 1;
}

int32_t GetUserNameExA(int32_t format, char *buffer, uint32_t *size)
{
    return GetUserNameEx(format, buffer, size);
}

/* The UTF-16 form: the name is ASCII-widened character by character. */
int32_t GetUserNameExW(int32_t format, uint16_t *buffer, uint32_t *size)
{
    char name[512];
    int length = user_name(format, name, sizeof(name));
    int i;
    if (length < 0 || size == 0)
        return 0;
    if (buffer == 0 || *size < (uint32_t)length + 1)
    {
        *size = (uint32_t)length + 1;
        return 0;
    }
    for (i = 0; i <= length; i++)
        buffer[i] = (unsigned char)name[i];
    *size = (uint32_t)length;
    return 1;
}
