/*
 * Handles JSON for interface-typed values. The factory gives each non-collection interface its own
 * InterfaceConverter. Write puts "$type" first and then every property of the interface and the
 * interfaces it extends, and Read needs "$type" first to create the DynamicInstance it fills.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace VALNEVIK.ARLive.Dynamic
{
    /// <summary>
    /// Writes a value of an interface type as its interface's properties, with the name of the interface (that of the
    /// dynamic instance, which may derive from the declared one) in "$type"; reads it back as a dynamic instance.
    /// </summary>
    public class DynamicTypeJsonConverter : JsonConverterFactory
    {
        public override bool CanConvert(Type typeToConvert)
        {
            // Collection interfaces such as IList<T> are left to the serializer's default
            // handling.
            return typeToConvert.IsInterface && !typeof(IEnumerable).IsAssignableFrom(typeToConvert);
        }

        public override JsonConverter CreateConverter(Type typeToConvert, JsonSerializerOptions options)
        {
            return (JsonConverter)Activator.CreateInstance(typeof(InterfaceConverter<>).MakeGenericType(typeToConvert));
        }

        private static IEnumerable<PropertyInfo> Properties(Type interfaceType)
        {
            // Reflection on an interface does not return inherited members, so the properties of
            // the extended interfaces are added.
            return new[] { interfaceType }.Concat(interfaceType.GetInterfaces()).SelectMany(i => i.GetProperties());
        }

        private class InterfaceConverter<T> : JsonConverter<T>
        {
            public override T Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
            {
                // Read starts on the object's opening token; these two reads move to the first
                // property name and then its value, so "$type" must come first, as Write puts it.
                reader.Read();
                reader.Read();
                var interfaceType = Type.GetType(reader.GetString(), true);
                var instance = (DynamicInstance)DynamicInstance.Create(interfaceType);
                while (reader.Read() && reader.TokenType == JsonTokenType.PropertyName)
                {
                    var name = reader.GetString();
                    // First throws for a property name that the interface does not declare.
                    var property = Properties(interfaceType).First(p => p.Name == name);
                    reader.Read();
                    // Values go back through the serializer with the same options, so nested
                    // interface values come through this converter too.
                    instance.SetValue(property.Name, JsonSerializer.Deserialize(ref reader, property.PropertyType, options));
                }

                return (T)(object)instance;
            }

            public override void Write(Utf8JsonWriter writer, T value, JsonSerializerOptions options)
            {
                var interfaceType = value is DynamicInstance dynamicInstance ? dynamicInstance.InterfaceType : typeof(T);
                writer.WriteStartObject();
                writer.WriteString("$type", interfaceType.AssemblyQualifiedName);
                foreach (var property in Properties(interfaceType))
                {
                    writer.WritePropertyName(property.Name);
                    JsonSerializer.Serialize(writer, property.GetValue(value), property.PropertyType, options);
                }

                writer.WriteEndObject();
            }
        }
    }
}
