using System.Text.Json;
using System.Text.Json.Serialization;

namespace ZaltaRo.Contracts.HTTP.Base
{
    /// <summary>
    /// The server sends UTC times; they are read as local time and written back as UTC.
    /// </summary>
    public class DateTimeUtcToLocalConverter : JsonConverter<DateTime>
    {
        public override DateTime Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            var value = reader.GetDateTime();
            return value.Kind == DateTimeKind.Local
                ? value
                : DateTime.SpecifyKind(value, DateTimeKind.Utc).ToLocalTime();
        }

        public override void Write(Utf8JsonWriter writer, DateTime value, JsonSerializerOptions options)
            => writer.WriteStringValue(value.Kind == DateTimeKind.Unspecified ? value : value.ToUniversalTime());
    }
}
