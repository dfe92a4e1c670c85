// Stand-in for RazorpayX's payout HTTP API (api.razorpay.com/v1: contacts, fund_accounts,
// payouts), which cannot be reached from here. The web server maps it under /razorpayx-stub/ when
// Razorpay:PayoutStandIn is true, and Razorpay:ApiBaseUrl points RazorpayPayoutService at it. It
// checks the Basic key:secret against Razorpay:KeyId/KeySecret, validates the fields the real API
// requires, keeps contacts and fund accounts in memory with fresh ids, and refuses bad input with
// Razorpay's error JSON. Nothing is paid: a payout is only recorded as "processing".
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.Configuration;

namespace RazorpayX.StandIn;

public static class RazorpayXStandIn
{
    /// <summary>
    /// These maps are static and only in memory, so every request and every test server in the
    /// process shares them until it ends; the real RazorpayX service keeps contacts, fund accounts
    /// and payouts on its side and also offers GET routes to read them back, while this stub maps
    /// only the three POST routes.
    /// </summary>
    private static readonly ConcurrentDictionary<string, JsonObject> Contacts = new(), FundAccounts = new(), Payouts = new();

    public static void MapRazorpayXStandIn(this IEndpointRouteBuilder app, IConfiguration config)
    {
        var api = app.MapGroup("/razorpayx-stub/v1").DisableAntiforgery();

        api.MapPost("/contacts", (HttpRequest request, JsonObject body) => Checked(request, config, () =>
        {
            if (Text(body, "name") is not { Length: > 0 }) return Error("The name field is required.", "name");
            if (Text(body, "type") is { } type && type is not ("employee" or "vendor" or "customer" or "self"))
                return Error("Invalid type: " + type, "type");
            return Created(Contacts, "cont_", "contact", body);
        }));

        api.MapPost("/fund_accounts", (HttpRequest request, JsonObject body) => Checked(request, config, () =>
        {
            if (Text(body, "contact_id") is not { } contactId || !Contacts.ContainsKey(contactId))
                return Error("The id provided does not exist", "contact_id");
            if (Text(body, "account_type") != "bank_account") return Error("Invalid account type", "account_type");
            if (body["bank_account"] is not JsonObject bank || Text(bank, "name") is not { Length: > 0 })
                return Error("The bank_account.name field is required.", "name");
            if (!Regex.IsMatch(Text(bank, "ifsc") ?? "", "^[A-Z]{4}0[A-Z0-9]{6}$")) return Error("Invalid IFSC Code", "ifsc");
            if (!Regex.IsMatch(Text(bank, "account_number") ?? "", "^[0-9]{5,35}$")) return Error("The account number is invalid", "account_number");
            return Created(FundAccounts, "fa_", "fund_account", body);
        }));

        api.MapPost("/payouts", (HttpRequest request, JsonObject body) => Checked(request, config, () =>
        {
            if (Text(body, "account_number") != config["Razorpay:AccountNumber"]) return Error("The account number is invalid", "account_number");
            if (Text(body, "fund_account_id") is not { } fundId || !FundAccounts.ContainsKey(fundId))
                return Error("The id provided does not exist", "fund_account_id");
            if (body["amount"]?.GetValueKind() != System.Text.Json.JsonValueKind.Number || body["amount"]!.GetValue<decimal>() < 100)
                return Error("The amount must be atleast INR 1.00", "amount");
            if (Text(body, "currency") != "INR") return Error("The currency field is invalid.", "currency");
            if (Text(body, "mode") is not ("IMPS" or "NEFT" or "RTGS" or "UPI")) return Error("The mode field is invalid.", "mode");
            if (Text(body, "purpose") is not { Length: > 0 }) return Error("The purpose field is required.", "purpose");
            body["status"] = "processing";
            return Created(Payouts, "pout_", "payout", body);
        }));
    }

    private static IResult Checked(HttpRequest request, IConfiguration config, Func<IResult> handle)
    {
        var expected = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes($"{config["Razorpay:KeyId"]}:{config["Razorpay:KeySecret"]}"));
        return request.Headers.Authorization.ToString() == expected
            ? handle()
            : Results.Json(ErrorBody("Authentication failed", null), statusCode: StatusCodes.Status401Unauthorized);
    }

    private static IResult Created(ConcurrentDictionary<string, JsonObject> store, string prefix, string entity, JsonObject body)
    {
        var id = prefix + Convert.ToHexString(RandomNumberGenerator.GetBytes(7));
        body["id"] = id;
        body["entity"] = entity;
        body["created_at"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        store[id] = body;
        return Results.Json(body);
    }

    private static string? Text(JsonObject json, string name) =>
        json[name] is JsonValue value && value.GetValueKind() == System.Text.Json.JsonValueKind.String ? value.GetValue<string>() : null;

    private static IResult Error(string description, string? field) =>
        Results.Json(ErrorBody(description, field), statusCode: StatusCodes.Status400BadRequest);

    private static JsonObject ErrorBody(string description, string? field) => new()
    {
        ["error"] = new JsonObject
        {
            ["code"] = "BAD_REQUEST_ERROR", ["description"] = description, ["field"] = field,
            ["source"] = "business", ["reason"] = "input_validation_failed", ["metadata"] = new JsonObject()
        }
    };
}
