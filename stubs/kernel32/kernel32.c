/*
 * Stand-in for the two ini file calls of Windows' kernel32.dll that PatchClient's IniFile makes
 * (GetPrivateProfileString and WritePrivateProfileStringA); it is not kernel32. The build makes it
 * libkernel32.so beside PatchClient.exe on Linux, reached through the dllmap in PatchClient.exe.config.
 * As on Windows: sections and keys compare case-insensitively, blanks around keys and values are
 * dropped, a missing key gives the default, and a write replaces the key or adds it (and its
 * section), creating the file.
 */
#include <ctype.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

#define LINE_SIZE 4096

/* Copies len characters of s into out without the blanks around them. */
static void copy_trimmed(const char *s, size_t len, char *out)
{
    while (len > 0 && isspace((unsigned char)*s)) {
        s++;
        len--;
    }
    while (len > 0 && isspace((unsigned char)s[len - 1]))
        len--;
    memcpy(out, s, len);
    out[len] = '\0';
}

/* 1 when line is a section header "[name]"; name gets the name. */
static int read_section(const char *line, char *name)
{
    const char *start = line + strspn(line, " \t");
    const char *end = strchr(start, ']');
    if (*start != '[' || end == NULL)
        return 0;
    copy_trimmed(start + 1, (size_t)(end - start - 1), name);
    return 1;
}

/* 1 when line is "key=value" for the given key; value gets the value. */
static int read_key(const char *line, const char *key, char *value)
{
    char name[LINE_SIZE];
    const char *equals = strchr(line, '=');
    if (equals == NULL)
        return 0;
    copy_trimmed(line, (size_t)(equals - line), name);
    if (strcasecmp(name, key) != 0)
        return 0;
    copy_trimmed(equals + 1, strlen(equals + 1), value);
    return 1;
}

/* Copies the key's value, or the default, into buffer (at most size - 1 characters and a
   terminating zero) and returns the number of characters copied. */
int GetPrivateProfileString(const char *section, const char *key, const char *def,
                            char *buffer, int size, const char *file)
{
    char line[LINE_SIZE], name[LINE_SIZE], value[LINE_SIZE];
    const char *result = def != NULL ? def : "";
    int in_section = 0;
    FILE *in = fopen(file, "r");

    if (in != NULL) {
        while (fgets(line, sizeof line, in) != NULL) {
            if (read_section(line, name))
                in_section = strcasecmp(name, section) == 0;
            else if (in_section && read_key(line, key, value)) {
                result = value;
                break;
            }
        }
        fclose(in);
    }
    if (size <= 0)
        return 0;
    strncpy(buffer, result, (size_t)size - 1);
    buffer[size - 1] = '\0';
    return (int)strlen(buffer);
}

/* Writes key=value into the section; returns nonzero on success. */
int WritePrivateProfileStringA(const char *section, const char *key, const char *value, const char *file)
{
    char line[LINE_SIZE], name[LINE_SIZE], old[LINE_SIZE];
    char *text = NULL;
    size_t length = 0;
    int in_section = 0, has_section = 0, written = 0, ok;
    FILE *out = open_memstream(&text, &length);
    FILE *in = fopen(file, "r");

    if (out == NULL)
        return 0;
    if (in != NULL) {
        while (fgets(line, sizeof line, in) != NULL) {
            if (read_section(line, name)) {
                if (in_section && !written) {
                    fprintf(out, "%s=%s\n", key, value);
                    written = 1;
                }
                in_section = strcasecmp(name, section) == 0;
                has_section |= in_section;
            } else if (in_section && !written && read_key(line, key, old)) {
                fprintf(out, "%s=%s\n", key, value);
                written = 1;
                continue;
            }
            fputs(line, out);
            if (strchr(line, '\n') == NULL)
                fputc('\n', out);
        }
        fclose(in);
    }
    if (!written) {
        if (!has_section)
            fprintf(out, "[%s]\n", section);
        fprintf(out, "%s=%s\n", key, value);
    }
    fclose(out);

    out = fopen(file, "w");
    ok = out != NULL && fwrite(text, 1, length, out) == length;
    if (out != NULL && fclose(out) != 0)
        ok = 0;
    free(text);
    return ok;
}
