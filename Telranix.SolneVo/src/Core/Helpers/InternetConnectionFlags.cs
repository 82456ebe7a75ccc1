/*
 * Connection-state bit flags held in a uint; each value is its own bit, so several states combine
 * in one value.
 */
using System;
namespace Telranix.SolneVo.Core.Helpers
{
    [Flags()]
    public enum InternetConnectionFlags : uint
    {
        INTERNET_CONNECTION_MODEM = 1,
        INTERNET_CONNECTION_LAN = 2,
        INTERNET_CONNECTION_PROXY = 4,
        INTERNET_RAS_INSTALLED = 16,
        INTERNET_CONNECTION_OFFLINE = 32,
        INTERNET_CONNECTION_CONFIGURED = 64,
        /// <summary>
        /// MODEM_BUSY is listed last but takes bit 8, between PROXY 4 and RAS_INSTALLED 16; for
        /// example, LAN | PROXY is 6.
        /// </summary>
        INTERNET_CONNECTION_MODEM_BUSY = 8
    }
}
