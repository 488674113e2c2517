namespace McpToolkit
{
    using global::System;
    using global::System.Text.Json;
    using global::System.Text.Json.Serialization;
    using global::System.Text.Json.Serialization.Metadata;
    using global::McpToolkit.JsonRpc;

    public partial class McpJsonSerializerContext : global::System.Text.Json.Serialization.JsonSerializerContext, global::System.Text.Json.Serialization.Metadata.IJsonTypeInfoResolver
    {
        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for a given type.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::McpToolkit.GetPromptResult> GetPromptResult
        {
            get => _GetPromptResult ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::McpToolkit.GetPromptResult>)Options.GetTypeInfo(typeof(global::McpToolkit.GetPromptResult));
        }

        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::McpToolkit.GetPromptResult> Create_GetPromptResult(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::McpToolkit.GetPromptResult>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::McpToolkit.GetPromptResult> jsonTypeInfo))
            {
                global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::McpToolkit.GetPromptResult> objectInfo = new()
                {
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new global::McpToolkit.GetPromptResult() { Messages = (global::McpToolkit.PromptMessage[])args[0], Description = (string?)args[1] },
                    PropertyMetadataInitializer = _ => GetPromptResultPropInit(options),
                    ConstructorParameterMetadataInitializer = GetPromptResultCtorParamInit,
                    ConstructorAttributeProviderFactory = static () => typeof(global::McpToolkit.GetPromptResult).GetConstructor(global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, binder: null, global::System.Array.Empty<global::System.Type>(), modifiers: null),
                    SerializeHandler = GetPromptResultSerializeHandler
                };

                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo(options, objectInfo);
                jsonTypeInfo.NumberHandling = default;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        private static global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] GetPromptResultPropInit(global::System.Text.Json.JsonSerializerOptions options)
        {
            var properties = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[2];

            global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::McpToolkit.PromptMessage[]> info0 = new()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::McpToolkit.GetPromptResult),
                Converter = null,
                Getter = static obj => ((global::McpToolkit.GetPromptResult)obj).Messages,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "Messages",
                JsonPropertyName = "messages",
                AttributeProviderFactory = static () => typeof(global::McpToolkit.GetPromptResult).GetProperty("Messages", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, binder: null, typeof(global::McpToolkit.PromptMessage[]), global::System.Array.Empty<global::System.Type>(), modifiers: null),
            };
            properties[0] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info0);
            properties[0].IsRequired = true;
            properties[0].IsGetNullable = false;
            properties[0].IsSetNullable = false;

            global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string?> info1 = new()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::McpToolkit.GetPromptResult),
                Converter = null,
                Getter = static obj => ((global::McpToolkit.GetPromptResult)obj).Description,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = global::System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "Description",
                JsonPropertyName = "description",
                AttributeProviderFactory = static () => typeof(global::McpToolkit.GetPromptResult).GetProperty("Description", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, binder: null, typeof(string), global::System.Array.Empty<global::System.Type>(), modifiers: null),
            };
            properties[1] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info1);

            return properties;
        }

        private void GetPromptResultSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::McpToolkit.GetPromptResult value)
        {
            if (value is null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();

            global::McpToolkit.PromptMessage[]? value_Messages = value.Messages;
            if (value_Messages != null)
            {
                writer.WritePropertyName(PropName_messages);
                PromptMessageArraySerializeHandler(writer, value_Messages);
            }

            string? value_Description = value.Description;
            if (value_Description != null)
            {
                writer.WriteString(PropName_description, value_Description);
            }

            writer.WriteEndObject();
        }

        private static global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[] GetPromptResultCtorParamInit() => new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[]
        {
            new()
            {
                Name = "Messages",
                ParameterType = typeof(global::McpToolkit.PromptMessage[]),
                Position = 0,
                IsNullable = false,
                IsMemberInitializer = true
            },
            new()
            {
                Name = "Description",
                ParameterType = typeof(string),
                Position = 1,
                IsNullable = true,
                IsMemberInitializer = true
            },
        };

        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for a given type.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::McpToolkit.Implementation> Implementation
        {
            get => _Implementation ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::McpToolkit.Implementation>)Options.GetTypeInfo(typeof(global::McpToolkit.Implementation));
        }

        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::McpToolkit.Implementation> Create_Implementation(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::McpToolkit.Implementation>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::McpToolkit.Implementation> jsonTypeInfo))
            {
                global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::McpToolkit.Implementation> objectInfo = new()
                {
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new global::McpToolkit.Implementation() { Name = (string)args[0], Version = (string)args[1] },
                    PropertyMetadataInitializer = _ => ImplementationPropInit(options),
                    ConstructorParameterMetadataInitializer = ImplementationCtorParamInit,
                    ConstructorAttributeProviderFactory = static () => typeof(global::McpToolkit.Implementation).GetConstructor(global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, binder: null, global::System.Array.Empty<global::System.Type>(), modifiers: null),
                    SerializeHandler = ImplementationSerializeHandler
                };

                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo(options, objectInfo);
                jsonTypeInfo.NumberHandling = default;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        private static global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] ImplementationPropInit(global::System.Text.Json.JsonSerializerOptions options)
        {
            var properties = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[2];

            global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string> info0 = new()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::McpToolkit.Implementation),
                Converter = null,
                Getter = static obj => ((global::McpToolkit.Implementation)obj).Name,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "Name",
                JsonPropertyName = "name",
                AttributeProviderFactory = static () => typeof(global::McpToolkit.Implementation).GetProperty("Name", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, binder: null, typeof(string), global::System.Array.Empty<global::System.Type>(), modifiers: null),
            };
            properties[0] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info0);
            properties[0].IsRequired = true;
            properties[0].IsGetNullable = false;
            properties[0].IsSetNullable = false;

            global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string> info1 = new()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::McpToolkit.Implementation),
                Converter = null,
                Getter = static obj => ((global::McpToolkit.Implementation)obj).Version,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "Version",
                JsonPropertyName = "version",
                AttributeProviderFactory = static () => typeof(global::McpToolkit.Implementation).GetProperty("Version", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, binder: null, typeof(string), global::System.Array.Empty<global::System.Type>(), modifiers: null),
            };
            properties[1] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info1);
            properties[1].IsRequired = true;
            properties[1].IsGetNullable = false;
            properties[1].IsSetNullable = false;

            return properties;
        }

        private void ImplementationSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::McpToolkit.Implementation value)
        {
            if (value is null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();

            string? value_Name = value.Name;
            if (value_Name != null)
            {
                writer.WriteString(PropName_name, value_Name);
            }

            string? value_Version = value.Version;
            if (value_Version != null)
            {
                writer.WriteString(PropName_version, value_Version);
            }

            writer.WriteEndObject();
        }

        private static global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[] ImplementationCtorParamInit() => new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[]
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
                Name = "Version",
                ParameterType = typeof(string),
                Position = 1,
                IsNullable = false,
                IsMemberInitializer = true
            },
        };

        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for a given type.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::McpToolkit.InitializedNotificationParams> InitializedNotificationParams
        {
            get => _InitializedNotificationParams ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::McpToolkit.InitializedNotificationParams>)Options.GetTypeInfo(typeof(global::McpToolkit.InitializedNotificationParams));
        }

        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::McpToolkit.InitializedNotificationParams> Create_InitializedNotificationParams(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::McpToolkit.InitializedNotificationParams>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::McpToolkit.InitializedNotificationParams> jsonTypeInfo))
            {
                global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::McpToolkit.InitializedNotificationParams> objectInfo = new()
                {
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new global::McpToolkit.InitializedNotificationParams() { Meta = (global::System.Nullable<global::System.Text.Json.JsonElement>)args[0] },
                    PropertyMetadataInitializer = _ => InitializedNotificationParamsPropInit(options),
                    ConstructorParameterMetadataInitializer = InitializedNotificationParamsCtorParamInit,
                    ConstructorAttributeProviderFactory = static () => typeof(global::McpToolkit.InitializedNotificationParams).GetConstructor(global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, binder: null, global::System.Array.Empty<global::System.Type>(), modifiers: null),
                    SerializeHandler = InitializedNotificationParamsSerializeHandler
                };

                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo(options, objectInfo);
                jsonTypeInfo.NumberHandling = default;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        private static global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] InitializedNotificationParamsPropInit(global::System.Text.Json.JsonSerializerOptions options)
        {
            var properties = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[1];

            global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.Nullable<global::System.Text.Json.JsonElement>> info0 = new()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::McpToolkit.NotificationParams),
                Converter = null,
                Getter = static obj => ((global::McpToolkit.NotificationParams)obj).Meta,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = global::System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "Meta",
                JsonPropertyName = "_meta",
                AttributeProviderFactory = static () => typeof(global::McpToolkit.NotificationParams).GetProperty("Meta", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, binder: null, typeof(global::System.Nullable<global::System.Text.Json.JsonElement>), global::System.Array.Empty<global::System.Type>(), modifiers: null),
            };
            properties[0] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info0);

            return properties;
        }

        private void InitializedNotificationParamsSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::McpToolkit.InitializedNotificationParams value)
        {
            if (value is null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();

            global::System.Nullable<global::System.Text.Json.JsonElement> value_Meta = value.Meta;
            if (value_Meta != null)
            {
                writer.WritePropertyName(PropName__meta);
                global::System.Text.Json.JsonSerializer.Serialize(writer, value_Meta, NullableJsonElement);
            }

            writer.WriteEndObject();
        }

        private static global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[] InitializedNotificationParamsCtorParamInit() => new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[]
        {
            new()
            {
                Name = "Meta",
                ParameterType = typeof(global::System.Nullable<global::System.Text.Json.JsonElement>),
                Position = 0,
                IsNullable = true,
                IsMemberInitializer = true
            },
        };

        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for a given type.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::McpToolkit.InitializeRequestParams> InitializeRequestParams
        {
            get => _InitializeRequestParams ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::McpToolkit.InitializeRequestParams>)Options.GetTypeInfo(typeof(global::McpToolkit.InitializeRequestParams));
        }

        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::McpToolkit.InitializeRequestParams> Create_InitializeRequestParams(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::McpToolkit.InitializeRequestParams>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::McpToolkit.InitializeRequestParams> jsonTypeInfo))
            {
                global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::McpToolkit.InitializeRequestParams> objectInfo = new()
                {
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new global::McpToolkit.InitializeRequestParams() { ProtocolVersion = (string)args[0], Capabilities = (global::McpToolkit.ClientCapabilities)args[1], ClientInfo = (global::McpToolkit.Implementation)args[2], Meta = (global::McpToolkit.RequestParamsMetadata)args[3] },
                    PropertyMetadataInitializer = _ => InitializeRequestParamsPropInit(options),
                    ConstructorParameterMetadataInitializer = InitializeRequestParamsCtorParamInit,
                    ConstructorAttributeProviderFactory = static () => typeof(global::McpToolkit.InitializeRequestParams).GetConstructor(global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, binder: null, global::System.Array.Empty<global::System.Type>(), modifiers: null),
                    SerializeHandler = InitializeRequestParamsSerializeHandler
                };

                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo(options, objectInfo);
                jsonTypeInfo.NumberHandling = default;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
    }
}
