// Stand-in for the consumable-credit billing endpoints (/consumables/paddle/...). It answers
// unpaid: no account exists until a test adds one with AddConsumableAccount (a C# call, not an
// endpoint). Accounts live in memory only.
using System.Text.Json;

namespace ControlCenterStub;

/// <summary>A consumable type on an account, with its starting balance.</summary>
public sealed record CreditType(string TypeKey, string DisplayName, string UnitLabel, int Balance);

public sealed partial class ControlCenter
{
    private sealed class CreditAccount
    {
        public required string Email { get; init; }
        public required int AppId { get; init; }
        public required Dictionary<string, CreditType> Types { get; init; }
        /// <summary>Idempotency key -> balance answered for that spend.</summary>
        public Dictionary<string, int> Spends { get; } = [];
    }

    private readonly Dictionary<string, CreditAccount> _creditAccounts = [];
    private readonly Dictionary<string, string> _creditRecoveryCodes = [];

    /// <summary>Adds a billing account for <paramref name="email"/> and returns its account key.</summary>
    public string AddConsumableAccount(string email, int appId, params CreditType[] types)
    {
        var key = NewToken();
        lock (_lock) _creditAccounts[key] = new CreditAccount
        {
            Email = email, AppId = appId, Types = types.ToDictionary(t => t.TypeKey)
        };
        return key;
    }

    /// <summary>Sets one type's balance on an account, as a purchase or refund on the server would.</summary>
    public void SetConsumableBalance(string accountKey, string typeKey, int balance)
    {
        lock (_lock)
        {
            var types = _creditAccounts[accountKey].Types;
            types[typeKey] = types[typeKey] with { Balance = balance };
        }
    }

    /// <summary>Removes an account, so its key is no longer recognised.</summary>
    public void ForgetConsumableAccount(string accountKey)
    {
        lock (_lock) _creditAccounts.Remove(accountKey);
    }

    partial void MapConsumables(RouteGroupBuilder api)
    {
        api.MapPost("/consumables/paddle/balance", (JsonElement body) =>
        {
            lock (_lock)
            {
                if (!_creditAccounts.TryGetValue(Str(body, "account_key"), out var account))
                    return Error(404, "account_not_found");
                return Results.Json(new { app_id = account.AppId, balances = Balances(account) });
            }
        });

        api.MapPost("/consumables/paddle/spend", (JsonElement body) =>
        {
            var typeKey = Str(body, "type_key");
            var idempotencyKey = Str(body, "idempotency_key");
            var amount = body.TryGetProperty("amount", out var a) && a.TryGetInt32(out var n) ? n : 0;
            lock (_lock)
            {
                if (!_creditAccounts.TryGetValue(Str(body, "account_key"), out var account))
                    return Error(404, "account_not_found");
                if (!account.Types.TryGetValue(typeKey, out var type))
                    return Error(404, "type_not_found");
                if (account.Spends.TryGetValue(idempotencyKey, out var answered))
                    return Results.Json(new { success = true, balance = answered });
                if (type.Balance < amount)
                    return Results.Json(new { error = "insufficient_balance", balance = type.Balance }, statusCode: 402);
                account.Types[typeKey] = type with { Balance = type.Balance - amount };
                account.Spends[idempotencyKey] = type.Balance - amount;
                return Results.Json(new { success = true, balance = type.Balance - amount });
            }
        });

        api.MapPost("/consumables/paddle/recover/request", (JsonElement body) =>
        {
            var email = Str(body, "email");
            lock (_lock)
            {
                if (!_creditAccounts.Values.Any(x => x.Email.Equals(email, StringComparison.OrdinalIgnoreCase)))
                    return Error(404, "no_accounts");
            }
            var code = SendCode(email, "Your consumable account recovery code");
            lock (_lock) _creditRecoveryCodes[email.ToLowerInvariant()] = code;
            return Results.Json(new { success = true });
        });

        api.MapPost("/consumables/paddle/recover/confirm", (JsonElement body) =>
        {
            var email = Str(body, "email");
            lock (_lock)
            {
                if (!_creditRecoveryCodes.TryGetValue(email.ToLowerInvariant(), out var code) || code != Str(body, "code"))
                    return Error(400, "invalid_code");
                _creditRecoveryCodes.Remove(email.ToLowerInvariant());
                var accounts = _creditAccounts
                    .Where(x => x.Value.Email.Equals(email, StringComparison.OrdinalIgnoreCase))
                    .Select(x => new
                    {
                        app_name = App(x.Value.AppId)?.GetProperty("name").GetString() ?? "",
                        account_key = x.Key,
                        balances = Balances(x.Value)
                    })
                    .ToArray();
                return Results.Json(new { accounts });
            }
        });
    }

    private static object[] Balances(CreditAccount account) =>
        [.. account.Types.Values.Select(t => new
        {
            type_key = t.TypeKey, display_name = t.DisplayName, unit_label = t.UnitLabel, balance = t.Balance
        })];
}
