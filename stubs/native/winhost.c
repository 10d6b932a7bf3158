/* Stand-in for the Windows system libraries kernel32.dll and netapi32.dll: the functions the
 * installer imports through P/Invoke, sent here by the <dllmap> lines of the program's config file.
 * Built into libwinhost.so by stubs/System.Management's build.
 * - GetComputerName answers this machine's NetBIOS name (host name, upper case, 15 characters).
 * - SetComputerName and NetJoinDomain (a workgroup join) change nothing on this machine: like the WMI
 *   stand-in they keep the pending computer name and the workgroup in wmi-state.txt in the working
 *   folder (key=value lines), where NetGetJoinInformation reads the workgroup (default WORKGROUP).
 * - Get/WritePrivateProfileString read and write INI files ([section] key=value).
 * Strings come as the runtime passes them: char* (UTF-8) for ANSI and Auto, UTF-16 for Unicode. */
#include <ctype.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <unistd.h>

#define STATE "wmi-state.txt"
#define MAXLINES 4096

static char *trim(char *s)
{
    while (isspace((unsigned char)*s)) s++;
    char *e = s + strlen(s);
    while (e > s && isspace((unsigned char)e[-1])) *--e = 0;
    return s;
}

/* The section a line opens ("[name]" -> name, in place), or NULL. */
static char *section_of(char *line)
{
    char *t = trim(line), *end;
    if (*t != '[' || !(end = strchr(t, ']'))) return NULL;
    *end = 0;
    return trim(t + 1);
}

/* Whether the line sets key (case-insensitive "key=value"); *value gets the value. */
static int is_key(const char *line, const char *key, char **value)
{
    static char buf[4096];
    snprintf(buf, sizeof buf, "%s", line);
    char *eq = strchr(buf, '=');
    if (!eq) return 0;
    *eq = 0;
    if (strcasecmp(trim(buf), key)) return 0;
    *value = trim(eq + 1);
    return 1;
}

/* Reads key of section (NULL: the lines before any section) into out; 0 if absent. */
static int ini_read(const char *file, const char *section, const char *key, char *out, size_t size)
{
    FILE *f = fopen(file, "r");
    char line[4096], copy[4096], *sec, *value;
    int in = section == NULL, found = 0;
    if (!f) return 0;
    while (!found && fgets(line, sizeof line, f)) {
        strcpy(copy, line);
        if ((sec = section_of(copy))) in = section && !strcasecmp(sec, section);
        else if (in && is_key(line, key, &value)) {
            snprintf(out, size, "%s", value);
            found = 1;
        }
    }
    fclose(f);
    return found;
}

/* Sets key of section to value (value NULL: removes the key; key NULL: removes the section). */
static int ini_write(const char *file, const char *section, const char *key, const char *value)
{
    static char *lines[MAXLINES];
    char line[4096], copy[4096], *sec, *v;
    int n = 0, in = section == NULL, last = section == NULL ? 0 : -1, done = 0;
    FILE *f = fopen(file, "r");
    while (f && n < MAXLINES - 2 && fgets(line, sizeof line, f)) {
        line[strcspn(line, "\r\n")] = 0;
        strcpy(copy, line);
        if ((sec = section_of(copy))) {
            in = section && !strcasecmp(sec, section);
            if (in) last = n + 1;
            if (in && !key) continue;
        } else if (in) {
            if (!key) continue;
            if (is_key(line, key, &v)) {
                done = 1;
                if (!value) continue;
                snprintf(line, sizeof line, "%s=%s", key, value);
            }
            if (strlen(trim(copy))) last = n + 1;
        }
        lines[n++] = strdup(line);
    }
    if (f) fclose(f);
    if (key && value && !done) {
        if (last < 0) {
            snprintf(line, sizeof line, "[%s]", section);
            lines[n++] = strdup(line);
            last = n;
        }
        memmove(lines + last + 1, lines + last, (n - last) * sizeof *lines);
        snprintf(line, sizeof line, "%s=%s", key, value);
        lines[last] = strdup(line);
        n++;
    }
    if (!(f = fopen(file, "w"))) return 0;
    for (int i = 0; i < n; i++) {
        fprintf(f, "%s\n", lines[i]);
        free(lines[i]);
    }
    return fclose(f) == 0;
}

static void utf16_to_utf8(const uint16_t *s, char *out, size_t size)
{
    size_t n = 0;
    for (; s && *s && n + 4 < size; s++) {
        if (*s < 0x80) out[n++] = (char)*s;
        else if (*s < 0x800) { out[n++] = 0xC0 | *s >> 6; out[n++] = 0x80 | (*s & 0x3F); }
        else { out[n++] = 0xE0 | *s >> 12; out[n++] = 0x80 | (*s >> 6 & 0x3F); out[n++] = 0x80 | (*s & 0x3F); }
    }
    out[n] = 0;
}

/* kernel32 */

int GetComputerName(char *buffer, unsigned int *size)
{
    char name[256] = "";
    gethostname(name, sizeof name - 1);
    name[strcspn(name, ".")] = 0;
    name[15] = 0;
    for (char *p = name; *p; p++) *p = toupper((unsigned char)*p);
    if (strlen(name) + 1 > *size) {
        *size = strlen(name) + 1;
        return 0;
    }
    strcpy(buffer, name);
    *size = strlen(name);
    return 1;
}

int SetComputerName(const char *name)
{
    size_t len = name ? strlen(name) : 0;
    if (len < 1 || len > 15 || strpbrk(name, "\\/:*?\"<>| ,~!@#$%^&'.(){}_")) return 0;
    return ini_write(STATE, NULL, "ComputerName", name);
}

int GetPrivateProfileString(const char *section, const char *key, const char *def, char *ret, int size, const char *file)
{
    if (size < 1) return 0;
    if (!ini_read(file, section, key, ret, size)) snprintf(ret, size, "%s", def ? def : "");
    size_t n = strlen(ret);
    if (n > 1 && (ret[0] == '"' || ret[0] == '\'') && ret[n - 1] == ret[0]) {
        memmove(ret, ret + 1, n - 2);
        ret[n -= 2] = 0;
    }
    return (int)n;
}

long WritePrivateProfileString(const char *section, const char *key, const char *value, const char *file)
{
    return section ? ini_write(file, section, key, value) : 0;
}

/* netapi32 */

enum { NetSetupUnknownStatus, NetSetupUnjoined, NetSetupWorkgroupName, NetSetupDomainName };

int NetGetJoinInformation(const uint16_t *server, char **name, int *status)
{
    char workgroup[256] = "WORKGROUP";
    if (server) return 53; /* ERROR_BAD_NETPATH: only this machine is known */
    ini_read(STATE, NULL, "Workgroup", workgroup, sizeof workgroup);
    *name = strdup(workgroup);
    *status = NetSetupWorkgroupName;
    return 0;
}

int NetJoinDomain(const uint16_t *server, const uint16_t *domain, const uint16_t *ou,
                  const uint16_t *account, const uint16_t *password, int options)
{
    char name[256];
    if (server) return 53;
    if (options & 1) return 1355; /* NETSETUP_JOIN_DOMAIN: ERROR_NO_SUCH_DOMAIN, there is no domain */
    utf16_to_utf8(domain, name, sizeof name);
    if (!*name) return 87; /* ERROR_INVALID_PARAMETER */
    return ini_write(STATE, NULL, "Workgroup", name) ? 0 : 5;
}

int NetApiBufferFree(void *buffer)
{
    free(buffer);
    return 0;
}
