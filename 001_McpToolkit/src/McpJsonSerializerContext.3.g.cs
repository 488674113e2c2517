using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace McpToolkit;

/// <summary>
/// Provides metadata about the types serialized by <see cref="JsonSerializer"/> in the MCP protocol.
/// </summary>
public partial class McpJsonSerializerContext : JsonSerializerContext
{
    private void PromptListChangedNotificationParamsSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::McpToolkit.PromptListChangedNotificationParams value)
    {
        if (value == null)
        {
            writer.WriteNullValue();
            return;
        }

        writer.WriteStartObject();
        global::System.Text.Json.JsonElement? valueMetaPropInit = value.Meta;
        if (valueMetaPropInit != null)
        {
            writer.WritePropertyName(PropName__meta);
            global::System.Text.Json.JsonSerializer.Serialize(writer, valueMetaPropInit, NullableJsonElement);
        }
        writer.WriteEndObject();
    }

    private static global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[] PromptListChangedNotificationParamsCtorParamInit()
    {
        return new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[]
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
    }
    public JsonTypeInfo<global::McpToolkit.PromptMessage> PromptMessage
    {
        get => _PromptMessage ??= (JsonTypeInfo<global::McpToolkit.PromptMessage>)Options.GetTypeInfo(typeof(global::McpToolkit.PromptMessage));
    }
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::McpToolkit.PromptMessage> Create_PromptMessage(global::System.Text.Json.JsonSerializerOptions options)
    {
        if (!TryGetTypeInfoForRuntimeCustomConverter<global::McpToolkit.PromptMessage>(options, out JsonTypeInfo<global::McpToolkit.PromptMessage> jsonTypeInfo))
        {
            var objectInfo = new global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::McpToolkit.PromptMessage>
            {
                ObjectCreator = null,
                ObjectWithParameterizedConstructorCreator = static args => new global::McpToolkit.PromptMessage(){ Role = ((global::McpToolkit.Role)args[0]), Content = ((global::McpToolkit.Content)args[1]) },
                PropertyMetadataInitializer = _ => global::McpToolkit.McpJsonSerializerContext.PromptMessagePropInit(options),
                ConstructorParameterMetadataInitializer = global::McpToolkit.McpJsonSerializerContext.PromptMessageCtorParamInit,
                ConstructorAttributeProviderFactory = static () => typeof(global::McpToolkit.PromptMessage).GetConstructor(global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, global::System.Type.EmptyTypes),
                SerializeHandler = PromptMessageSerializeHandler
            };

            jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo<global::McpToolkit.PromptMessage>(options, objectInfo);
            jsonTypeInfo.NumberHandling = null;
        }
        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }
    private static global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] PromptMessagePropInit(global::System.Text.Json.JsonSerializerOptions options)
    {
        var properties = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[2];

        var info0 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::McpToolkit.Role>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::McpToolkit.PromptMessage),
            Converter = null,
            Getter = static obj => ((global::McpToolkit.PromptMessage)obj).Role,
            Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "Role",
            JsonPropertyName = "role",
            AttributeProviderFactory = static () => typeof(global::McpToolkit.PromptMessage).GetProperty("Role", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, typeof(global::McpToolkit.Role), global::System.Type.EmptyTypes, null),
        };
        properties[0] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info0);
        properties[0].IsRequired = true;

        var info1 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::McpToolkit.Content>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::McpToolkit.PromptMessage),
            Converter = null,
            Getter = static obj => ((global::McpToolkit.PromptMessage)obj).Content,
            Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "Content",
            JsonPropertyName = "content",
            AttributeProviderFactory = static () => typeof(global::McpToolkit.PromptMessage).GetProperty("Content", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, typeof(global::McpToolkit.Content), global::System.Type.EmptyTypes, null),
        };
        properties[1] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info1);
        properties[1].IsRequired = true;
        properties[1].IsGetNullable = false;
        properties[1].IsSetNullable = false;

        return properties;
    }
    private void PromptMessageSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::McpToolkit.PromptMessage value)
    {
        if (value == null)
        {
            writer.WriteNullValue();
            return;
        }

        writer.WriteStartObject();
        writer.WritePropertyName(PropName_role);
        global::System.Text.Json.JsonSerializer.Serialize(writer, value.Role, this.Role);
        global::McpToolkit.Content? valueContentPropValue = value.Content;
        if (valueContentPropValue != null)
        {
            writer.WritePropertyName(PropName_content);
            ContentSerializeHandler(writer, valueContentPropValue);
        }
        writer.WriteEndObject();
    }

    private static global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[] PromptMessageCtorParamInit()
    {
        return new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[]
        {
            new()
            {
                Name = "Role",
                ParameterType = typeof(global::McpToolkit.Role),
                Position = 0,
                IsNullable = false,
                IsMemberInitializer = true,
            },
            new()
            {
                Name = "Content",
                ParameterType = typeof(global::McpToolkit.Content),
                Position = 1,
                IsNullable = false,
                IsMemberInitializer = true,
            },
        };
    }
    public JsonTypeInfo<global::McpToolkit.PromptMessage[]> PromptMessageArray
    {
        get => _PromptMessageArray ??= (JsonTypeInfo<global::McpToolkit.PromptMessage[]>)Options.GetTypeInfo(typeof(global::McpToolkit.PromptMessage[]));
    }
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::McpToolkit.PromptMessage[]> Create_PromptMessageArray(global::System.Text.Json.JsonSerializerOptions options)
    {
        if (!TryGetTypeInfoForRuntimeCustomConverter<global::McpToolkit.PromptMessage[]>(options, out JsonTypeInfo<global::McpToolkit.PromptMessage[]> jsonTypeInfo))
        {
            var collectionInfo = new global::System.Text.Json.Serialization.Metadata.JsonCollectionInfoValues<global::McpToolkit.PromptMessage[]>
            {
                ObjectCreator = null,
                SerializeHandler = PromptMessageArraySerializeHandler
            };
            jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateArrayInfo<global::McpToolkit.PromptMessage>(options, collectionInfo);
            jsonTypeInfo.NumberHandling = null;
        }
        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }
    private void PromptMessageArraySerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::McpToolkit.PromptMessage[] value)
    {
        if (value == null)
        {
            writer.WriteNullValue();
            return;
        }

        writer.WriteStartArray();

        for (int i = 0; i < value.Length; i++)
        {
            PromptMessageSerializeHandler(writer, value[i]);
        }

        writer.WriteEndArray();
    }
    public JsonTypeInfo<global::McpToolkit.ReadResourceRequestParams> ReadResourceRequestParams
    {
        get => _ReadResourceRequestParams ??= (JsonTypeInfo<global::McpToolkit.ReadResourceRequestParams>)Options.GetTypeInfo(typeof(global::McpToolkit.ReadResourceRequestParams));
    }
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::McpToolkit.ReadResourceRequestParams> Create_ReadResourceRequestParams(global::System.Text.Json.JsonSerializerOptions options)
    {
        if (!TryGetTypeInfoForRuntimeCustomConverter<global::McpToolkit.ReadResourceRequestParams>(options, out JsonTypeInfo<global::McpToolkit.ReadResourceRequestParams> jsonTypeInfo))
        {
            var objectInfo = new global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::McpToolkit.ReadResourceRequestParams>
            {
                ObjectCreator = null,
                ObjectWithParameterizedConstructorCreator = static args => new global::McpToolkit.ReadResourceRequestParams(){ Uri = ((string)args[0]), Meta = ((global::McpToolkit.RequestParamsMetadata)args[1]) },
                PropertyMetadataInitializer = _ => global::McpToolkit.McpJsonSerializerContext.ReadResourceRequestParamsPropInit(options),
                ConstructorParameterMetadataInitializer = global::McpToolkit.McpJsonSerializerContext.ReadResourceRequestParamsCtorParamInit,
                ConstructorAttributeProviderFactory = static () => typeof(global::McpToolkit.ReadResourceRequestParams).GetConstructor(global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, global::System.Type.EmptyTypes),
                SerializeHandler = ReadResourceRequestParamsSerializeHandler
            };

            jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo<global::McpToolkit.ReadResourceRequestParams>(options, objectInfo);
            jsonTypeInfo.NumberHandling = null;
        }
        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }
    private static global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] ReadResourceRequestParamsPropInit(global::System.Text.Json.JsonSerializerOptions options)
    {
        var properties = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[2];

        var info0 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::McpToolkit.ReadResourceRequestParams),
            Converter = null,
            Getter = static obj => ((global::McpToolkit.ReadResourceRequestParams)obj).Uri,
            Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "Uri",
            JsonPropertyName = "uri",
            AttributeProviderFactory = static () => typeof(global::McpToolkit.ReadResourceRequestParams).GetProperty("Uri", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, typeof(string), global::System.Type.EmptyTypes, null),
        };
        properties[0] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info0);
        properties[0].IsRequired = true;
        properties[0].IsGetNullable = false;
        properties[0].IsSetNullable = false;

        var info1 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::McpToolkit.RequestParamsMetadata>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::McpToolkit.RequestParams),
            Converter = null,
            Getter = static obj => ((global::McpToolkit.RequestParams)obj).Meta,
            Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = global::System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "Meta",
            JsonPropertyName = "_meta",
            AttributeProviderFactory = static () => typeof(global::McpToolkit.RequestParams).GetProperty("Meta", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, typeof(global::McpToolkit.RequestParamsMetadata), global::System.Type.EmptyTypes, null),
        };
        properties[1] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info1);

        return properties;
    }
    private void ReadResourceRequestParamsSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::McpToolkit.ReadResourceRequestParams value)
    {
        if (value == null)
        {
            writer.WriteNullValue();
            return;
        }

        writer.WriteStartObject();
        string valueUriPropValue = value.Uri;
        if (valueUriPropValue != null)
        {
            writer.WriteString(PropName_uri, valueUriPropValue);
        }

        global::McpToolkit.RequestParamsMetadata? valueMetaPropValue = value.Meta;
        if (valueMetaPropValue != null)
        {
            writer.WritePropertyName(PropName__meta);
            RequestParamsMetadataSerializeHandler(writer, valueMetaPropValue);
        }
        writer.WriteEndObject();
    }

    private static global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[] ReadResourceRequestParamsCtorParamInit()
    {
        return new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[]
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
                ParameterType = typeof(global::McpToolkit.RequestParamsMetadata),
                Position = 1,
                IsNullable = true,
                IsMemberInitializer = true,
            },
        };
    }
    public JsonTypeInfo<global::McpToolkit.ReadResourceResult> ReadResourceResult
    {
        get => _ReadResourceResult ??= (JsonTypeInfo<global::McpToolkit.ReadResourceResult>)Options.GetTypeInfo(typeof(global::McpToolkit.ReadResourceResult));
    }
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::McpToolkit.ReadResourceResult> Create_ReadResourceResult(global::System.Text.Json.JsonSerializerOptions options)
    {
        if (!TryGetTypeInfoForRuntimeCustomConverter<global::McpToolkit.ReadResourceResult>(options, out JsonTypeInfo<global::McpToolkit.ReadResourceResult> jsonTypeInfo))
        {
            var objectInfo = new global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::McpToolkit.ReadResourceResult>
            {
                ObjectCreator = null,
                ObjectWithParameterizedConstructorCreator = static args => new global::McpToolkit.ReadResourceResult(){ Contents = ((global::McpToolkit.ResourceContents[])args[0]) },
                PropertyMetadataInitializer = _ => global::McpToolkit.McpJsonSerializerContext.ReadResourceResultPropInit(options),
                ConstructorParameterMetadataInitializer = global::McpToolkit.McpJsonSerializerContext.ReadResourceResultCtorParamInit,
                ConstructorAttributeProviderFactory = static () => typeof(global::McpToolkit.ReadResourceResult).GetConstructor(global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, global::System.Type.EmptyTypes),
                SerializeHandler = ReadResourceResultSerializeHandler
            };

            jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo<global::McpToolkit.ReadResourceResult>(options, objectInfo);
            jsonTypeInfo.NumberHandling = null;
        }
        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }
    private static global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] ReadResourceResultPropInit(global::System.Text.Json.JsonSerializerOptions options)
    {
        var properties = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[1];

        var info0 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::McpToolkit.ResourceContents[]>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::McpToolkit.ReadResourceResult),
            Converter = null,
            Getter = static obj => ((global::McpToolkit.ReadResourceResult)obj).Contents,
            Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "Contents",
            JsonPropertyName = "contents",
            AttributeProviderFactory = static () => typeof(global::McpToolkit.ReadResourceResult).GetProperty("Contents", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, typeof(global::McpToolkit.ResourceContents[]), global::System.Type.EmptyTypes, null),
        };
        properties[0] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info0);
        properties[0].IsRequired = true;
        properties[0].IsGetNullable = false;
        properties[0].IsSetNullable = false;

        return properties;
    }
    private void ReadResourceResultSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::McpToolkit.ReadResourceResult value)
    {
        if (value == null)
        {
            writer.WriteNullValue();
            return;
        }

        writer.WriteStartObject();
        global::McpToolkit.ResourceContents[] valueContentsPropValue = value.Contents;
        if (valueContentsPropValue != null)
        {
            writer.WritePropertyName(PropName_contents);
            ResourceContentsArraySerializeHandler(writer, valueContentsPropValue);
        }
        writer.WriteEndObject();
    }

    private static global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[] ReadResourceResultCtorParamInit()
    {
        return new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[]
        {
            new()
            {
                Name = "Contents",
                ParameterType = typeof(global::McpToolkit.ResourceContents[]),
                Position = 0,
                IsNullable = false,
                IsMemberInitializer = true,
            },
        };
    }
    public JsonTypeInfo<global::McpToolkit.Reference> Reference
    {
        get => _Reference ??= (JsonTypeInfo<global::McpToolkit.Reference>)Options.GetTypeInfo(typeof(global::McpToolkit.Reference));
    }
}
