#pragma warning disable CS0162, CS0219, IL2026, SYSLIB1220, SYSLIB1222
namespace McpToolkit
{
    public partial class McpJsonSerializerContext : global::System.Text.Json.Serialization.JsonSerializerContext, global::System.Text.Json.Serialization.Metadata.IJsonTypeInfoResolver
    {
        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for a given type.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::McpToolkit.ServerResourcesCapabilities> ServerResourcesCapabilities
        {
            get => _ServerResourcesCapabilities ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::McpToolkit.ServerResourcesCapabilities>)Options.GetTypeInfo(typeof(global::McpToolkit.ServerResourcesCapabilities));
        }

        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::McpToolkit.ServerResourcesCapabilities> Create_ServerResourcesCapabilities(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::McpToolkit.ServerResourcesCapabilities>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::McpToolkit.ServerResourcesCapabilities> jsonTypeInfo))
            {
                global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::McpToolkit.ServerResourcesCapabilities> objectInfo = new()
                {
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new global::McpToolkit.ServerResourcesCapabilities { Subscribe = ((global::System.Nullable<bool>)args[0]), ListChanged = ((global::System.Nullable<bool>)args[1]) },
                    PropertyMetadataInitializer = _ => ServerResourcesCapabilitiesPropInit(options),
                    ConstructorParameterMetadataInitializer = ServerResourcesCapabilitiesCtorParamInit,
                    ConstructorAttributeProviderFactory = static () => typeof(global::McpToolkit.ServerResourcesCapabilities).GetConstructor(global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, binder: null, global::System.Array.Empty<global::System.Type>(), modifiers: null),
                    SerializeHandler = ServerResourcesCapabilitiesSerializeHandler,
                };

                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo(options, objectInfo);
                jsonTypeInfo.NumberHandling = null;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        private static global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] ServerResourcesCapabilitiesPropInit(global::System.Text.Json.JsonSerializerOptions options)
        {
            global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] properties = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[2];
            global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.Nullable<bool>> info0 = new()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::McpToolkit.ServerResourcesCapabilities),
                Converter = null,
                Getter = static obj => ((global::McpToolkit.ServerResourcesCapabilities)obj).Subscribe,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = global::System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Subscribe",
                JsonPropertyName = "subscribe",
                AttributeProviderFactory = static () => typeof(global::McpToolkit.ServerResourcesCapabilities).GetProperty("Subscribe", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, binder: null, typeof(global::System.Nullable<bool>), global::System.Array.Empty<global::System.Type>(), modifiers: null),
            };

            properties[0] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info0);

            global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.Nullable<bool>> info1 = new()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::McpToolkit.ServerResourcesCapabilities),
                Converter = null,
                Getter = static obj => ((global::McpToolkit.ServerResourcesCapabilities)obj).ListChanged,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = global::System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "ListChanged",
                JsonPropertyName = "listChanged",
                AttributeProviderFactory = static () => typeof(global::McpToolkit.ServerResourcesCapabilities).GetProperty("ListChanged", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, binder: null, typeof(global::System.Nullable<bool>), global::System.Array.Empty<global::System.Type>(), modifiers: null),
            };

            properties[1] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info1);

            return properties;
        }

        private void ServerResourcesCapabilitiesSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::McpToolkit.ServerResourcesCapabilities? value)
        {
            if (value is null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();
            if (value.Subscribe is { } __value_Subscribe)
            {
                writer.WritePropertyName(PropName_subscribe);
                global::System.Text.Json.JsonSerializer.Serialize(writer, __value_Subscribe, NullableBoolean);
            }

            if (value.ListChanged is { } __value_ListChanged)
            {
                writer.WritePropertyName(PropName_listChanged);
                global::System.Text.Json.JsonSerializer.Serialize(writer, __value_ListChanged, NullableBoolean);
            }

            writer.WriteEndObject();
        }

        private static global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[] ServerResourcesCapabilitiesCtorParamInit() => new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[]
        {
            new()
            {
                Name = "Subscribe",
                ParameterType = typeof(global::System.Nullable<bool>),
                Position = 0,
                IsNullable = true,
                IsMemberInitializer = true,
            },
            new()
            {
                Name = "ListChanged",
                ParameterType = typeof(global::System.Nullable<bool>),
                Position = 1,
                IsNullable = true,
                IsMemberInitializer = true,
            },
        };

        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for a given type.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::McpToolkit.ServerToolsCapabilities> ServerToolsCapabilities
        {
            get => _ServerToolsCapabilities ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::McpToolkit.ServerToolsCapabilities>)Options.GetTypeInfo(typeof(global::McpToolkit.ServerToolsCapabilities));
        }

        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::McpToolkit.ServerToolsCapabilities> Create_ServerToolsCapabilities(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::McpToolkit.ServerToolsCapabilities>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::McpToolkit.ServerToolsCapabilities> jsonTypeInfo))
            {
                global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::McpToolkit.ServerToolsCapabilities> objectInfo = new()
                {
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new global::McpToolkit.ServerToolsCapabilities { ListChanged = ((global::System.Nullable<bool>)args[0]) },
                    PropertyMetadataInitializer = _ => ServerToolsCapabilitiesPropInit(options),
                    ConstructorParameterMetadataInitializer = ServerToolsCapabilitiesCtorParamInit,
                    ConstructorAttributeProviderFactory = static () => typeof(global::McpToolkit.ServerToolsCapabilities).GetConstructor(global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, binder: null, global::System.Array.Empty<global::System.Type>(), modifiers: null),
                    SerializeHandler = ServerToolsCapabilitiesSerializeHandler,
                };

                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo(options, objectInfo);
                jsonTypeInfo.NumberHandling = null;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        private static global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] ServerToolsCapabilitiesPropInit(global::System.Text.Json.JsonSerializerOptions options)
        {
            global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] properties = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[1];
            global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.Nullable<bool>> info0 = new()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::McpToolkit.ServerToolsCapabilities),
                Converter = null,
                Getter = static obj => ((global::McpToolkit.ServerToolsCapabilities)obj).ListChanged,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = global::System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "ListChanged",
                JsonPropertyName = "listChanged",
                AttributeProviderFactory = static () => typeof(global::McpToolkit.ServerToolsCapabilities).GetProperty("ListChanged", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, binder: null, typeof(global::System.Nullable<bool>), global::System.Array.Empty<global::System.Type>(), modifiers: null),
            };

            properties[0] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info0);

            return properties;
        }

        private void ServerToolsCapabilitiesSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::McpToolkit.ServerToolsCapabilities? value)
        {
            if (value is null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();
            if (value.ListChanged is { } __value_ListChanged)
            {
                writer.WritePropertyName(PropName_listChanged);
                global::System.Text.Json.JsonSerializer.Serialize(writer, __value_ListChanged, NullableBoolean);
            }

            writer.WriteEndObject();
        }

        private static global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[] ServerToolsCapabilitiesCtorParamInit() => new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[]
        {
            new()
            {
                Name = "ListChanged",
                ParameterType = typeof(global::System.Nullable<bool>),
                Position = 0,
                IsNullable = true,
                IsMemberInitializer = true,
            },
        };

        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for a given type.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::McpToolkit.SetLevelRequestParams> SetLevelRequestParams
        {
            get => _SetLevelRequestParams ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::McpToolkit.SetLevelRequestParams>)Options.GetTypeInfo(typeof(global::McpToolkit.SetLevelRequestParams));
        }

        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::McpToolkit.SetLevelRequestParams> Create_SetLevelRequestParams(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::McpToolkit.SetLevelRequestParams>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::McpToolkit.SetLevelRequestParams> jsonTypeInfo))
            {
                global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::McpToolkit.SetLevelRequestParams> objectInfo = new()
                {
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new global::McpToolkit.SetLevelRequestParams { Level = ((global::McpToolkit.LoggingLevel)args[0]), Meta = ((global::McpToolkit.RequestParamsMetadata?)args[1]) },
                    PropertyMetadataInitializer = _ => SetLevelRequestParamsPropInit(options),
                    ConstructorParameterMetadataInitializer = SetLevelRequestParamsCtorParamInit,
                    ConstructorAttributeProviderFactory = static () => typeof(global::McpToolkit.SetLevelRequestParams).GetConstructor(global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, binder: null, global::System.Array.Empty<global::System.Type>(), modifiers: null),
                    SerializeHandler = SetLevelRequestParamsSerializeHandler,
                };

                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo(options, objectInfo);
                jsonTypeInfo.NumberHandling = null;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::McpToolkit.ServerPromptsCapabilities> Create_ServerPromptsCapabilities(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::McpToolkit.ServerPromptsCapabilities>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::McpToolkit.ServerPromptsCapabilities> jsonTypeInfo))
            {
                global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::McpToolkit.ServerPromptsCapabilities> objectInfo = new()
                {
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new global::McpToolkit.ServerPromptsCapabilities { ListChanged = ((global::System.Nullable<bool>)args[0]) },
                    PropertyMetadataInitializer = _ => ServerPromptsCapabilitiesPropInit(options),
                    ConstructorParameterMetadataInitializer = ServerPromptsCapabilitiesCtorParamInit,
                    ConstructorAttributeProviderFactory = static () => typeof(global::McpToolkit.ServerPromptsCapabilities).GetConstructor(global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, binder: null, global::System.Array.Empty<global::System.Type>(), modifiers: null),
                    SerializeHandler = ServerPromptsCapabilitiesSerializeHandler,
                };

                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo(options, objectInfo);
                jsonTypeInfo.NumberHandling = null;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        private static global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] ServerPromptsCapabilitiesPropInit(global::System.Text.Json.JsonSerializerOptions options)
        {
            global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] properties = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[1];
            global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.Nullable<bool>> info0 = new()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::McpToolkit.ServerPromptsCapabilities),
                Converter = null,
                Getter = static obj => ((global::McpToolkit.ServerPromptsCapabilities)obj).ListChanged,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = global::System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "ListChanged",
                JsonPropertyName = "listChanged",
                AttributeProviderFactory = static () => typeof(global::McpToolkit.ServerPromptsCapabilities).GetProperty("ListChanged", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, binder: null, typeof(global::System.Nullable<bool>), global::System.Array.Empty<global::System.Type>(), modifiers: null),
            };

            properties[0] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info0);

            return properties;
        }

        private void ServerPromptsCapabilitiesSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::McpToolkit.ServerPromptsCapabilities? value)
        {
            if (value is null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();
            if (value.ListChanged is { } __value_ListChanged)
            {
                writer.WritePropertyName(PropName_listChanged);
                global::System.Text.Json.JsonSerializer.Serialize(writer, __value_ListChanged, NullableBoolean);
            }

            writer.WriteEndObject();
        }

        private static global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[] ServerPromptsCapabilitiesCtorParamInit() => new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[]
        {
            new()
            {
                Name = "ListChanged",
                ParameterType = typeof(global::System.Nullable<bool>),
                Position = 0,
                IsNullable = true,
                IsMemberInitializer = true,
            },
        };
    }
}
#pragma warning restore CS0162, CS0219, IL2026, SYSLIB1220, SYSLIB1222
