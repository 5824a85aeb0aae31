/*
 * Stand-in for the Windows registry: the three advapi32.dll calls that
 * RENNEVORegistryOperations declares, for Mono to load as libadvapi32.so.
 * The registry is a folder named by REGISTRY_ROOT: a key is a sub-folder path
 * under its hive's folder (HKEY_LOCAL_MACHINE, ...), a value a file holding its
 * text. Both registry views read the same tree. Mono hands strings over as UTF-8.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>

#define ERROR_SUCCESS 0
#define ERROR_FILE_NOT_FOUND 2
#define ERROR_MORE_DATA 234
#define REG_SZ 1

static const char *hives[] = { "HKEY_CLASSES_ROOT", "HKEY_CURRENT_USER", "HKEY_LOCAL_MACHINE",
    "HKEY_USERS", "HKEY_PERFORMANCE_DATA", "HKEY_CURRENT_CONFIG", "HKEY_DYN_DATA" };

/* The folder of a predefined hive handle (0x80000000 on) or of a key this file opened. */
static const char *key_path(uintptr_t key, char *buffer, size_t size)
{
    if (key >= 0x80000000u && key <= 0x80000006u)
    {
        const char *root = getenv("REGISTRY_ROOT");
        snprintf(buffer, size, "%s/%s", root ? root : ".", hives[key - 0x80000000u]);
        return buffer;
    }
    return (const char *)key;
}

int RegOpenKeyEx(uintptr_t key, const char *sub_key, int options, int sam_desired, uintptr_t *result)
{
    char hive[4096], path[4096];
    struct stat info;
    snprintf(path, sizeof path, "%s/%s", key_path(key, hive, sizeof hive), sub_key ? sub_key : "");
    for (char *c = path; *c; c++)
    {
        if (*c == '\\')
        {
            *c = '/';
        }
    }
    if (stat(path, &info) != 0 || !S_ISDIR(info.st_mode))
    {
        return ERROR_FILE_NOT_FOUND;
    }
    *result = (uintptr_t)strdup(path);
    return ERROR_SUCCESS;
}

int RegQueryValueEx(uintptr_t key, const char *value_name, int reserved, uint32_t *type, char *data, int *data_size)
{
    char hive[4096], path[4096], text[4096];
    snprintf(path, sizeof path, "%s/%s", key_path(key, hive, sizeof hive), value_name ? value_name : "");
    FILE *file = fopen(path, "rb");
    if (file == NULL)
    {
        return ERROR_FILE_NOT_FOUND;
    }
    size_t length = fread(text, 1, sizeof text - 1, file);
    fclose(file);
    while (length > 0 && (text[length - 1] == '\n' || text[length - 1] == '\r'))
    {
        length--;
    }
    text[length] = '\0';
    if (type != NULL)
    {
        *type = REG_SZ;
    }
    int needed = (int)length + 1;
    if (data == NULL || *data_size < needed)
    {
        *data_size = needed;
        return data == NULL ? ERROR_SUCCESS : ERROR_MORE_DATA;
    }
    memcpy(data, text, needed);
    *data_size = needed;
    return ERROR_SUCCESS;
}

int RegCloseKey(uintptr_t key)
{
    if (key < 0x80000000u || key > 0x80000006u)
    {
        free((char *)key);
    }
    return ERROR_SUCCESS;
}
