/*
 * Stand-in for Windows' iphlpapi.dll under Mono on Linux (loaded for "Iphlpapi.dll" and
 * "iphlpapi.dll", see the Makefile and the README). GetIfTable and GetIpAddrTable answer as
 * IpHelper.cs calls them, with this machine's real interfaces (if_nameindex and
 * /sys/class/net/<name>/) and IPv4 addresses (getifaddrs), in the row layouts IpHelper.cs
 * declares. The description is the interface name, as Mono's NetworkInterface.Description is.
 */
#include <ifaddrs.h>
#include <net/if.h>
#include <netinet/in.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/socket.h>
#include <unistd.h>

#define NO_ERROR 0
#define ERROR_INVALID_PARAMETER 87
#define ERROR_INSUFFICIENT_BUFFER 122

typedef struct {
    uint16_t wszName[256];
    uint32_t dwIndex, dwType, dwMtu, dwSpeed, dwPhysAddrLen;
    uint8_t bPhysAddr[8];
    uint32_t dwAdminStatus, dwOperStatus, dwLastChange;
    uint32_t dwInOctets, dwInUcastPkts, dwInNUcastPkts, dwInDiscards, dwInErrors, dwInUnknownProtos;
    uint32_t dwOutOctets, dwOutUcastPkts, dwOutNUcastPkts, dwOutDiscards, dwOutErrors, dwOutQLen;
    uint32_t dwDescrLen;
    uint8_t bDescr[256];
} MIB_IFROW; /* 860 bytes */

typedef struct {
    uint32_t dwAddr, dwIndex, dwMask, dwBCastAddr, dwReasmSize;
    uint16_t unused1, wType;
} MIB_IPADDRROW; /* 24 bytes */

/* First line of /sys/class/net/<name>/<file>, or "" when it can't be read. */
static char *sys_text(const char *name, const char *file, char *buf, size_t size)
{
    char path[300];
    FILE *f;
    snprintf(path, sizeof path, "/sys/class/net/%s/%s", name, file);
    buf[0] = 0;
    if ((f = fopen(path, "r")) != NULL) {
        if (fgets(buf, (int)size, f) == NULL)
            buf[0] = 0;
        fclose(f);
    }
    buf[strcspn(buf, "\n")] = 0;
    return buf;
}

/* A number from /sys; unreadable or negative values (an unknown speed is -1) give 0. */
static unsigned long long sys_num(const char *name, const char *file)
{
    char buf[64];
    long long v = strtoll(sys_text(name, file, buf, sizeof buf), NULL, 0);
    return v < 0 ? 0 : (unsigned long long)v;
}

static uint32_t if_type(const char *name)
{
    char path[300];
    switch (sys_num(name, "type")) {
    case 1: /* ARPHRD_ETHER: wireless adapters have a wireless/ folder */
        snprintf(path, sizeof path, "/sys/class/net/%s/wireless", name);
        return access(path, F_OK) == 0 ? 71 : 6;
    case 512: return 23;                 /* PPP */
    case 772: return 24;                 /* loopback */
    case 768: case 776: case 778: case 65534: return 131;  /* tunnels */
    default: return 1;
    }
}

static uint32_t oper_status(const char *name, unsigned long long flags)
{
    char buf[32];
    sys_text(name, "operstate", buf, sizeof buf);
    if (!(flags & IFF_UP)) return 0;                                      /* disabled */
    if (strcmp(buf, "up") == 0) return 5;
    if (strcmp(buf, "unknown") == 0 && (flags & IFF_RUNNING)) return 5;  /* loopback */
    if (strcmp(buf, "dormant") == 0) return 3;
    return 2;                                                             /* no carrier */
}

