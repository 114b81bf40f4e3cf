/*
 * Stand-in for Windows' setupapi.dll on Linux (stubs/setupapi).
 * Built by setupapi.targets into libsetupapi.so beside BELLATIA.dll, where Mono finds it for
 * [DllImport("setupapi.dll")] in TDeviceInfo (003 nsHardware). It answers the five SetupDi* calls
 * TDeviceInfo makes, with the signatures declared there, from this machine's real devices:
 *   Net       - network adapters of /sys/class/net that are hardware (have a device link)
 *   Processor - the processors listed in /proc/cpuinfo
 *   Display   - the graphics cards of /sys/class/drm (cardN)
 * Properties: SPDRP_DEVICEDESC (0), SPDRP_HARDWAREID (1), SPDRP_FRIENDLYNAME (12).
 * A device-set handle is a small number (slot + 1), so it fits in 32 bits.
 */
#include <ctype.h>
#include <dirent.h>
#include <libgen.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <unistd.h>

typedef int BOOL;
typedef struct { uint32_t Data1; uint16_t Data2, Data3; uint8_t Data4[8]; } GUID;
/* SP_DEVINFO_DATA as TDevInfoData lays it out (cbSize 28) */
typedef struct { uint32_t cbSize; GUID ClassGuid; uint32_t DevInst; uint32_t Reserved; } SP_DEVINFO_DATA;

enum { DESC, HWID, FRIENDLY, PROPS };
typedef struct { char prop[PROPS][256]; } DEVICE;
typedef struct { volatile int used; GUID guid; uint32_t count; DEVICE *dev; } DEVSET;

#define MAX_SETS 64
static DEVSET sets[MAX_SETS];

static DEVICE *add_device(DEVSET *s)
{
    s->dev = realloc(s->dev, (s->count + 1) * sizeof(DEVICE));
    memset(&s->dev[s->count], 0, sizeof(DEVICE));
    return &s->dev[s->count++];
}

/* first line of a file, without the line end; empty when unreadable */
static char *read_line(const char *path, char *buf, size_t size)
{
    FILE *f = fopen(path, "r");
    buf[0] = 0;
    if (f) {
        if (!fgets(buf, (int)size, f)) buf[0] = 0;
        fclose(f);
    }
    buf[strcspn(buf, "\r\n")] = 0;
    return buf;
}

/* name of the kernel driver bound to <dir>/device, empty when none */
static char *driver_name(const char *dir, char *buf, size_t size)
{
    char path[512], link[512];
    ssize_t n;
    snprintf(path, sizeof path, "%s/device/driver", dir);
    buf[0] = 0;
    if ((n = readlink(path, link, sizeof link - 1)) > 0) {
        link[n] = 0;
        snprintf(buf, size, "%s", basename(link));
    }
    return buf;
}

static void list_net(DEVSET *s)
{
    struct dirent **e;
    int n = scandir("/sys/class/net", &e, NULL, alphasort);
    for (int i = 0; i < n; i++) {
        char dir[512], path[600];
        snprintf(dir, sizeof dir, "/sys/class/net/%s", e[i]->d_name);
        snprintf(path, sizeof path, "%s/device", dir);
        if (e[i]->d_name[0] != '.' && access(path, F_OK) == 0) {
            DEVICE *d = add_device(s);
            snprintf(path, sizeof path, "%s/address", dir);
            read_line(path, d->prop[HWID], sizeof d->prop[HWID]);
            driver_name(dir, d->prop[DESC], sizeof d->prop[DESC]);
            snprintf(d->prop[FRIENDLY], sizeof d->prop[FRIENDLY], "%s", e[i]->d_name);
            if (!d->prop[DESC][0]) snprintf(d->prop[DESC], sizeof d->prop[DESC], "%s", e[i]->d_name);
        }
        free(e[i]);
    }
    if (n > 0) free(e);
}

static void list_display(DEVSET *s)
{
    struct dirent **e;
    int n = scandir("/sys/class/drm", &e, NULL, alphasort);
    for (int i = 0; i < n; i++) {
        char dir[512], path[600];
        int k, len = (int)strlen(e[i]->d_name);
        if (sscanf(e[i]->d_name, "card%d%n", &k, &len) == 1 && e[i]->d_name[len] == 0) {
            DEVICE *d = add_device(s);
            snprintf(dir, sizeof dir, "/sys/class/drm/%s", e[i]->d_name);
            snprintf(path, sizeof path, "%s/device/modalias", dir);
            if (!read_line(path, d->prop[HWID], sizeof d->prop[HWID])[0])
                snprintf(d->prop[HWID], sizeof d->prop[HWID], "DRM\\%.250s", e[i]->d_name);
            driver_name(dir, d->prop[DESC], sizeof d->prop[DESC]);
            snprintf(d->prop[FRIENDLY], sizeof d->prop[FRIENDLY], "%s", e[i]->d_name);
            if (!d->prop[DESC][0]) snprintf(d->prop[DESC], sizeof d->prop[DESC], "%s", e[i]->d_name);
        }
        free(e[i]);
    }
    if (n > 0) free(e);
}

