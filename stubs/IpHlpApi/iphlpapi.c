/* Stand-in for Windows' iphlpapi.dll (not the real library, which Mono on Linux lacks): only SendARP, which
 * the data-access layer calls to find a host's MAC address. Mono loads this as libiphlpapi.so through the
 * dllmap in src/DataAccess.dll.config. It answers from this machine's own interfaces and from the kernel's
 * ARP table (/proc/net/arp); unlike Windows it sends no ARP request of its own. */
#include <ifaddrs.h>
#include <net/if.h>
#include <netinet/in.h>
#include <netpacket/packet.h>
#include <arpa/inet.h>
#include <stdint.h>
#include <stdio.h>
#include <string.h>
#include <sys/ioctl.h>
#include <sys/socket.h>
#include <unistd.h>

#define NO_ERROR 0
#define ERROR_GEN_FAILURE 31
#define ERROR_BAD_NET_NAME 67
#define ERROR_INVALID_PARAMETER 87
#define ERROR_BUFFER_OVERFLOW 111

/* The hardware address of the named interface; 0 when found. */
static int interface_mac(const char *name, unsigned char mac[6])
{
    struct ifreq req;
    int fd = socket(AF_INET, SOCK_DGRAM, 0);
    if (fd < 0)
        return -1;
    memset(&req, 0, sizeof req);
    strncpy(req.ifr_name, name, IFNAMSIZ - 1);
    int rc = ioctl(fd, SIOCGIFHWADDR, &req);
    close(fd);
    if (rc != 0)
        return -1;
    memcpy(mac, req.ifr_hwaddr.sa_data, 6);
    return 0;
}

/* The MAC of this machine's interface that holds the address dest (network byte order); 0 when found. */
static int own_mac(uint32_t dest, unsigned char mac[6])
{
    struct ifaddrs *list, *a;
    int found = -1;
    if (getifaddrs(&list) != 0)
        return -1;
    for (a = list; a != NULL && found != 0; a = a->ifa_next)
        if (a->ifa_addr != NULL && a->ifa_addr->sa_family == AF_INET
            && ((struct sockaddr_in *)a->ifa_addr)->sin_addr.s_addr == dest)
            found = interface_mac(a->ifa_name, mac);
    freeifaddrs(list);
    return found;
}

/* The MAC that the kernel's ARP table holds for dest; 0 when a complete entry is there. */
static int arp_table_mac(uint32_t dest, unsigned char mac[6])
{
    char line[256], ip[64], hw[64];
    unsigned int type, flags, m[6];
    struct in_addr addr;
    int found = -1;
    FILE *arp = fopen("/proc/net/arp", "r");
    if (arp == NULL)
        return -1;
    if (fgets(line, sizeof line, arp) == NULL) { /* heading */
        fclose(arp);
        return -1;
    }
    while (found != 0 && fgets(line, sizeof line, arp) != NULL)
    {
        if (sscanf(line, "%63s 0x%x 0x%x %63s", ip, &type, &flags, hw) != 4 || inet_aton(ip, &addr) == 0)
            continue;
        if (addr.s_addr != dest || (flags & 0x2) == 0) /* ATF_COM: the entry is complete */
            continue;
        if (sscanf(hw, "%x:%x:%x:%x:%x:%x", &m[0], &m[1], &m[2], &m[3], &m[4], &m[5]) == 6)
        {
            for (int i = 0; i < 6; i++)
                mac[i] = (unsigned char)m[i];
            found = 0;
        }
    }
    fclose(arp);
    return found;
}

/* DWORD SendARP(IPAddr DestIP, IPAddr SrcIP, PVOID pMacAddr, PULONG PhyAddrLen): addresses in network byte order. */
uint32_t SendARP(uint32_t destIp, uint32_t srcIp, void *macAddr, uint32_t *phyAddrLen)
{
    unsigned char mac[6];
    (void)srcIp;
    if (macAddr == NULL || phyAddrLen == NULL)
        return ERROR_INVALID_PARAMETER;
    if (*phyAddrLen < 6)
        return ERROR_BUFFER_OVERFLOW;
    if (destIp == 0 || destIp == 0xFFFFFFFFu)
        return ERROR_GEN_FAILURE;
    if (own_mac(destIp, mac) != 0 && arp_table_mac(destIp, mac) != 0)
    {
        *phyAddrLen = 0;
        return ERROR_BAD_NET_NAME;
    }
    memcpy(macAddr, mac, 6);
    *phyAddrLen = 6;
    return NO_ERROR;
}
