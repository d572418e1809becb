#region

using System;
using Newtonsoft.Json;

#endregion

namespace CodeStage.AntiCheat.ObscuredTypes
{
    /// <summary>
    /// ObscuredFloat json converter
    /// </summary>
    public class ObscuredFloatConvert : JsonConverter
    {
        #region JsonConverter

        /// <summary>
        /// Determines whether this instance can convert the specified object type.
        /// </summary>
        /// <param name="objectType">Type of the object.</param>
        /// <returns>
        /// <c>true</c> if this instance can convert the specified object type; otherwise, <c>false</c>.
        /// </returns>
        public override bool CanConvert(Type objectType)
        {
            return typeof(ObscuredFloat) == objectType;
        }

        /// <summary>
        /// Reads the json.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="objectType">Type of the object.</param>
        /// <param name="existingValue">The existing value.</param>
        /// <param name="serializer">The serializer.</param>
        /// <returns></returns>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // A JSON null yields null, not a default ObscuredFloat.
            if (reader.TokenType == JsonToken.Null)
                return null;

            // Integer tokens are accepted too, so 3 reads as 3f.
            if (reader.TokenType == JsonToken.Float || reader.TokenType == JsonToken.Integer)
            {
                // Narrowing to float keeps about seven significant digits of a double token.
                var value = Convert.ToSingle(reader.Value);
                var convertValue = (ObscuredFloat)value;
                return convertValue;
            }

            throw new JsonSerializationException(string.Format(
                "ObscuredFloat unexpected type {0}", reader.TokenType));
        }

        /// <summary>
        /// Writes the json.
        /// </summary>
        /// <param name="writer">The writer.</param>
        /// <param name="value">The value.</param>
        /// <param name="serializer">The serializer.</param>
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value == null)
            {
                writer.WriteNull();
                return;
            }

            // Any other runtime type throws; only ObscuredFloat is written.
            if (value is ObscuredFloat)
            {
                var convertValue = (ObscuredFloat)value;
                // Written as a plain JSON number, so the output holds the readable value.
                writer.WriteValue((float)convertValue);
            }
            else
            {
                throw new JsonSerializationException("Expected Version object value");
            }
        }
        #endregion
    }

}
