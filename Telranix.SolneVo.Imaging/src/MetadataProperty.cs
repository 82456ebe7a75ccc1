namespace Telranix.SolneVo.Imaging
{
    public class MetadataProperty<T> : IMetadataProperty
    {
        public T Value { get; set; }

        public string Description { get; set; }

        public override string ToString()
        {
            // Strings are returned as they are; a null value yields an empty string.
            return Value is not string
                ? Value?.ToString() ?? string.Empty
                : (object)Value as string;
        }

        public object ValueAsObject => Value;
    }
}
