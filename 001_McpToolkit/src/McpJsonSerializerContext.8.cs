/*
 * Supplies System.Text.Json contract metadata for the McpToolkit types ListResourcesResult,
 * ListResourceTemplatesRequestParams, ListResourceTemplatesResult and ListRootsRequestParams,
 * inside a partial serializer context. Each Create_ method either reuses a converter found in the
 * options or builds object metadata from a property initializer, a constructor-parameter
 * initializer, an initializer-based creator and a handler that writes directly to the writer.
 * Public accessor properties fetch the metadata through Options.GetTypeInfo on first use and cache
 * it. Reading fills the init-only properties through the creator, because every property Setter
 * throws, and the direct handlers omit members whose value is null. CS0618, the obsolete-member
 * warning, is disabled so that references to obsolete members compile without that warning.
 */
#pragma warning disable CS0618

namespace McpToolkit
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Diagnostics;
    using global::System.Diagnostics.CodeAnalysis;
    using global::System.Reflection;
    using global::System.Text.Json;
    using global::System.Text.Json.Serialization;
    using global::System.Text.Json.Serialization.Metadata;

    public partial class McpJsonSerializerContext : JsonSerializerContext, IJsonTypeInfoResolver
    {
        /// <summary>
        /// Returns the metadata for ListResourcesResult. A converter registered in the options for
        /// this type takes priority; otherwise an object contract is built from the pieces below.
        /// </summary>
        private JsonTypeInfo<global::McpToolkit.ListResourcesResult> Create_ListResourcesResult(JsonSerializerOptions options)
        {
            // When this call succeeds, jsonTypeInfo already wraps the runtime converter and the
            // whole object description is skipped. Only the resolver assignment further down still
            // applies.
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::McpToolkit.ListResourcesResult>(options, out JsonTypeInfo<global::McpToolkit.ListResourcesResult> jsonTypeInfo))
            {
                // ObjectCreator is null because instances come only from the parameterized
                // creator. It receives the read values in an array ordered as in
                // ListResourcesResultCtorParamInit, with index 0 for Resources and index 1 for
                // NextCursor, and assigns them through an object initializer. That is the only way
                // these init-only properties get set, since each metadata Setter throws.
                JsonObjectInfoValues<global::McpToolkit.ListResourcesResult> objectInfo = new()
                {
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new global::McpToolkit.ListResourcesResult() { Resources = (global::McpToolkit.Resource[])args[0], NextCursor = (global::System.String?)args[1] },
                    PropertyMetadataInitializer = _ => ListResourcesResultPropInit(options),
                    ConstructorParameterMetadataInitializer = ListResourcesResultCtorParamInit,
                    ConstructorAttributeProviderFactory = static () => typeof(global::McpToolkit.ListResourcesResult).GetConstructor(BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic, Type.EmptyTypes),
                    SerializeHandler = ListResourcesResultSerializeHandler
                };

                // Combines the creator, the lazily built property and parameter lists, and
                // SerializeHandler into one contract bound to these options.
                jsonTypeInfo = JsonMetadataServices.CreateObjectInfo(options, objectInfo);
                // A null NumberHandling leaves number handling to the options' default.
                jsonTypeInfo.NumberHandling = null;
            }

            // Assigned on both paths, so the metadata records this context as the resolver that
            // produced it, whether or not a custom converter was found.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// Describes the two JSON members of ListResourcesResult in write order, resources then
        /// nextCursor. It runs lazily through PropertyMetadataInitializer, using the options
        /// captured by Create_ListResourcesResult.
        /// </summary>
        private static JsonPropertyInfo[] ListResourcesResultPropInit(JsonSerializerOptions options)
        {
            var properties = new JsonPropertyInfo[2];

            // Resources is declared on ListResourcesResult itself, uses no custom converter, has
            // no ignore condition and maps to the JSON name "resources".
            JsonPropertyInfoValues<global::McpToolkit.Resource[]> propertyInfo0 = new()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::McpToolkit.ListResourcesResult),
                Converter = null,
                Getter = static obj => ((global::McpToolkit.ListResourcesResult)obj).Resources,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Resources",
                JsonPropertyName = "resources",
                AttributeProviderFactory = static () => typeof(global::McpToolkit.ListResourcesResult).GetProperty("Resources", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, typeof(global::McpToolkit.Resource[]), Type.EmptyTypes, null),
            };

            // Marking the property required makes deserialization fail when "resources" is absent
            // from the input.
            properties[0] = JsonMetadataServices.CreatePropertyInfo<global::McpToolkit.Resource[]>(options, propertyInfo0);
            properties[0].IsRequired = true;
            // Both nullability flags mark the array as non-nullable for reading and writing. The
            // serializer enforces this when the options respect nullable annotations.
            properties[0].IsGetNullable = false;
            properties[0].IsSetNullable = false;

            // NextCursor is declared on PaginatedResult, so the getter casts to that type and the
            // attribute lookup reflects on it. WhenWritingNull drops "nextCursor" from the output
            // whenever it is null.
            JsonPropertyInfoValues<System.String?> propertyInfo1 = new()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::McpToolkit.PaginatedResult),
                Converter = null,
                Getter = static obj => ((global::McpToolkit.PaginatedResult)obj).NextCursor,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "NextCursor",
                JsonPropertyName = "nextCursor",
                AttributeProviderFactory = static () => typeof(global::McpToolkit.PaginatedResult).GetProperty("NextCursor", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, typeof(System.String), Type.EmptyTypes, null),
            };

            // No required or nullability flags are set here, so a missing or null "nextCursor"
            // leaves NextCursor null instead of failing.
            properties[1] = JsonMetadataServices.CreatePropertyInfo<System.String?>(options, propertyInfo1);

            return properties;
        }

        /// <summary>
        /// Writes a ListResourcesResult straight to the writer without going through per-property
        /// metadata, in the same key order as the property list. For example, one resource and
        /// NextCursor "c2" produce {"resources":[...],"nextCursor":"c2"}; with NextCursor null,
        /// only the resources member is written.
        /// </summary>
        private void ListResourcesResultSerializeHandler(Utf8JsonWriter writer, global::McpToolkit.ListResourcesResult? value)
        {
            // A null root value becomes the JSON literal null, not an empty object.
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();
            global::McpToolkit.Resource[] valueResources = value.Resources;
            // Element writing is delegated to ResourceArraySerializeHandler. A null array leaves
            // the "resources" key out entirely.
            if (valueResources != null)
            {
                writer.WritePropertyName(PropName_resources);
                ResourceArraySerializeHandler(writer, valueResources);
            }

            // Mirrors the WhenWritingNull rule declared for this property, so the direct writer
            // and the metadata-based path emit the same members.
            global::System.String? valueNextCursor = value.NextCursor;
            if (valueNextCursor != null)
            {
                writer.WriteString(PropName_nextCursor, valueNextCursor);
            }

            writer.WriteEndObject();
        }

        /// <summary>
        /// Parameter descriptions for the parameterized creator. Each Position must equal the args
        /// index the creator reads, and IsMemberInitializer marks both entries as
        /// object-initializer assignments rather than real constructor arguments. Only NextCursor
        /// accepts null.
        /// </summary>
        private static JsonParameterInfoValues[] ListResourcesResultCtorParamInit() => [
            new()
            {
                // Name holds the property name "Resources", not the JSON name "resources".
                Name = "Resources",
                ParameterType = typeof(global::McpToolkit.Resource[]),
                Position = 0,
                IsNullable = false,
                IsMemberInitializer = true,
            },
            new()
            {
                Name = "NextCursor",
                ParameterType = typeof(System.String),
                Position = 1,
                IsNullable = true,
                IsMemberInitializer = true,
            }];

        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for a given type.
        /// </summary>
        public JsonTypeInfo<ListResourceTemplatesRequestParams> ListResourceTemplatesRequestParams
        {
            // Resolves the metadata once through Options.GetTypeInfo and stores it with ??=, so
            // later reads return the cached instance. The cast is needed because GetTypeInfo
            // returns the non-generic JsonTypeInfo.
            get => _ListResourceTemplatesRequestParams ??= (JsonTypeInfo<global::McpToolkit.ListResourceTemplatesRequestParams>)Options.GetTypeInfo(typeof(global::McpToolkit.ListResourceTemplatesRequestParams));
        }

        /// <summary>
        /// Follows the same structure as Create_ListResourcesResult, for request parameters whose
        /// two optional members are the cursor and the metadata block.
        /// </summary>
        private JsonTypeInfo<global::McpToolkit.ListResourceTemplatesRequestParams> Create_ListResourceTemplatesRequestParams(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::McpToolkit.ListResourceTemplatesRequestParams>(options, out JsonTypeInfo<global::McpToolkit.ListResourceTemplatesRequestParams> jsonTypeInfo))
            {
                // The creator reads Cursor from args[0] and Meta from args[1], matching the
                // positions declared in ListResourceTemplatesRequestParamsCtorParamInit.
                JsonObjectInfoValues<global::McpToolkit.ListResourceTemplatesRequestParams> objectInfo = new()
                {
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new global::McpToolkit.ListResourceTemplatesRequestParams() { Cursor = (global::System.String?)args[0], Meta = (global::McpToolkit.RequestParamsMetadata?)args[1] },
                    PropertyMetadataInitializer = _ => ListResourceTemplatesRequestParamsPropInit(options),
                    ConstructorParameterMetadataInitializer = ListResourceTemplatesRequestParamsCtorParamInit,
                    ConstructorAttributeProviderFactory = static () => typeof(global::McpToolkit.ListResourceTemplatesRequestParams).GetConstructor(BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic, Type.EmptyTypes),
                    SerializeHandler = ListResourceTemplatesRequestParamsSerializeHandler
                };

                jsonTypeInfo = JsonMetadataServices.CreateObjectInfo(options, objectInfo);
                jsonTypeInfo.NumberHandling = null;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// Both members are inherited: Cursor from PaginatedRequestParams and Meta from
        /// RequestParams, so each getter casts to its declaring type. Neither member is required,
        /// and both are omitted when null.
        /// </summary>
        private static JsonPropertyInfo[] ListResourceTemplatesRequestParamsPropInit(JsonSerializerOptions options)
        {
            var properties = new JsonPropertyInfo[2];

            JsonPropertyInfoValues<global::System.String?> propertyInfo0 = new()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::McpToolkit.PaginatedRequestParams),
                Converter = null,
                Getter = static obj => ((global::McpToolkit.PaginatedRequestParams)obj).Cursor,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Cursor",
                JsonPropertyName = "cursor",
                AttributeProviderFactory = static () => typeof(global::McpToolkit.PaginatedRequestParams).GetProperty("Cursor", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, typeof(System.String), Type.EmptyTypes, null),
            };

            properties[0] = JsonMetadataServices.CreatePropertyInfo<System.String?>(options, propertyInfo0);

            // Meta is written in JSON under "_meta", a name that differs from the property name by
            // more than casing, so it cannot be derived from a naming policy.
            JsonPropertyInfoValues<global::McpToolkit.RequestParamsMetadata?> propertyInfo1 = new()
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
                AttributeProviderFactory = static () => typeof(global::McpToolkit.RequestParams).GetProperty("Meta", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, typeof(global::McpToolkit.RequestParamsMetadata), Type.EmptyTypes, null),
            };

            // No required or nullability flags follow, so a payload without "_meta" still
            // deserializes with Meta left null.
            properties[1] = JsonMetadataServices.CreatePropertyInfo<global::McpToolkit.RequestParamsMetadata?>(options, propertyInfo1);

            return properties;
        }

        /// <summary>
        /// Writes only the non-null members. Parameters with neither a cursor nor metadata
        /// therefore serialize as {}, and a cursor of "p1" alone serializes as {"cursor":"p1"}.
        /// </summary>
        private void ListResourceTemplatesRequestParamsSerializeHandler(Utf8JsonWriter writer, global::McpToolkit.ListResourceTemplatesRequestParams? value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();
            System.String? valueCursor = value.Cursor;
            if (valueCursor != null)
            {
                writer.WriteString(PropName_cursor, valueCursor);
            }

            // After the key, the nested metadata object is written by
            // RequestParamsMetadataSerializeHandler, which keeps the whole write on the direct
            // path.
            global::McpToolkit.RequestParamsMetadata? valueMeta = value.Meta;
            if (valueMeta != null)
            {
                writer.WritePropertyName(PropName__meta);
                RequestParamsMetadataSerializeHandler(writer, valueMeta);
            }

            writer.WriteEndObject();
        }

        /// <summary>
        /// Both parameters are nullable, so a JSON object missing either member still constructs an
        /// instance with that property null.
        /// </summary>
        private static JsonParameterInfoValues[] ListResourceTemplatesRequestParamsCtorParamInit() => [
            new()
            {
                Name = "Cursor",
                ParameterType = typeof(System.String),
                Position = 0,
                IsNullable = true,
                IsMemberInitializer = true,
            },
            new()
            {
                Name = "Meta",
                ParameterType = typeof(global::McpToolkit.RequestParamsMetadata),
                Position = 1,
                IsNullable = true,
                IsMemberInitializer = true,
            }];

        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for a given type.
        /// </summary>
        public JsonTypeInfo<ListResourceTemplatesResult> ListResourceTemplatesResult
        {
            // Cached on first access through Options.GetTypeInfo, in the same way as the
            // ListResourceTemplatesRequestParams accessor.
            get => _ListResourceTemplatesResult ??= (JsonTypeInfo<global::McpToolkit.ListResourceTemplatesResult>)Options.GetTypeInfo(typeof(global::McpToolkit.ListResourceTemplatesResult));
        }

        /// <summary>
        /// Uses the same pattern for ListResourceTemplatesResult. The creator takes
        /// ResourceTemplates from args[0] and NextCursor from args[1].
        /// </summary>
        private JsonTypeInfo<global::McpToolkit.ListResourceTemplatesResult> Create_ListResourceTemplatesResult(JsonSerializerOptions options)
        {
            // A runtime converter for ListResourceTemplatesResult found in the options replaces
            // the object contract built below.
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::McpToolkit.ListResourceTemplatesResult>(options, out JsonTypeInfo<global::McpToolkit.ListResourceTemplatesResult> jsonTypeInfo))
            {
                JsonObjectInfoValues<global::McpToolkit.ListResourceTemplatesResult> objectInfo = new()
                {
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new global::McpToolkit.ListResourceTemplatesResult() { ResourceTemplates = (global::McpToolkit.ResourceTemplate[])args[0], NextCursor = (global::System.String?)args[1] },
                    PropertyMetadataInitializer = _ => ListResourceTemplatesResultPropInit(options),
                    ConstructorParameterMetadataInitializer = ListResourceTemplatesResultCtorParamInit,
                    ConstructorAttributeProviderFactory = static () => typeof(global::McpToolkit.ListResourceTemplatesResult).GetConstructor(BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic, Type.EmptyTypes),
                    SerializeHandler = ListResourceTemplatesResultSerializeHandler
                };

                jsonTypeInfo = JsonMetadataServices.CreateObjectInfo(options, objectInfo);
                jsonTypeInfo.NumberHandling = null;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// Uses the same two-member layout as ListResourcesResultPropInit, with a required,
        /// non-nullable "resourceTemplates" array in place of "resources".
        /// </summary>
        private static JsonPropertyInfo[] ListResourceTemplatesResultPropInit(JsonSerializerOptions options)
        {
            var properties = new JsonPropertyInfo[2];

            JsonPropertyInfoValues<global::McpToolkit.ResourceTemplate[]> propertyInfo0 = new()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::McpToolkit.ListResourceTemplatesResult),
                Converter = null,
                Getter = static obj => ((global::McpToolkit.ListResourceTemplatesResult)obj).ResourceTemplates,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "ResourceTemplates",
                JsonPropertyName = "resourceTemplates",
                AttributeProviderFactory = static () => typeof(global::McpToolkit.ListResourceTemplatesResult).GetProperty("ResourceTemplates", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, typeof(global::McpToolkit.ResourceTemplate[]), Type.EmptyTypes, null),
            };

            properties[0] = JsonMetadataServices.CreatePropertyInfo<global::McpToolkit.ResourceTemplate[]>(options, propertyInfo0);
            // Deserializing a payload without "resourceTemplates" fails here, while "nextCursor"
            // stays optional.
            properties[0].IsRequired = true;
            properties[0].IsGetNullable = false;
            properties[0].IsSetNullable = false;

            JsonPropertyInfoValues<System.String?> propertyInfo1 = new()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::McpToolkit.PaginatedResult),
                Converter = null,
                Getter = static obj => ((global::McpToolkit.PaginatedResult)obj).NextCursor,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "NextCursor",
                JsonPropertyName = "nextCursor",
                AttributeProviderFactory = static () => typeof(global::McpToolkit.PaginatedResult).GetProperty("NextCursor", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, typeof(System.String), Type.EmptyTypes, null),
            };

            properties[1] = JsonMetadataServices.CreatePropertyInfo<System.String?>(options, propertyInfo1);

            return properties;
        }

        /// <summary>
        /// Writes "resourceTemplates" first through ResourceTemplateArraySerializeHandler, then
        /// "nextCursor" if present. For example, NextCursor "p3" ends the object with
        /// "nextCursor":"p3", and a null NextCursor leaves that key out.
        /// </summary>
        private void ListResourceTemplatesResultSerializeHandler(Utf8JsonWriter writer, global::McpToolkit.ListResourceTemplatesResult? value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();
            global::McpToolkit.ResourceTemplate[] valueResourceTemplates = value.ResourceTemplates;
            // A null template array is skipped entirely instead of being written as null.
            if (valueResourceTemplates != null)
            {
                writer.WritePropertyName(PropName_resourceTemplates);
                ResourceTemplateArraySerializeHandler(writer, valueResourceTemplates);
            }

            global::System.String? valueNextCursor = value.NextCursor;
            if (valueNextCursor != null)
            {
                writer.WriteString(PropName_nextCursor, valueNextCursor);
            }

            writer.WriteEndObject();
        }

        /// <summary>
        /// ResourceTemplates is non-nullable at position 0 and NextCursor is nullable at position
        /// 1, matching the argument indices the creator reads.
        /// </summary>
        private static JsonParameterInfoValues[] ListResourceTemplatesResultCtorParamInit() => [
            new()
            {
                Name = "ResourceTemplates",
                ParameterType = typeof(global::McpToolkit.ResourceTemplate[]),
                Position = 0,
                IsNullable = false,
                IsMemberInitializer = true,
            },
            new()
            {
                Name = "NextCursor",
                ParameterType = typeof(System.String),
                Position = 1,
                IsNullable = true,
                IsMemberInitializer = true,
            }];

        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for a given type.
        /// </summary>
        public JsonTypeInfo<ListRootsRequestParams> ListRootsRequestParams
        {
            // Resolved through Options.GetTypeInfo on first access and cached in its backing
            // field, like the accessors above.
            get => _ListRootsRequestParams ??= (JsonTypeInfo<global::McpToolkit.ListRootsRequestParams>)Options.GetTypeInfo(typeof(global::McpToolkit.ListRootsRequestParams));
        }
    }
}
