#nullable enable
#pragma warning disable CS0618 // Suppress CS0618 when accessing obsolete members. Just encapsulate in the same manner as the original type.

namespace McpToolkit
{
    public partial class McpJsonSerializerContext : global::System.Text.Json.Serialization.JsonSerializerContext
    {
        private static global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] ResourceUpdatedNotificationParamsPropInit(global::System.Text.Json.JsonSerializerOptions options)
        {
            var properties = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[2];

            var info0 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::McpToolkit.ResourceUpdatedNotificationParams),
                Converter = null,
                Getter = static obj => ((global::McpToolkit.ResourceUpdatedNotificationParams)obj).Uri,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "Uri",
                JsonPropertyName = "uri",
                AttributeProviderFactory = static () => typeof(global::McpToolkit.ResourceUpdatedNotificationParams).GetProperty("Uri", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null),
            };
            properties[0] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<string>(options, info0);
            properties[0].IsRequired = true;
            properties[0].IsGetNullable = false;
            properties[0].IsSetNullable = false;

            var info1 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.Text.Json.JsonElement?>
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
                AttributeProviderFactory = static () => typeof(global::McpToolkit.NotificationParams).GetProperty("Meta", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(global::System.Text.Json.JsonElement?), global::System.Array.Empty<global::System.Type>(), null),
            };
            properties[1] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<global::System.Text.Json.JsonElement?>(options, info1);

            return properties;
        }

        private void ResourceUpdatedNotificationParamsSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::McpToolkit.ResourceUpdatedNotificationParams? value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();

            {
                string? __value = value.Uri;
                if (__value != null)
                {
                    writer.WriteString(PropName_uri, __value);
                }
            }

            {
                global::System.Text.Json.JsonElement? __value = value.Meta;
                if (__value.HasValue)
                {
                    writer.WritePropertyName(PropName__meta);
                    global::System.Text.Json.JsonSerializer.Serialize(writer, __value.Value, NullableJsonElement);
                }
            }

            writer.WriteEndObject();
        }

        private static global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[] ResourceUpdatedNotificationParamsCtorParamInit() => new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[]
        {
            new()
            {
                Name = "Uri",
                ParameterType = typeof(string),
                Position = 0,
                IsNullable = false,
                IsMemberInitializer = true,
            },
            new()
            {
                Name = "Meta",
                ParameterType = typeof(global::System.Text.Json.JsonElement?),
                Position = 1,
                IsNullable = true,
                IsMemberInitializer = true,
            },
        };

        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for a given type.
        /// </summary>
#pragma warning disable CS0109 // Member does not hide an inherited member; new keyword is not required
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::McpToolkit.Role> Role
#pragma warning restore CS0109 // Member does not hide an inherited member; new keyword is not required
        {
            get => _Role ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::McpToolkit.Role>)Options.GetTypeInfo(typeof(global::McpToolkit.Role));
        }

        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::McpToolkit.Role> Create_Role(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::McpToolkit.Role>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::McpToolkit.Role> jsonTypeInfo))
            {
                global::System.Text.Json.Serialization.JsonConverter converter = ExpandConverter(typeof(global::McpToolkit.Role), new global::System.Text.Json.Serialization.JsonStringEnumConverter<global::McpToolkit.Role>(), options, true);
                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateValueInfo<global::McpToolkit.Role>(options, converter);
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for a given type.
        /// </summary>
#pragma warning disable CS0109 // Member does not hide an inherited member; new keyword is not required
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::McpToolkit.Role[]> RoleArray
#pragma warning restore CS0109 // Member does not hide an inherited member; new keyword is not required
        {
            get => _RoleArray ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::McpToolkit.Role[]>)Options.GetTypeInfo(typeof(global::McpToolkit.Role[]));
        }

        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::McpToolkit.Role[]> Create_RoleArray(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::McpToolkit.Role[]>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::McpToolkit.Role[]> jsonTypeInfo))
            {
                var collectionInfo = new global::System.Text.Json.Serialization.Metadata.JsonCollectionInfoValues<global::McpToolkit.Role[]>
                {
                    ObjectCreator = null,
                    SerializeHandler = RoleArraySerializeHandler
                };

                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateArrayInfo<global::McpToolkit.Role>(options, collectionInfo);
                jsonTypeInfo.NumberHandling = default;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        private void RoleArraySerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::McpToolkit.Role[]? value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartArray();

            for (int i = 0; i < value.Length; i++)
            {
                global::System.Text.Json.JsonSerializer.Serialize(writer, value[i], Role);
            }

            writer.WriteEndArray();
        }

        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for a given type.
        /// </summary>
