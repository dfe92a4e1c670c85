/*
 * Applies checkout pricing and records purchases. Each purchase path follows the same steps:
 * resolve a Buyer with BuyerAsync, compute the discount with DiscountAsync, build the Order with
 * NewOrder, and pass it to FinishAsync. FinishAsync marks the order Paid and writes device
 * details, coin debits and commission credits in one SaveChanges. The coin-only and
 * verified-Razorpay paths finish at once. The session path first saves a Pending order, which only
 * CompleteSessionAsync finishes and FailSessionAsync marks Failed. Career coin balances are
 * changed on the loaded entities and stored by that final save.
 */
using LorvaNo.Application.Interfaces;
using LorvaNo.Domain;
using LorvaNo.Domain.Entities;
using LorvaNo.Domain.Enums;
using LorvaNo.Infrastructure.Data;
using LorvaNo.Infrastructure.Services;
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;

namespace LorvaNo.Web.Services;

/// <summary>
/// The store's checkout rules on the server, as the Checkout page's web branches apply them:
/// discounts, coins, Razorpay orders and signatures, and the orders, device details and ledger
/// lines a purchase writes. Orders made here are Paid. A checkout session (the app pays in a
/// browser) is a Pending order whose OrderNumber is the session id.
/// </summary>
public class CheckoutService(ApplicationDbContext db, UserManager<ApplicationUser> users, IProductRepository products,
    IRepository<Career> careers, IPaymentService payments, LicenseService licences, IConfiguration configuration)
{
    /// <summary>
    /// FindSessionAsync rejects ids without this prefix, so "ORD-" order numbers are never looked
    /// up as sessions.
    /// </summary>
    private const string SessionPrefix = "CS-";

    /// <summary>
    /// Carries the resolved career so FinishAsync can change its CoinBalance on the same entity it
    /// read.
    /// </summary>
    private record Buyer(ApplicationUser User, CheckoutInfoDto Info, Career? Career);

    public async Task<ProductDto?> GetProductAsync(int id)
    {
        var p = await products.GetByIdAsync(id);
        return p == null ? null : new ProductDto(p.Id, p.Name, p.Code, p.Description, p.Price, p.DiscountAmount, p.CoinDiscount,
            p.Commission, p.ImageUrl ?? "", p.FileUrl ?? "", p.IsMobileApp, p.IsActive, p.Downloads);
    }

    public async Task<CheckoutInfoDto> GetInfoAsync(ApplicationUser user) => (await BuyerAsync(user)).Info;

    /// <summary>
    /// The user's own active career (by user id or email), else the career whose code is the
    /// user's referral code; its coins are the ones the user may spend.
    /// </summary>
    private async Task<Buyer> BuyerAsync(ApplicationUser user)
    {
        // A user counts as an employee through the Employee role or a CustomerType of "Employee"
        // or "Salesman".
        var isEmp = await users.IsInRoleAsync(user, "Employee") || user.CustomerType == "Employee" || user.CustomerType == "Salesman";
        var isAdmin = await users.IsInRoleAsync(user, "Admin");
        var email = user.Email?.ToLower();
        // Emails are compared lower-cased; careers with a null email are skipped by that branch,
        // and the referral-code lookup runs only when neither id nor email matches.
        var career = await db.Career.FirstOrDefaultAsync(c => c.IsActive && (c.ApplicationUserId == user.Id || (c.Email != null && c.Email.ToLower() == email)))
            ?? await FindCodeAsync(user.ReferralCode);
        // Employees are always granted both the coin and the full-discount right. With no career,
        // the code falls back to the user's referral code and the coin balance is 0.
        var info = new CheckoutInfoDto(isEmp, user.RightToApplyCoin || user.RightToGetFullDisc, career?.DiscountCode ?? user.ReferralCode!,
            career?.CoinBalance ?? 0m, isEmp || user.RightToApplyCoin, isEmp || user.RightToGetFullDisc, user.Email ?? user.UserName!, isAdmin);
        return new Buyer(user, info, career);
    }

    /// <summary>
    /// A discount code is the DiscountCode of an active career, compared trimmed and upper-case.
    /// </summary>
    private async Task<Career?> FindCodeAsync(string? code)
    {
        if (string.IsNullOrWhiteSpace(code)) return null;
        var normalized = code.Trim().ToUpperInvariant();
        // Both sides are compared trimmed and upper-case, so " ab12 " matches a stored "AB12";
        // when several careers match, the first returned is used.
        return (await careers.FindAsync(c => c.IsActive && c.DiscountCode != null && c.DiscountCode.Trim().ToUpper() == normalized)).FirstOrDefault();
    }

    public async Task<ValidateDiscountResponse> ValidateDiscountAsync(string code, int productId)
    {
        var product = await products.GetByIdAsync(productId);
        // The code is looked up only when the product exists.
        var career = product == null ? null : await FindCodeAsync(code);
        if (product == null || career == null)
            return new ValidateDiscountResponse(false, code, 0, 0, "", "Invalid discount code.");
        var normalized = code.Trim().ToUpperInvariant();
        // The reply carries the product's fixed DiscountAmount and Commission, not the
        // buyer-specific discount DiscountAsync computes.
        return new ValidateDiscountResponse(true, normalized, product.DiscountAmount, product.Commission, career.Name,
            $"Discount code '{normalized}' applied successfully!");
    }

    /// <summary>
    /// The page's discount: employees (and admins) get Discount Amount + Commission; others get
    /// the Discount Amount for a valid code, plus the Commission when they hold the coin or
    /// full-discount right.
    /// </summary>
    private async Task<decimal> DiscountAsync(Buyer buyer, Product product, string? code)
    {
        var info = buyer.Info;
        // For example, with DiscountAmount 100 and Commission 50, an employee or admin gets 150
        // off even without a code. A customer with a valid code gets 100, or 150 with either
        // right, and gets 0 with an empty or unknown code.
        if (info.IsEmployee || info.IsAdmin) return product.DiscountAmount + product.Commission;
        if (await FindCodeAsync(code) == null) return 0m;
        return info.IsCustWtEmpBnfts || info.RightToGetFullDisc ? product.DiscountAmount + product.Commission : product.DiscountAmount;
    }

    /// <summary>
    /// The page's coin discount limits; null when the amount may be used.
    /// </summary>
    private static string? CoinDiscountError(Buyer buyer, Product product, decimal coins)
    {
        // Zero coins means no coin discount and always passes; the later checks return only the
        // first failing rule's message.
        if (coins == 0) return null;
        if (coins < 0) return "Please enter an amount greater than zero.";
        if (!(buyer.Info.IsEmployee || buyer.Info.IsAdmin || buyer.Info.RightToApplyCoin)) return "Coin discount is not available for this account.";
        if (coins > product.CoinDiscount) return $"Coin discount cannot exceed max allowed amount of ₹{product.CoinDiscount:N2} for this product.";
        if (buyer.Info.CoinBalance < coins) return $"Insufficient coin balance. Your balance is {buyer.Info.CoinBalance:N0} coins.";
        return null;
    }

    public async Task<FullCoinPaymentResponse> PayWithCoinsAsync(ApplicationUser user, FullCoinPaymentRequest request)
    {
        var product = await products.GetByIdAsync(request.ProductId);
        if (product == null) return new FullCoinPaymentResponse(false, null, null, "Product not found.");
        var buyer = await BuyerAsync(user);
        // The amount follows the server's rules, not the figure the caller sends.
        var discount = await DiscountAsync(buyer, product, request.DiscountCode);
        // For example, with Price 1000 and a discount of 150, the buyer needs 850 coins.
        var amount = product.Price - discount;
        if (!buyer.Info.RightToApplyCoin) return new FullCoinPaymentResponse(false, null, null, "Full coin payment is not available for this account.");
        // Coins live on the career, so a buyer without one is refused even with the right.
        if (buyer.Career == null || buyer.Career.CoinBalance < amount)
            return new FullCoinPaymentResponse(false, null, null, $"Insufficient coin balance. Your balance is {buyer.Info.CoinBalance:N0} coins.");

        var order = NewOrder(buyer, product, request.EndUserEmail, request.DiscountCode, discount, request.PlanType);
        order.OrderNumber = NewOrderNumber();
        // Nothing is left to pay, so the whole amount counts as coin spend. The commission is
        // zeroed, so FinishAsync credits no referrer.
        order.PayableAmount = 0;
        order.CoinDiscount = order.CoinSpent = amount;
        order.CommissionAmount = 0;
        await FinishAsync(order, buyer, product, $"Full payment with coins for order {order.OrderNumber}");
        return new FullCoinPaymentResponse(true, order.OrderNumber, order.ActivationKey, "Payment completed with coins.");
    }

    public RazorpayConfigDto RazorpayConfig()
    {
        var keyId = configuration["Razorpay:KeyId"] ?? "";
        // Razorpay counts as enabled exactly when a key id is configured.
        return new RazorpayConfigDto(keyId, keyId != "");
    }

    public async Task<CreateOrderResponse> CreateRazorpayOrderAsync(int productId, decimal amount)
    {
        var keyId = RazorpayConfig().KeyId;
        // Only the product's existence is checked; the amount goes to the payment service as
        // given.
        if (await products.GetByIdAsync(productId) == null)
            return new CreateOrderResponse(false, "", amount, "INR", keyId, "Product not found.", "Failed to create order.");
        try
        {
            var orderId = await payments.CreateOrderAsync(amount, NewReceipt());
            return new CreateOrderResponse(true, orderId, amount, "INR", keyId, "", "Order created.");
        }
        catch (Exception ex)
        {
            // Any failure from the payment service comes back as an unsuccessful response carrying
            // the exception message instead of propagating.
            return new CreateOrderResponse(false, "", amount, "INR", keyId, ex.Message, "Failed to create order.");
        }
    }

    /// <summary>
    /// Records a Razorpay payment as a Paid order, only when its signature checks out and no
    /// order (or session) holds that Razorpay order yet.
    /// </summary>
    public async Task<VerifyPaymentResponse> VerifyAsync(ApplicationUser user, VerifyPaymentRequest request)
    {
        var product = await products.GetByIdAsync(request.ProductId);
        if (product == null) return new VerifyPaymentResponse(false, "Product not found.", null);
        // The signature is checked before the duplicate test. The duplicate test also matches
        // session orders, since they store their Razorpay order id too.
        if (!payments.VerifyPaymentSignature(request.OrderId, request.PaymentId, request.Signature))
            return new VerifyPaymentResponse(false, "Payment verification failed: the signature does not match.", null);
        if (await db.Orders.AnyAsync(o => o.RazorpayOrderId == request.OrderId))
            return new VerifyPaymentResponse(false, "This payment order has already been recorded.", null);

        var buyer = await BuyerAsync(user);
        // Coins are checked against the buyer's current balance before any order is built.
        if (CoinDiscountError(buyer, product, request.CoinDiscount) is { } coinError)
            return new VerifyPaymentResponse(false, coinError, null);
        var order = NewOrder(buyer, product, request.EndUserEmail, request.DiscountCode, await DiscountAsync(buyer, product, request.DiscountCode), request.PlanType);
        order.OrderNumber = NewOrderNumber();
        // The payable amount is the figure in the request.
        order.PayableAmount = request.Amount;
        order.CoinDiscount = order.CoinSpent = request.CoinDiscount;
        order.RazorpayOrderId = request.OrderId;
        order.RazorpayPaymentId = request.PaymentId;
        order.RazorpaySignature = request.Signature;
        // The device id and name come from the request; when absent, FinishAsync generates an id
        // and uses "Web-Device".
        await FinishAsync(order, buyer, product, $"Coin discount redeemed for order {order.OrderNumber}", request.DeviceId, request.DeviceIdName);
        return new VerifyPaymentResponse(true, "Payment verified.", order.Id, order.ActivationKey);
    }

    /// <summary>
    /// A Pending order holding the amounts, worked out here, and a Razorpay order for what is
    /// left to pay. The buyer's id stays in UserId until the payment is recorded.
    /// </summary>
    public async Task<CreateCheckoutSessionResponse> CreateSessionAsync(ApplicationUser user, CreateCheckoutSessionRequest request, string baseUrl)
    {
        var product = await products.GetByIdAsync(request.ProductId);
        if (product == null) return new CreateCheckoutSessionResponse(false, "", "", "", "Product not found.");
        var buyer = await BuyerAsync(user);
        if (CoinDiscountError(buyer, product, request.CoinDiscount) is { } coinError)
            return new CreateCheckoutSessionResponse(false, "", "", "", coinError);

        var order = NewOrder(buyer, product, request.EndUserEmail, request.DiscountCode, await DiscountAsync(buyer, product, request.DiscountCode), request.PlanType);
        // Prefix plus 32 hex digits; this value is the session id the caller polls.
        order.OrderNumber = SessionPrefix + Guid.NewGuid().ToString("N");
        // FinishAsync later replaces this with the end user's id when the end-user email has an
        // account.
        order.UserId = user.Id;
        order.CoinDiscount = order.CoinSpent = request.CoinDiscount;
        // For example, Price 1000, discount 150 and coins 100 give 750 to pay; the result never
        // goes below 0.
        order.PayableAmount = Math.Max(0, product.Price - order.DiscountAmount - request.CoinDiscount);
        order.Status = OrderStatus.Pending;
        // The order stays inactive until FinishAsync marks it Paid.
        order.IsActive = false;
        try
        {
            // If order creation throws, nothing has been added to the context, so no Pending order
            // is saved.
            order.RazorpayOrderId = await payments.CreateOrderAsync(order.PayableAmount, NewReceipt());
        }
        catch (Exception ex)
        {
            return new CreateCheckoutSessionResponse(false, "", "", "", ex.Message);
        }
        db.Orders.Add(order);
        await db.SaveChangesAsync();
        // The pay URL is built from the trimmed base and the session id.
        return new CreateCheckoutSessionResponse(true, order.OrderNumber, order.RazorpayOrderId, $"{baseUrl.TrimEnd('/')}/checkout/pay/{order.OrderNumber}", "Checkout session created.");
    }

    /// <summary>
    /// The product is loaded with the order so that CompleteSessionAsync can pass it to
    /// FinishAsync.
    /// </summary>
    public async Task<Order?> FindSessionAsync(string sessionId) => !sessionId.StartsWith(SessionPrefix) ? null :
        await db.Orders.Include(o => o.Product).FirstOrDefaultAsync(o => o.OrderNumber == sessionId);

    public async Task<SessionStatusResponse> GetSessionStatusAsync(string sessionId)
    {
        var order = await FindSessionAsync(sessionId);
        if (order == null) return new SessionStatusResponse(false, "NotFound", sessionId, "", "Checkout session not found.");
        // Pending, and any status other than Paid or Failed, reads as waiting.
        var message = order.Status switch
        {
            OrderStatus.Paid => "Payment completed.",
            OrderStatus.Failed => "Payment failed or was not completed.",
            _ => "Waiting for payment."
        };
        return new SessionStatusResponse(true, order.Status.ToString(), sessionId, order.ActivationKey ?? "", message);
    }

    /// <summary>
    /// The session page's payment result: Paid when the signature is right for the session's
    /// Razorpay order, otherwise Failed.
    /// </summary>
    public async Task<VerifyPaymentResponse> CompleteSessionAsync(VerifySessionPaymentRequest request)
    {
        var order = await FindSessionAsync(request.SessionId);
        if (order == null) return new VerifyPaymentResponse(false, "Checkout session not found.", null);
        // A session already Paid returns success again without writing anything, so repeated
        // completion calls do not double-charge coins or credits.
        if (order.Status == OrderStatus.Paid) return new VerifyPaymentResponse(true, "Payment completed.", order.Id, order.ActivationKey);
        // The request's Razorpay order id must equal the stored one, and the signature is verified
        // against the stored id; either failure marks the session Failed.
        if (request.RazorpayOrderId != order.RazorpayOrderId || !payments.VerifyPaymentSignature(order.RazorpayOrderId, request.RazorpayPaymentId, request.RazorpaySignature))
        {
            await FailSessionAsync(request.SessionId);
            return new VerifyPaymentResponse(false, "Payment verification failed: the signature does not match.", null);
        }
        // The buyer is rebuilt from the stored UserId, so flags and coin balance are read at
        // completion time.
        var buyer = await BuyerAsync((await users.FindByIdAsync(order.UserId!))!);
        order.RazorpayPaymentId = request.RazorpayPaymentId;
        order.RazorpaySignature = request.RazorpaySignature;
        // The order already has an Id, so FinishAsync does not add it again; without device
        // details it generates them.
        await FinishAsync(order, buyer, order.Product!, $"Coin discount redeemed for order {order.OrderNumber}");
        return new VerifyPaymentResponse(true, "Payment completed.", order.Id, order.ActivationKey);
    }

    public async Task FailSessionAsync(string sessionId)
    {
        var order = await FindSessionAsync(sessionId);
        // A missing session is ignored, and a Paid session is never changed back to Failed.
        if (order == null || order.Status == OrderStatus.Paid) return;
        order.Status = OrderStatus.Failed;
        await db.SaveChangesAsync();
    }

    private static Order NewOrder(Buyer buyer, Product product, string? endUserEmail, string? discountCode, decimal discount, string? planType) => new()
    {
        EndUserEmail = !string.IsNullOrWhiteSpace(endUserEmail) ? endUserEmail.Trim() : (buyer.User.Email ?? buyer.User.UserName ?? ""),
        ProductId = product.Id,
        ProductCode = product.Code,
        CreatedAt = DateTime.UtcNow,
        TotalAmount = product.Price,
        Price = product.Price,
        DiscountCode = string.IsNullOrWhiteSpace(discountCode) ? null : discountCode.Trim().ToUpperInvariant(),
        DiscountAmount = discount,
        CommissionAmount = buyer.Info.IsEmployee || buyer.Info.IsCustWtEmpBnfts ? 0m : product.Commission,
        LicenseType = string.IsNullOrWhiteSpace(planType) ? "Lifetime" : planType
    };

    /// <summary>
    /// Makes the order a Paid licence for the end user (their account when the email has one,
    /// else the buyer) and writes its device details, the coin debit with its ledger line, the
    /// commission-discount line for customers with employee benefits, and the commission the
    /// order earns credited to the coins of the career whose code it carries.
    /// </summary>
    private async Task FinishAsync(Order order, Buyer buyer, Product product, string coinNarration, string? deviceId = null, string? deviceName = null)
    {
        // The licence belongs to the account registered under the end-user email, or to the buyer
        // when there is none.
        var endUser = await users.FindByEmailAsync(order.EndUserEmail!);
        order.UserId = endUser?.Id ?? buyer.User.Id;
        order.ActivationKey = licences.Generate(product.Id);
        order.Status = OrderStatus.Paid;
        order.IsActive = true;
        // Id 0 marks an order not yet stored (the direct paths); session orders were saved earlier
        // and are only updated.
        if (order.Id == 0) db.Orders.Add(order);

        db.DeviceDetails.Add(new DeviceDetails
        {
            DeviceId = deviceId ?? Guid.NewGuid().ToString("N"),
            DeviceIdName = deviceName ?? "Web-Device",
            ActivationKey = order.ActivationKey,
            Email = order.EndUserEmail,
            ProductCode = product.Code
        });

        if (order.CoinSpent > 0)
        {
            // The career balance drops by the coins spent. The ledger line is written even without
            // a career, with a negative amount such as -100 for 100 coins.
            if (buyer.Career != null) buyer.Career.CoinBalance -= order.CoinSpent;
            db.LedgerLogs.Add(new LedgerLog
            {
                TranCode = order.OrderNumber!, TranType = "CoinDiscount", TranDate = DateTime.UtcNow, Amount = -order.CoinSpent,
                Narration = coinNarration, ApplicationUserId = buyer.User.Id, DiscCode = order.DiscountCode
            });
        }

        // This is the part of the discount above the product's own DiscountAmount. For example,
        // 150 - 100 = 50 for a customer granted the commission.
        var commissionPortion = order.DiscountAmount - product.DiscountAmount;
        if (!buyer.Info.IsEmployee && buyer.Info.IsCustWtEmpBnfts && commissionPortion > 0)
        {
            db.LedgerLogs.Add(new LedgerLog
            {
                TranCode = order.OrderNumber!, TranType = "CommissionDiscount", TranDate = DateTime.UtcNow, Amount = -commissionPortion,
                Narration = $"Individual commission discount applied for order {order.OrderNumber}",
                ApplicationUserId = buyer.User.Id, DiscCode = order.DiscountCode ?? buyer.User.ReferralCode
            });
        }

        // The commission is credited only when the order's code matches an active career; an order
        // without a code credits no one.
        if (order.CommissionAmount > 0 && await FindCodeAsync(order.DiscountCode) is { } referrer)
        {
            referrer.CoinBalance += order.CommissionAmount;
            db.LedgerLogs.Add(new LedgerLog
            {
                TranCode = order.OrderNumber!, TranType = "Coin Credit", TranDate = DateTime.UtcNow, Amount = order.CommissionAmount,
                Narration = $"Commission earned on order {order.OrderNumber}", ApplicationUserId = referrer.ApplicationUserId, DiscCode = referrer.DiscountCode
            });
        }

        // All changes from this method go to the database in this single save.
        await db.SaveChangesAsync();
    }

    /// <summary>
    /// "ORD-" followed by 11 upper-case hex digits from a new GUID.
    /// </summary>
    private static string NewOrderNumber() => "ORD-" + Guid.NewGuid().ToString("N")[..11].ToUpper();

    /// <summary>
    /// "rcpt_" followed by 15 hex digits, 20 characters in all.
    /// </summary>
    private static string NewReceipt() => "rcpt_" + Guid.NewGuid().ToString("N")[..15];
}
