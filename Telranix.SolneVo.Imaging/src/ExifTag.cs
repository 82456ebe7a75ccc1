/*
 * Describes one metadata tag by name, expected value type and query path, with Value holding its
 * data.
 */
using System;

namespace Telranix.SolneVo.Imaging
{
    public class ExifTag
    {
        public string Name { get; set; }

        public string QueryString { get; set; }

        public Type ValueType { get; set; }

        public object Value { get; set; }

        public ExifTag(string name, Type valueType, string queryString = null)
        {
            Name = name;
            ValueType = valueType;
            // A null or empty query falls back to the name under System.Photo, e.g. "Orientation"
            // gives "System.Photo.Orientation".
            QueryString = !string.IsNullOrEmpty(queryString) ? queryString : $"System.Photo.{name}";
        }
    }
}
