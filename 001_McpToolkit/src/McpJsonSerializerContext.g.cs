using System;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;


namespace McpToolkit
{

    public partial class McpJsonSerializerContext : JsonSerializerContext
    {
        private JsonTypeInfo<global::McpToolkit.CompleteArgument> Create_CompleteArgument(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::McpToolkit.CompleteArgument>(options, out JsonTypeInfo<global::McpToolkit.CompleteArgument> jsonTypeInfo))
            {
                JsonObjectInfoValues<global::McpToolkit.CompleteArgument> objectInfo = new JsonObjectInfoValues<global::McpToolkit.CompleteArgument>
                {
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new global::McpToolkit.CompleteArgument
                    {
                        Name = (string)args[0],
                        Value = (string)args[1]
                    },
                    PropertyMetadataInitializer = _ => CompleteArgumentPropInit(options),
                    ConstructorParameterMetadataInitializer = CompleteArgumentCtorParamInit,
                    ConstructorAttributeProviderFactory = static () => typeof(global::McpToolkit.CompleteArgument).GetConstructor(global::System.Reflection.BindingFlags.Public|global::System.Reflection.BindingFlags.NonPublic|global::System.Reflection.BindingFlags.Instance, binder: null, global::System.Array.Empty<global::System.Type>(), modifiers: null),
                    SerializeHandler = CompleteArgumentSerializeHandler
                };

                jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<global::McpToolkit.CompleteArgument>(options, objectInfo);
                jsonTypeInfo.NumberHandling = null;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
        private static JsonPropertyInfo[] CompleteArgumentPropInit(JsonSerializerOptions options)
        {
            JsonPropertyInfo[] properties = new JsonPropertyInfo[2];
            var info0 = new JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::McpToolkit.CompleteArgument),
                Converter = null,
                Getter = static obj => ((global::McpToolkit.CompleteArgument)obj).Name,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Name",
                JsonPropertyName = "name",
                AttributeProviderFactory = static () => typeof(global::McpToolkit.CompleteArgument).GetProperty("Name", global::System.Reflection.BindingFlags.Public|global::System.Reflection.BindingFlags.NonPublic|global::System.Reflection.BindingFlags.Instance, binder: null, typeof(string), global::System.Array.Empty<global::System.Type>(), modifiers: null)
            };
            properties[0] = JsonMetadataServices.CreatePropertyInfo<string>(options, info0);
            properties[0].IsRequired = true;
            properties[0].IsGetNullable = false;
            properties[0].IsSetNullable = false;

