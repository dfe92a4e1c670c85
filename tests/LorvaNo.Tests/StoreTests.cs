/*
 * Drives checkout, payments, downloads and pages of the web host end to end. Customers register
 * through the API, careers and products are seeded through the repositories, and rows are checked
 * with the DbContext afterwards. Sign rebuilds the Razorpay signature, a lower-case hex
 * HMAC-SHA256 of "orderId|paymentId" keyed with the configured secret, so tests can send both
 * genuine and forged payment confirmations without the gateway. AdminRevenueAsync reads the
 * revenue figure from the admin page before and after a payment. The page test renders the
 * Checkout component with bUnit over services taken from a server scope.
 */
using System.Net;
using System.Net.Http.Json;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using Bunit;
using LorvaNo.Application.Interfaces;
using LorvaNo.Domain;
using LorvaNo.Domain.Entities;
using LorvaNo.Domain.Enums;
using LorvaNo.Infrastructure.Data;
using LorvaNo.SharedUI.Pages;
using LorvaNo.SharedUI.Services;
using LorvaNo.Web.Services;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using static LorvaNo.Tests.WebFactoryExtensions;

namespace LorvaNo.Tests;

public class StoreTests(WebFactory factory) : IClassFixture<WebFactory>
{
    /// <summary>
    /// Registers a customer, gives them the coin right and (optionally) a career of their own,
    /// and returns a client carrying their JWT.
    /// </summary>
    private async Task<HttpClient> CustomerAsync(string email, bool rightToApplyCoin = false, string? code = null, decimal coins = 0, string type = "Shop")
    {
        // Registration goes through the API. The coin right is then set directly on the user, and
        // a career tied to the user is added only when a code is given.
        await factory.CreateClient().PostAsJsonAsync("/api/auth/register", new RegisterModel("Buyer", email, "9000000010", "buyer-pass", null, type));
        await factory.InScopeAsync(async sp =>
        {
            var users = sp.GetRequiredService<UserManager<ApplicationUser>>();
            var user = await users.FindByEmailAsync(email);
            user!.RightToApplyCoin = rightToApplyCoin;
            await users.UpdateAsync(user);
            // AddAsync opens its own scope through the factory, separate from this one.
            if (code != null) await AddAsync(Career("Buyer", email, code, true, coins, user.Id));
        });
        return await factory.BearerClientAsync(email, "buyer-pass");
    }

    /// <summary>
    /// A career that has the code, active flag, coins, owner and location ids set here, placed in
    /// constituency 1.
    /// </summary>
    private static Career Career(string name, string email, string code, bool active, decimal coins = 0, string? userId = null) => new()
    {
        Name = name, Email = email, DiscountCode = code, IsActive = active, CoinBalance = coins, ApplicationUserId = userId,
        StateId = 32, DistrictId = 1, AssemblyConstituencyId = 1
    };

    /// <summary>
    /// Saves through the generic repository and returns the entity it gives back, which carries the
    /// new Id.
    /// </summary>
    private Task<T> AddAsync<T>(T entity) where T : class =>
        factory.InScopeAsync(sp => sp.GetRequiredService<IRepository<T>>().AddAsync(entity));

    /// <summary>
    /// The product code gets four random hex characters so each product added here has a different
    /// code.
    /// </summary>
    private Task<Product> ProductAsync(decimal price, decimal discount, decimal commission, decimal coinDiscount = 0, string? fileUrl = null) =>
        AddAsync(new Product { Code = "T" + Guid.NewGuid().ToString("N")[..4], Name = "Test App", Price = price, DiscountAmount = discount, Commission = commission, CoinDiscount = coinDiscount, FileUrl = fileUrl });

