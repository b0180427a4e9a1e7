/* Stand-in for kernel32's GetPrivateProfileString when MccKiosk runs under Mono, mapped by
 * <dllmap> in MccKiosk.exe.config. It reads the ini file for real: section and key names match
 * without case, the value is trimmed (and unquoted), and a missing file, section or key gives the
 * default; the path may use Windows' backslashes. The answer is cut to size - 1 characters; the
 * count copied is returned. */
#include <ctype.h>
#include <stdio.h>
#include <string.h>
#include <strings.h>

static char *trim(char *text)
{
    while (isspace((unsigned char)*text)) text++;
    char *end = text + strlen(text);
    while (end > text && isspace((unsigned char)end[-1])) *--end = 0;
    return text;
}

static int copy_out(const char *value, char *out, int size)
{
    if (size <= 0) return 0;
    int length = (int)strlen(value);
    if (length > size - 1) length = size - 1;
    memcpy(out, value, (size_t)length);
    out[length] = 0;
    return length;
}

int GetPrivateProfileString(const char *section, const char *key, const char *fallback, char *out, int size, const char *path)
{
    const char *answer = fallback ? fallback : "";
    char unix_path[4096] = "";
    if (path) strncpy(unix_path, path, sizeof unix_path - 1);
    for (char *c = unix_path; *c; c++) if (*c == '\\') *c = '/';
    FILE *file = (section && key && path) ? fopen(unix_path, "r") : NULL;
    char line[4096];
    int in_section = 0;
    while (file && fgets(line, sizeof line, file)) {
        char *text = trim(line);
        if (*text == '[') {
            char *close = strchr(text, ']');
            if (close) *close = 0;
            in_section = strcasecmp(trim(text + 1), section) == 0;
            continue;
        }
        char *equals = strchr(text, '=');
        if (!in_section || !equals || *text == ';') continue;
        *equals = 0;
        if (strcasecmp(trim(text), key) == 0) {
            char *value = trim(equals + 1);
            size_t length = strlen(value);
            if (length >= 2 && (value[0] == '"' || value[0] == '\'') && value[length - 1] == value[0]) {
                value[length - 1] = 0;
                value++;
            }
            int copied = copy_out(value, out, size);
            fclose(file);
            return copied;
        }
    }
    if (file) fclose(file);
    return copy_out(answer, out, size);
}
