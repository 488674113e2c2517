/*
 * Supplies System.Text.Json metadata for three MCP message types: CreateMessageResult, EmptyResult
 * and GetPromptRequestParams, plus constructor-parameter metadata for CreateMessageRequestParams.
 * Each public property lazily fetches its JsonTypeInfo through Options. That lookup reaches the
 * matching Create_ method, which returns a converter-based info when the options supply one;
 * otherwise it builds object metadata from a creator, a property initializer, a
 * constructor-parameter initializer and a fast-path serialize handler. The handlers write JSON
 * directly to a Utf8JsonWriter, using property-name values and nested handlers held elsewhere in
 * this context.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;
using McpToolkit.JsonRpc;

#pragma warning disable CS0618 // Suppress warnings about obsolete types and properties
#pragma warning disable CS0162 // Suppress warnings about unreachable code in generated code
#pragma warning disable CS0219 // Suppress warnings  about unused variables

namespace McpToolkit
{
    public partial class McpJsonSerializerContext : JsonSerializerContext, IJsonTypeInfoResolver
    {
        /// <summary>
        /// Describes the nine init-only members that deserialization collects before building a
        /// CreateMessageRequestParams. Position must equal the args index read by the creator that
        /// consumes this table: Messages is args[0] and Meta is args[8]. Messages is the only
        /// non-nullable entry.
        /// </summary>
        private static JsonParameterInfoValues[] CreateMessageRequestParamsCtorParamInit() => new JsonParameterInfoValues[]
        {
            new()
            {
                // Every entry sets IsMemberInitializer to true, so the values are applied as
                // object-initializer assignments to init-only properties rather than passed as
                // real constructor arguments.
                Name = "Messages",
                ParameterType = typeof(SamplingMessage[]),
                Position = 0,
                IsNullable = false,
                IsMemberInitializer = true
            },
            new()
            {
                Name = "ModelPreferences",
                ParameterType = typeof(ModelPreferences),
                Position = 1,
                IsNullable = true,
                IsMemberInitializer = true
            },
            new()
            {
                Name = "SystemPrompt",
                ParameterType = typeof(string),
                Position = 2,
                IsNullable = true,
                IsMemberInitializer = true
            },
            new()
            {
                Name = "IncludeContext",
                ParameterType = typeof(ContextInclusion?),
                Position = 3,
                IsNullable = true,
                IsMemberInitializer = true
            },
            new()
            {
                Name = "Temperature",
                ParameterType = typeof(double?),
                Position = 4,
                IsNullable = true,
                IsMemberInitializer = true
            },
            new()
            {
                Name = "MaxTokens",
                ParameterType = typeof(int?),
                Position = 5,
                IsNullable = true,
                IsMemberInitializer = true
            },
            new()
            {
                Name = "StopSequences",
                ParameterType = typeof(string[]),
                Position = 6,
                IsNullable = true,
                IsMemberInitializer = true
            },
            new()
            {
                Name = "Metadata",
                ParameterType = typeof(JsonElement?),
                Position = 7,
                IsNullable = true,
                IsMemberInitializer = true
            },
            new()
            {
                Name = "Meta",
                ParameterType = typeof(RequestParamsMetadata),
                Position = 8,
                IsNullable = true,
                IsMemberInitializer = true
            }
        };

        /// <summary>
        /// The <see cref="JsonTypeInfo"/> for <see cref="CreateMessageResult"/>.
        /// </summary>
        /// <remarks>
        /// Warning: accessing this property means considering <see cref="CreateMessageResult"/> to be reflection-serializable and will root the type
        /// if not already rooted.
        /// </remarks>
        public JsonTypeInfo<global::McpToolkit.CreateMessageResult> CreateMessageResult
        {
            // The first access resolves the metadata through Options, which reaches
            // Create_CreateMessageResult, and caches it in the backing field. Later reads return
            // the cached instance without another lookup.
            get => _CreateMessageResult ??= (JsonTypeInfo<global::McpToolkit.CreateMessageResult>)Options.GetTypeInfo(typeof(global::McpToolkit.CreateMessageResult));
        }

        /// <summary>
        /// Builds the metadata for CreateMessageResult in one of two ways: around a runtime custom
        /// converter found in options, or from the object description below. In both cases this
        /// context is stamped as the originating resolver.
        /// </summary>
        private JsonTypeInfo<global::McpToolkit.CreateMessageResult> Create_CreateMessageResult(JsonSerializerOptions options)
        {
            // When the options carry a custom converter for this type, the metadata built around
            // it is used as is, and none of the property, creator or fast-path settings below
            // apply.
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::McpToolkit.CreateMessageResult>(options, out JsonTypeInfo<global::McpToolkit.CreateMessageResult> jsonTypeInfo))
            {
                var objectInfo = new JsonObjectInfoValues<global::McpToolkit.CreateMessageResult>
                {
                    // ObjectCreator is null, so deserialization must go through the parameterized
                    // creator. It reads values by position from args, which
                    // CreateMessageResultCtorParamInit describes. For example, JSON with only role
                    // and content leaves args[0] at its default, so StopReason ends up null.
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new global::McpToolkit.CreateMessageResult { StopReason = ((string?)args[0]), Role = ((global::McpToolkit.Role)args[1]), Content = ((global::McpToolkit.Content)args[2]) },
                    PropertyMetadataInitializer = _ => CreateMessageResultPropInit(options),
                    ConstructorParameterMetadataInitializer = CreateMessageResultCtorParamInit,
                    ConstructorAttributeProviderFactory = static () => typeof(global::McpToolkit.CreateMessageResult).GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes),
                    SerializeHandler = CreateMessageResultSerializeHandler
                };

                // CreateObjectInfo combines the options and the description into the typed
                // metadata. The property and constructor-parameter initializers run later, when
                // the library first needs them, rather than here.
                jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<global::McpToolkit.CreateMessageResult>(options, objectInfo);
                // A null NumberHandling gives no type-level override, so number handling falls
                // back to whatever the options specify.
                jsonTypeInfo.NumberHandling = null;
            }

            // Set in both branches, so a converter-based info and a built info are equally
            // recorded as coming from this context.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// Builds the metadata for the three serialized members: stopReason, role and content, at
        /// indexes 0 to 2. Their JSON names are camelCase forms of the property names, and the
        /// fast-path handler writes the same names.
        /// </summary>
        private static JsonPropertyInfo[] CreateMessageResultPropInit(JsonSerializerOptions options)
        {
            var properties = new JsonPropertyInfo[3];

            // StopReason is nullable and uses WhenWritingNull, so a null value is left out of the
            // output. The setter throws because the property is init-only; deserialized values
            // arrive only through the parameterized creator.
            var info0 = new JsonPropertyInfoValues<string?>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::McpToolkit.CreateMessageResult),
                Converter = null,
                Getter = static obj => ((global::McpToolkit.CreateMessageResult)obj).StopReason,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "StopReason",
                JsonPropertyName = "stopReason",
                AttributeProviderFactory = static () => typeof(global::McpToolkit.CreateMessageResult).GetProperty("StopReason", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, typeof(string), Type.EmptyTypes, null),
            };

            // CreatePropertyInfo binds the description to these options. Any flags set afterwards,
            // such as IsRequired, go on the returned JsonPropertyInfo.
            properties[0] = JsonMetadataServices.CreatePropertyInfo(options, info0);

            var info1 = new JsonPropertyInfoValues<global::McpToolkit.Role>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::McpToolkit.SamplingMessage),
                Converter = null,
                Getter = static obj => ((global::McpToolkit.SamplingMessage)obj).Role,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Role",
                JsonPropertyName = "role",
                AttributeProviderFactory = static () => typeof(global::McpToolkit.SamplingMessage).GetProperty("Role", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, typeof(global::McpToolkit.Role), Type.EmptyTypes, null),
            };

            properties[1] = JsonMetadataServices.CreatePropertyInfo(options, info1);
            // Marking role as required makes deserialization fail with a JsonException when the
            // incoming object has no "role" property.
            properties[1].IsRequired = true;

            var info2 = new JsonPropertyInfoValues<global::McpToolkit.Content>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::McpToolkit.SamplingMessage),
                Converter = null,
                Getter = static obj => ((global::McpToolkit.SamplingMessage)obj).Content,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Content",
                JsonPropertyName = "content",
                AttributeProviderFactory = static () => typeof(global::McpToolkit.SamplingMessage).GetProperty("Content", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, typeof(global::McpToolkit.Content), Type.EmptyTypes, null),
            };

            properties[2] = JsonMetadataServices.CreatePropertyInfo(options, info2);
            properties[2].IsRequired = true;
            // Besides being required, content is declared non-nullable for both reading and
            // writing. When the options enforce nullable annotations, an explicit JSON null for
            // content is rejected.
            properties[2].IsGetNullable = false;
            properties[2].IsSetNullable = false;

            return properties;
        }

        /// <summary>
        /// Fast-path writer that emits the object in a fixed order: stopReason, role, content. A
        /// null instance is written as a JSON null literal instead of an object.
        /// </summary>
        private void CreateMessageResultSerializeHandler(Utf8JsonWriter writer, global::McpToolkit.CreateMessageResult? value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();

            {
                // Mirrors the WhenWritingNull rule in the property metadata: the stopReason
                // property is written only for a non-null string.
                var typedValue = value.StopReason;
                if (typedValue != null)
                {
                    writer.WriteString(PropName_stopReason, typedValue);
                }
            }

            // Role is written unconditionally. Its value goes through the context's Role type
            // info, so the JSON form follows whatever converter that metadata carries.
            writer.WritePropertyName(PropName_role);
            JsonSerializer.Serialize(writer, value.Role, Role);

            {
                // Content is delegated to the context's Content handler, which keeps the nested
                // object on the same fast path. A null Content writes no property at all, not an
                // explicit null.
                var typedValue = value.Content;
                if (typedValue != null)
                {
                    writer.WritePropertyName(PropName_content);
                    ContentSerializeHandler(writer, typedValue);
                }
            }

            writer.WriteEndObject();
        }

        #nullable disable
        /// <summary>
        /// Constructor-parameter table for CreateMessageResult. StopReason, Role and Content sit at
        /// positions 0, 1 and 2, matching the args[0], args[1] and args[2] casts in the creator.
        /// Only StopReason is nullable.
        /// </summary>
        private static JsonParameterInfoValues[] CreateMessageResultCtorParamInit() => new JsonParameterInfoValues[]
        {
            new()
            {
                Name = "StopReason",
                ParameterType = typeof(string),
                Position = 0,
                IsNullable = true,
                IsMemberInitializer = true
            },
            new()
            {
                Name = "Role",
                ParameterType = typeof(global::McpToolkit.Role),
                Position = 1,
                IsNullable = false,
                IsMemberInitializer = true
            },
            new()
            {
                Name = "Content",
                ParameterType = typeof(global::McpToolkit.Content),
                Position = 2,
                IsNullable = false,
                IsMemberInitializer = true
            }
        };
        #nullable restore

        /// <summary>
        /// The <see cref="JsonTypeInfo"/> for <see cref="EmptyResult"/>.
        /// </summary>
        /// <remarks>
        /// Warning: accessing this property means considering <see cref="EmptyResult"/> to be reflection-serializable and will root the type
        /// if not already rooted.
        /// </remarks>
        public JsonTypeInfo<global::McpToolkit.EmptyResult> EmptyResult
        {
            // Same lazy, cached lookup as the other properties. The first read goes through
            // Options and reaches Create_EmptyResult.
            get => _EmptyResult ??= (JsonTypeInfo<global::McpToolkit.EmptyResult>)Options.GetTypeInfo(typeof(global::McpToolkit.EmptyResult));
        }

        /// <summary>
        /// EmptyResult has no members, so its metadata uses a plain parameterless constructor and
        /// an empty property list instead of a parameterized creator.
        /// </summary>
        private JsonTypeInfo<global::McpToolkit.EmptyResult> Create_EmptyResult(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::McpToolkit.EmptyResult>(options, out JsonTypeInfo<global::McpToolkit.EmptyResult> jsonTypeInfo))
            {
                var objectInfo = new JsonObjectInfoValues<global::McpToolkit.EmptyResult>
                {
                    // Deserialization calls the parameterless constructor directly. With no
                    // properties declared, any members present in the incoming JSON are handled by
                    // the options' unmapped-member policy.
                    ObjectCreator = static () => new global::McpToolkit.EmptyResult(),
                    ObjectWithParameterizedConstructorCreator = null,
                    PropertyMetadataInitializer = _ => EmptyResultPropInit(options),
                    ConstructorParameterMetadataInitializer = null,
                    ConstructorAttributeProviderFactory = static () => typeof(global::McpToolkit.EmptyResult).GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes),
                    SerializeHandler = EmptyResultSerializeHandler
                };

                jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<global::McpToolkit.EmptyResult>(options, objectInfo);
                jsonTypeInfo.NumberHandling = null;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        #nullable disable
        /// <summary>
        /// Returns a zero-length array, so the type has no serializable properties.
        /// </summary>
        private static JsonPropertyInfo[] EmptyResultPropInit(JsonSerializerOptions options) => new JsonPropertyInfo[0];
        #nullable restore

        /// <summary>
        /// Writes either a JSON null literal for a null instance or the empty object "{}".
        /// </summary>
        private void EmptyResultSerializeHandler(Utf8JsonWriter writer, global::McpToolkit.EmptyResult value)
        {
            if (value is null)
            {
                writer.WriteNullValue();
                return;
            }

            // The start and end calls come back to back because there is no member to write
            // between them.
            writer.WriteStartObject();
            writer.WriteEndObject();
        }

        /// <summary>
        /// Constructor-parameter table for GetPromptRequestParams: Name, Arguments and Meta at
        /// positions 0 to 2, matching the args indexes in its creator. Name is the only
        /// non-nullable entry.
        /// </summary>
        private static JsonParameterInfoValues[] GetPromptRequestParamsCtorParamInit() => new JsonParameterInfoValues[]
        {
            new()
            {
                Name = "Name",
                ParameterType = typeof(string),
                Position = 0,
                IsNullable = false,
                IsMemberInitializer = true
            },
            new()
            {
                Name = "Arguments",
                ParameterType = typeof(JsonElement?),
                Position = 1,
                IsNullable = true,
                IsMemberInitializer = true
            },
            new()
            {
                Name = "Meta",
                ParameterType = typeof(RequestParamsMetadata),
                Position = 2,
                IsNullable = true,
                IsMemberInitializer = true
            }
        };

        /// <summary>
        /// The <see cref="JsonTypeInfo"/> for <see cref="GetPromptRequestParams"/>.
        /// </summary>
        /// <remarks>
        /// Warning: accessing this property means considering <see cref="GetPromptRequestParams"/> to be reflection-serializable and will root the type
        /// if not already rooted.
        /// </remarks>
        public JsonTypeInfo<global::McpToolkit.GetPromptRequestParams> GetPromptRequestParams
        {
            // Lazily resolves and caches the GetPromptRequestParams metadata through Options, as
            // the other properties do.
            get => _GetPromptRequestParams ??= (JsonTypeInfo<global::McpToolkit.GetPromptRequestParams>)Options.GetTypeInfo(typeof(global::McpToolkit.GetPromptRequestParams));
        }

        /// <summary>
        /// Follows the same two-branch construction as Create_CreateMessageResult: converter-based
        /// when the options supply a converter, otherwise object metadata with a parameterized
        /// creator and a fast-path handler.
        /// </summary>
        private JsonTypeInfo<global::McpToolkit.GetPromptRequestParams> Create_GetPromptRequestParams(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::McpToolkit.GetPromptRequestParams>(options, out JsonTypeInfo<global::McpToolkit.GetPromptRequestParams> jsonTypeInfo))
            {
                var objectInfo = new JsonObjectInfoValues<global::McpToolkit.GetPromptRequestParams>
                {
                    // Builds the instance with an object initializer from three collected values.
                    // An absent "arguments" leaves args[1] as a null JsonElement?, and an absent
                    // "_meta" leaves Meta null.
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new global::McpToolkit.GetPromptRequestParams { Name = ((string)args[0]), Arguments = ((JsonElement?)args[1]), Meta = ((global::McpToolkit.RequestParamsMetadata)args[2]) },
                    PropertyMetadataInitializer = _ => GetPromptRequestParamsPropInit(options),
                    ConstructorParameterMetadataInitializer = GetPromptRequestParamsCtorParamInit,
                    ConstructorAttributeProviderFactory = static () => typeof(global::McpToolkit.GetPromptRequestParams).GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes),
                    SerializeHandler = GetPromptRequestParamsSerializeHandler
                };

                jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<global::McpToolkit.GetPromptRequestParams>(options, objectInfo);
                jsonTypeInfo.NumberHandling = null;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// Builds metadata for name, arguments and _meta. Meta is declared on the base
        /// RequestParams type, which is why its description names that type as the declaring type
        /// and casts to it in the getter.
        /// </summary>
        private static JsonPropertyInfo[] GetPromptRequestParamsPropInit(JsonSerializerOptions options)
        {
            var properties = new JsonPropertyInfo[3];

            var info0 = new JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::McpToolkit.GetPromptRequestParams),
                Converter = null,
                Getter = static obj => ((global::McpToolkit.GetPromptRequestParams)obj).Name,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Name",
                JsonPropertyName = "name",
                AttributeProviderFactory = static () => typeof(global::McpToolkit.GetPromptRequestParams).GetProperty("Name", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, typeof(string), Type.EmptyTypes, null),
            };

            properties[0] = JsonMetadataServices.CreatePropertyInfo(options, info0);
            // name is required and non-nullable: JSON without "name" fails to deserialize, and an
            // explicit null is rejected when the options enforce nullable annotations.
            properties[0].IsRequired = true;
            properties[0].IsGetNullable = false;
            properties[0].IsSetNullable = false;

            // arguments is a nullable JsonElement with WhenWritingNull, so it is omitted when it
            // has no value. When present, it carries arbitrary JSON as is.
            var info1 = new JsonPropertyInfoValues<JsonElement?>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::McpToolkit.GetPromptRequestParams),
                Converter = null,
                Getter = static obj => ((global::McpToolkit.GetPromptRequestParams)obj).Arguments,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Arguments",
                JsonPropertyName = "arguments",
                AttributeProviderFactory = static () => typeof(global::McpToolkit.GetPromptRequestParams).GetProperty("Arguments", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, typeof(JsonElement?), Type.EmptyTypes, null),
            };

            // No extra flags are set, so arguments may be missing or null on input.
            properties[1] = JsonMetadataServices.CreatePropertyInfo(options, info1);

            // The JSON name "_meta" differs from the property name Meta. Incoming JSON must use
            // "_meta" for the value to bind.
            var info2 = new JsonPropertyInfoValues<global::McpToolkit.RequestParamsMetadata>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::McpToolkit.RequestParams),
                Converter = null,
                Getter = static obj => ((global::McpToolkit.RequestParams)obj).Meta,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Meta",
                JsonPropertyName = "_meta",
                AttributeProviderFactory = static () => typeof(global::McpToolkit.RequestParams).GetProperty("Meta", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, typeof(global::McpToolkit.RequestParamsMetadata), Type.EmptyTypes, null),
            };

            // _meta is optional: no required or nullability flags are set.
            properties[2] = JsonMetadataServices.CreatePropertyInfo(options, info2);

            return properties;
        }

        /// <summary>
        /// Fast-path writer for GetPromptRequestParams that emits name, arguments and _meta in that
        /// order. It skips each member that is null or has no value.
        /// </summary>
        private void GetPromptRequestParamsSerializeHandler(Utf8JsonWriter writer, global::McpToolkit.GetPromptRequestParams? value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();

            {
                // name is written only when non-null, even though the metadata marks it as
                // required.
                var typedValue = value.Name;
                if (typedValue != null)
                {
                    writer.WriteString(PropName_name, typedValue);
                }
            }

            {
                // HasValue on the nullable JsonElement distinguishes an absent value from one that
                // is present. Only a present value produces the "arguments" property.
                var typedValue = value.Arguments;
                if (typedValue.HasValue)
                {
                    writer.WritePropertyName(PropName_arguments);
                    // Serializes through the NullableJsonElement type info, so the element's own
                    // JSON, whether an object, an array or a primitive, is copied into the output.
                    JsonSerializer.Serialize(writer, typedValue, NullableJsonElement);
                }
            }

            {
                // Meta goes through the RequestParamsMetadata handler, keeping the nested object
                // on the fast path, and it is written only when non-null.
                var typedValue = value.Meta;
                if (typedValue != null)
                {
                    writer.WritePropertyName(PropName__meta);
                    RequestParamsMetadataSerializeHandler(writer, typedValue);
                }
            }

            // Closes the object started at the top. Every member block above either writes a
            // complete property or writes nothing, so the output stays well-formed.
            writer.WriteEndObject();
        }
    }
}
#pragma warning restore CS0162 // Suppress warnings about unreachable code in generated code
#pragma warning restore CS0219 // Suppress warnings  about unused variables
#pragma warning restore CS0618 // Suppress warnings about obsolete types and properties
