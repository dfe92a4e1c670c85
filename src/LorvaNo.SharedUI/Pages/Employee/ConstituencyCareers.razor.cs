/*
 * Page code-behind for employee and admin users that lists unassigned constituency careers with a
 * free-text search. On initialization it loads the careers from the portal service, shows a
 * loading flag until the call returns, and takes the constituency name from the first record.
 * FilteredCareers recomputes the matching subset from _searchText each time it is read.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using LorvaNo.SharedUI.Layout;
using LorvaNo.SharedUI.Services;

namespace LorvaNo.SharedUI.Pages.Employee;

[Authorize(Roles = "Employee,Admin")]
[Layout(typeof(EmployeeLayout))]
[Route("/employee/constituency-careers")]
public partial class ConstituencyCareers : ComponentBase
{
    [Inject] private IEmployeePortalService PortalService { get; set; } = null!;

    /// <summary>
    /// Starts empty so the page can render before the load completes.
    /// </summary>
    private List<ConstituencyCareerDto> _careers = new();
    private bool _isLoading = true;
    private string _searchText = string.Empty;
    private string _viewMode = "grid"; // "grid" or "cards"
    private string? _constituencyName;

    protected override async Task OnInitializedAsync()
    {
        _isLoading = true;
        _careers = await PortalService.GetConstituencyUnassignedCareersAsync();
        
        if (_careers.Any())
        {
            // Only the first record sets the name; with no records it stays null.
            _constituencyName = _careers.First().AssemblyConstituencyName;
        }

        _isLoading = false;
    }

    private IEnumerable<ConstituencyCareerDto> FilteredCareers
    {
        get
        {
            if (string.IsNullOrWhiteSpace(_searchText))
                return _careers;

            // Matching is case-insensitive and substring-based: the search "  Ram " becomes "ram"
            // and matches a Name of "Ramesh". Null fields are skipped rather than failing.
            var q = _searchText.Trim().ToLower();
            return _careers.Where(c =>
                (c.Name != null && c.Name.ToLower().Contains(q)) ||
                (c.PhoneNo != null && c.PhoneNo.ToLower().Contains(q)) ||
                (c.Address != null && c.Address.ToLower().Contains(q)) ||
                (c.EducationalQualification != null && c.EducationalQualification.ToLower().Contains(q)) ||
                (c.ProfossionalQualification != null && c.ProfossionalQualification.ToLower().Contains(q))
            );
        }
    }
}
