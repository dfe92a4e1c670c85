/*
 * Maps repository and payment interfaces onto HTTP calls to the web server through the shared
 * ApiService, so pages written against IRepository<T> and the payment interfaces can run in the
 * app. ApiRepository<T> builds each entity's route from the type name, and the order and pricing
 * subclasses add their own routes on top of its protected _api and SucceedOrThrow. A failed read
 * becomes null or an empty list. A failed add or update throws HttpRequestException, and the
 * payment and payout clients throw InvalidOperationException when the server returns nothing.
 */
using System.Linq.Expressions;
using LorvaNo.Application.Interfaces;
using LorvaNo.Domain.Entities;
using LorvaNo.Domain.Enums;

namespace LorvaNo.SharedUI.Services;

/// <summary>
/// IRepository over the web server's api/data/{entity} endpoints. Reads return an empty result when
/// the call fails; writes throw, as the database repository does. FindAsync fetches the whole set
/// and runs the predicate here, since an expression cannot travel over HTTP.
/// </summary>
public class ApiRepository<T> : IRepository<T> where T : class
{
    protected readonly ApiService _api;
    /// <summary>
    /// The route uses the short CLR type name, so Product gives api/data/Product, matching the
    /// server's MapData route built from typeof(T).Name; renaming an entity class changes its route
    /// on both sides.
    /// </summary>
    protected readonly string _path = "api/data/" + typeof(T).Name;

    public ApiRepository(ApiService api)
    {
        _api = api;
    }

    public Task<T?> GetByIdAsync(int id) => _api.GetAsync<T>($"{_path}/{id}");

    /// <summary>
    /// GetAsync yields null on any failure, and the ?? keeps callers that enumerate the result from
    /// ever receiving null.
    /// </summary>
    public async Task<IEnumerable<T>> GetAllAsync() => await _api.GetAsync<List<T>>(_path) ?? new List<T>();

    public async Task<IEnumerable<T>> FindAsync(Expression<Func<T, bool>> predicate) =>
        (await GetAllAsync()).Where(predicate.Compile()).ToList();

    /// <summary>
    /// SendAsync also returns null when the server answers success with an empty body, so the
    /// created entity must come back in the response or this throws.
    /// </summary>
    public async Task<T> AddAsync(T entity) =>
        await _api.SendAsync<T>(HttpMethod.Post, _path, entity) ?? throw new HttpRequestException($"Saving the {typeof(T).Name} failed.");

    public Task UpdateAsync(T entity) => SucceedOrThrow(HttpMethod.Put, _path, entity);

    /// <summary>
    /// The id is read by reflection from a public property named Id, so a Product with Id 7 is
    /// deleted through api/data/Product/7; if T has no such property the last segment is empty.
    /// </summary>
    public Task DeleteAsync(T entity) => SucceedOrThrow(HttpMethod.Delete, $"{_path}/{typeof(T).GetProperty("Id")?.GetValue(entity)}");

    /// <summary>
    /// Used for writes whose response body is ignored: only the status code decides, and any
    /// transport failure also counts as failure.
    /// </summary>
    protected async Task SucceedOrThrow(HttpMethod method, string url, object? body = null)
    {
        if (!await _api.SendForSuccessAsync(method, url, body))
            throw new HttpRequestException($"The {typeof(T).Name} request to {url} failed.");
    }
}

public class ApiProductRepository(ApiService api) : ApiRepository<Product>(api), IProductRepository;

public class ApiOrderRepository(ApiService api) : ApiRepository<Order>(api), IOrderRepository
{
    /// <summary>
    /// Escaping keeps a user id that contains characters such as / or ? inside a single path
    /// segment.
    /// </summary>
    public async Task<IEnumerable<Order>> GetOrdersByUserIdAsync(string userId) =>
        await _api.GetAsync<List<Order>>($"api/orders/by-user/{Uri.EscapeDataString(userId)}") ?? new List<Order>();

    public Task<Order?> GetOrderWithDetailsAsync(int orderId) => _api.GetAsync<Order>($"api/orders/{orderId}/details");

    public Task UpdateOrderStatusAsync(int orderId, OrderStatus status) => SucceedOrThrow(HttpMethod.Put, $"api/orders/{orderId}/status/{status}");

    public async Task<IEnumerable<Order>> GetRecentOrdersAsync(int count) =>
        await _api.GetAsync<List<Order>>($"api/orders/recent/{count}") ?? new List<Order>();
}

public class ApiPricingRepository(ApiService api) : ApiRepository<PricingPlan>(api), IPricingRepository
{
    public async Task<IEnumerable<PricingPlan>> GetPlansWithFeaturesAsync() =>
        await _api.GetAsync<List<PricingPlan>>("api/pricing") ?? new List<PricingPlan>();

    public Task<PricingPlan?> GetPlanWithFeaturesAsync(int id) => _api.GetAsync<PricingPlan>($"api/pricing/{id}");

    public Task AddFeatureAsync(PricingFeature feature) => SucceedOrThrow(HttpMethod.Post, "api/pricing/features", feature);

    public Task DeleteFeatureAsync(PricingFeature feature) => SucceedOrThrow(HttpMethod.Delete, $"api/pricing/features/{feature.Id}");
}

public class ApiPaymentService(ApiService api) : IPaymentService
{
    public async Task<string> CreateOrderAsync(decimal amount, string receipt) =>
        await api.PostAsync<string>("api/payments/order", new { amount, receipt }) ?? throw new InvalidOperationException("Failed to create the payment order.");

    public bool VerifyPaymentSignature(string orderId, string paymentId, string signature) =>
        api.PostAsync<bool>("api/payments/verify-signature", new { orderId, paymentId, signature }).GetAwaiter().GetResult();

    public async Task<string> ProcessPayoutAsync(Career employee, decimal amount) =>
        await api.PostAsync<string>("api/payments/payout", new { careerId = employee.Id, amount }) ?? throw new InvalidOperationException("Payout failed.");
}

public class ApiRazorpayPayoutService(ApiService api) : IRazorpayPayoutService
{
    public async Task<string> CreateContactAsync(Career employee) =>
        await api.PostAsync<string>("api/payouts/contact", employee) ?? throw new InvalidOperationException("Failed to create the payout contact.");

    public async Task<string> EnsureFundAccountAsync(Career employee, string contactId) =>
        await api.PostAsync<string>($"api/payouts/fund-account/{Uri.EscapeDataString(contactId)}", employee) ?? throw new InvalidOperationException("Failed to create the fund account.");

    /// <summary>
    /// The amount goes in the query string in the invariant culture, so 1234.5m is sent as 1234.5
    /// even where the current culture writes 1234,5.
    /// </summary>
    public async Task<string> ProcessPayoutAsync(Career employee, decimal amount, string referenceId) =>
        await api.PostAsync<string>($"api/payouts/payout/{Uri.EscapeDataString(referenceId)}?amount={amount.ToString(System.Globalization.CultureInfo.InvariantCulture)}", employee)
        ?? throw new InvalidOperationException("Payout failed.");
}
