/*
 * Stand-in for Windows' kernel32, for hosts that are not Windows: only the one call that
 * src/Threading/Process.cs makes. stubs/kernel32.targets builds it with gcc into the output
 * folder as kernel32.dll.so, where .NET looks when it loads kernel32.dll.
 *
 * The process's package full name is the environment variable PACKAGE_FULL_NAME (UTF-8);
 * unset or empty means the process has no package.
 */
#include <stdint.h>
#include <stdlib.h>

#define ERROR_SUCCESS 0
#define ERROR_INSUFFICIENT_BUFFER 122
#define APPMODEL_ERROR_NO_PACKAGE 15700

/* Decodes UTF-8 into UTF-16 units, writing them to out when it is not NULL; returns the count. */
static uint32_t to_utf16(const unsigned char *s, uint16_t *out)
{
    uint32_t n = 0;
    while (*s)
    {
        uint32_t c = *s++;
        int more = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
        c &= more ? 0x3F >> more : 0x7F;
        for (; more > 0 && (*s & 0xC0) == 0x80; more--)
        {
            c = (c << 6) | (*s++ & 0x3F);
        }
        if (c >= 0x10000)
        {
            c -= 0x10000;
            if (out)
            {
                out[n] = (uint16_t)(0xD800 | (c >> 10));
            }
            n++;
            c = 0xDC00 | (c & 0x3FF);
        }
        if (out)
        {
            out[n] = (uint16_t)c;
        }
        n++;
    }
    return n;
}

int GetCurrentPackageFullName(uint32_t *packageFullNameLength, uint16_t *packageFullName)
{
    const char *name = getenv("PACKAGE_FULL_NAME");
    if (name == NULL || name[0] == '\0')
    {
        return APPMODEL_ERROR_NO_PACKAGE;
    }

    uint32_t length = to_utf16((const unsigned char *)name, NULL) + 1;
    if (*packageFullNameLength < length || packageFullName == NULL)
    {
        *packageFullNameLength = length;
        return ERROR_INSUFFICIENT_BUFFER;
    }

    to_utf16((const unsigned char *)name, packageFullName);
    packageFullName[length - 1] = 0;
    *packageFullNameLength = length;
    return ERROR_SUCCESS;
}
