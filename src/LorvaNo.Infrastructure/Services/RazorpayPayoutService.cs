/*
 * Calls the Razorpay contact, fund account and payout endpoints as separate steps through an
 * injected HttpClient, whose Basic authorization header is set once in the constructor. A caller
 * must create a contact and then a fund account with that contact's id. That fund account id must
 * be placed on the employee's RazorpayFundAccountId before a payout is requested, which throws
 * otherwise. Each step returns the id Razorpay reports.
 */
using LorvaNo.Application.Interfaces;
using LorvaNo.Domain.Entities;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using Microsoft.Extensions.Configuration;

namespace LorvaNo.Infrastructure.Services;

public class RazorpayPayoutService : IRazorpayPayoutService
{
    private readonly HttpClient _httpClient;
    private readonly IRepository<Career> _careerRepo;
    private readonly string _payoutAccountNumber;

    private readonly string _key;
    private readonly string _secret;

    public RazorpayPayoutService(HttpClient httpClient, IConfiguration configuration, IRepository<Career> careerRepo)
    {
        _httpClient = httpClient;

        _key = configuration["Razorpay:KeyId"] ?? throw new ArgumentNullException("Razorpay:KeyId");
        _secret = configuration["Razorpay:KeySecret"] ?? throw new ArgumentNullException("Razorpay:KeySecret");
        _payoutAccountNumber = configuration["Razorpay:AccountNumber"] ?? "YOUR_RAZORPAY_ACCOUNT_NUMBER";
        _careerRepo = careerRepo;

        var toBeEncoded = _key + ":" + _secret;
        var authValue = Convert.ToBase64String(Encoding.UTF8.GetBytes(toBeEncoded));

        // Setting DefaultRequestHeaders changes the injected client itself, so every request sent
        // through that instance carries these credentials.
        _httpClient.DefaultRequestHeaders.Authorization =
            new AuthenticationHeaderValue("Basic", authValue);
    }

    /// <summary>
    /// A missing phone number falls back to a fixed number; a failure throws with the raw response
    /// body as the message.
    /// </summary>
    public async Task<string> CreateContactAsync(Career employee)
    {
        var payload = new
        {
            name = employee.Name,
            email = employee.Email,
            contact = employee.PhoneNo ?? "9999999999",
            type = "employee",
            reference_id = $"EMP-{employee.Id}"
        };

        var response = await _httpClient.PostAsync(
            "https://api.razorpay.com/v1/contacts",
            ToContent(payload));

        var json = await response.Content.ReadAsStringAsync();

        if (!response.IsSuccessStatusCode)
            throw new Exception(json);

        var doc = JsonDocument.Parse(json);

        return doc.RootElement.GetProperty("id").GetString()!;
    }



    /// <summary>
    /// Each call posts a fund account request. IfscCode and BankAccountNumber are trimmed without a
    /// null check, so a null value throws NullReferenceException before any request is sent.
    /// </summary>
    public async Task<string> EnsureFundAccountAsync(Career employee, string contactId)
    {
        var payload = new
        {
            contact_id = contactId,
            account_type = "bank_account",
            bank_account = new
            {
                name = employee.Name,
                ifsc = employee.IfscCode.Trim(),
                account_number = employee.BankAccountNumber.Trim()
            }
        };

        var response = await _httpClient.PostAsync(
            "https://api.razorpay.com/v1/fund_accounts",
            ToContent(payload));

        var json = await response.Content.ReadAsStringAsync();

        if (!response.IsSuccessStatusCode)
            throw new Exception(json);

        var doc = JsonDocument.Parse(json);

        return doc.RootElement.GetProperty("id").GetString()!;
    }

    /// <summary>
    /// The amount is in rupees and is sent in paise through the truncating int cast. Mode follows
    /// the rupee amount: 150000 and 200000 go by IMPS, while 250000 goes by NEFT. referenceId comes
    /// from the caller.
    /// </summary>
    public async Task<string> ProcessPayoutAsync(Career employee, decimal amount, string referenceId)
    {
        if (string.IsNullOrEmpty(employee.RazorpayFundAccountId))
            throw new Exception("Fund account not created");

        var payload = new
        {
            account_number = _payoutAccountNumber,
            fund_account_id = employee.RazorpayFundAccountId,
            amount = (int)(amount * 100),
            currency = "INR",
            mode = amount <= 200000 ? "IMPS" : "NEFT",
            purpose = "payout",
            reference_id = referenceId, // Must be unique for each payout
            narration = "Commission Payout"
        };

        var response = await _httpClient.PostAsync(
            "https://api.razorpay.com/v1/payouts",
            ToContent(payload));

        var json = await response.Content.ReadAsStringAsync();

        EnsureSuccess(response, json);

        var doc = JsonDocument.Parse(json);

        return doc.RootElement.GetProperty("id").GetString()!;
    }

    /// <summary>
    /// Serializes with System.Text.Json defaults, so the anonymous types' property names are sent
    /// as written, such as fund_account_id.
    /// </summary>
    private static StringContent ToContent(object obj)
    {
        return new StringContent(
            JsonSerializer.Serialize(obj),
            Encoding.UTF8,
            "application/json");
    }

    /// <summary>
    /// On failure the message is Razorpay's error.description when the body is JSON with that path.
    /// Otherwise, or if parsing fails, it is the prefix plus the raw body.
    /// </summary>
    private static void EnsureSuccess(HttpResponseMessage res, string json)
    {
        if (!res.IsSuccessStatusCode)
        {
            string? error = null;
            try
            {
                var doc = JsonDocument.Parse(json);
                error = doc.RootElement
                    .GetProperty("error")
                    .GetProperty("description")
                    .GetString();
            }
            catch
            {
            }

            throw new Exception(error ?? "Razorpay Error: " + json);
        }
    }
}
