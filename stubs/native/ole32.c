/*
 * Stand-in for the Windows ole32.dll, which does not exist under Mono: only the function Mono's own
 * COM support calls when an object of a class deriving from the stand-ins' COM base type
 * (stubs/ComObject) is created. Mono looks ole32.dll up for its corlib, where an assembly's
 * <dllmap> does not reach: the Redemption stand-in maps it for the process (mono_dllmap_insert).
 */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

typedef int32_t HRESULT;
typedef struct { uint32_t data1; uint16_t data2, data3; uint8_t data4[8]; } GUID;

#define S_OK ((HRESULT)0)
#define E_NOINTERFACE ((HRESULT)0x80004002)
#define E_OUTOFMEMORY ((HRESULT)0x8007000E)

static const GUID IID_IUnknown = { 0, 0, 0, { 0xC0, 0, 0, 0, 0, 0, 0, 0x46 } };

typedef struct Unknown Unknown;
typedef struct
{
    HRESULT (*QueryInterface)(Unknown *self, const GUID *iid, void **out);
    uint32_t (*AddRef)(Unknown *self);
    uint32_t (*Release)(Unknown *self);
} UnknownVtbl;

/* The COM object behind a stand-in object: an IUnknown counting its references and nothing more,
   since the stand-in's members are managed code. */
struct Unknown
{
    const UnknownVtbl *vtbl;
    uint32_t count;
};

static uint32_t add_ref(Unknown *self)
{
    return __atomic_add_fetch(&self->count, 1, __ATOMIC_SEQ_CST);
}

static uint32_t release(Unknown *self)
{
    uint32_t count = __atomic_sub_fetch(&self->count, 1, __ATOMIC_SEQ_CST);
    if (count == 0)
        free(self);
    return count;
}

/* Only IUnknown is answered: a cast to an interface the stand-in class does not implement fails,
   as with a real object that lacks it. */
static HRESULT query_interface(Unknown *self, const GUID *iid, void **out)
{
    if (memcmp(iid, &IID_IUnknown, sizeof(GUID)) != 0)
    {
        *out = NULL;
        return E_NOINTERFACE;
    }
    add_ref(self);
    *out = self;
    return S_OK;
}

static const UnknownVtbl unknown_vtbl = { query_interface, add_ref, release };

/*
 * HRESULT CoCreateInstance(REFCLSID rclsid, LPUNKNOWN pUnkOuter, DWORD dwClsContext, REFIID riid, LPVOID *ppv)
 * Every class id gets a new IUnknown of one reference, asked for as IUnknown (as Mono does).
 */
HRESULT CoCreateInstance(const GUID *clsid, void *outer, uint32_t context, const GUID *iid, void **out)
{
    Unknown *unknown;
    (void)clsid;
    (void)outer;
    (void)context;
    *out = NULL;
    if (memcmp(iid, &IID_IUnknown, sizeof(GUID)) != 0)
        return E_NOINTERFACE;
    unknown = malloc(sizeof(Unknown));
    if (unknown == NULL)
        return E_OUTOFMEMORY;
    unknown->vtbl = &unknown_vtbl;
    unknown->count = 1;
    *out = unknown;
    return S_OK;
}
