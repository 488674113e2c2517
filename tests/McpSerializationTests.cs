/*
 * Round-trips MCP protocol messages through the source-generated serializer context. Each test
 * builds a message, and RoundTrip writes it, compares the wire JSON as a tree against an expected
 * literal, reads it back and writes it again. The test then inspects the object it read back.
 * Where a member is read back loosely (request params, tool-result content), the test deserializes
 * that JsonElement again with a specific type info from the same context. The last test writes
 * objects with only their required members set and checks what appears on the wire.
 */
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization.Metadata;
using McpToolkit;
using McpToolkit.JsonRpc;

namespace drarenix.Tests;

/// <summary>MCP messages written and read through the source-generated <see cref="McpJsonSerializerContext"/>.</summary>
public class McpSerializationTests
{
    /// <summary>
    /// Every serialize and deserialize call below passes one of this instance's generated type
    /// infos rather than reflection-based options.
    /// </summary>
    private static readonly McpJsonSerializerContext Context = McpJsonSerializerContext.Default;

    /// <summary>Checks that the JSON has the expected members and values, in any member order.</summary>
    private static void AssertJson(string expectedJson, string json) =>
        Assert.True(JsonNode.DeepEquals(JsonNode.Parse(expectedJson), JsonNode.Parse(json)), json);

    /// <summary>Writes the value, checks the wire JSON, reads it back and checks that writing it again gives the same JSON.</summary>
    private static T RoundTrip<T>(T value, JsonTypeInfo<T> info, string expectedJson)
    {
        string json = JsonSerializer.Serialize(value, info);
        AssertJson(expectedJson, json);
        // Reading uses the same type info as writing, so both directions of the generated code are
        // exercised.
        T back = JsonSerializer.Deserialize(json, info)!;
        // This compares strings, not trees, so member order and formatting must also stay the same
        // across a read and a second write.
        Assert.Equal(json, JsonSerializer.Serialize(back, info));
        return back;
    }

    [Fact]
    public void InitializeRequest_IsJsonRpcWithMetaProgressToken()
    {
        var request = new JsonRpcRequest
        {
            Id = 1,
            Method = "initialize",
            Params = new InitializeRequestParams
            {
                ProtocolVersion = "2025-03-26",
                Capabilities = new ClientCapabilities { Roots = new ClientCapabilitiesRoots { ListChanged = true } },
                ClientInfo = new Implementation { Name = "test-client", Version = "1.0" },
                Meta = new RequestParamsMetadata { ProgressToken = ProgressToken.From("init-1") },
            },
        };

        // The literal fixes the protocol member names, including the params member name _meta and
        // its progressToken written as a quoted string.
        var back = RoundTrip(request, Context.JsonRpcRequest,
            """{"jsonrpc":"2.0","id":1,"method":"initialize","params":{"protocolVersion":"2025-03-26","capabilities":{"roots":{"listChanged":true}},"clientInfo":{"name":"test-client","version":"1.0"},"_meta":{"progressToken":"init-1"}}}""");

        // Params comes back as a JsonElement rather than the InitializeRequestParams it was built
        // from, so the cast succeeds and it is deserialized a second time with the typed info.
        var parameters = ((JsonElement)back.Params!).Deserialize(Context.InitializeRequestParams)!;
        Assert.Equal("init-1", parameters.Meta!.ProgressToken!.StringValue);
        Assert.Equal("test-client", parameters.ClientInfo.Name);
        Assert.True(parameters.Capabilities.Roots!.ListChanged);
    }

    [Fact]
    public void ListToolsResult_KeepsToolsAndCursor()
    {
        var back = RoundTrip(new ListToolsResult { Tools = [new Tool { Name = "echo" }], NextCursor = "page-2" },
            Context.ListToolsResult, """{"tools":[{"name":"echo"}],"nextCursor":"page-2"}""");

        Assert.Equal("echo", Assert.Single(back.Tools).Name);
        Assert.Equal("page-2", back.NextCursor);
    }

    [Fact]
    public void ReadResourceResult_BlobIsDecodedAsText()
    {
        // The blob is Base64 of UTF-8 bytes, and the é in the text only survives if DecodedText
        // decodes those bytes as UTF-8.
        string blob = Convert.ToBase64String(Encoding.UTF8.GetBytes("héllo"));
        var result = new ReadResourceResult
        {
            Contents = [new ResourceContents { Uri = "file:///notes.txt", MimeType = "text/plain", Blob = blob }],
        };

        var back = RoundTrip(result, Context.ReadResourceResult,
            $$"""{"contents":[{"uri":"file:///notes.txt","mimeType":"text/plain","blob":"{{blob}}"}]}""");

        var contents = Assert.Single(back.Contents);
        Assert.Equal("héllo", contents.DecodedText);
        // DecodedText is filled from Blob while Text stays null, so a reader of text content must
        // check both members.
        Assert.Null(contents.Text);
    }

