/* Stand-in for Windows' user32.dll (host program; cannot run here), built as libuser32.so.
   Only the four functions SYTERIAClient imports; none of them does anything. */

void DisableProcessWindowsGhosting(void)
{
}

int GetScrollPos(void *hWnd, int nBar)
{
    return 0;
}

/* The C# side declares bool SendMessage(IntPtr, uint, int, int). */
int SendMessage(void *hWnd, unsigned int Msg, int wParam, int lParam)
{
    return 0;
}

int LockWindowUpdate(void *hWnd)
{
    return 1;
}
