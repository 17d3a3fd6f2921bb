/*
 * Stands in for the user32.dll entries the script view (004 NativeMethods.cs) calls, which Mono
 * does not have. AnySerialPort.IDE.dll.config maps user32.dll to this library with a dllmap, so
 * the whole dll comes here: SendMessage is answered too, as Mono's own fallback answers it.
 * The script view is taken as scrolled to the top: scroll positions read 0 and setting one or
 * posting a scroll message does nothing.
 */

int GetScrollPos(int hWnd, int nBar) { return 0; }

int SetScrollPos(void *hWnd, int nBar, int nPos, int bRedraw) { return 0; }

int PostMessageA(void *hWnd, int msg, int wParam, int lParam) { return 0; }

void *SendMessage(void *hWnd, int msg, void *wParam, void *lParam) { return 0; }
