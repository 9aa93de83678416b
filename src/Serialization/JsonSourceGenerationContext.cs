using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace QuareFen.Serialization
{
    [JsonSerializable(typeof(IEnumerable<string>))]
    [JsonSerializable(typeof(IEnumerable<long>))]
    [JsonSerializable(typeof(IEnumerable<double>))]
    [JsonSerializable(typeof(List<long>))]
    [JsonSerializable(typeof(List<string>))]
    [JsonSerializable(typeof(List<double>))]
    [JsonSerializable(typeof(Dictionary<long, long>))]
    [JsonSerializable(typeof(Dictionary<long, string>))]
    [JsonSerializable(typeof(Dictionary<string, long>))]
    [JsonSerializable(typeof(Dictionary<string, string>))]
    public partial class JsonSourceGenerationContext : JsonSerializerContext
    {
    }
}
