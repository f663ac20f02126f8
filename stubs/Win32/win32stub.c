/*
 * Stand-in for the few user32, gdi32 and kernel32 functions that the navigation calls, which
 * Mono on Linux does not have. ArcGIS3DxWare.dll.config maps those DLLs to this library.
 * GetTickCount is real; the drawing calls are a plain renderer stand-in that keeps handles and
 * selections but paints nothing. A bitmap handle is a libgdiplus bitmap, which is what
 * System.Drawing's Image.FromHbitmap takes under Mono.
 */
#include <stdint.h>
#include <stdlib.h>
#include <time.h>

typedef struct { int left, top, right, bottom; } RECT;
typedef struct { void *selected; int stretch_mode; } DC;

int GdipCreateBitmapFromScan0(int width, int height, int stride, int format, void *scan0, void **bitmap);
int GdipDisposeImage(void *image);

#define PixelFormat32bppARGB 0x26200A

static DC screen_dc;
static int sys_color_brushes[32];

int32_t GetTickCount(void)
{
    struct timespec now;
    clock_gettime(CLOCK_MONOTONIC, &now);
    return (int32_t)(uint32_t)((uint64_t)now.tv_sec * 1000u + (uint64_t)now.tv_nsec / 1000000u);
}

void *GetDC(int32_t hwnd) { (void)hwnd; return &screen_dc; }
int ReleaseDC(void *hwnd, void *hdc) { (void)hwnd; return hdc == &screen_dc; }

void *CreateCompatibleDC(void *hdc) { (void)hdc; return calloc(1, sizeof(DC)); }

int DeleteDC(void *hdc)
{
    if (hdc == NULL || hdc == &screen_dc)
        return 0;
    free(hdc);
    return 1;
}

void *CreateCompatibleBitmap(void *hdc, int width, int height)
{
    void *bitmap = NULL;
    (void)hdc;
    if (width <= 0 || height <= 0)
        return NULL;
    if (GdipCreateBitmapFromScan0(width, height, 0, PixelFormat32bppARGB, NULL, &bitmap) != 0)
        return NULL;
    return bitmap;
}

int DeleteObject(void *object)
{
    return object != NULL && GdipDisposeImage(object) == 0;
}

void *SelectObject(void *hdc, void *object)
{
    DC *dc = hdc;
    void *previous;
    if (dc == NULL)
        return NULL;
    previous = dc->selected;
    dc->selected = object;
    return previous;
}

void *GetSysColorBrush(int index)
{
    return index >= 0 && index < 32 ? &sys_color_brushes[index] : NULL;
}

int SetStretchBltMode(void *hdc, int mode)
{
    DC *dc = hdc;
    int previous;
    if (dc == NULL)
        return 0;
    previous = dc->stretch_mode;
    dc->stretch_mode = mode;
    return previous;
}

int FillRect(void *hdc, const RECT *rect, void *brush)
{
    return hdc != NULL && rect != NULL && brush != NULL;
}

int StretchBlt(void *dest, int x, int y, int w, int h, void *src, int sx, int sy, int sw, int sh, int rop)
{
    (void)x; (void)y; (void)w; (void)h; (void)src; (void)sx; (void)sy; (void)sw; (void)sh; (void)rop;
    return dest != NULL;
}

int BitBlt(void *dest, int x, int y, int w, int h, void *src, int sx, int sy, int rop)
{
    (void)x; (void)y; (void)w; (void)h; (void)sx; (void)sy; (void)rop;
    return dest != NULL && src != NULL;
}
