/*
 * Describes to System.Text.Json how to read and write ToolAnnotations,
 * ToolListChangedNotificationParams, string-keyed object dictionaries, JsonElement and int values
 * as part of McpJsonSerializerContext. Each Create_ method builds a JsonTypeInfo, from property
 * and constructor-parameter tables for object types or from a built-in converter for value types,
 * unless TryGetTypeInfoForRuntimeCustomConverter supplies one. Either way it records this context
 * as the originating resolver. Object types also get a serialize handler that writes their
 * properties straight to a Utf8JsonWriter and leaves out null members. Each public metadata
 * property resolves its JsonTypeInfo through Options.GetTypeInfo on first read, stores it in a
 * backing field and returns that field on later reads.
 */
#nullable enable

#pragma warning disable CS8618 // Non-nullable field is uninitialized.
#pragma warning disable CS8669 // The annotation for nullable reference types should only be used in code within a '#nullable' annotations context.

namespace McpToolkit
{
    using System;
    using System.Collections.Generic;
    using System.CodeDom.Compiler;
    using System.Text.Json;
    using System.Text.Json.Serialization;
    using System.Text.Json.Serialization.Metadata;
    using global::McpToolkit.JsonRpc;

    public partial class McpJsonSerializerContext : JsonSerializerContext, IJsonTypeInfoResolver
    {
        /// <summary>
        /// Builds the five property descriptors for ToolAnnotations: Title as a string and four
        /// nullable boolean hints, each read through a static getter cast and given a camelCase
        /// JSON name (Title becomes "title"). Every setter throws, so reading JSON cannot assign
        /// these properties after the object exists. Values are instead supplied through the
        /// constructor-parameter table from ToolAnnotationsCtorParamInit, whose names line up with
        /// the PropertyName of these entries.
        /// </summary>
        private static JsonPropertyInfo[] ToolAnnotationsPropInit(JsonSerializerOptions options)
        {
            // The array length must equal the number of slots filled below. The slot order matches
            // the order in which ToolAnnotationsSerializeHandler writes the members.
            JsonPropertyInfo[] properties = new JsonPropertyInfo[5];

            // WhenWritingNull means a null Title is left out of the output rather than written as
            // "title": null. The same rule is set on every entry in this method.
            var info0 = new JsonPropertyInfoValues<string?>()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::McpToolkit.ToolAnnotations),
                Converter = null,
                Getter = static obj => ((global::McpToolkit.ToolAnnotations)obj).Title,
                Setter = static (_, _) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "Title",
                JsonPropertyName = "title",
                AttributeProviderFactory = static () => typeof(global::McpToolkit.ToolAnnotations).GetProperty("Title", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.NonPublic, binder: null, typeof(string), global::System.Array.Empty<global::System.Type>(), modifiers: null),
            };

            // CreatePropertyInfo turns this value bag into a JsonPropertyInfo tied to the given
            // options. The AttributeProviderFactory above is a delegate, so reflection on the real
            // property happens only when attributes are asked for.
            properties[0] = JsonMetadataServices.CreatePropertyInfo<string?>(options, info0);

