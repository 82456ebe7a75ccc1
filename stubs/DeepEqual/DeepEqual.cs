// Stands in for DeepEqual (the DeepEqual NuGet package): IsDeepEqual / ShouldDeepEqual, which
// compare two object graphs member by member, and DeepEqualException listing the differences.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace DeepEqual
{
    /// <summary>One difference: where it is (e.g. "Actual.Selection.Type") and the two values.</summary>
    public class Difference
    {
        public Difference(string breadcrumb, object value1, object value2)
        {
            Breadcrumb = breadcrumb;
            Value1 = value1;
            Value2 = value2;
        }

        public string Breadcrumb { get; }

        public object Value1 { get; }

        public object Value2 { get; }

        public override string ToString() => $"{Breadcrumb}: {Value1 ?? "(null)"} != {Value2 ?? "(null)"}";
    }

    public class ComparisonContext
    {
        private readonly List<Difference> _differences = new List<Difference>();

        public ComparisonContext(string breadcrumb = "Actual")
        {
            Breadcrumb = breadcrumb;
        }

        public string Breadcrumb { get; }

        public IReadOnlyList<Difference> Differences => _differences;

        internal void Add(Difference difference) => _differences.Add(difference);
    }

    /// <summary>
    /// Compares recursively: simple values (primitives, strings, enums, value types with their
    /// own Equals) by Equals; dictionaries by key; other sequences item by item; other objects by
    /// their public properties and fields. Objects of different types differ.
    /// </summary>
    internal static class DeepComparer
    {
        public static ComparisonContext Compare(object actual, object expected)
        {
            var context = new ComparisonContext();
            Compare(context, context.Breadcrumb, actual, expected, new HashSet<(object, object)>(new PairComparer()));
            return context;
        }

        private static void Compare(ComparisonContext context, string breadcrumb, object actual, object expected, HashSet<(object, object)> visited)
        {
            if (ReferenceEquals(actual, expected))
                return;
            if (actual == null || expected == null)
            {
                context.Add(new Difference(breadcrumb, actual, expected));
                return;
            }
            var type = actual.GetType();
            // This stub records objects of different runtime types as a single difference.
            // DeepEqual itself can compare such objects member by member, which is what its
            // IgnoreUnmatchedProperties option is for.
            if (type != expected.GetType())
            {
                context.Add(new Difference(breadcrumb, actual, expected));
                return;
            }
            if (IsSimple(type))
            {
                if (!actual.Equals(expected))
                    context.Add(new Difference(breadcrumb, actual, expected));
                return;
            }
            if (!type.IsValueType && !visited.Add((actual, expected)))
                return;

            if (actual is IDictionary actualDictionary && expected is IDictionary expectedDictionary)
            {
                foreach (var key in actualDictionary.Keys)
                {
                    string crumb = $"{breadcrumb}[{key}]";
                    if (!expectedDictionary.Contains(key))
                        context.Add(new Difference(crumb, actualDictionary[key], null));
                    else
                        Compare(context, crumb, actualDictionary[key], expectedDictionary[key], visited);
                }
                foreach (var key in expectedDictionary.Keys)
                {
                    if (!actualDictionary.Contains(key))
                        context.Add(new Difference($"{breadcrumb}[{key}]", null, expectedDictionary[key]));
                }
                return;
            }
            // Every sequence here, sets included, is compared item by item in order. DeepEqual
            // compares sets without regard to order.
            if (actual is IEnumerable actualItems && expected is IEnumerable expectedItems)
            {
                var a = actualItems.Cast<object>().ToList();
                var e = expectedItems.Cast<object>().ToList();
                if (a.Count != e.Count)
                {
                    context.Add(new Difference(breadcrumb + ".Count", a.Count, e.Count));
                    return;
                }
                for (int i = 0; i < a.Count; i++)
                    Compare(context, $"{breadcrumb}[{i}]", a[i], e[i], visited);
                return;
            }

            foreach (var property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!property.CanRead || property.GetIndexParameters().Length > 0)
                    continue;
                Compare(context, $"{breadcrumb}.{property.Name}", property.GetValue(actual), property.GetValue(expected), visited);
            }
            foreach (var field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
                Compare(context, $"{breadcrumb}.{field.Name}", field.GetValue(actual), field.GetValue(expected), visited);
        }

        private static bool IsSimple(Type type)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)
                || type == typeof(DateTime) || type == typeof(DateTimeOffset) || type == typeof(TimeSpan) || type == typeof(Guid) || typeof(Type).IsAssignableFrom(type))
                return true;
            // Value types that define their own equality (colours, points...) compare by it.
            return type.IsValueType && type.GetMethod("Equals", new[] { typeof(object) })?.DeclaringType != typeof(ValueType);
        }

        private sealed class PairComparer : IEqualityComparer<(object, object)>
        {
            public bool Equals((object, object) x, (object, object) y) => ReferenceEquals(x.Item1, y.Item1) && ReferenceEquals(x.Item2, y.Item2);

            public int GetHashCode((object, object) obj) =>
                HashCode.Combine(System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(obj.Item1), System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(obj.Item2));
        }
    }
}

namespace DeepEqual.Syntax
{
    public class DeepEqualException : Exception
    {
        public DeepEqualException(ComparisonContext context)
            : base("Comparison Failed: The following " + context.Differences.Count + " differences were found." + Environment.NewLine
                   + string.Join(Environment.NewLine, context.Differences.Select(d => "\t" + d)))
        {
            Context = context;
        }

        public ComparisonContext Context { get; }
    }

    public static class ObjectExtensions
    {
        public static bool IsDeepEqual(this object actual, object expected)
        {
            return DeepComparer.Compare(actual, expected).Differences.Count == 0;
        }

        /// <summary>Throws a DeepEqualException holding every difference when the graphs differ.</summary>
        public static void ShouldDeepEqual(this object actual, object expected)
        {
            var context = DeepComparer.Compare(actual, expected);
            if (context.Differences.Count > 0)
                throw new DeepEqualException(context);
        }
    }
}
