/*
 * Loads the profile from the injected portal service once during initialization, with a loading
 * flag set around the call.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;

namespace LorvaNo.SharedUI.Pages.TeamLead;

public partial class Profile : ComponentBase
{
    [Inject] private Services.ITeamLeadPortalService PortalService { get; set; } = default!;

    private Services.TeamLeadProfileDto? _profile;
    private bool _isLoading = true;

    protected override async Task OnInitializedAsync()
    {
        _isLoading = true;
        _profile = await PortalService.GetProfileAsync();
        // If the awaited call throws, this line is skipped and the flag stays true.
        _isLoading = false;
    }
}
