/* Stand-in for kernel32's private-profile calls, GetPrivateProfileString and WritePrivateProfileString,
 * as IniFile imports them; Mono loads it as libkernel32.so from beside the assembly. It reads and
 * writes the ini file for real: sections and keys match without regard to case, values are trimmed,
 * and a path may use backslashes, as on Windows. */
#include <ctype.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

/* Where a key stands in the text. */
struct found
{
    const char *value, *value_end;  /* the key's value, trimmed; NULL when the key is missing */
    const char *line, *line_end;    /* the key's line, without its line end */
    const char *section_end;        /* just past the section's last line; NULL when it is missing */
};

static FILE *open_file(const char *path, const char *mode)
{
    char *unix_path = strdup(path);
    for (char *c = unix_path; *c; c++)
        if (*c == '\\')
            *c = '/';
    FILE *file = fopen(unix_path, mode);
    free(unix_path);
    return file;
}

/* The whole file as one string, or NULL when it cannot be read. */
static char *read_file(const char *path)
{
    FILE *file = open_file(path, "rb");
    if (!file)
        return NULL;
    fseek(file, 0, SEEK_END);
    long size = ftell(file);
    rewind(file);
    char *text = malloc(size + 1);
    text[fread(text, 1, size, file)] = '\0';
    fclose(file);
    return text;
}

static void trim(const char **start, const char **end)
{
    while (*start < *end && isspace((unsigned char)**start))
        (*start)++;
    while (*end > *start && isspace((unsigned char)(*end)[-1]))
        (*end)--;
}

static int same_name(const char *start, const char *end, const char *name)
{
    trim(&start, &end);
    return strlen(name) == (size_t)(end - start) && strncasecmp(start, name, end - start) == 0;
}

/* Finds the first section of that name and the first line in it that sets the key. */
static void find(const char *text, const char *section, const char *key, struct found *found)
{
    int in_section = 0;
    memset(found, 0, sizeof *found);
    for (const char *line = text; *line;)
    {
        const char *end = line + strcspn(line, "\r\n"), *next = end;
        if (*next == '\r')
            next++;
        if (*next == '\n')
            next++;
        const char *start = line, *stop = end;
        trim(&start, &stop);
        if (start < stop && *start == '[' && stop[-1] == ']')
        {
            if (in_section)
                return;
            in_section = same_name(start + 1, stop - 1, section);
            if (in_section)
                found->section_end = next;
        }
        else if (in_section && start < stop)
        {
            const char *equals = memchr(start, '=', stop - start);
            found->section_end = next;
            if (equals && !found->value && same_name(start, equals, key))
            {
                found->value = equals + 1;
                found->value_end = stop;
                trim(&found->value, &found->value_end);
                found->line = line;
                found->line_end = end;
            }
        }
        line = next;
    }
}

/* Copies the key's value, or the default when the file, section or key is missing, cut to
 * size - 1 characters; returns the number copied. */
int GetPrivateProfileString(const char *section, const char *key, const char *def, char *value, int size, const char *path)
{
    struct found found = {0};
    if (size <= 0)
        return 0;
    char *text = read_file(path);
    if (text)
        find(text, section, key, &found);
    if (!def)
        def = "";
    const char *from = found.value ? found.value : def;
    size_t length = found.value ? (size_t)(found.value_end - found.value) : strlen(def);
    if (length > (size_t)size - 1)
        length = size - 1;
    memcpy(value, from, length);
    value[length] = '\0';
    free(text);
    return (int)length;
}

/* Replaces the key's line, or adds the key at the end of its section, or adds the section at the
 * end of the file, which is created when missing; returns 0 when the file cannot be written. */
long WritePrivateProfileString(const char *section, const char *key, const char *value, const char *path)
{
    struct found found;
    char *text = read_file(path);
    if (!text)
        text = strdup("");
    find(text, section, key, &found);
    const char *cut = found.line ? found.line : found.section_end ? found.section_end : text + strlen(text);
    const char *resume = found.line ? found.line_end : cut;
    FILE *file = open_file(path, "wb");
    if (!file)
    {
        free(text);
        return 0;
    }
    fwrite(text, 1, cut - text, file);
    if (!found.line && cut > text && cut[-1] != '\n')
        fputs("\n", file);
    if (!found.section_end)
        fprintf(file, "[%s]\n", section);
    fprintf(file, found.line ? "%s=%s" : "%s=%s\n", key, value);
    fputs(resume, file);
    fclose(file);
    free(text);
    return 1;
}
