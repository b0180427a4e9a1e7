/* Stand-in for the shell32 calls of Privaro.WinForms (NetworkBrowser) when it runs under Mono,
 * mapped by <dllmap> in Privaro.WinForms.dll.config. A plain browse "dialog" with no window: for
 * BrowseForComputer it answers this machine's name, otherwise the root folder ("/"). Item ID lists
 * are heap blocks holding a UTF-16 path, freed through the IMalloc that SHGetMalloc hands out. */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

#define S_OK 0
#define E_NOINTERFACE ((int32_t)0x80004002)
#define BIF_BROWSEFORCOMPUTER 0x1000

typedef struct IMalloc IMalloc;
typedef struct {
    int32_t (*QueryInterface)(IMalloc *self, const void *iid, void **out);
    uint32_t (*AddRef)(IMalloc *self);
    uint32_t (*Release)(IMalloc *self);
    void *(*Alloc)(IMalloc *self, size_t size);
    void *(*Realloc)(IMalloc *self, void *block, size_t size);
    void (*Free)(IMalloc *self, void *block);
    size_t (*GetSize)(IMalloc *self, void *block);
    int32_t (*DidAlloc)(IMalloc *self, void *block);
    void (*HeapMinimize)(IMalloc *self);
} IMallocVtbl;
struct IMalloc { const IMallocVtbl *vtbl; };

/* IID_IUnknown {00000000-0000-0000-C000-000000000046} and IID_IMalloc {00000002-...}. */
static int is_known_iid(const uint8_t *iid)
{
    static const uint8_t tail[12] = { 0, 0, 0, 0, 0xC0, 0, 0, 0, 0, 0, 0, 0x46 };
    return (iid[0] == 0 || iid[0] == 2) && iid[1] == 0 && iid[2] == 0 && iid[3] == 0 && memcmp(iid + 4, tail, 12) == 0;
}

static int32_t malloc_query(IMalloc *self, const void *iid, void **out)
{
    if (!is_known_iid(iid)) { *out = NULL; return E_NOINTERFACE; }
    *out = self;
    return S_OK;
}
static uint32_t malloc_addref(IMalloc *self) { (void)self; return 1; }
static uint32_t malloc_release(IMalloc *self) { (void)self; return 1; }
static void *malloc_alloc(IMalloc *self, size_t size) { (void)self; return malloc(size); }
static void *malloc_realloc(IMalloc *self, void *block, size_t size) { (void)self; return realloc(block, size); }
static void malloc_free(IMalloc *self, void *block) { (void)self; free(block); }
static size_t malloc_getsize(IMalloc *self, void *block) { (void)self; (void)block; return (size_t)-1; }
static int32_t malloc_didalloc(IMalloc *self, void *block) { (void)self; (void)block; return -1; }
static void malloc_heapminimize(IMalloc *self) { (void)self; }

static const IMallocVtbl malloc_vtbl = {
    malloc_query, malloc_addref, malloc_release, malloc_alloc, malloc_realloc,
    malloc_free, malloc_getsize, malloc_didalloc, malloc_heapminimize
};
static IMalloc shell_malloc = { &malloc_vtbl };

int32_t SHGetMalloc(IMalloc **out)
{
    *out = &shell_malloc;
    return S_OK;
}

/* An item ID list here: a heap block holding a zero-terminated UTF-16 path. */
static uint16_t *utf16_from(const char *text)
{
    size_t length = strlen(text);
    uint16_t *copy = malloc((length + 1) * sizeof(uint16_t));
    for (size_t i = 0; i <= length; i++) copy[i] = (unsigned char)text[i];
    return copy;
}

int32_t SHGetSpecialFolderLocation(void *owner, int32_t folder, void **pidl)
{
    (void)owner; (void)folder;
    *pidl = utf16_from("/");
    return S_OK;
}

/* BROWSEINFO as Win32API declares it (Unicode, sequential). */
typedef struct {
    void *hwndOwner;
    void *pidlRoot;
    void *pszDisplayName;
    const uint16_t *lpszTitle;
    int32_t ulFlags;
    void *lpfn;
    void *lParam;
    int32_t iImage;
} BROWSEINFO;

void *SHBrowseForFolder(BROWSEINFO *info)
{
    char name[256] = "/";
    if (info->ulFlags & BIF_BROWSEFORCOMPUTER) {
        if (gethostname(name, sizeof name) != 0) return NULL;
        name[sizeof name - 1] = 0;
    }
    /* The caller reads the display name with PtrToStringAuto, which is UTF-8 under Mono on this
     * platform; its buffer holds MAX_PATH (260) bytes. */
    char *display = (char *)info->pszDisplayName;
    strncpy(display, name, 259);
    display[259] = 0;
    return utf16_from(name);
}

int32_t SHGetPathFromIDList(const uint16_t *pidl, uint16_t *path)
{
    if (pidl == NULL || pidl[0] != '/') return 0;
    size_t i = 0;
    for (; pidl[i] && i < 259; i++) path[i] = pidl[i];
    path[i] = 0;
    return 1;
}
