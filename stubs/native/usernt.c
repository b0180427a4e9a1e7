/* Stand-in for usernt.dll (BrowseButton's NTAccount, NTUser and NTGroup modes) when Privaro.WinForms
 * runs under Mono, mapped by <dllmap> in Privaro.WinForms.dll.config. Each call checks this
 * machine's user or group database for the name in the buffer and returns 1 when it exists, 0 when
 * it does not; GetUserDetailNT also puts the account's full name in the detail buffer. The server
 * argument is ignored: only this machine is asked. */
#include <grp.h>
#include <pwd.h>
#include <string.h>

#define BUFFER_CHARS 254 /* StringBuilder(255, 255): 255 characters and the end */

int GetUserNT(short window, const char *server, const char *user)
{
    (void)window; (void)server;
    return user != NULL && *user && getpwnam(user) != NULL;
}

int GetGroupNT(short window, const char *server, const char *group)
{
    (void)window; (void)server;
    return group != NULL && *group && getgrnam(group) != NULL;
}

int GetUserDetailNT(short window, const char *server, const char *account, char *detail)
{
    (void)window; (void)server;
    struct passwd *entry = (account != NULL && *account) ? getpwnam(account) : NULL;
    if (entry == NULL) return 0;
    /* The full name is the first field of the GECOS entry. */
    size_t length = strcspn(entry->pw_gecos ? entry->pw_gecos : "", ",");
    if (length > BUFFER_CHARS) length = BUFFER_CHARS;
    memcpy(detail, entry->pw_gecos, length);
    detail[length] = 0;
    return 1;
}
