using System.Security.Claims;
using LorvaNo.Application.Interfaces;
using LorvaNo.Domain;
using LorvaNo.Domain.Enums;
using LorvaNo.SharedUI.Services;
using Microsoft.AspNetCore.Components.Authorization;

namespace LorvaNo.Web.Services;

/// <summary>
/// The browser host: pages take their non-MAUI branches, and "my apps" are read from the
/// database for the signed-in user.
/// </summary>
public class WebAppEnvironment(IWebHostEnvironment environment, AuthenticationStateProvider authStateProvider, IOrderRepository orderRepository) : IAppEnvironment
{
    public string WebRootPath => environment.WebRootPath;

    public async Task<List<MyAppItemDto>> GetMyAppsAsync()
    {
        var user = (await authStateProvider.GetAuthenticationStateAsync()).User;
        var userId = user.FindFirstValue(ClaimTypes.NameIdentifier);
        return userId == null ? new() : await GetMyAppsAsync(orderRepository, userId);
    }

    /// <summary>
    /// The licences a user holds: their paid or completed orders, newest first.
    /// </summary>
    public static async Task<List<MyAppItemDto>> GetMyAppsAsync(IOrderRepository orders, string userId)
    {
        return (await orders.GetOrdersByUserIdAsync(userId))
            .Where(o => o.Status is OrderStatus.Paid or OrderStatus.Completed)
            .Select(o => new MyAppItemDto(o.Id, o.ProductId, o.Product?.Name ?? "", o.ProductCode ?? o.Product?.Code ?? "",
                o.Product?.ImageUrl ?? "", o.Product?.FileUrl ?? "", o.CreatedAt, o.LicenseType, o.ActivationKey ?? "",
                o.TotalAmount, o.OrderNumber, o.Status.ToString()))
            .ToList();
    }
}

/// <summary>
/// In the browser the download link's own href does the download, so nothing more is needed here.
/// </summary>
public class WebDownloadService : IDownloadService
{
    public Task DownloadFileAsync(string url, string? fileName = null) => Task.CompletedTask;
}
