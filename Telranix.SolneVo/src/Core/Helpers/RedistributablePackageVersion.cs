/*
 * Runtime redistributable packages by release and architecture, numbered 0 to 17; each x86 entry
 * is even and its x64 twin is the next odd number.
 */
namespace Telranix.SolneVo.Core.Helpers
{
    public enum RedistributablePackageVersion
    {
        VC2005x86 = 0,
        VC2005x64 = 1,
        VC2008x86 = 2,
        VC2008x64 = 3,
        VC2010x86 = 4,
        VC2010x64 = 5,
        VC2012x86 = 6,
        VC2012x64 = 7,
        VC2013x86 = 8,
        VC2013x64 = 9,
        VC2015x86 = 10,
        VC2015x64 = 11,
        VC2017x86 = 12,
        VC2017x64 = 13,
        VC2015to2019x86 = 14,
        VC2015to2019x64 = 15,
        VC2015to2022x86 = 16,
        VC2015to2022x64 = 17,
    }
}