static void fill_ifrow(MIB_IFROW *r, unsigned index, const char *name)
{
    char buf[64], *p;
    unsigned long long flags = sys_num(name, "flags");
    unsigned long long speed = sys_num(name, "speed") * 1000000ULL;
    size_t i, len = strlen(name);

    memset(r, 0, sizeof *r);
    for (i = 0; i < len && i < 255; i++)
        r->wszName[i] = (unsigned char)name[i];
    r->dwIndex = index;
    r->dwType = if_type(name);
    r->dwMtu = (uint32_t)sys_num(name, "mtu");
    r->dwSpeed = speed > UINT32_MAX ? UINT32_MAX : (uint32_t)speed;
    p = sys_text(name, "address", buf, sizeof buf);
    while (r->dwPhysAddrLen < 8 && *p) {
        r->bPhysAddr[r->dwPhysAddrLen++] = (uint8_t)strtoul(p, &p, 16);
        if (*p == ':') p++;
    }
    r->dwAdminStatus = (flags & IFF_UP) ? 1 : 2;
    r->dwOperStatus = oper_status(name, flags);
    r->dwInOctets = (uint32_t)sys_num(name, "statistics/rx_bytes");
    r->dwInNUcastPkts = (uint32_t)sys_num(name, "statistics/multicast");
    r->dwInUcastPkts = (uint32_t)sys_num(name, "statistics/rx_packets") - r->dwInNUcastPkts;
    r->dwInDiscards = (uint32_t)sys_num(name, "statistics/rx_dropped");
    r->dwInErrors = (uint32_t)sys_num(name, "statistics/rx_errors");
    r->dwInUnknownProtos = (uint32_t)sys_num(name, "statistics/rx_nohandler");
    r->dwOutOctets = (uint32_t)sys_num(name, "statistics/tx_bytes");
    r->dwOutUcastPkts = (uint32_t)sys_num(name, "statistics/tx_packets");
    r->dwOutDiscards = (uint32_t)sys_num(name, "statistics/tx_dropped");
    r->dwOutErrors = (uint32_t)sys_num(name, "statistics/tx_errors");
    r->dwOutQLen = (uint32_t)sys_num(name, "tx_queue_len");
    memcpy(r->bDescr, name, len < 255 ? len : 255);
    r->dwDescrLen = (uint32_t)(len < 255 ? len : 255) + 1;
}

int GetIfTable(void *pIfTable, uint32_t *pdwSize, int bOrder)
{
    struct if_nameindex *list, *ni;
    uint32_t count = 0, needed;
    MIB_IFROW row;
    (void)bOrder;   /* if_nameindex lists the interfaces in index order */

    if (pdwSize == NULL || (list = if_nameindex()) == NULL)
        return ERROR_INVALID_PARAMETER;
    for (ni = list; ni->if_index != 0; ni++)
        count++;
    needed = 4 + count * (uint32_t)sizeof(MIB_IFROW);
    if (pIfTable == NULL || *pdwSize < needed) {
        *pdwSize = needed;
        if_freenameindex(list);
        return ERROR_INSUFFICIENT_BUFFER;
    }
    memcpy(pIfTable, &count, 4);
    for (ni = list; ni->if_index != 0; ni++) {
        fill_ifrow(&row, ni->if_index, ni->if_name);
        memcpy((char *)pIfTable + 4 + (ni - list) * sizeof row, &row, sizeof row);
    }
    if_freenameindex(list);
    return NO_ERROR;
}

int GetIpAddrTable(void *pIpAddrTable, uint32_t *pdwSize, int bOrder)
{
    struct ifaddrs *list, *ifa;
    uint32_t count = 0, needed;
    MIB_IPADDRROW row;
    char *out;
    (void)bOrder;

    if (pdwSize == NULL || getifaddrs(&list) != 0)
        return ERROR_INVALID_PARAMETER;
    for (ifa = list; ifa != NULL; ifa = ifa->ifa_next)
        if (ifa->ifa_addr != NULL && ifa->ifa_addr->sa_family == AF_INET)
            count++;
    needed = 4 + count * (uint32_t)sizeof(MIB_IPADDRROW);
    if (pIpAddrTable == NULL || *pdwSize < needed) {
        *pdwSize = needed;
        freeifaddrs(list);
        return ERROR_INSUFFICIENT_BUFFER;
    }
    memcpy(pIpAddrTable, &count, 4);
    out = (char *)pIpAddrTable + 4;
    for (ifa = list; ifa != NULL; ifa = ifa->ifa_next) {
        if (ifa->ifa_addr == NULL || ifa->ifa_addr->sa_family != AF_INET)
            continue;
        memset(&row, 0, sizeof row);
        row.dwAddr = ((struct sockaddr_in *)ifa->ifa_addr)->sin_addr.s_addr;
        row.dwIndex = if_nametoindex(ifa->ifa_name);
        if (ifa->ifa_netmask != NULL)
            row.dwMask = ((struct sockaddr_in *)ifa->ifa_netmask)->sin_addr.s_addr;
        if ((ifa->ifa_flags & IFF_BROADCAST) && ifa->ifa_broadaddr != NULL)
            row.dwBCastAddr = ((struct sockaddr_in *)ifa->ifa_broadaddr)->sin_addr.s_addr;
        row.dwReasmSize = 65535;
        row.wType = 1;   /* MIB_IPADDR_PRIMARY */
        memcpy(out, &row, sizeof row);
        out += sizeof row;
    }
    freeifaddrs(list);
    return NO_ERROR;
}