#pragma warning disable CS0109 // Member does not hide an inherited member; new keyword is not required
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::McpToolkit.Root> Root
#pragma warning restore CS0109 // Member does not hide an inherited member; new keyword is not required
        {
            get => _Root ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::McpToolkit.Root>)Options.GetTypeInfo(typeof(global::McpToolkit.Root));
        }

        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::McpToolkit.Root> Create_Root(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::McpToolkit.Root>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::McpToolkit.Root> jsonTypeInfo))
            {
                var objectInfo = new global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::McpToolkit.Root>
                {
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new global::McpToolkit.Root { Uri = (string)args[0], Name = (string)args[1] },
                    PropertyMetadataInitializer = _ => RootPropInit(options),
                    ConstructorParameterMetadataInitializer = RootCtorParamInit,
                    ConstructorAttributeProviderFactory = static () => typeof(global::McpToolkit.Root).GetConstructor(global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, global::System.Array.Empty<global::System.Type>(), null),
                    SerializeHandler = RootSerializeHandler
                };

                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo<global::McpToolkit.Root>(options, objectInfo);
                jsonTypeInfo.NumberHandling = default;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        private static global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] RootPropInit(global::System.Text.Json.JsonSerializerOptions options)
        {
            var properties = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[2];

            var info0 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::McpToolkit.Root),
                Converter = null,
                Getter = static obj => ((global::McpToolkit.Root)obj).Uri,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "Uri",
                JsonPropertyName = "uri",
                AttributeProviderFactory = static () => typeof(global::McpToolkit.Root).GetProperty("Uri", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null),
            };
            properties[0] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<string>(options, info0);
            properties[0].IsRequired = true;
            properties[0].IsGetNullable = false;
            properties[0].IsSetNullable = false;

            var info1 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::McpToolkit.Root),
                Converter = null,
                Getter = static obj => ((global::McpToolkit.Root)obj).Name,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = global::System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "Name",
                JsonPropertyName = "name",
                AttributeProviderFactory = static () => typeof(global::McpToolkit.Root).GetProperty("Name", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null),
            };
            properties[1] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<string>(options, info1);

            return properties;
        }

        private void RootSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::McpToolkit.Root? value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();

            {
                string? __value = value.Uri;
                if (__value != null)
                {
                    writer.WriteString(PropName_uri, __value);
                }
            }

            {
                string? __value = value.Name;
                if (__value != null)
                {
                    writer.WriteString(PropName_name, __value);
                }
            }

            writer.WriteEndObject();
        }

        private static global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[] RootCtorParamInit() => new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[]
        {
            new()
            {
                Name = "Uri",
                ParameterType = typeof(string),
                Position = 0,
                IsNullable = false,
                IsMemberInitializer = true,
            },
            new()
            {
                Name = "Name",
                ParameterType = typeof(string),
                Position = 1,
                IsNullable = true,
                IsMemberInitializer = true,
            },
        };

        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for a given type.
        /// </summary>
