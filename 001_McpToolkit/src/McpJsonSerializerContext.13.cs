/*
 * Supplies System.Text.Json with precomputed, reflection-free metadata for the MCP and JSON-RPC
 * message types, and this part builds it for RequestParams, RequestParamsMetadata, Resource and
 * Reference. Each Create_ method first defers to any converter registered on the options at
 * runtime. Otherwise it assembles object info from four pieces: a property initializer, a
 * constructor-parameter list, a creator that fills init-only properties from an argument array,
 * and a direct-write serialize handler. The handlers nest, so RequestParams writes its _meta
 * through the RequestParamsMetadata handler, and that handler writes progressToken through the
 * nullable ProgressToken metadata. The public type-info properties resolve through
 * Options.GetTypeInfo once and cache the result in a backing field.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace McpToolkit {

// The types listed here are the roots this context can serialize, so a new protocol type needs its
// own entry. The options below write compact JSON and drop null-valued properties unless a
// property sets its own ignore condition.
[JsonSerializable(typeof(JsonRpc.JsonRpcMessage))]
[JsonSerializable(typeof(JsonRpc.JsonRpcRequest))]
[JsonSerializable(typeof(JsonRpc.JsonRpcResponse))]
[JsonSerializable(typeof(JsonRpc.JsonRpcNotification))]
[JsonSerializable(typeof(JsonRpc.JsonRpcError))]
[JsonSerializable(typeof(Annotations))]
[JsonSerializable(typeof(ToolAnnotations))]
[JsonSerializable(typeof(CancelledNotificationParams))]
[JsonSerializable(typeof(ClientCapabilities))]
[JsonSerializable(typeof(ClientCapabilitiesRoots))]
[JsonSerializable(typeof(CompleteRequestParams))]
[JsonSerializable(typeof(CompleteResult))]
[JsonSerializable(typeof(CompleteArgument))]
[JsonSerializable(typeof(Reference))]
[JsonSerializable(typeof(Completion))]
[JsonSerializable(typeof(Content))]
[JsonSerializable(typeof(EmptyResult))]
[JsonSerializable(typeof(InitializeRequestParams))]
[JsonSerializable(typeof(InitializeResult))]
[JsonSerializable(typeof(InitializedNotificationParams))]
[JsonSerializable(typeof(Implementation))]
[JsonSerializable(typeof(NotificationParams))]
[JsonSerializable(typeof(SetLevelRequestParams))]
[JsonSerializable(typeof(LoggingMessageNotificationParams))]
[JsonSerializable(typeof(PaginatedRequestParams))]
[JsonSerializable(typeof(PaginatedResult))]
[JsonSerializable(typeof(ProgressNotificationParams))]
[JsonSerializable(typeof(ProgressToken))]
[JsonSerializable(typeof(Prompt))]
[JsonSerializable(typeof(PromptArgument))]
[JsonSerializable(typeof(PromptMessage))]
[JsonSerializable(typeof(GetPromptRequestParams))]
[JsonSerializable(typeof(GetPromptResult))]
[JsonSerializable(typeof(ListPromptsRequestParams))]
[JsonSerializable(typeof(ListPromptsResult))]
[JsonSerializable(typeof(PromptListChangedNotificationParams))]
[JsonSerializable(typeof(RequestParams))]
[JsonSerializable(typeof(RequestParamsMetadata))]
[JsonSerializable(typeof(ResourceContents))]
[JsonSerializable(typeof(Resource))]
[JsonSerializable(typeof(ReadResourceRequestParams))]
[JsonSerializable(typeof(ReadResourceResult))]
[JsonSerializable(typeof(ListResourcesRequestParams))]
[JsonSerializable(typeof(ListResourcesResult))]
[JsonSerializable(typeof(ResourceUpdatedNotificationParams))]
[JsonSerializable(typeof(ResourceTemplate))]
[JsonSerializable(typeof(ListResourceTemplatesRequestParams))]
[JsonSerializable(typeof(ListResourceTemplatesResult))]
[JsonSerializable(typeof(Root))]
[JsonSerializable(typeof(ListRootsRequestParams))]
[JsonSerializable(typeof(ListRootsResult))]
[JsonSerializable(typeof(RootsListChangedNotificationParams))]
[JsonSerializable(typeof(CreateMessageRequestParams))]
[JsonSerializable(typeof(CreateMessageResult))]
[JsonSerializable(typeof(SamplingMessage))]
[JsonSerializable(typeof(ModelPreferences))]
[JsonSerializable(typeof(ModelHint))]
[JsonSerializable(typeof(ServerCapabilities))]
[JsonSerializable(typeof(ServerPromptsCapabilities))]
[JsonSerializable(typeof(ServerResourcesCapabilities))]
[JsonSerializable(typeof(ServerToolsCapabilities))]
[JsonSerializable(typeof(Tool))]
[JsonSerializable(typeof(CallToolRequestParams))]
[JsonSerializable(typeof(CallToolResult))]
[JsonSerializable(typeof(ListToolsRequestParams))]
[JsonSerializable(typeof(ListToolsResult))]
[JsonSerializable(typeof(ToolListChangedNotificationParams))]
[JsonSourceGenerationOptions(
    WriteIndented = false,
    DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull)]
public partial class McpJsonSerializerContext : JsonSerializerContext
{
    /// <summary>Creates metadata for the RequestParams type.</summary>
    private JsonTypeInfo<RequestParams> Create_RequestParams(JsonSerializerOptions options)
    {
        // If the options carry a custom converter for RequestParams, the type info built from that
        // converter is used and none of the metadata below is built, so such a converter fully
        // overrides this shape.
        if (!TryGetTypeInfoForRuntimeCustomConverter<RequestParams>(options, out JsonTypeInfo<RequestParams> jsonTypeInfo))
        {
            // ObjectCreator is null, so deserialization never calls a parameterless constructor
            // and then sets properties. The reader gathers values into an array and builds the
            // object in one object-initializer step, which is required because Meta is init-only
            // and its Setter throws; args[0] must line up with Position 0 in
            // RequestParamsCtorParamInit.
            JsonObjectInfoValues<RequestParams> objectInfo = new JsonObjectInfoValues<RequestParams>
            {
                ObjectCreator = null,
                ObjectWithParameterizedConstructorCreator = static args => new() { Meta = ((RequestParamsMetadata?)args[0]) },
                PropertyMetadataInitializer = _ => RequestParamsPropInit(options),
                ConstructorParameterMetadataInitializer = RequestParamsCtorParamInit,
                ConstructorAttributeProviderFactory = static () => typeof(RequestParams).GetConstructor(InstanceMemberBindingFlags, binder: null, [], null),
                SerializeHandler = RequestParamsSerializeHandler,
            };

            jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<RequestParams>(options, objectInfo);
            jsonTypeInfo.NumberHandling = default;
        }

        // This is set on both branches, including the runtime-converter one, so the resulting
        // metadata always reports this context as its source.
        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }

    // Describes the single property, Meta, which appears in JSON as "_meta" and is left out when
    // null; the getter reads it directly with no reflection.
    private static JsonPropertyInfo[] RequestParamsPropInit(JsonSerializerOptions options)
    {
        var properties = new JsonPropertyInfo[1];

        JsonPropertyInfoValues<RequestParamsMetadata?> info0 = new()
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(RequestParams),
            Converter = null,
            Getter = static obj => ((RequestParams)obj).Meta,
            Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = default,
            PropertyName = "Meta",
            JsonPropertyName = "_meta",
            AttributeProviderFactory = static () => typeof(RequestParams).GetProperty("Meta", InstanceMemberBindingFlags, binder: null, typeof(RequestParamsMetadata), [], null),
        };
        // CreatePropertyInfo binds these values to the options, so the property picks up the
        // naming, ignore and converter settings of the options it is created for.
        properties[0] = JsonMetadataServices.CreatePropertyInfo(options, info0);

        return properties;
    }

    // Writes straight to the Utf8JsonWriter with no metadata lookups; a null RequestParams becomes
    // the JSON literal null rather than an empty object.
    private void RequestParamsSerializeHandler(Utf8JsonWriter writer, RequestParams? value)
    {
        if (value is null)
        {
            writer.WriteNullValue();
            return;
        }

        writer.WriteStartObject();

        // Meta is written only when present, matching its WhenWritingNull rule. For example, new
        // RequestParams() yields {}, while one whose Meta holds a progress token yields
        // {"_meta":{"progressToken":...}}.
        if (value.Meta is {} valueMeta)
        {
            writer.WritePropertyName(PropName__meta);
            // Calls the metadata handler directly instead of going back through JsonSerializer,
            // which keeps nested writing on the same fast path.
            RequestParamsMetadataSerializeHandler(writer, valueMeta);
        }

        writer.WriteEndObject();
    }

    // IsMemberInitializer marks Meta as a value supplied through the object initializer, not a
    // real constructor argument. Name must equal the property name so the "_meta" value read from
    // JSON lands at Position 0 of the creator's args.
    private static JsonParameterInfoValues[] RequestParamsCtorParamInit() => [
        new()
        {
            Name = "Meta",
            ParameterType = typeof(RequestParamsMetadata),
            Position = 0,
            IsNullable = true,
            IsMemberInitializer = true,
        },
    ];

    /// <summary>The JsonTypeInfo for McpToolkit.RequestParams.</summary>
    public JsonTypeInfo<RequestParams> RequestParams { get => _RequestParams ??= (JsonTypeInfo<RequestParams>)Options.GetTypeInfo(typeof(RequestParams)); }
    // Same construction as for RequestParams, here for the object that travels as "_meta" and
    // carries only a progress token.
    private JsonTypeInfo<RequestParamsMetadata> Create_RequestParamsMetadata(JsonSerializerOptions options)
    {
        // A converter registered at runtime for RequestParamsMetadata replaces all of the metadata
        // below.
        if (!TryGetTypeInfoForRuntimeCustomConverter<RequestParamsMetadata>(options, out JsonTypeInfo<RequestParamsMetadata> jsonTypeInfo))
        {
            // args[0] is cast to ProgressToken?, which matches the Position 0 entry in
            // RequestParamsMetadataCtorParamInit; reordering either side breaks deserialization.
            JsonObjectInfoValues<RequestParamsMetadata> objectInfo = new JsonObjectInfoValues<RequestParamsMetadata>
            {
                ObjectCreator = null,
                ObjectWithParameterizedConstructorCreator = static args => new() { ProgressToken = ((ProgressToken?)args[0]) },
                PropertyMetadataInitializer = _ => RequestParamsMetadataPropInit(options),
                ConstructorParameterMetadataInitializer = RequestParamsMetadataCtorParamInit,
                ConstructorAttributeProviderFactory = static () => typeof(RequestParamsMetadata).GetConstructor(InstanceMemberBindingFlags, binder: null, [], null),
                SerializeHandler = RequestParamsMetadataSerializeHandler,
            };

            jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<RequestParamsMetadata>(options, objectInfo);
            jsonTypeInfo.NumberHandling = default;
        }

        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }

    // One property, ProgressToken, written as "progressToken" and dropped when it has no value.
    private static JsonPropertyInfo[] RequestParamsMetadataPropInit(JsonSerializerOptions options)
    {
        var properties = new JsonPropertyInfo[1];

        // The typeof(ProgressToken?) in the attribute lookup only compiles for a value type, so
        // ProgressToken is a struct and this property is a Nullable<ProgressToken>.
        JsonPropertyInfoValues<ProgressToken?> info0 = new()
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(RequestParamsMetadata),
            Converter = null,
            Getter = static obj => ((RequestParamsMetadata)obj).ProgressToken,
            Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = default,
            PropertyName = "ProgressToken",
            JsonPropertyName = "progressToken",
            AttributeProviderFactory = static () => typeof(RequestParamsMetadata).GetProperty("ProgressToken", InstanceMemberBindingFlags, binder: null, typeof(ProgressToken?), [], null),
        };
        properties[0] = JsonMetadataServices.CreatePropertyInfo(options, info0);

        return properties;
    }

    // A null metadata object writes JSON null; otherwise an object whose only possible member is
    // progressToken.
    private void RequestParamsMetadataSerializeHandler(Utf8JsonWriter writer, RequestParamsMetadata? value)
    {
        if (value is null)
        {
            writer.WriteNullValue();
            return;
        }

        writer.WriteStartObject();

        // For a Nullable<ProgressToken> this test checks HasValue, so an absent token leaves the
        // object empty, as in {}.
        if (value.ProgressToken != null)
        {
            writer.WritePropertyName(PropName_progressToken);
            // The token is written through JsonSerializer with the context's nullable
            // ProgressToken metadata instead of a direct handler, so whatever converter that
            // metadata carries decides the token's JSON form.
            JsonSerializer.Serialize(writer, value.ProgressToken, NullableProgressToken);
        }

        writer.WriteEndObject();
    }

    // Mirrors the property list. Position 0 is the index the creator reads, and IsNullable true
    // lets a JSON null or a missing value bind without error.
    private static JsonParameterInfoValues[] RequestParamsMetadataCtorParamInit() => [
        new()
        {
            Name = "ProgressToken",
            ParameterType = typeof(ProgressToken?),
            Position = 0,
            IsNullable = true,
            IsMemberInitializer = true,
        },
    ];

    /// <summary>The JsonTypeInfo for McpToolkit.RequestParamsMetadata.</summary>
    public JsonTypeInfo<RequestParamsMetadata> RequestParamsMetadata { get => _RequestParamsMetadata ??= (JsonTypeInfo<RequestParamsMetadata>)Options.GetTypeInfo(typeof(RequestParamsMetadata)); }
    /// <summary>The JsonTypeInfo for McpToolkit.Resource.</summary>
    public JsonTypeInfo<Resource> Resource { get => _Resource ??= (JsonTypeInfo<Resource>)Options.GetTypeInfo(typeof(Resource)); }
    /// <summary>Creates metadata for the Resource type.</summary>
    private JsonTypeInfo<Resource> Create_Resource(JsonSerializerOptions options)
    {
        // Defers to a runtime converter for Resource when one is registered on the options.
        if (!TryGetTypeInfoForRuntimeCustomConverter<Resource>(options, out JsonTypeInfo<Resource> jsonTypeInfo))
        {
            JsonObjectInfoValues<Resource> objectInfo = new JsonObjectInfoValues<Resource>
            {
                ObjectCreator = null,
                ObjectWithParameterizedConstructorCreator = static args => new() { Uri = ((string)args[0]), Name = ((string)args[1]), Description = ((string?)args[2]), MimeType = ((string?)args[3]), Size = ((long?)args[4]), Annotations = ((Annotations?)args[5]) },
                PropertyMetadataInitializer = _ => ResourcePropInit(options),
                ConstructorParameterMetadataInitializer = ResourceCtorParamInit,
                ConstructorAttributeProviderFactory = static () => typeof(Resource).GetConstructor(InstanceMemberBindingFlags, binder: null, [], null),
                SerializeHandler = ResourceSerializeHandler,
            };

            // Combines the creator, property and parameter callbacks into the Resource type info.
            // The property and parameter callbacks run when the library first needs them, not
            // here.
            jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<Resource>(options, objectInfo);
            jsonTypeInfo.NumberHandling = default;
        }

        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }

    /// <summary>Creates metadata for the Reference type.</summary>
    private JsonTypeInfo<Reference> Create_Reference(JsonSerializerOptions options)
    {
        // Defers to a runtime converter for Reference when one is registered on the options.
        if (!TryGetTypeInfoForRuntimeCustomConverter<Reference>(options, out JsonTypeInfo<Reference> jsonTypeInfo))
        {
            JsonObjectInfoValues<Reference> objectInfo = new JsonObjectInfoValues<Reference>
            {
                ObjectCreator = null,
                ObjectWithParameterizedConstructorCreator = static args => new() { Type = ((string)args[0]), Uri = ((string?)args[1]), Name = ((string?)args[2]) },
                PropertyMetadataInitializer = _ => ReferencePropInit(options),
                ConstructorParameterMetadataInitializer = ReferenceCtorParamInit,
                ConstructorAttributeProviderFactory = static () => typeof(Reference).GetConstructor(InstanceMemberBindingFlags, binder: null, [], null),
                SerializeHandler = ReferenceSerializeHandler,
            };

            jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<Reference>(options, objectInfo);
            jsonTypeInfo.NumberHandling = default;
        }

        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }

    private static JsonPropertyInfo[] ReferencePropInit(JsonSerializerOptions options)
    {
        // Three properties, in the same order as the constructor parameters: type, uri and name.
        var properties = new JsonPropertyInfo[3];

        JsonPropertyInfoValues<string> info0 = new()
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(Reference),
            Converter = null,
            Getter = static obj => ((Reference)obj).Type,
            Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = default,
            PropertyName = "Type",
            JsonPropertyName = "type",
            AttributeProviderFactory = static () => typeof(Reference).GetProperty("Type", InstanceMemberBindingFlags, binder: null, typeof(string), [], null),
        };
        properties[0] = JsonMetadataServices.CreatePropertyInfo(options, info0);
        // Marks "type" as required, so deserializing a Reference whose JSON lacks a "type" member
        // throws instead of producing an object with Type unset.
        properties[0].IsRequired = true;
        // These flags declare Type non-nullable. When the options respect nullable annotations,
        // reading a JSON null for "type" or writing a Reference whose Type is null is rejected.
        properties[0].IsGetNullable = false;
        properties[0].IsSetNullable = false;

        JsonPropertyInfoValues<string?> info1 = new()
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(Reference),
            Converter = null,
            Getter = static obj => ((Reference)obj).Uri,
            Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = default,
            PropertyName = "Uri",
            JsonPropertyName = "uri",
            AttributeProviderFactory = static () => typeof(Reference).GetProperty("Uri", InstanceMemberBindingFlags, binder: null, typeof(string), [], null),
        };
        // uri is optional and left out of the output when null.
        properties[1] = JsonMetadataServices.CreatePropertyInfo(options, info1);

        JsonPropertyInfoValues<string?> info2 = new()
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(Reference),
            Converter = null,
            Getter = static obj => ((Reference)obj).Name,
            Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = default,
            PropertyName = "Name",
            JsonPropertyName = "name",
            AttributeProviderFactory = static () => typeof(Reference).GetProperty("Name", InstanceMemberBindingFlags, binder: null, typeof(string), [], null),
        };
        // name is optional and left out of the output when null.
        properties[2] = JsonMetadataServices.CreatePropertyInfo(options, info2);

        return properties;
    }

    // Writes each string member only when it is non-null, in the fixed order type, uri, name. For
    // example, Type "a", Uri null and Name "b" produce {"type":"a","name":"b"}.
    private void ReferenceSerializeHandler(Utf8JsonWriter writer, Reference? value)
    {
        if (value is null)
        {
            writer.WriteNullValue();
            return;
        }

        writer.WriteStartObject();

        // The pattern match tests for null without a separate cast, and it also applies to Type
        // even though Type is marked required for reading.
        if (value.Type is string TypeValue)
        {
            writer.WriteString(PropName_type, TypeValue);
        }

        if (value.Uri is string UriValue)
        {
            writer.WriteString(PropName_uri, UriValue);
        }

        if (value.Name is string NameValue)
        {
            writer.WriteString(PropName_name, NameValue);
        }

        writer.WriteEndObject();
    }

    // The Position values 0 to 2 are the args indexes the Reference creator reads. Only Type is
    // declared non-nullable, in line with the required flag on its property.
    private static JsonParameterInfoValues[] ReferenceCtorParamInit() => [
        new()
        {
            Name = "Type",
            ParameterType = typeof(string),
            Position = 0,
            IsNullable = false,
            IsMemberInitializer = true,
        },
        new()
        {
            Name = "Uri",
            ParameterType = typeof(string),
            Position = 1,
            IsNullable = true,
            IsMemberInitializer = true,
        },
        new()
        {
            Name = "Name",
            ParameterType = typeof(string),
            Position = 2,
            IsNullable = true,
            IsMemberInitializer = true,
        },
    ];
}

} // namespace McpToolkit
