/* Stand-in for Windows' ole32.dll (host program; cannot run here), built as libole32.so.
   It keeps the running object table that the Excel stand-in hands in (a managed table passed
   as an interface pointer) and hands it out again. Until one is handed in, no Excel has run in
   this process, and it hands out an empty table, as Windows does when nothing is registered. */

#include <stddef.h>
#include <string.h>

static void *s_rot = NULL;

void SetRunningObjectTable(void *rot)
{
    s_rot = rot;
}

/* The empty table and its enumerator: static objects whose reference counts do nothing.
   QueryInterface answers IUnknown ({00000000-...}), IRunningObjectTable ({00000010-...}) and
   IEnumMoniker ({00000102-...}), all of the form {000000xx-0000-0000-C000-000000000046}. */
typedef struct { void **vtbl; } Object;
static const unsigned char com_tail[12] = { 0, 0, 0, 0, 0xC0, 0, 0, 0, 0, 0, 0, 0x46 };

static int QueryInterface(Object *self, const unsigned int *iid, void **ppv)
{
    unsigned int id = iid[0];
    if (memcmp(iid + 1, com_tail, 12) == 0 && (id == 0 || id == 0x10 || id == 0x102))
    {
        *ppv = self;
        return 0;
    }
    *ppv = NULL;
    return (int)0x80004002; /* E_NOINTERFACE */
}
static unsigned int AddRef(Object *self) { return 1; }
static unsigned int Release(Object *self) { return 1; }
static int NotImplemented(void) { return (int)0x80004001; /* E_NOTIMPL */ }

/* IEnumMoniker::Next: nothing to fetch, S_FALSE. */
static int Next(Object *self, unsigned int celt, void **monikers, unsigned int *fetched)
{
    if (fetched != NULL) *fetched = 0;
    return 1;
}
static void *enum_vtbl[] = { QueryInterface, AddRef, Release, Next, NotImplemented, NotImplemented, NotImplemented };
static Object empty_enum = { enum_vtbl };

/* IRunningObjectTable::EnumRunning */
static int EnumRunning(Object *self, void **ppenum)
{
    *ppenum = &empty_enum;
    return 0;
}
static void *rot_vtbl[] = { QueryInterface, AddRef, Release, NotImplemented, NotImplemented, NotImplemented,
                            NotImplemented, NotImplemented, NotImplemented, EnumRunning };
static Object empty_rot = { rot_vtbl };

/* Like the real function, the pointer handed out is AddRef'ed (IUnknown::AddRef, the second
   vtable entry): the caller's marshaller releases it, and without this the second call would
   find the table already released. */
void GetRunningObjectTable(int reserved, void **prot)
{
    typedef unsigned int (*AddRefFn)(void *self);
    if (s_rot == NULL)
    {
        *prot = &empty_rot;
        return;
    }
    ((AddRefFn)(*(void ***)s_rot)[1])(s_rot);
    *prot = s_rot;
}

int CreateBindCtx(unsigned int reserved, void **ppbc)
{
    *ppbc = NULL;
    return 0;
}
