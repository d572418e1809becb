#region

using System;
using Newtonsoft.Json;

#endregion

namespace CodeStage.AntiCheat.ObscuredTypes
{
    /// <summary>
    /// ObscuredBool json converter
    /// </summary>
    public class ObscuredBoolConvert : JsonConverter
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
            return typeof(ObscuredBool) == objectType;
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
            // A JSON null yields null, not a default ObscuredBool.
            if (reader.TokenType == JsonToken.Null)
                return null;

            // Only true/false tokens are accepted; "true" as a string or 1 throws.
            if (reader.TokenType == JsonToken.Boolean)
            {
                var value = (Boolean) reader.Value;
                // Relies on the implicit bool-to-ObscuredBool conversion.
                var convertValue = (ObscuredBool) value;
                return convertValue;
            }

            throw new JsonSerializationException(string.Format(
                "ObscuredBool unexpected type {0}", reader.TokenType));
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

            // Any other runtime type throws; only ObscuredBool is written.
            if (value is ObscuredBool)
            {
                var convertValue = (ObscuredBool)value;
                // Written as a plain JSON boolean, so the output holds the readable value.
                writer.WriteValue((Boolean)convertValue);
            }
            else
            {
                throw new JsonSerializationException("Expected Version object value");
            }
        }
        #endregion
    }

}
