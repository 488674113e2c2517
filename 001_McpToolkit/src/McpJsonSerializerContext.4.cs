/*
 * Builds the System.Text.Json metadata for the initialize request, the initialize result and the
 * JSON-RPC error, all held by one serializer context. InitializeResult and JsonRpcError each have
 * a cached JsonTypeInfo property that asks Options for the type info, and their Create_ methods
 * build it. A Create_ method either uses a converter registered at runtime or assembles object
 * info from three parts: a property initializer, a constructor-parameter initializer and an object
 * creator. The properties are init-only and their setters throw, so reading builds each object in
 * one step from an argument array indexed by parameter Position. Writing the two initialize types
 * goes through direct writer handlers that emit only non-null members.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Converters;
using System.Text.Json.Serialization.Metadata;
using System.Text.Json.Nodes;
using McpToolkit.JsonRpc;

namespace McpToolkit;

public partial class McpJsonSerializerContext : JsonSerializerContext, IJsonTypeInfoResolver
{
    #region InitializeRequestParams
    /// <summary>Metadata initializer for McpToolkit.InitializeRequestParams.</summary>
    private static JsonPropertyInfo[] InitializeRequestParamsPropInit(JsonSerializerOptions options)
    {
        // Four slots, one per serialized member. The same four members appear in the same order in
        // InitializeRequestParamsCtorParamInit, and the two lists are matched by name.
        JsonPropertyInfo[] properties = new JsonPropertyInfo[4];

        // The setter only throws because this init-only property is never assigned after
        // construction. Deserialization supplies the value through the constructor-parameter entry
        // named ProtocolVersion instead.
        JsonPropertyInfoValues<string> info0 = new()
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::McpToolkit.InitializeRequestParams),
            Converter = null,
            Getter = static obj => ((global::McpToolkit.InitializeRequestParams)obj).ProtocolVersion,
            Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "ProtocolVersion",
            JsonPropertyName = "protocolVersion",
            AttributeProviderFactory = static () => typeof(global::McpToolkit.InitializeRequestParams).GetProperty("ProtocolVersion", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, typeof(string), Array.Empty<Type>(), null),
        };

        // CreatePropertyInfo binds these values to the given options. Converter is null, so the
        // string converter is resolved from the options.
        properties[0] = JsonMetadataServices.CreatePropertyInfo<string>(options, info0);
        // Marked required, so reading a JSON object without protocolVersion fails with a
        // JsonException instead of leaving the value null.
        properties[0].IsRequired = true;
        // These nullability flags declare the property non-nullable. They only reject a null that
        // is read or written when the options enable nullable-annotation checks.
        properties[0].IsGetNullable = false;
        properties[0].IsSetNullable = false;

        // Converter is null here as well, so nested capabilities are read with the
        // ClientCapabilities metadata that these options resolve.
        JsonPropertyInfoValues<global::McpToolkit.ClientCapabilities> info1 = new()
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::McpToolkit.InitializeRequestParams),
            Converter = null,
            Getter = static obj => ((global::McpToolkit.InitializeRequestParams)obj).Capabilities,
            Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "Capabilities",
            JsonPropertyName = "capabilities",
            AttributeProviderFactory = static () => typeof(global::McpToolkit.InitializeRequestParams).GetProperty("Capabilities", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, typeof(global::McpToolkit.ClientCapabilities), Array.Empty<Type>(), null),
        };

        properties[1] = JsonMetadataServices.CreatePropertyInfo<global::McpToolkit.ClientCapabilities>(options, info1);
        properties[1].IsRequired = true;
        properties[1].IsGetNullable = false;
        properties[1].IsSetNullable = false;

        JsonPropertyInfoValues<global::McpToolkit.Implementation> info2 = new()
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::McpToolkit.InitializeRequestParams),
            Converter = null,
            Getter = static obj => ((global::McpToolkit.InitializeRequestParams)obj).ClientInfo,
            Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "ClientInfo",
            JsonPropertyName = "clientInfo",
            AttributeProviderFactory = static () => typeof(global::McpToolkit.InitializeRequestParams).GetProperty("ClientInfo", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, typeof(global::McpToolkit.Implementation), Array.Empty<Type>(), null),
        };

        // Same required, non-nullable settings as the two members before it, so clientInfo must be
        // present in the JSON.
        properties[2] = JsonMetadataServices.CreatePropertyInfo<global::McpToolkit.Implementation>(options, info2);
        properties[2].IsRequired = true;
        properties[2].IsGetNullable = false;
        properties[2].IsSetNullable = false;

        // Meta is declared on RequestParams, so DeclaringType, the getter cast and the reflection
        // lookup all use that type rather than InitializeRequestParams. WhenWritingNull drops
        // _meta from metadata-based output when its value is null.
        JsonPropertyInfoValues<global::McpToolkit.RequestParamsMetadata?> info3 = new()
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
            AttributeProviderFactory = static () => typeof(global::McpToolkit.RequestParams).GetProperty("Meta", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, typeof(global::McpToolkit.RequestParamsMetadata), Array.Empty<Type>(), null),
        };

        // Meta keeps the default IsRequired of false, unlike the first three members. JSON without
        // _meta therefore still reads, and Meta is left null.
        properties[3] = JsonMetadataServices.CreatePropertyInfo<global::McpToolkit.RequestParamsMetadata?>(options, info3);
        return properties;
    }

    // Intentionally not a static method because we create a delegate to it. Invoking delegates to instance
    // methods is almost as fast as virtual calls. Static methods need to go through a shuffle thunk.
    private void InitializeRequestParamsSerializeHandler(Utf8JsonWriter writer, InitializeRequestParams? value)
    {
        // A null instance is written as a JSON null literal, and no object braces are opened.
        if (value is null)
        {
            writer.WriteNullValue();
            return;
        }

        writer.WriteStartObject();

        // Each member is read once into a local and written only when it is non-null. For example,
        // an instance whose ProtocolVersion is null writes an object that holds only capabilities,
        // clientInfo and any _meta.
        string? __value_ProtocolVersion = value.ProtocolVersion;
        if (__value_ProtocolVersion != null)
        {
            writer.WriteString(PropName_protocolVersion, __value_ProtocolVersion);
        }

        ClientCapabilities? __value_Capabilities = value.Capabilities;
        if (__value_Capabilities != null)
        {
            // The name is written first so that the nested serializer call produces just the value
            // that belongs under it.
            writer.WritePropertyName(PropName_capabilities);

            // Capabilities goes through JsonSerializer with the context's ClientCapabilities type
            // info, so whatever converter that type info carries is used. By contrast, clientInfo
            // and _meta call their handlers directly.
            JsonSerializer.Serialize(writer, __value_Capabilities, this.ClientCapabilities);
        }

        Implementation? __value_ClientInfo = value.ClientInfo;
        if (__value_ClientInfo != null)
        {
            writer.WritePropertyName(PropName_clientInfo);
            // This direct call to the Implementation handler keeps writing on the same writer
            // without another serializer entry.
            ImplementationSerializeHandler(writer, __value_ClientInfo);
        }

        RequestParamsMetadata? __value_Meta = value.Meta;
        if (__value_Meta != null)
        {
            // _meta is written under its leading-underscore JSON name by the RequestParamsMetadata
            // handler, which is called directly.
            writer.WritePropertyName(PropName__meta);
            RequestParamsMetadataSerializeHandler(writer, __value_Meta);
        }

        // Closes the object opened above. Every non-null path reaches this line, so the braces
        // always balance.
        writer.WriteEndObject();
    }

    /// <summary>
    /// Describes the parameters that deserialization fills. Each Name matches a PropertyName in the
    /// property initializer, and Position is the index into the argument array passed to the object
    /// creator.
    /// </summary>
    private static JsonParameterInfoValues[] InitializeRequestParamsCtorParamInit() => new JsonParameterInfoValues[]
    {
        new()
        {
            // IsMemberInitializer marks these as init-only members set in an object initializer
            // rather than real constructor parameters. That is why the property setters can simply
            // throw.
            Name = "ProtocolVersion",
            ParameterType = typeof(string),
            Position = 0,
            IsNullable = false,
            IsMemberInitializer = true,
        },
        new()
        {
            Name = "Capabilities",
            ParameterType = typeof(global::McpToolkit.ClientCapabilities),
            Position = 1,
            IsNullable = false,
            IsMemberInitializer = true,
        },
        new()
        {
            Name = "ClientInfo",
            ParameterType = typeof(global::McpToolkit.Implementation),
            Position = 2,
            IsNullable = false,
            IsMemberInitializer = true,
        },
        new()
        {
            Name = "Meta",
            ParameterType = typeof(global::McpToolkit.RequestParamsMetadata),
            Position = 3,
            IsNullable = true,
            IsMemberInitializer = true,
        },
    };
    #endregion

    #region InitializeResult
    /// <summary>The JsonTypeInfo for McpToolkit.InitializeResult.</summary>
    public JsonTypeInfo<InitializeResult> InitializeResult
    {
        // Resolves the type info on first use and caches it in the backing field. The
        // check-then-assign is unsynchronized, so two threads may both resolve it on first use;
        // each result comes from Options, and the last assignment wins.
        get => _InitializeResult ?? (_InitializeResult = (JsonTypeInfo<InitializeResult>)Options.GetTypeInfo(typeof(InitializeResult)));
    }

    private JsonTypeInfo<InitializeResult> Create_InitializeResult(JsonSerializerOptions options)
    {
        // If the options carry a converter registered at runtime for InitializeResult, the type
        // info built around that converter is used and all the metadata below is skipped.
        if (!TryGetTypeInfoForRuntimeCustomConverter<InitializeResult>(options, out JsonTypeInfo<InitializeResult> jsonTypeInfo))
        {
            // ObjectCreator is null, so instances are only built through the parameterized creator
            // from args by Position. For example, args of "v", caps, info and null give
            // ProtocolVersion "v", Capabilities caps, ServerInfo info and Instructions null.
            JsonObjectInfoValues<InitializeResult> objectInfo = new()
            {
                ObjectCreator = null,
                ObjectWithParameterizedConstructorCreator = static args => new InitializeResult { ProtocolVersion = ((string)args[0]), Capabilities = ((global::McpToolkit.ServerCapabilities)args[1])!, ServerInfo = ((global::McpToolkit.Implementation)args[2])!, Instructions = ((string?)args[3]) },
                PropertyMetadataInitializer = _ => InitializeResultPropInit(options),
                ConstructorParameterMetadataInitializer = InitializeResultCtorParamInit,
                ConstructorAttributeProviderFactory = static () => typeof(InitializeResult).GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, binder: null, Type.EmptyTypes, modifiers: null),
                SerializeHandler = InitializeResultSerializeHandler
            };

            // SerializeHandler gives writes a direct path. The property and parameter initializers
            // are still what reading relies on.
            jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<InitializeResult>(options, objectInfo);
            // No type-level number handling is set, so the NumberHandling of the options applies
            // to this type.
            jsonTypeInfo.NumberHandling = null;
        }

        // Set in both branches, so the returned info records this context as the resolver that
        // produced it.
        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }

    /// <summary>Metadata initializer for McpToolkit.InitializeResult.</summary>
    private static JsonPropertyInfo[] InitializeResultPropInit(JsonSerializerOptions options)
    {
        // Same four-slot layout as the request metadata, matched by name to
        // InitializeResultCtorParamInit.
        JsonPropertyInfo[] properties = new JsonPropertyInfo[4];

        JsonPropertyInfoValues<string> info0 = new()
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::McpToolkit.InitializeResult),
            Converter = null,
            Getter = static obj => ((global::McpToolkit.InitializeResult)obj).ProtocolVersion,
            Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "ProtocolVersion",
            JsonPropertyName = "protocolVersion",
            AttributeProviderFactory = static () => typeof(global::McpToolkit.InitializeResult).GetProperty("ProtocolVersion", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, typeof(string), Array.Empty<Type>(), null),
        };

        properties[0] = JsonMetadataServices.CreatePropertyInfo<string>(options, info0);
        // protocolVersion, capabilities and serverInfo are all required on read, so a response
        // missing any of them throws a JsonException.
        properties[0].IsRequired = true;
        properties[0].IsGetNullable = false;
        properties[0].IsSetNullable = false;

        JsonPropertyInfoValues<global::McpToolkit.ServerCapabilities> info1 = new()
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::McpToolkit.InitializeResult),
            Converter = null,
            Getter = static obj => ((global::McpToolkit.InitializeResult)obj).Capabilities,
            Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "Capabilities",
            JsonPropertyName = "capabilities",
            AttributeProviderFactory = static () => typeof(global::McpToolkit.InitializeResult).GetProperty("Capabilities", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, typeof(global::McpToolkit.ServerCapabilities), Array.Empty<Type>(), null),
        };

        properties[1] = JsonMetadataServices.CreatePropertyInfo<global::McpToolkit.ServerCapabilities>(options, info1);
        properties[1].IsRequired = true;
        properties[1].IsGetNullable = false;
        properties[1].IsSetNullable = false;

        JsonPropertyInfoValues<global::McpToolkit.Implementation> info2 = new()
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::McpToolkit.InitializeResult),
            Converter = null,
            Getter = static obj => ((global::McpToolkit.InitializeResult)obj).ServerInfo,
            Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "ServerInfo",
            JsonPropertyName = "serverInfo",
            AttributeProviderFactory = static () => typeof(global::McpToolkit.InitializeResult).GetProperty("ServerInfo", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, typeof(global::McpToolkit.Implementation), Array.Empty<Type>(), null),
        };

        properties[2] = JsonMetadataServices.CreatePropertyInfo<global::McpToolkit.Implementation>(options, info2);
        properties[2].IsRequired = true;
        properties[2].IsGetNullable = false;
        properties[2].IsSetNullable = false;

        // Instructions is optional: it is not marked required, and WhenWritingNull omits it from
        // metadata-based output when it is null.
        JsonPropertyInfoValues<string?> info3 = new()
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::McpToolkit.InitializeResult),
            Converter = null,
            Getter = static obj => ((global::McpToolkit.InitializeResult)obj).Instructions,
            Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "Instructions",
            JsonPropertyName = "instructions",
            AttributeProviderFactory = static () => typeof(global::McpToolkit.InitializeResult).GetProperty("Instructions", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, typeof(string), Array.Empty<Type>(), null),
        };

        properties[3] = JsonMetadataServices.CreatePropertyInfo<string?>(options, info3);
        return properties;
    }

    // Intentionally not a static method because we create a delegate to it. Invoking delegates to instance
    // methods is almost as fast as virtual calls. Static methods need to go through a shuffle thunk.
    private void InitializeResultSerializeHandler(Utf8JsonWriter writer, InitializeResult? value)
    {
        // A null result is written as the null literal rather than as an empty object.
        if (value is null)
        {
            writer.WriteNullValue();
            return;
        }

        writer.WriteStartObject();

        // As in the request handler, each member is written only when its value is non-null.
        string? __value_ProtocolVersion = value.ProtocolVersion;
        if (__value_ProtocolVersion != null)
        {
            writer.WriteString(PropName_protocolVersion, __value_ProtocolVersion);
        }

        ServerCapabilities? __value_Capabilities = value.Capabilities;
        if (__value_Capabilities != null)
        {
            writer.WritePropertyName(PropName_capabilities);

            // ServerCapabilities is serialized through the context's own type info, so the options
            // and any converter on that type info apply. serverInfo below uses the Implementation
            // handler directly instead.
            JsonSerializer.Serialize(writer, __value_Capabilities, this.ServerCapabilities);
        }

        Implementation? __value_ServerInfo = value.ServerInfo;
        if (__value_ServerInfo != null)
        {
            writer.WritePropertyName(PropName_serverInfo);
            ImplementationSerializeHandler(writer, __value_ServerInfo);
        }

        string? __value_Instructions = value.Instructions;
        if (__value_Instructions != null)
        {
            // A null Instructions leaves the key out entirely, which agrees with WhenWritingNull
            // on the metadata path.
            writer.WriteString(PropName_instructions, __value_Instructions);
        }

        writer.WriteEndObject();
    }

    /// <summary>
    /// Positions 0 to 3 here are the indexes the InitializeResult creator reads from args.
    /// Instructions at position 3 has IsNullable true, so a JSON null leaves args[3] null and
    /// Instructions unset.
    /// </summary>
    private static JsonParameterInfoValues[] InitializeResultCtorParamInit() => new JsonParameterInfoValues[]
    {
        new()
        {
            Name = "ProtocolVersion",
            ParameterType = typeof(string),
            Position = 0,
            IsNullable = false,
            IsMemberInitializer = true,
        },
        new()
        {
            Name = "Capabilities",
            ParameterType = typeof(global::McpToolkit.ServerCapabilities),
            Position = 1,
            IsNullable = false,
            IsMemberInitializer = true,
        },
        new()
        {
            Name = "ServerInfo",
            ParameterType = typeof(global::McpToolkit.Implementation),
            Position = 2,
            IsNullable = false,
            IsMemberInitializer = true,
        },
        new()
        {
            Name = "Instructions",
            ParameterType = typeof(string),
            Position = 3,
            IsNullable = true,
            IsMemberInitializer = true,
        },
    };
    #endregion

    #region JsonRpcError
    /// <summary>The JsonTypeInfo for McpToolkit.JsonRpc.JsonRpcError.</summary>
    public JsonTypeInfo<JsonRpcError> JsonRpcError
    {
        // Same cached lookup as InitializeResult, here keyed by the fully qualified JsonRpcError
        // type.
        get => _JsonRpcError ?? (_JsonRpcError = (JsonTypeInfo<JsonRpcError>)Options.GetTypeInfo(typeof(global::McpToolkit.JsonRpc.JsonRpcError)));
    }

    private JsonTypeInfo<global::McpToolkit.JsonRpc.JsonRpcError> Create_JsonRpcError(JsonSerializerOptions options)
    {
        // A converter registered at runtime for JsonRpcError takes priority over the metadata
        // built below.
        if (!TryGetTypeInfoForRuntimeCustomConverter<global::McpToolkit.JsonRpc.JsonRpcError>(options, out JsonTypeInfo<global::McpToolkit.JsonRpc.JsonRpcError> jsonTypeInfo))
        {
            // No SerializeHandler is set, so writes use the property metadata from
            // JsonRpcErrorPropInit rather than a direct writer method. The creator unboxes args[0]
            // as the int Code, takes args[1] as Message and passes args[2] through as Data.
            JsonObjectInfoValues<global::McpToolkit.JsonRpc.JsonRpcError> objectInfo = new()
            {
                ObjectCreator = null,
                ObjectWithParameterizedConstructorCreator = static args => new global::McpToolkit.JsonRpc.JsonRpcError { Code = ((int)args[0]), Message = ((string)args[1])!, Data = ((object?)args[2]) },
                PropertyMetadataInitializer = _ => JsonRpcErrorPropInit(options),
                ConstructorParameterMetadataInitializer = JsonRpcErrorCtorParamInit,
                ConstructorAttributeProviderFactory = static () => typeof(global::McpToolkit.JsonRpc.JsonRpcError).GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, binder: null, Type.EmptyTypes, modifiers: null),
            };

            jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<global::McpToolkit.JsonRpc.JsonRpcError>(options, objectInfo);
            jsonTypeInfo.NumberHandling = null;
        }

        // Tags the info with this context before returning it, as Create_InitializeResult does.
        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }
    #endregion
}