            // The four hint entries differ only in getter, names and reflected property. All are
            // bool?, so a hint that was never set stays null and is skipped on write instead of
            // appearing as false.
            var info1 = new JsonPropertyInfoValues<bool?>()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::McpToolkit.ToolAnnotations),
                Converter = null,
                Getter = static obj => ((global::McpToolkit.ToolAnnotations)obj).ReadOnlyHint,
                Setter = static (_, _) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "ReadOnlyHint",
                JsonPropertyName = "readOnlyHint",
                AttributeProviderFactory = static () => typeof(global::McpToolkit.ToolAnnotations).GetProperty("ReadOnlyHint", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.NonPublic, binder: null, typeof(bool?), global::System.Array.Empty<global::System.Type>(), modifiers: null),
            };

            properties[1] = JsonMetadataServices.CreatePropertyInfo<bool?>(options, info1);

            var info2 = new JsonPropertyInfoValues<bool?>()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::McpToolkit.ToolAnnotations),
                Converter = null,
                Getter = static obj => ((global::McpToolkit.ToolAnnotations)obj).DestructiveHint,
                Setter = static (_, _) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "DestructiveHint",
                JsonPropertyName = "destructiveHint",
                AttributeProviderFactory = static () => typeof(global::McpToolkit.ToolAnnotations).GetProperty("DestructiveHint", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.NonPublic, binder: null, typeof(bool?), global::System.Array.Empty<global::System.Type>(), modifiers: null),
            };

            properties[2] = JsonMetadataServices.CreatePropertyInfo<bool?>(options, info2);

            var info3 = new JsonPropertyInfoValues<bool?>()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::McpToolkit.ToolAnnotations),
                Converter = null,
                Getter = static obj => ((global::McpToolkit.ToolAnnotations)obj).IdempotentHint,
                Setter = static (_, _) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "IdempotentHint",
                JsonPropertyName = "idempotentHint",
                AttributeProviderFactory = static () => typeof(global::McpToolkit.ToolAnnotations).GetProperty("IdempotentHint", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.NonPublic, binder: null, typeof(bool?), global::System.Array.Empty<global::System.Type>(), modifiers: null),
            };

            properties[3] = JsonMetadataServices.CreatePropertyInfo<bool?>(options, info3);

            var info4 = new JsonPropertyInfoValues<bool?>()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::McpToolkit.ToolAnnotations),
                Converter = null,
                Getter = static obj => ((global::McpToolkit.ToolAnnotations)obj).OpenWorldHint,
                Setter = static (_, _) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "OpenWorldHint",
                JsonPropertyName = "openWorldHint",
                AttributeProviderFactory = static () => typeof(global::McpToolkit.ToolAnnotations).GetProperty("OpenWorldHint", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.NonPublic, binder: null, typeof(bool?), global::System.Array.Empty<global::System.Type>(), modifiers: null),
            };

            // This fills the last of the five slots. A new property needs a larger array above, a
            // new entry here, a block in the handler below and a constructor-parameter entry.
            properties[4] = JsonMetadataServices.CreatePropertyInfo<bool?>(options, info4);

            return properties;
        }
        /// <summary>
        /// Writes a ToolAnnotations directly, without going through the per-property metadata. A
        /// null instance becomes JSON null; otherwise the output is an object holding only the
        /// non-null members. Example: Title "Search", ReadOnlyHint true and the rest null give
        /// {"title":"Search","readOnlyHint":true}.
        /// </summary>
        private void ToolAnnotationsSerializeHandler(Utf8JsonWriter writer, global::McpToolkit.ToolAnnotations? value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            // Each block below reads one property once into a local, so the null check and the
            // write see the same value.
            writer.WriteStartObject();

            {
                string? __value = value.Title;
                if (__value != null)
                {
                    // Strings are written in a single call using the cached property name, with no
                    // converter involved.
                    writer.WriteString(PropName_title, __value);
                }
            }
            {
                bool? __value = value.ReadOnlyHint;
                if (__value != null)
                {
                    // Booleans are written in two steps. The name goes first, then JsonSerializer
                    // emits the value using the NullableBoolean metadata. __value is known to be
                    // non-null here, so the output is true or false.
                    writer.WritePropertyName(PropName_readOnlyHint);
                    JsonSerializer.Serialize(writer, __value, NullableBoolean);
                }
            }
            {
                bool? __value = value.DestructiveHint;
                if (__value != null)
                {
                    writer.WritePropertyName(PropName_destructiveHint);
                    JsonSerializer.Serialize(writer, __value, NullableBoolean);
                }
            }
            {
                bool? __value = value.IdempotentHint;
                if (__value != null)
                {
                    writer.WritePropertyName(PropName_idempotentHint);
                    JsonSerializer.Serialize(writer, __value, NullableBoolean);
                }
            }
            {
                bool? __value = value.OpenWorldHint;
                if (__value != null)
                {
                    writer.WritePropertyName(PropName_openWorldHint);
                    JsonSerializer.Serialize(writer, __value, NullableBoolean);
                }
            }

            // The object is closed even when every member was null, so an all-null instance
            // serializes as {}.
            writer.WriteEndObject();
        }

        /// <summary>
        /// Describes the constructor parameters used when reading ToolAnnotations.
        /// IsMemberInitializer marks each one as an init-only property set in an object initializer
        /// rather than a true constructor argument. Position is the index of that value in the
        /// argument array given to the object creator.
        /// </summary>
        private static JsonParameterInfoValues[] ToolAnnotationsCtorParamInit() => new JsonParameterInfoValues[]
        {
            new JsonParameterInfoValues
            {
                // These names match PropertyName in ToolAnnotationsPropInit, which is how each
                // JSON member is tied to its argument slot.
                Name = "Title",
                ParameterType = typeof(string),
                Position = 0,
                IsNullable = true,
                IsMemberInitializer = true,
            },
            new JsonParameterInfoValues
            {
                Name = "ReadOnlyHint",
                ParameterType = typeof(bool?),
                Position = 1,
                IsNullable = true,
                IsMemberInitializer = true,
            },
            new JsonParameterInfoValues
            {
                Name = "DestructiveHint",
                ParameterType = typeof(bool?),
                Position = 2,
                IsNullable = true,
                IsMemberInitializer = true,
            },
            new JsonParameterInfoValues
            {
                Name = "IdempotentHint",
                ParameterType = typeof(bool?),
                Position = 3,
                IsNullable = true,
                IsMemberInitializer = true,
            },
            new JsonParameterInfoValues
            {
                Name = "OpenWorldHint",
                ParameterType = typeof(bool?),
                Position = 4,
                IsNullable = true,
                IsMemberInitializer = true,
            },
        };

        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for a given type.
        /// </summary>
        public JsonTypeInfo<global::McpToolkit.ToolListChangedNotificationParams> ToolListChangedNotificationParams => _ToolListChangedNotificationParams ??= (JsonTypeInfo<global::McpToolkit.ToolListChangedNotificationParams>)Options.GetTypeInfo(typeof(global::McpToolkit.ToolListChangedNotificationParams));
        /// <summary>
        /// Creates the metadata for ToolListChangedNotificationParams, whose only serialized member
        /// is Meta, declared on NotificationParams.
        /// </summary>
        private JsonTypeInfo<global::McpToolkit.ToolListChangedNotificationParams> Create_ToolListChangedNotificationParams(JsonSerializerOptions options)
        {
            // When this returns true, the JsonTypeInfo it supplies is used as is and none of the
            // object metadata below is built.
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::McpToolkit.ToolListChangedNotificationParams>(options, out JsonTypeInfo<global::McpToolkit.ToolListChangedNotificationParams> jsonTypeInfo))
            {
                var objectInfo = new JsonObjectInfoValues<global::McpToolkit.ToolListChangedNotificationParams>
                {
                    // Because ObjectCreator is null, instances are created only by the
                    // parameterized creator. Its args[0] holds the value matched to Position 0 in
                    // ToolListChangedNotificationParamsCtorParamInit, which is Meta, and it is
                    // cast back to JsonElement?.
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new global::McpToolkit.ToolListChangedNotificationParams { @Meta = (global::System.Text.Json.JsonElement?)args[0] },
                    PropertyMetadataInitializer = _ => ToolListChangedNotificationParamsPropInit(options),
                    ConstructorParameterMetadataInitializer = ToolListChangedNotificationParamsCtorParamInit,
                    ConstructorAttributeProviderFactory = static () => typeof(global::McpToolkit.ToolListChangedNotificationParams).GetConstructor(global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.NonPublic, binder: null, global::System.Array.Empty<global::System.Type>(), modifiers: null),
                    SerializeHandler = ToolListChangedNotificationParamsSerializeHandler
                };

                // CreateObjectInfo combines the creator, the property and parameter initializers,
                // and the fast serialize handler into one JsonTypeInfo for these options.
                jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<global::McpToolkit.ToolListChangedNotificationParams>(options, objectInfo);
                jsonTypeInfo.NumberHandling = default;
            }
            // This is set on both paths, so the returned metadata always names this context as the
            // resolver that produced it.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
        /// <summary>
        /// Holds a single entry for Meta, mapped to the JSON name "_meta". As with the
        /// ToolAnnotations entries, its setter throws and the member is omitted when null.
        /// </summary>
        private static JsonPropertyInfo[] ToolListChangedNotificationParamsPropInit(JsonSerializerOptions options)
        {
            // The length of one matches the single parameter slot and the single block in the
            // serialize handler.
            JsonPropertyInfo[] properties = new JsonPropertyInfo[1];

            var info0 = new JsonPropertyInfoValues<JsonElement?>()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::McpToolkit.NotificationParams),
                Converter = null,
                Getter = static obj => ((global::McpToolkit.NotificationParams)obj).Meta,
                Setter = static (_, _) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "Meta",
                JsonPropertyName = "_meta",
                AttributeProviderFactory = static () => typeof(global::McpToolkit.NotificationParams).GetProperty("Meta", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.NonPublic, binder: null, typeof(global::System.Text.Json.JsonElement?), global::System.Array.Empty<global::System.Type>(), modifiers: null),
            };

            properties[0] = JsonMetadataServices.CreatePropertyInfo<JsonElement?>(options, info0);

            return properties;
        }
        /// <summary>
        /// Example: Meta null gives {}, while Meta holding the element {"k":1} gives
        /// {"_meta":{"k":1}}.
        /// </summary>
        private void ToolListChangedNotificationParamsSerializeHandler(Utf8JsonWriter writer, global::McpToolkit.ToolListChangedNotificationParams? value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();

            {
                JsonElement? __value = value.@Meta;
                if (__value != null)
                {
                    writer.WritePropertyName(PropName__meta);
                    // NullableJsonElement writes the stored element's JSON content into the
                    // output, so any JSON value can sit under _meta.
                    JsonSerializer.Serialize(writer, __value, NullableJsonElement);
                }
            }

            writer.WriteEndObject();
        }

        /// <summary>
        /// Provides one parameter slot at position 0, matching args[0] in the creator of
        /// Create_ToolListChangedNotificationParams.
        /// </summary>
        private static JsonParameterInfoValues[] ToolListChangedNotificationParamsCtorParamInit() => new JsonParameterInfoValues[]
        {
            new JsonParameterInfoValues
            {
                Name = "Meta",
                ParameterType = typeof(global::System.Text.Json.JsonElement?),
                Position = 0,
                IsNullable = true,
                IsMemberInitializer = true,
            },
        };

        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for a given type.
        /// </summary>
        public JsonTypeInfo<Dictionary<string, object?>> DictionaryStringObject => _DictionaryStringObject ??= (JsonTypeInfo<Dictionary<string, object?>>)Options.GetTypeInfo(typeof(Dictionary<string, object?>));
        /// <summary>
        /// Provides the metadata for Dictionary&lt;string, object?&gt;. ObjectCreator gives the
        /// reader a new empty dictionary to fill. With SerializeHandler null there is no direct
        /// write path, and writing goes through the converter set up by CreateDictionaryInfo.
        /// </summary>
        private JsonTypeInfo<Dictionary<string, object?>> Create_DictionaryStringObject(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<Dictionary<string, object?>>(options, out JsonTypeInfo<Dictionary<string, object?>> jsonTypeInfo))
            {
                var collectionInfo = new JsonCollectionInfoValues<Dictionary<string, object?>>
                {
                    ObjectCreator = static () => new Dictionary<string, object?>(),
                    SerializeHandler = null
                };

                // Keys are strings and values are object?. Values declared as object are written
                // according to their runtime type, so those types must also be resolvable from the
                // options.
                jsonTypeInfo = JsonMetadataServices.CreateDictionaryInfo<Dictionary<string, object?>, string, object?>(options, collectionInfo);
                jsonTypeInfo.NumberHandling = default;
            }
            // As in the other Create_ methods, the context is recorded whether or not the
            // custom-converter path was taken.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for a given type.
        /// </summary>
        public JsonTypeInfo<JsonElement> JsonElement => _JsonElement ??= (JsonTypeInfo<JsonElement>)Options.GetTypeInfo(typeof(JsonElement));
        /// <summary>
        /// JsonElement metadata uses the library's built-in JsonElementConverter, which reads any
        /// JSON value into an element and writes an element's JSON back out.
        /// </summary>
        private JsonTypeInfo<JsonElement> Create_JsonElement(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<JsonElement>(options, out JsonTypeInfo<JsonElement> jsonTypeInfo))
            {
                jsonTypeInfo = JsonMetadataServices.CreateValueInfo<JsonElement>(options, JsonMetadataServices.JsonElementConverter);
            }
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for a given type.
        /// </summary>
        public JsonTypeInfo<JsonElement?> NullableJsonElement => _NullableJsonElement ??= (JsonTypeInfo<JsonElement?>)Options.GetTypeInfo(typeof(JsonElement?));
        /// <summary>
        /// The nullable form wraps the JsonElement converter. A JSON null reads as a null
        /// JsonElement?, and a null value writes JSON null.
        /// </summary>
        private JsonTypeInfo<JsonElement?> Create_NullableJsonElement(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<JsonElement?>(options, out JsonTypeInfo<JsonElement?> jsonTypeInfo))
            {
                // GetNullableConverter takes the options, so it wraps whatever converter those
                // options provide for JsonElement.
                JsonConverter converter = JsonMetadataServices.GetNullableConverter<JsonElement>(options);
                jsonTypeInfo = JsonMetadataServices.CreateValueInfo<JsonElement?>(options, converter);
            }
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for a given type.
        /// </summary>
        public JsonTypeInfo<int> Int32 => _Int32 ??= (JsonTypeInfo<int>)Options.GetTypeInfo(typeof(int));
        /// <summary>
        /// Int32 metadata uses the built-in Int32Converter. The NullableInt32 property below
        /// resolves int? through the same Options.GetTypeInfo caching pattern as the other
        /// properties.
        /// </summary>
        private JsonTypeInfo<int> Create_Int32(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<int>(options, out JsonTypeInfo<int> jsonTypeInfo))
            {
                jsonTypeInfo = JsonMetadataServices.CreateValueInfo<int>(options, JsonMetadataServices.Int32Converter);
            }
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for a given type.
        /// </summary>
        public JsonTypeInfo<int?> NullableInt32 => _NullableInt32 ??= (JsonTypeInfo<int?>)Options.GetTypeInfo(typeof(int?));
    }
}
