// Stand-in for the Razorpay .NET SDK (package "Razorpay"), which is not served here.
// It holds only what RazorpayPaymentService calls: a client made from a key and secret, and
// Order.Create, which gives the order a fresh id and keeps its options. No payment is taken:
// an order is only paid when the buyer's payment comes back with a valid signature.
using System.Security.Cryptography;

namespace Razorpay.Api;

public class RazorpayClient
{
    public RazorpayClient(string key, string secret)
    {
        if (string.IsNullOrWhiteSpace(key) || string.IsNullOrWhiteSpace(secret))
            throw new ArgumentException("Razorpay key and secret are required.");
        Order = new OrderClient();
    }

    public OrderClient Order { get; }
}

public class OrderClient
{
    public Order Create(Dictionary<string, object> options)
    {
        if (!options.TryGetValue("amount", out var amount) || Convert.ToInt64(amount) <= 0)
            throw new ArgumentException("amount must be a positive number of paise.");
        var attributes = new Dictionary<string, object>(options)
        {
            ["id"] = "order_" + RandomNumberGenerator.GetHexString(14, lowercase: true),
            ["status"] = "created",
            ["amount_paid"] = 0
        };
        return new Order(attributes);
    }
}

public class Order
{
    private readonly Dictionary<string, object> _attributes;

    public Order(Dictionary<string, object> attributes) => _attributes = attributes;

    public object this[string key] => _attributes[key];
}
