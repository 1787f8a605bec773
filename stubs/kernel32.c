/* Stand-in for kernel32.dll's GlobalMemoryStatusEx, for running under Mono off Windows.
   Fills the struct as RamMonitor lays it out, from /proc/meminfo. */
#include <stdint.h>
#include <stdio.h>

typedef struct {
    uint32_t dwLength, dwMemoryLoad;
    uint64_t ullTotalPhys, ullAvailPhys;
    uint64_t ullTotalPageFile, ullAvailPageFile;
    uint64_t ullTotalVirtual, ullAvailVirtual, ullAvailExtendedVirtual;
} MEMORYSTATUSEX;

int GlobalMemoryStatusEx(MEMORYSTATUSEX *ms)
{
    FILE *f = fopen("/proc/meminfo", "r");
    if (!f) return 0;
    char line[256];
    unsigned long long kb, total = 0, avail = 0;
    while (fgets(line, sizeof line, f)) {
        if (sscanf(line, "MemTotal: %llu", &kb) == 1) total = kb;
        else if (sscanf(line, "MemAvailable: %llu", &kb) == 1) avail = kb;
    }
    fclose(f);
    ms->ullTotalPhys = total * 1024;
    ms->ullAvailPhys = avail * 1024;
    ms->dwMemoryLoad = total ? (uint32_t)((total - avail) * 100 / total) : 0;
    return total != 0;
}
