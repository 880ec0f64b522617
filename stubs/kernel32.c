/*
 * Stand-in for a wireless adapter's NDIS driver, reached through Windows' kernel32.dll
 * (CreateFileW, DeviceIoControl, CloseHandle) as DeviceIO.cs calls them under Mono on Linux.
 * There is no wireless adapter here: "\\.\<interface name>" opens any interface of this machine,
 * and OID_802_11_BSSID_LIST is answered from the access point list in the file named by the
 * environment variable WLAN_AP_LIST, one access point a line:
 *     SSID,MAC,RSSI dBm,frequency kHz,privacy,FH|DS|OFDM5|OFDM24,IBSS|Infrastructure|AutoUnknown,rates in Mbps (1/2/5.5/11)
 * Lines starting with # are skipped. Without the variable or the file, the query fails as it
 * does for an adapter that is not wireless; a buffer too small for the list fails too.
 */
#include <errno.h>
#include <net/if.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define IOCTL_NDIS_QUERY_GLOBAL_STATS 0x00170002
#define OID_802_11_BSSID_LIST 0x0D010217
#define MAX_ENTRIES 256

typedef struct {
    uint32_t Length;
    uint8_t MacAddress[6];
    uint8_t Reserved[2];
    uint32_t SsidLength;
    uint8_t Ssid[32];
    uint32_t Privacy;
    int32_t Rssi;
    uint32_t NetworkTypeInUse;
    uint32_t ConfigLength, BeaconPeriod, ATIMWindow, DSConfig;
    uint32_t FHLength, HopPattern, HopSet, DwellTime;
    uint32_t InfrastructureMode;
    uint8_t SupportedRates[8];
} NDIS_WLAN_BSSID; /* 104 bytes */

static const char *NETWORK_TYPES[] = { "FH", "DS", "OFDM5", "OFDM24", NULL };
static const char *INFRASTRUCTURE_MODES[] = { "IBSS", "Infrastructure", "AutoUnknown", NULL };

static int lookup(const char **names, const char *text)
{
    int i;
    for (i = 0; names[i] != NULL; i++)
        if (strcmp(names[i], text) == 0)
            return i;
    return -1;
}

/* One line of the list into an entry; 0 for a line that isn't an access point. */
static int parse_line(char *line, NDIS_WLAN_BSSID *e)
{
    char *field[8], *rate;
    int i, n = 0;
    unsigned int mac[6];

    line[strcspn(line, "\r\n")] = 0;
    if (line[0] == '#' || line[0] == 0)
        return 0;
    for (i = 0; i < 8; i++)
        if ((field[i] = strsep(&line, ",")) == NULL)
            return 0;
    memset(e, 0, sizeof *e);
    e->Length = sizeof *e;
    e->SsidLength = (uint32_t)(strlen(field[0]) < 32 ? strlen(field[0]) : 32);
    memcpy(e->Ssid, field[0], e->SsidLength);
    if (sscanf(field[1], "%x:%x:%x:%x:%x:%x", &mac[0], &mac[1], &mac[2], &mac[3], &mac[4], &mac[5]) != 6)
        return 0;
    for (i = 0; i < 6; i++)
        e->MacAddress[i] = (uint8_t)mac[i];
    e->Rssi = atoi(field[2]);
    e->ConfigLength = 32;
    e->DSConfig = (uint32_t)strtoul(field[3], NULL, 10);
    e->FHLength = 16;
    e->Privacy = (uint32_t)strtoul(field[4], NULL, 10);
    if ((i = lookup(NETWORK_TYPES, field[5])) < 0)
        return 0;
    e->NetworkTypeInUse = (uint32_t)i;
    if ((i = lookup(INFRASTRUCTURE_MODES, field[6])) < 0)
        return 0;
    e->InfrastructureMode = (uint32_t)i;
    while (n < 8 && (rate = strsep(&field[7], "/")) != NULL)
        if (*rate)
            e->SupportedRates[n++] = (uint8_t)(strtod(rate, NULL) * 2 + 0.5);
    return 1;
}

void *CreateFileW(const uint16_t *lpFileName, uint32_t dwDesiredAccess, uint32_t dwShareMode, void *lpSecurityAttributes,
                  uint32_t dwCreationDisposition, uint32_t dwFlagsAndAttributes, void *hTemplateFile)
{
    char name[IF_NAMESIZE + 8];
    unsigned int i, index = 0;

    for (i = 0; i < sizeof name - 1 && lpFileName[i] != 0; i++)
        name[i] = (char)lpFileName[i];
    name[i] = 0;
    if (strncmp(name, "\\\\.\\", 4) == 0)
        index = if_nametoindex(name + 4);
    if (index == 0) {
        errno = ENOENT;
        return (void *)(intptr_t)-1;
    }
    return (void *)(uintptr_t)index;
}

int DeviceIoControl(void *hDevice, uint32_t dwIoControlCode, void *lpInBuffer, uint32_t nInBufferSize,
                    void *lpOutBuffer, uint32_t nOutBufferSize, uint32_t *lpBytesReturned, void *lpOverlapped)
{
    static NDIS_WLAN_BSSID entries[MAX_ENTRIES];
    const char *path = getenv("WLAN_AP_LIST");
    char line[512];
    uint32_t count = 0, oid = 0, needed;
    FILE *f;

    if (nInBufferSize >= 4)
        memcpy(&oid, lpInBuffer, 4);
    if (dwIoControlCode != IOCTL_NDIS_QUERY_GLOBAL_STATS || oid != OID_802_11_BSSID_LIST) {
        errno = EINVAL;
        return 0;
    }
    if (path == NULL || (f = fopen(path, "r")) == NULL) {
        errno = EOPNOTSUPP;
        return 0;
    }
    while (count < MAX_ENTRIES && fgets(line, sizeof line, f) != NULL)
        count += (uint32_t)parse_line(line, &entries[count]);
    fclose(f);
    needed = 4 + count * (uint32_t)sizeof(NDIS_WLAN_BSSID);
    if (nOutBufferSize < needed) {
        errno = ENOBUFS;
        return 0;
    }
    memcpy(lpOutBuffer, &count, 4);
    memcpy((char *)lpOutBuffer + 4, entries, count * sizeof(NDIS_WLAN_BSSID));
    if (lpBytesReturned != NULL)
        *lpBytesReturned = needed;
    return 1;
}

int CloseHandle(void *hObject)
{
    return hObject != NULL && hObject != (void *)(intptr_t)-1;
}