    private string Sign(string orderId, string paymentId)
    {
        // Reads the secret from the host's own configuration, so the signature matches what the
        // server computes.
        var secret = factory.Services.GetRequiredService<IConfiguration>()["Razorpay:KeySecret"]!;
        using var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(secret));
        return Convert.ToHexString(hmac.ComputeHash(Encoding.UTF8.GetBytes(orderId + "|" + paymentId))).ToLowerInvariant();
    }

    private static async Task<T> PostAsync<T>(HttpClient client, string url, object body) =>
        (await (await client.PostAsJsonAsync(url, body)).Content.ReadFromJsonAsync<T>())!;

    private async Task<decimal> AdminRevenueAsync()
    {
        var page = await (await factory.SignedInClientAsync(AdminEmail, AdminPassword)).GetStringAsync("/admin");
        // Singleline lets '.' cross line breaks, and the lazy match takes the first ₹ amount after
        // "Total Revenue". NumberStyles.Number accepts the comma separators.
        return decimal.Parse(Regex.Match(page, "Total Revenue.*?₹([0-9,.]+)", RegexOptions.Singleline).Groups[1].Value, System.Globalization.NumberStyles.Number);
    }

    [Fact]
    public async Task A_discount_code_is_an_active_careers_code_and_an_inactive_one_is_refused()
    {
        await AddAsync(Career("Meera", "meera@sales.example", "MEERA10", true));
        await AddAsync(Career("Gone", "gone@sales.example", "GONE10", false));
        var anonymous = factory.CreateClient();

        // The code is sent padded and in lower case and still matches MEERA10; product 1 gives 100
        // discount and 100 commission.
        var valid = await PostAsync<ValidateDiscountResponse>(anonymous, "/api/checkout/validate-discount", new ValidateDiscountRequest(" meera10 ", 1));
        Assert.True(valid.IsValid);
        Assert.Equal(("MEERA10", 100m, 100m, "Meera"), (valid.Code, valid.DiscountAmount, valid.Commission, valid.ReferrerName));

        // An inactive code and an unknown code get the same message.
        foreach (var code in new[] { "GONE10", "NOPE" })
        {
            var refused = await PostAsync<ValidateDiscountResponse>(anonymous, "/api/checkout/validate-discount", new ValidateDiscountRequest(code, 1));
            Assert.False(refused.IsValid);
            Assert.Equal("Invalid discount code.", refused.Message);
        }
    }

    [Fact]
    public async Task Coin_discount_stays_within_the_products_limit_and_the_balance_and_a_session_is_paid_only_when_signed()
    {
        // The customer holds 30 coins and the right to use them; the product below allows at most
        // 40 coins.
        var client = await CustomerAsync("coins@shop.example", rightToApplyCoin: true, code: "COINS1", coins: 30);
        var product = await ProductAsync(1000, 100, 50, coinDiscount: 40);
        var info = await client.GetFromJsonAsync<CheckoutInfoDto>($"/api/checkout/info/{product.Id}");
        Assert.Equal((30m, "COINS1", true), (info!.CoinBalance, info.DiscountCode, info.RightToApplyCoin));

        CreateCheckoutSessionRequest Session(decimal coins) => new(product.Id, 0, "Lifetime", "COINS1", coins, "coins@shop.example");
        // 45 exceeds the product's 40-coin limit; 35 is within the limit but over the 30-coin
        // balance; 20 passes both checks.
        var overProduct = await PostAsync<CreateCheckoutSessionResponse>(client, "/api/checkout/session", Session(45));
        Assert.StartsWith("Coin discount cannot exceed max allowed amount", overProduct.Message);
        var overBalance = await PostAsync<CreateCheckoutSessionResponse>(client, "/api/checkout/session", Session(35));
        Assert.Equal("Insufficient coin balance. Your balance is 30 coins.", overBalance.Message);

        var session = await PostAsync<CreateCheckoutSessionResponse>(client, "/api/checkout/session", Session(20));
        Assert.True(session.Succeeded, session.Message);
        Assert.EndsWith($"/checkout/pay/{session.SessionId}", session.CheckoutUrl);
        // An anonymous client can read a session's status by its id.
        var status = await factory.CreateClient().GetFromJsonAsync<SessionStatusResponse>($"/api/checkout/session/{session.SessionId}");
        Assert.Equal("Pending", status!.Status);

        // What the session page records: a wrong signature fails the session, the right one pays it.
        await factory.InScopeAsync(async sp =>
        {
            var checkout = sp.GetRequiredService<CheckoutService>();
            // The forged signature marks the session Failed, yet the correct signature afterwards
            // still completes it.
            Assert.False((await checkout.CompleteSessionAsync(new(session.SessionId, "pay_1", session.RazorpayOrderId, "forged"))).Succeeded);
            Assert.Equal("Failed", (await checkout.GetSessionStatusAsync(session.SessionId)).Status);
            Assert.True((await checkout.CompleteSessionAsync(new(session.SessionId, "pay_1", session.RazorpayOrderId, Sign(session.RazorpayOrderId, "pay_1")))).Succeeded);
        });
        status = await factory.CreateClient().GetFromJsonAsync<SessionStatusResponse>($"/api/checkout/session/{session.SessionId}");
        Assert.Equal("Paid", status!.Status);
        // A paid session returns an activation key.
        Assert.False(string.IsNullOrEmpty(status.ActivationKey));
        await factory.InScopeAsync(async sp =>
        {
            var order = await factory.Db(sp).Orders.SingleAsync(o => o.OrderNumber == session.SessionId);
            // 150 equals the product's discount of 100 plus its commission of 50, so 1000 - 150 -
            // 20 = 830 is payable and 20 coins are spent.
            Assert.Equal((1000m - 150m - 20m, 20m), (order.PayableAmount, order.CoinSpent));
            // The career's balance drops from 30 to 10 after spending 20 coins.
            Assert.Equal(10m, (await factory.Db(sp).Career.SingleAsync(c => c.DiscountCode == "COINS1")).CoinBalance);
        });
    }

    [Fact]
    public async Task Verification_refuses_a_wrong_signature_and_the_right_one_gives_a_licence_listed_in_my_apps()
    {
        var client = await CustomerAsync("verify@shop.example");
        // The revenue is read first because other tests in this class may already have added paid
        // orders.
        var revenue = await AdminRevenueAsync();
        var created = await PostAsync<CreateOrderResponse>(client, "/api/checkout/razorpay-order", new { productId = 1, amount = 499m, planType = "Lifetime" });
        Assert.True(created.Succeeded, created.ErrorMessage);
        VerifyPaymentRequest Verify(string signature) =>
            new(1, "pay_v1", created.RazorpayOrderId, signature, 499m, "", 0m, null, "verify@shop.example", null, null);

        // Three calls: the made-up signature is refused, the signed call succeeds, and the same
        // call again is refused. Revenue therefore grows by 499 only once.
        var wrong = await PostAsync<VerifyPaymentResponse>(client, "/api/checkout/verify", Verify("0123abcd"));
        Assert.False(wrong.Succeeded);
        var right = await PostAsync<VerifyPaymentResponse>(client, "/api/checkout/verify", Verify(Sign(created.RazorpayOrderId, "pay_v1")));
        Assert.True(right.Succeeded, right.Message);
        Assert.False((await PostAsync<VerifyPaymentResponse>(client, "/api/checkout/verify", Verify(Sign(created.RazorpayOrderId, "pay_v1")))).Succeeded);
        Assert.Equal(revenue + 499m, await AdminRevenueAsync());

        await factory.InScopeAsync(async sp =>
        {
            var order = await factory.Db(sp).Orders.SingleAsync(o => o.RazorpayOrderId == created.RazorpayOrderId);
            Assert.Equal((OrderStatus.Paid, right.ActivationKey), (order.Status, order.ActivationKey));
            // A DeviceDetails row exists for the order's activation key.
            Assert.True(await factory.Db(sp).DeviceDetails.AnyAsync(d => d.ActivationKey == order.ActivationKey));
        });
        var apps = await client.GetFromJsonAsync<List<MyAppItemDto>>("/api/myapps");
        Assert.Equal(right.ActivationKey, Assert.Single(apps!).ActivationKey);
        // A different customer's list of apps is empty.
        Assert.Empty((await (await CustomerAsync("other@shop.example")).GetFromJsonAsync<List<MyAppItemDto>>("/api/myapps"))!);

        // The cookie-signed client renders /orders, which must contain the key.
        var page = await (await factory.SignedInClientAsync("verify@shop.example", "buyer-pass")).GetStringAsync("/orders");
        Assert.Contains(right.ActivationKey!, page);
    }

    [Fact]
    public async Task A_paid_order_with_an_employees_code_credits_its_commission_to_that_careers_coins()
    {
        // The earner is a customer of type Employee who owns the EARN1 career and starts with 0
        // coins.
        var employee = await CustomerAsync("earner@shop.example", code: "EARN1", type: "Employee");
        var customer = await CustomerAsync("referred@shop.example");
        var product = await ProductAsync(1000, 100, 60);
        async Task PayAsync(HttpClient client, string code)
        {
            // Each PayAsync call creates a 900 order and verifies it with a correct signature and
            // the given code.
            var created = await PostAsync<CreateOrderResponse>(client, "/api/checkout/razorpay-order", new { productId = product.Id, amount = 900m });
            var paid = await PostAsync<VerifyPaymentResponse>(client, "/api/checkout/verify",
                new VerifyPaymentRequest(product.Id, "pay_e", created.RazorpayOrderId, Sign(created.RazorpayOrderId, "pay_e"), 900m, code, 0m, null, "", null, null));
            Assert.True(paid.Succeeded, paid.Message);
        }
        // Three payments: another customer with the code in lower case, the same customer with no
        // code, and the employee using their own code.
        await PayAsync(customer, "earn1");
        await PayAsync(customer, "");
        await PayAsync(employee, "EARN1");

        await factory.InScopeAsync(async sp =>
        {
            var career = await factory.Db(sp).Career.SingleAsync(c => c.DiscountCode == "EARN1");
            // The balance of 60 is exactly one commission, and SingleAsync finds one Coin Credit
            // line, so only one of the three payments credited it.
            Assert.Equal(60m, career.CoinBalance);
            var credit = await factory.Db(sp).LedgerLogs.SingleAsync(l => l.TranType == "Coin Credit" && l.DiscCode == "EARN1");
            Assert.Equal((60m, career.ApplicationUserId), (credit.Amount, credit.ApplicationUserId));
        });
    }

    [Fact]
    public async Task Full_coin_payment_debits_the_career_with_its_ledger_line_and_needs_enough_coins()
    {
        var client = await CustomerAsync("full@shop.example", rightToApplyCoin: true, code: "FULL1", coins: 500);
        var product = await ProductAsync(400, 100, 50);

        // 250 coins covers the product: 400 less its 100 discount and 50 commission.
        var paid = await PostAsync<FullCoinPaymentResponse>(client, "/api/checkout/full-coin", new FullCoinPaymentRequest(product.Id, "FULL1", 250, "full@shop.example"));
        Assert.True(paid.Succeeded, paid.Message);
        await factory.InScopeAsync(async sp =>
        {
            var db = factory.Db(sp);
            // The balance falls from 500 to 250.
            Assert.Equal(250m, (await db.Career.SingleAsync(c => c.DiscountCode == "FULL1")).CoinBalance);
            var order = await db.Orders.SingleAsync(o => o.OrderNumber == paid.OrderId);
            Assert.Equal((OrderStatus.Paid, 0m, 250m), (order.Status, order.PayableAmount, order.CoinSpent));
            // The coin debit is logged against the order number as a CoinDiscount line of -250.
            var coinLine = await db.LedgerLogs.SingleAsync(l => l.TranCode == paid.OrderId && l.TranType == "CoinDiscount");
            Assert.Equal(-250m, coinLine.Amount);
        });

        var pricier = await ProductAsync(1000, 100, 50);
        // The pricier product needs 1000 - 100 - 50 = 850 coins, but only 250 remain.
        var refused = await PostAsync<FullCoinPaymentResponse>(client, "/api/checkout/full-coin", new FullCoinPaymentRequest(pricier.Id, "FULL1", 850, "full@shop.example"));
        Assert.False(refused.Succeeded);
        Assert.Equal("Insufficient coin balance. Your balance is 250 coins.", refused.Message);
    }

    [Fact]
    public async Task The_checkout_page_shows_the_servers_refusal_and_writes_no_order_of_its_own()
    {
        // This first payment, verified through the API, is the only order this test should leave
        // for the product.
        var client = await CustomerAsync("page@shop.example", rightToApplyCoin: true, code: "PAGE1", coins: 500);
        var product = await ProductAsync(400, 100, 50);
        var created = await PostAsync<CreateOrderResponse>(client, "/api/checkout/razorpay-order", new { productId = product.Id, amount = 300m });
        var signature = Sign(created.RazorpayOrderId, "pay_p1");
        Assert.True((await PostAsync<VerifyPaymentResponse>(client, "/api/checkout/verify",
            new VerifyPaymentRequest(product.Id, "pay_p1", created.RazorpayOrderId, signature, 300m, "PAGE1", 0m, null, "page@shop.example", null, null))).Succeeded);

        // The page as the web server shows it, for this customer.
        using var scope = factory.Services.CreateScope();
        await using var pages = Pages(scope.ServiceProvider);
        // What the page takes from its IServiceProvider, which is bUnit's own.
        pages.Services.AddSingleton(factory.Db(scope.ServiceProvider));
        // These are the server scope's own instances, so anything the page writes through them
        // lands in the test database.
        pages.Services.AddSingleton(scope.ServiceProvider.GetRequiredService<UserManager<ApplicationUser>>());
        pages.Services.AddSingleton(scope.ServiceProvider.GetRequiredService<IPaymentService>());
        // bUnit's fake authorization signs the component in as this customer.
        pages.AddAuthorization().SetAuthorized("page@shop.example");
        // ApiService uses a cookie-signed client, so its calls reach the server as this customer.
        pages.Services.AddSingleton(new ApiService(await factory.SignedInClientAsync("page@shop.example", "buyer-pass"), new ApiAuthenticationStateProvider()));
        var page = pages.Render<Checkout>(p => p.Add(x => x.ProductId, product.Id));
        // The full-coin option appears once loading is finished, since this customer holds the
        // coin right and 500 coins.
        page.WaitForAssertion(() => Assert.Contains("Full Coin Discount", page.Markup));

        // The same payment again: the server refuses it as recorded.
        using (var success = JsonDocument.Parse(JsonSerializer.Serialize(new { razorpay_payment_id = "pay_p1", razorpay_order_id = created.RazorpayOrderId, razorpay_signature = signature })))
            await page.InvokeAsync(() => page.Instance.PaymentSuccess(success.RootElement));
        // The server refuses the replayed payment, and the page shows its message.
        page.WaitForAssertion(() => Assert.Contains("This payment order has already been recorded.", page.Markup));

        // The coin right is withdrawn while the page is open: the server refuses the full-coin payment.
        await factory.InScopeAsync(async sp =>
        {
            var users = sp.GetRequiredService<UserManager<ApplicationUser>>();
            var user = await users.FindByEmailAsync("page@shop.example");
            user!.RightToApplyCoin = false;
            await users.UpdateAsync(user);
        });
        // The right was withdrawn after the page loaded, so the button is still shown but the
        // server refuses the payment.
        page.FindAll("button").First(b => b.TextContent.Contains("Full Coin Discount")).Click();
        page.WaitForAssertion(() => Assert.Contains("Full coin payment is not available for this account.", page.Markup));

        await factory.InScopeAsync(async sp =>
        {
            // Still one order for the product, and the balance stays at 500, so neither refusal
            // wrote anything.
            Assert.Equal(1, await factory.Db(sp).Orders.CountAsync(o => o.ProductId == product.Id));
            Assert.Equal(500m, (await factory.Db(sp).Career.SingleAsync(c => c.DiscountCode == "PAGE1")).CoinBalance);
        });
    }

    [Fact]
    public async Task A_careers_application_is_saved_with_its_constituency()
    {
        var saved = await AddAsync(new Career
        {
            Name = "Anu", Email = "anu@mail.example", PhoneNo = "9000000020", Gender = "Female", AppliedFor = "Sales",
            EducationalQualification = "BCom", ProfossionalQualification = "None", Experience = "2 years", Address = "Varkala",
            StateId = 32, DistrictId = 1, AssemblyConstituencyId = 1, DateOfBirth = new DateTime(2000, 1, 1)
        });
        await factory.InScopeAsync(async sp =>
        {
            var career = await factory.Db(sp).Career.Include(c => c.AssemblyConstituency).Include(c => c.District).SingleAsync(c => c.Id == saved.Id);
            // Constituency 1 and district 1 must load as Varkala and Thiruvananthapuram from the
            // seeded location data.
            Assert.Equal(("Varkala", "Thiruvananthapuram"), (career.AssemblyConstituency!.Name, career.District!.Name));
        });
    }

    [Fact]
    public async Task The_catalogue_shows_the_database_products_and_downloads_serve_their_files()
    {
        // The file is written under the web root's Uploads folder, so both the static-file route
        // and the download endpoint can serve it.
        var uploads = Path.Combine(factory.Services.GetRequiredService<IWebHostEnvironment>().WebRootPath, "Uploads");
        var file = $"test-{Guid.NewGuid():N}.apk";
        Directory.CreateDirectory(uploads);
        await File.WriteAllTextAsync(Path.Combine(uploads, file), "installer");
        try
        {
            var uploaded = await ProductAsync(100, 0, 0, fileUrl: "/Uploads/" + file);
            var remote = await ProductAsync(100, 0, 0, fileUrl: "https://downloads.example/app.exe");
            // With redirects off, the remote file's redirect shows up as a Location header instead
            // of being followed.
            var client = factory.CreateClient(new Microsoft.AspNetCore.Mvc.Testing.WebApplicationFactoryClientOptions { AllowAutoRedirect = false });

            // The home page lists a product named "LantezaERP Suite" from the database.
            Assert.Contains("LantezaERP Suite", await client.GetStringAsync("/"));
            var download = await client.GetAsync($"/api/download/{uploaded.Id}");
            Assert.Equal("installer", await download.Content.ReadAsStringAsync());
            // The download names the attachment after the stored file.
            Assert.Equal(file, download.Content.Headers.ContentDisposition!.FileName);
            Assert.Equal("installer", await client.GetStringAsync("/Uploads/" + file));
            Assert.Equal("https://downloads.example/app.exe", (await client.GetAsync($"/api/download/{remote.Id}")).Headers.Location!.OriginalString);
            // Seeded product 1 gets a 404 from the download endpoint.
            Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync("/api/download/1")).StatusCode);
        }
        finally
        {
            // The test file is deleted even when an assertion fails, so the shared web root
            // doesn't keep it.
            File.Delete(Path.Combine(uploads, file));
        }
    }
}
