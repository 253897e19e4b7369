/* Stands in for FlashWindowEx of user32.dll (Windows only) for Mono, which resolves
   [DllImport("user32.dll")] to libuser32.so beside the program. Nothing flashes: the call is
   written as one line to standard error.
   Build: gcc -shared -fPIC -o <outdir>/libuser32.so stubs/user32/user32.c */
#include <stdint.h>
#include <stdio.h>

/* Same layout as Common.API.APIDefine.User32.FLASHWINFO (LayoutKind.Sequential): on x86_64
   hwnd sits at offset 8, after 4 bytes of padding. */
typedef struct
{
    uint32_t cbSize;
    void *hwnd;
    uint32_t dwFlags;
    uint32_t uCount;
    uint32_t dwTimeout;
} FLASHWINFO;

/* Returns 0: the window was not flashing before the call. */
int FlashWindowEx(FLASHWINFO *pwfi)
{
    if (pwfi == NULL)
    {
        return 0;
    }
    fprintf(stderr, "FlashWindowEx: hwnd=%p flags=0x%x count=%u timeout=%u cbSize=%u\n",
            pwfi->hwnd, pwfi->dwFlags, pwfi->uCount, pwfi->dwTimeout, pwfi->cbSize);
    fflush(stderr);
    return 0;
}