#pragma warning disable CS0109 // Member does not hide an inherited member; new keyword is not required
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::McpToolkit.Root[]> RootArray
#pragma warning restore CS0109 // Member does not hide an inherited member; new keyword is not required
        {
            get => _RootArray ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::McpToolkit.Root[]>)Options.GetTypeInfo(typeof(global::McpToolkit.Root[]));
        }

        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::McpToolkit.Root[]> Create_RootArray(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::McpToolkit.Root[]>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::McpToolkit.Root[]> jsonTypeInfo))
            {
                var collectionInfo = new global::System.Text.Json.Serialization.Metadata.JsonCollectionInfoValues<global::McpToolkit.Root[]>
                {
                    ObjectCreator = null,
                    SerializeHandler = RootArraySerializeHandler
                };

                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateArrayInfo<global::McpToolkit.Root>(options, collectionInfo);
                jsonTypeInfo.NumberHandling = default;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        private void RootArraySerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::McpToolkit.Root[]? value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartArray();

            for (int i = 0; i < value.Length; i++)
            {
                RootSerializeHandler(writer, value[i]);
            }

            writer.WriteEndArray();
        }

        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for a given type.
        /// </summary>
#pragma warning disable CS0109 // Member does not hide an inherited member; new keyword is not required
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::McpToolkit.RootsListChangedNotificationParams> RootsListChangedNotificationParams
#pragma warning restore CS0109 // Member does not hide an inherited member; new keyword is not required
        {
            get => _RootsListChangedNotificationParams ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::McpToolkit.RootsListChangedNotificationParams>)Options.GetTypeInfo(typeof(global::McpToolkit.RootsListChangedNotificationParams));
        }

        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::McpToolkit.RootsListChangedNotificationParams> Create_RootsListChangedNotificationParams(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::McpToolkit.RootsListChangedNotificationParams>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::McpToolkit.RootsListChangedNotificationParams> jsonTypeInfo))
            {
                var objectInfo = new global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::McpToolkit.RootsListChangedNotificationParams>
                {
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new global::McpToolkit.RootsListChangedNotificationParams { Meta = (global::System.Text.Json.JsonElement?)args[0] },
                    PropertyMetadataInitializer = _ => RootsListChangedNotificationParamsPropInit(options),
                    ConstructorParameterMetadataInitializer = RootsListChangedNotificationParamsCtorParamInit,
                    ConstructorAttributeProviderFactory = static () => typeof(global::McpToolkit.RootsListChangedNotificationParams).GetConstructor(global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, global::System.Array.Empty<global::System.Type>(), null),
                    SerializeHandler = RootsListChangedNotificationParamsSerializeHandler
                };

                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo<global::McpToolkit.RootsListChangedNotificationParams>(options, objectInfo);
                jsonTypeInfo.NumberHandling = default;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        private static global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] RootsListChangedNotificationParamsPropInit(global::System.Text.Json.JsonSerializerOptions options)
        {
            var properties = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[1];

            var info0 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.Text.Json.JsonElement?>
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
                AttributeProviderFactory = static () => typeof(global::McpToolkit.NotificationParams).GetProperty("Meta", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(global::System.Text.Json.JsonElement?), global::System.Array.Empty<global::System.Type>(), null),
            };
            properties[0] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<global::System.Text.Json.JsonElement?>(options, info0);

            return properties;
        }

        private void RootsListChangedNotificationParamsSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::McpToolkit.RootsListChangedNotificationParams? value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();

            {
                global::System.Text.Json.JsonElement? __value = value.Meta;
                if (__value.HasValue)
                {
                    writer.WritePropertyName(PropName__meta);
                    global::System.Text.Json.JsonSerializer.Serialize(writer, __value.Value, NullableJsonElement);
                }
            }

            writer.WriteEndObject();
        }

        private static global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[] RootsListChangedNotificationParamsCtorParamInit() => new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[]
        {
            new()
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
#pragma warning disable CS0109 // Member does not hide an inherited member; new keyword is not required
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::McpToolkit.SamplingMessage> SamplingMessage
#pragma warning restore CS0109 // Member does not hide an inherited member; new keyword is not required
        {
            get => _SamplingMessage ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::McpToolkit.SamplingMessage>)Options.GetTypeInfo(typeof(global::McpToolkit.SamplingMessage));
        }
    }
}
#pragma warning restore CS0618
#nullable restore
