/*
 * Fetches dashboard data from the injected portal service once during initialization, setting a
 * loading flag around the call.
 */
using LorvaNo.Domain;
using LorvaNo.SharedUI.Services;
using Microsoft.AspNetCore.Components;

namespace LorvaNo.SharedUI.Pages.Employee;


public partial class Dashboard : ComponentBase
{
    [Inject] private IEmployeePortalService PortalService { get; set; } = default!;

    private FullEmployeeDashboardDto? _data;
    /// <summary>
    /// Starts true because Blazor renders once before the awaited fetch finishes, so that first
    /// render already sees loading.
    /// </summary>
    private bool _isLoading = true;

    protected override async Task OnInitializedAsync()
    {
        _isLoading = true;
        _data = await PortalService.GetDashboardAsync();
        _isLoading = false;
    }
}
