/* Stand-in for Windows' ole32.dll (host program; cannot run here), built as libole32.so.
   It only keeps the running object table that the Excel stand-in hands in (a managed table
   passed as an interface pointer) and hands it out again. */

#include <stddef.h>

static void *s_rot = NULL;

void SetRunningObjectTable(void *rot)
{
    s_rot = rot;
}

/* Like the real function, the pointer handed out is AddRef'ed (IUnknown::AddRef, the second
   vtable entry): the caller's marshaller releases it, and without this the second call would
   find the table already released. */
void GetRunningObjectTable(int reserved, void **prot)
{
    typedef unsigned int (*AddRefFn)(void *self);
    if (s_rot != NULL)
    {
        ((AddRefFn)(*(void ***)s_rot)[1])(s_rot);
    }
    *prot = s_rot;
}

int CreateBindCtx(unsigned int reserved, void **ppbc)
{
    *ppbc = NULL;
    return 0;
}
