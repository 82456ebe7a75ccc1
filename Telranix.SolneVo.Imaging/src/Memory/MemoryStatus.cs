/*
 * Takes a one-time snapshot of system-wide memory figures from a MEMORYSTATUSEX result, together
 * with the current process's memory counters, and formats them as a readable report. The
 * constructor is internal, so instances come from MemoryUtil after GlobalMemoryStatusEx succeeds.
 * Each stored value is fixed at construction; only the used sizes are computed when read.
 */
using System;
using System.Text;

namespace Telranix.SolneVo.Imaging.Memory;

public sealed class MemoryStatus
{
    internal MemoryStatus(SafeNativeMethods.MEMORYSTATUSEX status)
    {
        TotalPhysicalMemorySize    = (long)status.ullTotalPhys;
        AvailablePhysicalMemorySize= (long)status.ullAvailPhys;
        TotalVirtualMemorySize     = (long)status.ullTotalVirtual;
        AvailableVirtualMemorySize = (long)status.ullAvailVirtual;
        AvailablePagedMemorySize   = (long)status.ullAvailPageFile;
        TotalPagedMemorySize       = (long)status.ullTotalPageFile;

        // Percentage of physical memory in use, from 0 to 100, as reported by Windows.
        MemoryLoad = status.dwMemoryLoad;

        // The process counters are read here once, so they reflect the moment of construction
        // rather than the time they are queried.
        var process = System.Diagnostics.Process.GetCurrentProcess();
        WorkingSet           = process.WorkingSet64;
        PeakWorkingSet       = process.PeakWorkingSet64;
        PeakPagedMemorySize  = process.PeakPagedMemorySize64;
        PeakVirtualMemorySize= process.PeakVirtualMemorySize64;
        PagedMemorySize64    = process.PagedMemorySize64;
        PrivateMemorySize64  = process.PrivateMemorySize64;
        VirtualMemorySize64  = process.VirtualMemorySize64;
    }

    public int  MemoryLoad                 { get; private set; }
    public long AvailablePagedMemorySize  { get; private set; }
    public long TotalPagedMemorySize      { get; private set; }
    public long AvailablePhysicalMemorySize { get; private set; }
    public long TotalPhysicalMemorySize   { get; private set; }
    public long AvailableVirtualMemorySize{ get; private set; }
    public long TotalVirtualMemorySize    { get; private set; }
    public long WorkingSet                { get; private set; }
    public long PeakWorkingSet            { get; private set; }
    public long PeakPagedMemorySize       { get; private set; }
    public long PeakVirtualMemorySize     { get; private set; }
    /// <summary>
    /// Each used size is derived on every read as total minus available; for example, 16,384 MB
    /// total and 6,144 MB available gives 10,240 MB used.
    /// </summary>
    public long PagedMemorySize           { get => TotalPagedMemorySize      - AvailablePagedMemorySize;      }
    public long PhysicalMemorySize        { get => TotalPhysicalMemorySize  - AvailablePhysicalMemorySize;  }
    public long VirtualMemorySize         { get => TotalVirtualMemorySize   - AvailableVirtualMemorySize;   }
    public long PagedMemorySize64         { get; private set; }
    public long PrivateMemorySize64       { get; private set; }
    public long VirtualMemorySize64       { get; private set; }

    public override string ToString()
    {
        var sb = new StringBuilder();
        // Converts bytes to mebibytes: 2,147,483,648 bytes times this factor prints as 2048.0 MB.
        const double toMB = 1.0 / 1_048_576;
        sb.AppendLine($"    Memory Load: {MemoryLoad} %");
        sb.AppendLine($"Physical Memory: {PhysicalMemorySize*toMB:F1} MB used, {AvailablePhysicalMemorySize*toMB:F1} MB available, {TotalPhysicalMemorySize*toMB:F1} MB total");
        sb.AppendLine($" Virtual Memory: {VirtualMemorySize*toMB:F1} MB used, {AvailableVirtualMemorySize*toMB:F1} MB available, {TotalVirtualMemorySize*toMB:F1} MB total");
        sb.AppendLine($"   Paged Memory: {PagedMemorySize*toMB:F1} MB used, {AvailablePagedMemorySize*toMB:F1} MB available, {TotalPagedMemorySize*toMB:F1} MB total");
        // The lines above describe the whole system; the lines below describe only the current
        // process.
        sb.AppendLine("-------------------------------------------------------------------");
        sb.AppendLine($" Private Memory: {PrivateMemorySize64*toMB:F1} MB used");
        sb.AppendLine($" Virtual Memory: {VirtualMemorySize64*toMB:F1} MB used, {PeakVirtualMemorySize*toMB:F1} MB peak");
        sb.AppendLine($"   Paged Memory: {PagedMemorySize64*toMB:F1} MB used, {PeakPagedMemorySize*toMB:F1} MB peak");
        sb.AppendLine($"    Working Set: {WorkingSet*toMB:F1} MB used, {PeakWorkingSet*toMB:F1} MB peak");
        // Unlike the other lines, the managed heap size is read when ToString runs, not at
        // construction. Passing false avoids forcing a collection first.
        sb.AppendLine($"             GC: {GC.GetTotalMemory(false)*toMB:F1} MB used");

        return sb.ToString();
    }
}
