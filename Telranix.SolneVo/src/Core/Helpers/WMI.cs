/*
 * Reads machine identifiers through SystemInfoHelper: the MAC address of the adapter on the
 * default route, the baseboard serial and the system product UUID. Each lookup returns null when
 * the value is missing or fails its format check.
 */
using System;
using System.Text.RegularExpressions;

namespace Telranix.SolneVo.Core.Helpers;

public static class WMI
{
    public static string GetMacAddress()
    {
        string value = QueryValue("SELECT * FROM Win32_IP4RouteTable WHERE Destination = '0.0.0.0' AND Type=4", "InterfaceIndex");
        if (string.IsNullOrWhiteSpace(value))
        {
            return null;
        }
        // After parsing, only digits reach the second query; for example, a value of 12 ends that
        // query with InterfaceIndex=12.
        if (!long.TryParse(value, out long interfaceIndex))
        {
            return null;
        }
        return QueryValue("SELECT * FROM Win32_NetworkAdapterConfiguration WHERE IPEnabled=TRUE AND InterfaceIndex=" + interfaceIndex, "MACAddress");
    }

    public static string GetMotherBoard()
    {
        string text = QueryValue("SELECT * FROM Win32_BaseBoard", "SerialNumber");
        if (!IsValidSerial(text))
        {
            return null;
        }
        return text;
    }

    public static string GetMashineKey()
    {
        string text = QueryValue("SELECT * FROM Win32_ComputerSystemProduct", "UUID");
        if (!IsValidUuid(text))
        {
            return null;
        }
        return text;
    }

    private static string QueryValue(string query, string property)
    {
        if (string.IsNullOrWhiteSpace(query) || string.IsNullOrWhiteSpace(property))
        {
            return null;
        }
        return SystemInfoHelper.Instance().GetValue(query, property);
    }

    private static bool IsValidSerial(string value)
    {
        // Rejects values with no non-space character and the placeholders none and Default string,
        // ignoring case.
        return Regex.IsMatch(value, "\\S+", RegexOptions.IgnoreCase) && !value.Equals("none", StringComparison.OrdinalIgnoreCase) && !value.Equals("Default string", StringComparison.OrdinalIgnoreCase);
    }

    private static bool IsValidUuid(string value)
    {
        // The pattern is not anchored, so any string that contains an 8-4-4-4-12 hex group passes.
        return Regex.IsMatch(value, "([0-9A-F]{8})-([0-9A-F]{4})-([0-9A-F]{4})-([0-9A-F]{4})-([0-9A-F]{12})", RegexOptions.IgnoreCase);
    }
}