            var info1 = new JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::McpToolkit.CompleteArgument),
                Converter = null,
                Getter = static obj => ((global::McpToolkit.CompleteArgument)obj).Value,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Value",
                JsonPropertyName = "value",
                AttributeProviderFactory = static () => typeof(global::McpToolkit.CompleteArgument).GetProperty("Value", global::System.Reflection.BindingFlags.Public|global::System.Reflection.BindingFlags.NonPublic|global::System.Reflection.BindingFlags.Instance, binder: null, typeof(string), global::System.Array.Empty<global::System.Type>(), modifiers: null)
            };
            properties[1] = JsonMetadataServices.CreatePropertyInfo<string>(options, info1);
            properties[1].IsRequired = true;
            properties[1].IsGetNullable = false;
            properties[1].IsSetNullable = false;

            return properties;
        }
        private void CompleteArgumentSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::McpToolkit.CompleteArgument value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();

            string name = value.Name;
            if (name != null)
            {
                writer.WriteString(PropName_name, name);
            }

            string value_Value = value.Value;
            if (value_Value != null)
            {
                writer.WriteString(PropName_value, value_Value);
            }

            writer.WriteEndObject();
        }

        private static JsonParameterInfoValues[] CompleteArgumentCtorParamInit() => new JsonParameterInfoValues[]
        {
            new JsonParameterInfoValues
            {
                Name = "Name",
                ParameterType = typeof(string),
                Position = 0,
                IsNullable = false,
                IsMemberInitializer = true
            },
            new JsonParameterInfoValues
            {
                Name = "Value",
                ParameterType = typeof(string),
                Position = 1,
                IsNullable = false,
                IsMemberInitializer = true
            }
        };
        public JsonTypeInfo<global::McpToolkit.CompleteRequestParams> CompleteRequestParams => _CompleteRequestParams ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::McpToolkit.CompleteRequestParams>)Options.GetTypeInfo(typeof(global::McpToolkit.CompleteRequestParams));

        private JsonTypeInfo<global::McpToolkit.CompleteRequestParams> Create_CompleteRequestParams(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::McpToolkit.CompleteRequestParams>(options, out JsonTypeInfo<global::McpToolkit.CompleteRequestParams> jsonTypeInfo))
            {
                JsonObjectInfoValues<global::McpToolkit.CompleteRequestParams> objectInfo = new JsonObjectInfoValues<global::McpToolkit.CompleteRequestParams>
                {
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new global::McpToolkit.CompleteRequestParams
                    {
                        Argument = (global::McpToolkit.CompleteArgument)args[0],
                        Ref = (global::McpToolkit.Reference)args[1],
                        Meta = (global::McpToolkit.RequestParamsMetadata)args[2]
                    },
                    PropertyMetadataInitializer = _ => CompleteRequestParamsPropInit(options),
                    ConstructorParameterMetadataInitializer = CompleteRequestParamsCtorParamInit,
                    ConstructorAttributeProviderFactory = static () => typeof(global::McpToolkit.CompleteRequestParams).GetConstructor(global::System.Reflection.BindingFlags.Public|global::System.Reflection.BindingFlags.NonPublic|global::System.Reflection.BindingFlags.Instance, binder: null, global::System.Array.Empty<global::System.Type>(), modifiers: null),
                    SerializeHandler = CompleteRequestParamsSerializeHandler
                };

                jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<global::McpToolkit.CompleteRequestParams>(options, objectInfo);
                jsonTypeInfo.NumberHandling = null;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
        private static JsonPropertyInfo[] CompleteRequestParamsPropInit(JsonSerializerOptions options)
        {
            JsonPropertyInfo[] properties = new JsonPropertyInfo[3];
            var info0 = new JsonPropertyInfoValues<global::McpToolkit.CompleteArgument>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::McpToolkit.CompleteRequestParams),
                Converter = null,
                Getter = static obj => ((global::McpToolkit.CompleteRequestParams)obj).Argument,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Argument",
                JsonPropertyName = "argument",
                AttributeProviderFactory = static () => typeof(global::McpToolkit.CompleteRequestParams).GetProperty("Argument", global::System.Reflection.BindingFlags.Public|global::System.Reflection.BindingFlags.NonPublic|global::System.Reflection.BindingFlags.Instance, binder: null, typeof(global::McpToolkit.CompleteArgument), global::System.Array.Empty<global::System.Type>(), modifiers: null)
            };
            properties[0] = JsonMetadataServices.CreatePropertyInfo<global::McpToolkit.CompleteArgument>(options, info0);
            properties[0].IsRequired = true;
            properties[0].IsGetNullable = false;
            properties[0].IsSetNullable = false;

            var info1 = new JsonPropertyInfoValues<global::McpToolkit.Reference>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::McpToolkit.CompleteRequestParams),
                Converter = null,
                Getter = static obj => ((global::McpToolkit.CompleteRequestParams)obj).Ref,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Ref",
                JsonPropertyName = "ref",
                AttributeProviderFactory = static () => typeof(global::McpToolkit.CompleteRequestParams).GetProperty("Ref", global::System.Reflection.BindingFlags.Public|global::System.Reflection.BindingFlags.NonPublic|global::System.Reflection.BindingFlags.Instance, binder: null, typeof(global::McpToolkit.Reference), global::System.Array.Empty<global::System.Type>(), modifiers: null)
            };
            properties[1] = JsonMetadataServices.CreatePropertyInfo<global::McpToolkit.Reference>(options, info1);
            properties[1].IsRequired = true;
            properties[1].IsGetNullable = false;
            properties[1].IsSetNullable = false;

            var info2 = new JsonPropertyInfoValues<global::McpToolkit.RequestParamsMetadata>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::McpToolkit.RequestParams),
                Converter = null,
                Getter = static obj => ((global::McpToolkit.RequestParams)obj).Meta,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Meta",
                JsonPropertyName = "_meta",
                AttributeProviderFactory = static () => typeof(global::McpToolkit.RequestParams).GetProperty("Meta", global::System.Reflection.BindingFlags.Public|global::System.Reflection.BindingFlags.NonPublic|global::System.Reflection.BindingFlags.Instance, binder: null, typeof(global::McpToolkit.RequestParamsMetadata), global::System.Array.Empty<global::System.Type>(), modifiers: null)
            };
            properties[2] = JsonMetadataServices.CreatePropertyInfo<global::McpToolkit.RequestParamsMetadata>(options, info2);

            return properties;
        }
        private void CompleteRequestParamsSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::McpToolkit.CompleteRequestParams value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();

            global::McpToolkit.CompleteArgument value_Argument = value.Argument;
            if (value_Argument != null)
            {
                writer.WritePropertyName(PropName_argument);
                CompleteArgumentSerializeHandler(writer, value_Argument);
            }

            global::McpToolkit.Reference value_Ref = value.Ref;
            if (value_Ref != null)
            {
                writer.WritePropertyName(PropName_ref);
                ReferenceSerializeHandler(writer, value_Ref);
            }

            global::McpToolkit.RequestParamsMetadata value_Meta = value.Meta;
            if (value_Meta != null)
            {
                writer.WritePropertyName(PropName__meta);
                RequestParamsMetadataSerializeHandler(writer, value_Meta);
            }

            writer.WriteEndObject();
        }

        private static JsonParameterInfoValues[] CompleteRequestParamsCtorParamInit() => new JsonParameterInfoValues[]
        {
            new JsonParameterInfoValues
            {
                Name = "Argument",
                ParameterType = typeof(global::McpToolkit.CompleteArgument),
                Position = 0,
                IsNullable = false,
                IsMemberInitializer = true
            },
            new JsonParameterInfoValues
            {
                Name = "Ref",
                ParameterType = typeof(global::McpToolkit.Reference),
                Position = 1,
                IsNullable = false,
                IsMemberInitializer = true
            },
            new JsonParameterInfoValues
            {
                Name = "Meta",
                ParameterType = typeof(global::McpToolkit.RequestParamsMetadata),
                Position = 2,
                IsNullable = true,
                IsMemberInitializer = true
            }
        };
        public JsonTypeInfo<global::McpToolkit.CompleteResult> CompleteResult => _CompleteResult ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::McpToolkit.CompleteResult>)Options.GetTypeInfo(typeof(global::McpToolkit.CompleteResult));

        private JsonTypeInfo<global::McpToolkit.CompleteResult> Create_CompleteResult(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::McpToolkit.CompleteResult>(options, out JsonTypeInfo<global::McpToolkit.CompleteResult> jsonTypeInfo))
            {
                JsonObjectInfoValues<global::McpToolkit.CompleteResult> objectInfo = new JsonObjectInfoValues<global::McpToolkit.CompleteResult>
                {
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new global::McpToolkit.CompleteResult
                    {
                        Completion = (global::McpToolkit.Completion)args[0]
                    },
                    PropertyMetadataInitializer = _ => CompleteResultPropInit(options),
                    ConstructorParameterMetadataInitializer = CompleteResultCtorParamInit,
                    ConstructorAttributeProviderFactory = static () => typeof(global::McpToolkit.CompleteResult).GetConstructor(global::System.Reflection.BindingFlags.Public|global::System.Reflection.BindingFlags.NonPublic|global::System.Reflection.BindingFlags.Instance, binder: null, global::System.Array.Empty<global::System.Type>(), modifiers: null),
                    SerializeHandler = CompleteResultSerializeHandler
                };

                jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<global::McpToolkit.CompleteResult>(options, objectInfo);
                jsonTypeInfo.NumberHandling = null;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
        private static JsonPropertyInfo[] CompleteResultPropInit(JsonSerializerOptions options)
        {
            JsonPropertyInfo[] properties = new JsonPropertyInfo[1];
            var info0 = new JsonPropertyInfoValues<global::McpToolkit.Completion>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::McpToolkit.CompleteResult),
                Converter = null,
                Getter = static obj => ((global::McpToolkit.CompleteResult)obj).Completion,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Completion",
                JsonPropertyName = "completion",
                AttributeProviderFactory = static () => typeof(global::McpToolkit.CompleteResult).GetProperty("Completion", global::System.Reflection.BindingFlags.Public|global::System.Reflection.BindingFlags.NonPublic|global::System.Reflection.BindingFlags.Instance, binder: null, typeof(global::McpToolkit.Completion), global::System.Array.Empty<global::System.Type>(), modifiers: null)
            };
            properties[0] = JsonMetadataServices.CreatePropertyInfo<global::McpToolkit.Completion>(options, info0);
            properties[0].IsRequired = true;
            properties[0].IsGetNullable = false;
            properties[0].IsSetNullable = false;
            return properties;
        }
        private void CompleteResultSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::McpToolkit.CompleteResult value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();

            global::McpToolkit.Completion value_Completion = value.Completion;
            if (value_Completion != null)
            {
                writer.WritePropertyName(PropName_completion);
                CompletionSerializeHandler(writer, value_Completion);
            }

            writer.WriteEndObject();
        }

        private static JsonParameterInfoValues[] CompleteResultCtorParamInit() => new JsonParameterInfoValues[]
        {
            new JsonParameterInfoValues
            {
                Name = "Completion",
                ParameterType = typeof(global::McpToolkit.Completion),
                Position = 0,
                IsNullable = false,
                IsMemberInitializer = true
            }
        };
        public JsonTypeInfo<global::McpToolkit.Completion> Completion => _Completion ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::McpToolkit.Completion>)Options.GetTypeInfo(typeof(global::McpToolkit.Completion));

        private JsonTypeInfo<global::McpToolkit.Completion> Create_Completion(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::McpToolkit.Completion>(options, out JsonTypeInfo<global::McpToolkit.Completion> jsonTypeInfo))
            {
                JsonObjectInfoValues<global::McpToolkit.Completion> objectInfo = new JsonObjectInfoValues<global::McpToolkit.Completion>
                {
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new global::McpToolkit.Completion
                    {
                        Values = (string[])args[0],
                        Total = (int?)args[1],
                        HasMore = (bool?)args[2]
                    },
                    PropertyMetadataInitializer = _ => CompletionPropInit(options),
                    ConstructorParameterMetadataInitializer = CompletionCtorParamInit,
                    ConstructorAttributeProviderFactory = static () => typeof(global::McpToolkit.Completion).GetConstructor(global::System.Reflection.BindingFlags.Public|global::System.Reflection.BindingFlags.NonPublic|global::System.Reflection.BindingFlags.Instance, binder: null, global::System.Array.Empty<global::System.Type>(), modifiers: null),
                    SerializeHandler = CompletionSerializeHandler
                };

                jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<global::McpToolkit.Completion>(options, objectInfo);
                jsonTypeInfo.NumberHandling = null;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
    }
}