    [Fact]
    public void GetPromptResult_MessagesCarryLowercaseRole()
    {
        var result = new GetPromptResult
        {
            Description = "Greets",
            Messages = [new PromptMessage { Role = Role.User, Content = new Content { Type = "text", Text = "Hello" } }],
        };

        // Role.User goes on the wire as the lowercase string user and reads back into the same
        // enum value.
        var back = RoundTrip(result, Context.GetPromptResult,
            """{"description":"Greets","messages":[{"role":"user","content":{"type":"text","text":"Hello"}}]}""");

        var message = Assert.Single(back.Messages);
        Assert.Equal(Role.User, message.Role);
        Assert.Equal("Hello", message.Content.Text);
    }

    [Fact]
    public void CallToolResult_ContentReadsBackAsTypedContent()
    {
        var result = new CallToolResult
        {
            Content = [new Content { Type = "text", Text = "disk full" }],
            IsError = true,
        };

        var back = RoundTrip(result, Context.CallToolResult,
            """{"content":[{"type":"text","text":"disk full"}],"isError":true}""");

        // Like request Params, each CallToolResult content item reads back as a JsonElement and
        // needs a second typed deserialize.
        var content = ((JsonElement)Assert.Single(back.Content)).Deserialize(Context.Content)!;
        Assert.Equal(("text", "disk full"), (content.Type, content.Text));
        Assert.True(back.IsError);
    }

    /// <summary>
    /// Each row gives the token's wire form and which value must be set: a quoted string fills only
    /// StringValue, and a bare number fills only IntValue, as a long.
    /// </summary>
    [Theory]
    [InlineData("\"tok-7\"", "tok-7", null)]
    [InlineData("42", null, 42L)]
    public void ProgressTokenAndRequestId_AreAPlainStringOrNumber(string wire, string? text, long? number)
    {
        // Starting from wire JSON rather than a built object checks that reading and then writing
        // keeps the token's JSON kind, quoted or bare.
        var meta = RoundTrip(JsonSerializer.Deserialize($$"""{"progressToken":{{wire}}}""", Context.RequestParamsMetadata)!,
            Context.RequestParamsMetadata, $$"""{"progressToken":{{wire}}}""");
        Assert.Equal((text, number), (meta.ProgressToken!.StringValue, meta.ProgressToken.IntValue));

        // RequestId has the same string-or-number shape as ProgressToken and is checked with the
        // same rows.
        var cancelled = RoundTrip(JsonSerializer.Deserialize($$"""{"requestId":{{wire}}}""", Context.CancelledNotificationParams)!,
            Context.CancelledNotificationParams, $$"""{"requestId":{{wire}}}""");
        Assert.Equal((text, number), (cancelled.RequestId!.StringValue, cancelled.RequestId.IntValue));
    }

    [Fact]
    public void NullOptionalProperties_AreLeftOut()
    {
        // Only required members are set, and each expected literal shows the unset optional
        // members left out rather than written as null.
        AssertJson("""{"name":"summarize"}""", JsonSerializer.Serialize(new Prompt { Name = "summarize" }, Context.Prompt));
        AssertJson("""{"uri":"file:///home"}""", JsonSerializer.Serialize(new Root { Uri = "file:///home" }, Context.Root));
        AssertJson("""{"uri":"file:///a.txt"}""",
            JsonSerializer.Serialize(new ResourceUpdatedNotificationParams { Uri = "file:///a.txt" }, Context.ResourceUpdatedNotificationParams));
        // LoggingLevel.Warning is written as the lowercase string warning.
        AssertJson("""{"level":"warning","data":"disk low"}""",
            JsonSerializer.Serialize(new LoggingMessageNotificationParams { Level = LoggingLevel.Warning, Data = "disk low" }, Context.LoggingMessageNotificationParams));
        // An error response is expected to have no result member.
        AssertJson("""{"jsonrpc":"2.0","id":"r1","error":{"code":-32601,"message":"Method not found"}}""",
            JsonSerializer.Serialize(new JsonRpcResponse { Id = "r1", Error = new JsonRpcError { Code = -32601, Message = "Method not found" } }, Context.JsonRpcResponse));
    }
}
