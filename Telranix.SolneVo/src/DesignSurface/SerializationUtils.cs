/*
 * JSON settings that write a $type for each object, so derived types load back as themselves, and
 * that omit null values.
 */
using Newtonsoft.Json;

namespace Telranix.SolneVo.DesignSurface
{
    public static class SerializationUtils
    {
        public static JsonSerializerSettings GetSerializationSettings() => new JsonSerializerSettings() { TypeNameHandling = TypeNameHandling.Objects, NullValueHandling = NullValueHandling.Ignore};
    }
}
