using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Telranix.SolneVo.Core;

/// <summary>
/// General helpers: iteration, file extensions, and reading or writing a property by path. A path
/// is a dotted list of property names, each optionally followed by an index, e.g.
/// "Children[0].Opacity" or "Strokes[2].Radius".
/// </summary>
public static class CommonExtensions
{
    private const BindingFlags PropertyFlags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly;

    public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
    {
        foreach (var item in items)
            action(item);
    }

    public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
    {
        foreach (var item in items)
            collection.Add(item);
    }

    /// <summary>
    /// True when the path ends with one of the extensions (ordinal, case-insensitive).
    /// </summary>
    public static bool IsExtensionAny(string path, string[] extensions)
    {
        var extension = Path.GetExtension(path);
        return extensions.Any(e => string.Equals(e, extension, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>
    /// The properties of the object's type, found with the given flags, whose type is T or derives
    /// from it.
    /// </summary>
    public static IEnumerable<PropertyInfo> GetPropertiesOfType<T>(this object source, BindingFlags flags)
    {
        return source.GetType().GetProperties(flags).Where(p => typeof(T).IsAssignableFrom(p.PropertyType));
    }

    public static object GetPropertyValue(this object source, string propertyPath)
    {
        object current = source;
        foreach (var segment in propertyPath.Split('.'))
        {
            if (current == null)
                return null;
            current = GetSegment(current, segment);
        }
        return current;
    }

    public static void SetPropertyValue(this object source, string propertyPath, object value)
    {
        int dot = propertyPath.LastIndexOf('.');
        object target = dot < 0 ? source : source.GetPropertyValue(propertyPath.Substring(0, dot));
        string segment = dot < 0 ? propertyPath : propertyPath.Substring(dot + 1);

        ParseSegment(segment, out string name, out int index);
        if (index < 0)
        {
            FindProperty(target.GetType(), name).SetValue(target, value);
            return;
        }
        object collection = name.Length == 0 ? target : FindProperty(target.GetType(), name).GetValue(target);
        if (collection is IList list)
            list[index] = value;
        else
            FindIndexer(collection.GetType()).SetValue(collection, value, new object[] { index });
    }

    private static object GetSegment(object source, string segment)
    {
        ParseSegment(segment, out string name, out int index);
        object value = name.Length == 0 ? source : FindProperty(source.GetType(), name).GetValue(source);
        if (index < 0 || value == null)
            return value;
        if (value is IList list)
            return list[index];
        return FindIndexer(value.GetType()).GetValue(value, new object[] { index });
    }

    private static void ParseSegment(string segment, out string name, out int index)
    {
        int bracket = segment.IndexOf('[');
        if (bracket < 0)
        {
            name = segment;
            index = -1;
            return;
        }
        name = segment.Substring(0, bracket);
        index = int.Parse(segment.Substring(bracket + 1, segment.IndexOf(']') - bracket - 1));
    }

    /// <summary>
    /// The most derived declaration wins, so a property hidden with "new" is not ambiguous.
    /// </summary>
    private static PropertyInfo FindProperty(Type type, string name)
    {
        for (var t = type; t != null; t = t.BaseType)
        {
            var property = t.GetProperties(PropertyFlags).FirstOrDefault(p => p.Name == name && p.GetIndexParameters().Length == 0);
            if (property != null)
                return property;
        }
        throw new MissingMemberException(type.FullName, name);
    }

    private static PropertyInfo FindIndexer(Type type)
    {
        return type.GetProperties().FirstOrDefault(p => p.GetIndexParameters() is var parameters && parameters.Length == 1 && parameters[0].ParameterType == typeof(int))
            ?? throw new MissingMemberException(type.FullName, "Item");
    }
}