/* one device per "processor" block; the hardware ID from the fields naming the model (x86 and ARM) */
static void list_processor(DEVSET *s)
{
    static const char *id_keys[] = { "vendor_id", "cpu family", "model", "stepping", "CPU implementer",
        "CPU architecture", "CPU variant", "CPU part", "CPU revision", "cpu", "revision", "uarch", NULL };
    char line[1024];
    DEVICE *d = NULL;
    FILE *f = fopen("/proc/cpuinfo", "r");
    if (!f) return;
    while (fgets(line, sizeof line, f)) {
        char *colon = strchr(line, ':'), *key = line, *value, *end;
        if (!colon) continue;
        *colon = 0;
        for (end = colon; end > key && isspace((unsigned char)end[-1]); ) *--end = 0;
        for (value = colon + 1; isspace((unsigned char)*value); value++) ;
        value[strcspn(value, "\r\n")] = 0;
        if (strcmp(key, "processor") == 0) {
            d = add_device(s);
            strcpy(d->prop[HWID], "CPU");
            strcpy(d->prop[DESC], "Processor");
        } else if (d && strcmp(key, "model name") == 0) {
            snprintf(d->prop[DESC], sizeof d->prop[DESC], "%s", value);
        } else if (d) {
            for (int i = 0; id_keys[i]; i++)
                if (strcmp(key, id_keys[i]) == 0) {
                    size_t len = strlen(d->prop[HWID]);
                    snprintf(d->prop[HWID] + len, sizeof d->prop[HWID] - len, "%s%s", len == 3 ? "\\" : "_", value);
                }
        }
    }
    fclose(f);
    for (uint32_t i = 0; i < s->count; i++)
        snprintf(s->dev[i].prop[FRIENDLY], sizeof s->dev[i].prop[FRIENDLY], "%s", s->dev[i].prop[DESC]);
}

static const struct { const char *name; GUID guid; void (*list)(DEVSET *); } classes[] = {
    { "Net",       { 0x4d36e972, 0xe325, 0x11ce, { 0xbf, 0xc1, 0x08, 0x00, 0x2b, 0xe1, 0x03, 0x18 } }, list_net },
    { "Processor", { 0x50127dc3, 0x0f36, 0x415e, { 0xa6, 0xcc, 0x4c, 0xb3, 0xbe, 0x91, 0x0b, 0x65 } }, list_processor },
    { "Display",   { 0x4d36e968, 0xe325, 0x11ce, { 0xbf, 0xc1, 0x08, 0x00, 0x2b, 0xe1, 0x03, 0x18 } }, list_display },
};
#define CLASS_COUNT (sizeof classes / sizeof classes[0])

static DEVSET *get_set(intptr_t handle)
{
    return handle > 0 && handle <= MAX_SETS && sets[handle - 1].used ? &sets[handle - 1] : NULL;
}

BOOL SetupDiClassGuidsFromNameA(const char *ClassName, GUID *ClassGuidList, uint32_t ClassGuidListSize, uint32_t *RequiredSize)
{
    for (size_t c = 0; c < CLASS_COUNT; c++)
        if (ClassName && strcasecmp(ClassName, classes[c].name) == 0) {
            *RequiredSize = 1;
            if (ClassGuidListSize < 1) return 0;
            ClassGuidList[0] = classes[c].guid;
            return 1;
        }
    *RequiredSize = 0;
    return 0;
}

intptr_t SetupDiGetClassDevsA(const GUID *ClassGuid, uint32_t Enumerator, intptr_t hwndParent, uint32_t Flags)
{
    for (size_t c = 0; c < CLASS_COUNT; c++)
        if (memcmp(ClassGuid, &classes[c].guid, sizeof(GUID)) == 0)
            for (int i = 0; i < MAX_SETS; i++)
                if (__sync_bool_compare_and_swap(&sets[i].used, 0, 1)) {
                    sets[i].guid = classes[c].guid;
                    sets[i].count = 0;
                    sets[i].dev = NULL;
                    classes[c].list(&sets[i]);
                    return i + 1;
                }
    return -1; /* INVALID_HANDLE_VALUE */
}

BOOL SetupDiEnumDeviceInfo(intptr_t DeviceInfoSet, uint32_t MemberIndex, SP_DEVINFO_DATA *DeviceInfoData)
{
    DEVSET *s = get_set(DeviceInfoSet);
    if (!s || MemberIndex >= s->count) return 0; /* ERROR_NO_MORE_ITEMS */
    DeviceInfoData->ClassGuid = s->guid;
    DeviceInfoData->DevInst = MemberIndex + 1;
    return 1;
}

/* PropertyRegDataType and RequiredSize are declared by value in TDeviceInfo and go unused */
BOOL SetupDiGetDeviceRegistryPropertyA(intptr_t DeviceInfoSet, SP_DEVINFO_DATA *DeviceInfoData, uint32_t Property,
    uint32_t PropertyRegDataType, char *PropertyBuffer, uint32_t PropertyBufferSize, intptr_t RequiredSize)
{
    DEVSET *s = get_set(DeviceInfoSet);
    uint32_t i = DeviceInfoData->DevInst - 1; /* as SetupDiEnumDeviceInfo set it */
    int p = Property == 0 ? DESC : Property == 1 ? HWID : Property == 12 ? FRIENDLY : -1;
    if (!s || p < 0 || i >= s->count || PropertyBufferSize == 0) return 0;
    snprintf(PropertyBuffer, PropertyBufferSize, "%s", s->dev[i].prop[p]);
    return 1;
}

BOOL SetupDiDestroyDeviceInfoList(intptr_t DeviceInfoSet)
{
    DEVSET *s = get_set(DeviceInfoSet);
    if (!s) return 0;
    free(s->dev);
    s->dev = NULL;
    s->used = 0;
    return 1;
}
