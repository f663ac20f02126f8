/*
 * Declares managed signatures for Win32 functions in user32, gdi32 and kernel32, plus the message,
 * key and GDI constants passed to them, so other code can find and inspect windows, replace and
 * forward window procedures, post keystrokes, copy or scale device-context contents and control
 * the cursor. The class holds no state; each member is a direct native call. The usual Win32
 * pairings apply: a handle from GetDC or GetWindowDC goes back through ReleaseDC, a DC from
 * CreateCompatibleDC is freed with DeleteDC, and objects created for a DC are freed with
 * DeleteObject once the object first returned by SelectObject has been selected back.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.Display;

namespace ArcGIS3DxWare
{
    internal class MPWin32Cls
    {

        /// <summary>
        /// COLORONCOLOR is a mode for SetStretchBltMode, COLOR_WINDOW an index for
        /// GetSysColorBrush, SRCCOPY a raster operation for BitBlt and StretchBlt, WHITE_BRUSH an
        /// argument for GetStockObject, and OBJ_BITMAP an object type for GetCurrentObject.
        /// </summary>
        public const int COLORONCOLOR = 3;
        public const int COLOR_WINDOW = 5;
        public const int SRCCOPY = 0x00CC0020;
        public const int WHITE_BRUSH = 0;
        public const int OBJ_BITMAP = 7;
        /// <summary>
        /// Keydown
        /// </summary>
        public const int WM_KEYDOWN = 0x0100;
        /// <summary>
        /// Char
        /// </summary>
        public const int WM_CHAR = 0x0102;
        /// <summary>
        /// esc key
        /// </summary>
        public const int VK_ESC = 0x1B;

         

        /// <summary>
        /// CharSet.Auto binds the wide-character entry points on current Windows. When no window
        /// matches, the returned handle is IntPtr.Zero.
        /// </summary>
        [DllImport("User32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        public static extern IntPtr FindWindow(string classname, string windowname);

        [DllImport("User32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        public static extern IntPtr FindWindowEx(IntPtr hWndParent, IntPtr hWndChildAfter, string classname, string windowname);

        /// <summary>
        /// The callback is typed as System.Delegate, so the compiler does not check it; the
        /// delegate passed must match the native enumeration callback, taking a window handle and
        /// an lParam and returning bool.
        /// </summary>
        [DllImport("User32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        public static extern bool EnumChildWindows(IntPtr hWndParent, System.Delegate lpEnumFunc, int lParam);

        /// <summary>
        /// The StringBuilder's capacity must be at least nMaxCount, which includes the terminating
        /// null. For a title of GetWindowTextLength = 5, pass a capacity and count of 6.
        /// </summary>
        [DllImport("User32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        public static extern int GetWindowText(IntPtr hWnd, System.Text.StringBuilder s, int nMaxCount);

        [DllImport("User32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        public static extern int GetWindowTextLength(IntPtr hwnd);

        [DllImport("User32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        public static extern int GetClassName(IntPtr hwnd, System.Text.StringBuilder s, int nMaxCount);

        /// <summary>
        /// SetWindowLong returns the previous value at nIndex. When that value is a window
        /// procedure, keep it, because CallWindowProc needs it to forward messages to the earlier
        /// procedure.
        /// </summary>
        [DllImport("User32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        public static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        [DllImport("User32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        public static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("User32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        public static extern int CallWindowProc(IntPtr prevWndFunc, IntPtr hWnd, uint msg, int wParam, int lParam);

        [DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        public static extern IntPtr GetWindowDC(int ptr);

        /// <summary>
        /// A DC obtained here or from GetWindowDC must be returned with ReleaseDC, not DeleteDC.
        /// </summary>
        [DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        public static extern IntPtr GetDC(int hWnd);

        [DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        public static extern IntPtr ReleaseDC(IntPtr hWnd, IntPtr hDc);

        /// <summary>
        /// tagRECT comes from ESRI.ArcGIS.Display. Client coordinates start at 0,0, so right and
        /// bottom equal the client width and height.
        /// </summary>
        [DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        public static extern bool GetClientRect(IntPtr hWnd, out tagRECT lpRect);

        [DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        public static extern int FillRect(IntPtr hDC, ref tagRECT rect, IntPtr hBrush);

        [DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        public static extern IntPtr SetParent(IntPtr hWndChild, IntPtr hWndNewParent);

        [DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        public static extern IntPtr GetCursor();

        [DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        public static extern IntPtr SetCursor(IntPtr hCursor);

        [DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        public static extern IntPtr LoadCursor(IntPtr hInstance, IntPtr cursorName);

        [DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        public static extern int ShowCursor(bool bShow);

        /// <summary>
        /// The brush returned here belongs to the system and does not need DeleteObject.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr GetSysColorBrush(int nIndex);

        /// <summary>
        /// SendMessage blocks until the target window has processed the message. For WM_KEYDOWN and
        /// WM_CHAR, wParam carries the key or character code, such as VK_ESC.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]  
         public static extern int SendMessage(IntPtr hWnd, uint Msg, int wParam, int lParam);

        [DllImport("gdi32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        public static extern IntPtr DeleteDC(IntPtr hDc);

        /// <summary>
        /// Despite the parameter name, this takes any GDI object handle. Deselect an object from
        /// its DC before deleting it.
        /// </summary>
        [DllImport("gdi32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        public static extern IntPtr DeleteObject(IntPtr hDc);

        [DllImport("gdi32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        public static extern bool BitBlt(IntPtr hdcDest, int xDest, int yDest, int wDest, int hDest, IntPtr hdcSource, int xSrc, int ySrc, int RasterOp);

        /// <summary>
        /// StretchBlt scales the source rectangle to the destination rectangle. When shrinking, the
        /// mode set by SetStretchBltMode decides how source pixels are combined; COLORONCOLOR drops
        /// rows and columns.
        /// </summary>
        [DllImport("gdi32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        public static extern bool StretchBlt(IntPtr hdcDest, int xDest, int yDest, int wDest, int hDest, IntPtr hdcSource, int xSrc, int ySrc, int wSrc, int hSrc, int RasterOp);

        [DllImport("gdi32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        public static extern IntPtr CreateCompatibleBitmap(IntPtr hdc, int nWidth, int nHeight);

        /// <summary>
        /// A memory DC from CreateCompatibleDC needs a bitmap from CreateCompatibleBitmap selected
        /// into it before it can be drawn on. SelectObject returns the object it replaced.
        /// </summary>
        [DllImport("gdi32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        public static extern IntPtr CreateCompatibleDC(IntPtr hdc);

        /// <summary>
        /// lpvObject must point to unmanaged memory of at least cbBuffer bytes, which GetObject
        /// fills with the object's description.
        /// </summary>
        [DllImport("gdi32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        public static extern IntPtr GetObject(IntPtr hgdiObj, int cbBuffer, IntPtr lpvObject);

        [DllImport("gdi32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        public static extern IntPtr SelectObject(IntPtr hdc, IntPtr bmp);

        [DllImport("gdi32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        public static extern int SetStretchBltMode(IntPtr hdc, int iStretchMode);

        [DllImport("gdi32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        public static extern IntPtr GetStockObject(int fnObject);

        [DllImport("gdi32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        public static extern IntPtr GetCurrentObject(IntPtr hdc, UInt32 uObjectType);

        /// <summary>
        /// The result is milliseconds since system start. As a signed int it turns negative after
        /// 2147483647 ms, about 24.8 days, so compare tick values by subtraction rather than by
        /// magnitude.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        public static extern int GetTickCount();

    }
}
