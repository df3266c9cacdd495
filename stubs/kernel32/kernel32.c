/* Stand-in for the Windows kernel32 private-profile (INI file) functions
   GetPrivateProfileString and WritePrivateProfileString, which Mono lacks. Built as
   libkernel32.so so that [DllImport("kernel32")] finds it beside the assemblies. Strings arrive
   as UTF-8 (Mono's default marshalling). Sections and keys match case-insensitively (ASCII),
   surrounding blanks are trimmed, lines starting with ';' or '#' are comments, and '\' in the
   file path is read as '/'. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <ctype.h>

static char *trim(char *s)
{
    char *e;
    while (isspace((unsigned char)*s)) s++;
    e = s + strlen(s);
    while (e > s && isspace((unsigned char)e[-1])) *--e = '\0';
    return s;
}

/* The file path with '\' turned into '/'; the caller frees it. */
static char *unix_path(const char *file)
{
    char *p = strdup(file), *c;
    for (c = p; p && *c; c++) if (*c == '\\') *c = '/';
    return p;
}

/* Reads the file's lines (without line ends) into *lines; returns their count, -1 if no file. */
static int read_lines(const char *file, char ***lines)
{
    char *path = unix_path(file), *line = NULL;
    FILE *f = path ? fopen(path, "r") : NULL;
    size_t cap = 0;
    int n = 0;
    free(path);
    *lines = NULL;
    if (!f) return -1;
    while (getline(&line, &cap, f) != -1)
    {
        line[strcspn(line, "\r\n")] = '\0';
        *lines = realloc(*lines, (n + 1) * sizeof(char *));
        (*lines)[n] = strdup(n == 0 && strncmp(line, "\xEF\xBB\xBF", 3) == 0 ? line + 3 : line);
        n++;
    }
    free(line);
    fclose(f);
    return n;
}

static void free_lines(char **lines, int n)
{
    while (n > 0) free(lines[--n]);
    free(lines);
}

/* Section name of a "[name]" line (trimmed, in buf), or NULL if the line is no section line. */
static const char *section_of(const char *line, char *buf, size_t size)
{
    char *t, *end;
    snprintf(buf, size, "%s", line);
    t = trim(buf);
    if (*t != '[' || !(end = strchr(t, ']'))) return NULL;
    *end = '\0';
    return trim(t + 1);
}

/* Value of a "key=value" line (trimmed, in buf) when its key is the one asked for, else NULL. */
static const char *value_of(const char *line, const char *key, char *buf, size_t size)
{
    char *t, *eq;
    snprintf(buf, size, "%s", line);
    t = trim(buf);
    if (*t == ';' || *t == '#' || !(eq = strchr(t, '='))) return NULL;
    *eq = '\0';
    return strcasecmp(trim(t), key) == 0 ? trim(eq + 1) : NULL;
}

int GetPrivateProfileString(const char *section, const char *key, const char *def,
                            char *buf, int size, const char *file)
{
    char **lines, tmp[4096];
    const char *value = def ? def : "", *s;
    int n = (section && key && file) ? read_lines(file, &lines) : -1, i, in = 0, len;
    char *found = NULL;
    for (i = 0; i < n && !found; i++)
    {
        if ((s = section_of(lines[i], tmp, sizeof tmp)) != NULL)
            in = strcasecmp(s, section) == 0;
        else if (in && (s = value_of(lines[i], key, tmp, sizeof tmp)) != NULL)
            found = strdup(s);
    }
    if (n >= 0) free_lines(lines, n);
    if (found) value = found;
    if (!buf || size <= 0)
    {
        free(found);
        return 0;
    }
    len = (int)strlen(value);
    if (len > size - 1)
    {
        len = size - 1;
        /* Do not cut a UTF-8 character in half. */
        while (len > 0 && ((unsigned char)value[len] & 0xC0) == 0x80) len--;
    }
    memcpy(buf, value, len);
    buf[len] = '\0';
    free(found);
    return len;
}

/* Sets key=value in [section], adding the section and key (or the file) when missing. A NULL
   value removes the key, a NULL key removes the section. Returns 1 on success, 0 on failure. */
long WritePrivateProfileString(const char *section, const char *key, const char *value,
                               const char *file)
{
    char **lines, tmp[4096], *path, *tmppath, *entry = NULL;
    const char *s;
    int n, i, start = -1, end, at = -1, last, ok;
    FILE *f;
    if (!section || !file) return 0;
    if ((n = read_lines(file, &lines)) < 0) n = 0;
    for (i = 0; i < n && start < 0; i++)
        if ((s = section_of(lines[i], tmp, sizeof tmp)) != NULL && strcasecmp(s, section) == 0)
            start = i;
    for (end = start + 1; start >= 0 && end < n && !section_of(lines[end], tmp, sizeof tmp); end++)
        if (at < 0 && key && value_of(lines[end], key, tmp, sizeof tmp)) at = end;
    if (key && value)
    {
        entry = malloc(strlen(key) + strlen(value) + 2);
        sprintf(entry, "%s=%s", key, value);
    }
    if (start < 0 && !entry)
    {
        /* Nothing to remove. */
        free_lines(lines, n);
        return 1;
    }
    if (start < 0)
    {
        /* New section at the end of the file. */
        snprintf(tmp, sizeof tmp, "[%s]", section);
        lines = realloc(lines, (n + 2) * sizeof(char *));
        lines[n++] = strdup(tmp);
        lines[n++] = entry;
        entry = NULL;
    }
    else if (start >= 0 && !key)
    {
        for (i = start; i < end; i++) { free(lines[i]); lines[i] = NULL; }
    }
    else if (at >= 0)
    {
        free(lines[at]);
        lines[at] = entry;
        entry = NULL;
    }
    else if (start >= 0 && entry)
    {
        /* New key after the last non-blank line of the section. */
        for (last = end; last > start + 1 && trim(lines[last - 1])[0] == '\0'; last--);
        lines = realloc(lines, (n + 1) * sizeof(char *));
        memmove(lines + last + 1, lines + last, (n - last) * sizeof(char *));
        lines[last] = entry;
        n++;
        entry = NULL;
    }
    free(entry);

    /* Write a new file beside the old one, then rename it over. */
    path = unix_path(file);
    tmppath = malloc(strlen(path) + 5);
    sprintf(tmppath, "%s.tmp", path);
    ok = (f = fopen(tmppath, "w")) != NULL;
    for (i = 0; ok && i < n; i++)
        if (lines[i]) ok = fprintf(f, "%s\n", lines[i]) >= 0;
    if (f) ok = (fclose(f) == 0) && ok;
    ok = ok && rename(tmppath, path) == 0;
    if (!ok) remove(tmppath);
    free(tmppath);
    free(path);
    free_lines(lines, n);
    return ok ? 1 : 0;
}
