/*
 * Blazor admin page, with its markup built by hand in BuildRenderTree, that lists the
 * constituencies allotted to one team leader, each with its count of active employees, and lets an
 * admin filter those rows or remove an allocation. OnInitializedAsync calls LoadData, which
 * fetches the user, the states, districts, constituencies, careers and allocation rows, then fills
 * the lists, lookup maps and counts that every render method reads. The filter fields change
 * through the select and input handlers, and the filtered properties recompute on each render from
 * that cached data. Deallocation deletes one allocation row, sets a status message and then runs
 * LoadData again, so the counts and the table are rebuilt from fresh data.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Identity;
using LorvaNo.Domain.Entities;
using LorvaNo.Infrastructure.Data;
using LorvaNo.Application.Interfaces;

namespace LorvaNo.SharedUI.Pages.Admin;

/// <summary>
/// Only users in the Admin role can open this page, and the last route segment binds to
/// TeamLeadUserId, which is used as given for both the user lookup and the allocation query.
/// </summary>
[Authorize(Roles = "Admin")]
[LayoutAttribute(typeof(LorvaNo.SharedUI.Layout.AdminLayout))]
[Route("/admin/team-leaders/constituencies/{TeamLeadUserId}")]
public class TeamLeaderConstituencies : ComponentBase
{
    /// <summary>
    /// Static header added as raw markup, with no bindings, so it renders the same whatever the
    /// component state is.
    /// </summary>
    private const string HeaderMarkup =
        "<div style=\"display: flex; align-items: center; justify-content: space-between; margin-bottom: 2rem; flex-wrap: wrap; gap: 1rem;\"><div style=\"display: flex; align-items: center; gap: 1rem;\"><a href=\"/admin/team-leaders\" class=\"btn\" style=\"background: rgba(255, 255, 255, 0.08); color: var(--text-main); text-decoration: none; padding: 0.5rem 1rem; border-radius: 8px;\">&larr; Back to Team Leaders</a>\n            <h2 style=\"margin: 0; font-weight: 700;\">Allotted Constituencies</h2></div>\n        <a href=\"/admin/team-leaders\" class=\"btn btn-warning\" style=\"background: #f59e0b; color: #18181b; border: none; font-weight: 700; padding: 0.5rem 1.25rem; border-radius: 8px;\"><i class=\"bi bi-gear-fill me-1\"></i> Manage Allocations\n        </a></div>";

    /// <summary>
    /// Shared inline styles, interpolated into each label and set on each control, so the three
    /// filters look alike.
    /// </summary>
    private const string FilterLabelStyle = "display: block; margin-bottom: 0.35rem; color: #94a3b8; font-size: 0.8rem; font-weight: 600;";
    private const string FilterControlStyle = "border: 1px solid rgba(255,255,255,0.15);";

    /// <summary>
    /// Raw table header with six columns; RenderAllocations emits exactly six td cells per row in
    /// the same order, so the two must be changed together.
    /// </summary>
    private const string TableHeadMarkup =
        "<thead><tr style=\"background-color: #111318; border-bottom: 2px solid rgba(255, 255, 255, 0.12);\"><th style=\"padding: 14px 18px; color: #94a3b8; font-weight: 600; font-size: 0.78rem; text-transform: uppercase; text-align: left;\">#</th>\n                            <th style=\"padding: 14px 18px; color: #94a3b8; font-weight: 600; font-size: 0.78rem; text-transform: uppercase; text-align: left;\">Assembly Constituency</th>\n                            <th style=\"padding: 14px 18px; color: #94a3b8; font-weight: 600; font-size: 0.78rem; text-transform: uppercase; text-align: left;\">District</th>\n                            <th style=\"padding: 14px 18px; color: #94a3b8; font-weight: 600; font-size: 0.78rem; text-transform: uppercase; text-align: left;\">State</th>\n                            <th style=\"padding: 14px 18px; color: #94a3b8; font-weight: 600; font-size: 0.78rem; text-transform: uppercase; text-align: center;\">Assigned Employees</th>\n                            <th style=\"padding: 14px 18px; color: #94a3b8; font-weight: 600; font-size: 0.78rem; text-transform: uppercase; text-align: right;\">Action</th></tr></thead>\n                    ";

    /// <summary>
    /// Injected services: one repository per entity that LoadData reads, and the Identity user
    /// manager that resolves the team leader.
    /// </summary>
    [Inject] private NavigationManager NavigationManager { get; set; } = default!;
    [Inject] private IRepository<Career> CareerRepo { get; set; } = default!;
    [Inject] private IRepository<State> StateRepo { get; set; } = default!;
    [Inject] private IRepository<District> DistrictRepo { get; set; } = default!;
    [Inject] private IRepository<AssemblyConstituency> ConstituencyRepo { get; set; } = default!;
    [Inject] private IRepository<TeamLeaderConstituency> TeamLeadConstituencyRepo { get; set; } = default!;
    [Inject] private UserManager<ApplicationUser> UserManager { get; set; } = default!;

    [Parameter]
    public string TeamLeadUserId { get; set; } = string.Empty;

    /// <summary>
    /// Starts true so that the first render, which can run before LoadData finishes, shows the
    /// loading text.
    /// </summary>
    private bool _isLoading = true;
    private ApplicationUser? _teamLeadUser;
    private List<AllocatedConstituencyViewModel> _allocatedConstituencies = new();
    private List<District> _districts = new();
    private List<State> _states = new();
    private Dictionary<int, District> _districtMap = new();
    private Dictionary<int, State> _stateMap = new();
    /// <summary>
    /// Maps a constituency id to its number of active careers; constituencies with no active career
    /// have no entry, and readers treat a missing entry as 0.
    /// </summary>
    private Dictionary<int, int> _employeeCountPerConstituency = new();
    private string _message = string.Empty;
    private string _searchQuery = string.Empty;
    /// <summary>
    /// Sum of employee counts over the allotted constituencies only, not over every career in the
    /// system.
    /// </summary>
    private int _totalEmployeesCount = 0;
    /// <summary>
    /// A value of 0 in either filter means "all"; a positive value is a State or District Id.
    /// </summary>
    private int _selectedStateFilter = 0;
    private int _selectedDistrictFilter = 0;

    /// <summary>
    /// Pairs an allocation row with its constituency; LoadData creates one only when the
    /// constituency is found, so Constituency is set on every item it builds.
    /// </summary>
    private class AllocatedConstituencyViewModel
    {
        public TeamLeaderConstituency Allocation { get; set; } = null!;
        public AssemblyConstituency Constituency { get; set; } = null!;
    }

    /// <summary>
    /// Sequence numbers are fixed literals per source position so the renderer can match frames
    /// between renders; loop bodies reuse the same numbers on each pass. After the optional
    /// message, exactly one of three branches renders: loading text, a not-found alert, or the full
    /// content.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Admin - Allotted Constituencies")));
        builder.CloseComponent();

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "checkout-container animate-fade-in");
        builder.AddAttribute(5, "style", "max-width: 1250px;");
        builder.AddMarkupContent(6, HeaderMarkup);

        // The message is set only by DeallocateConstituency, and nothing clears it afterwards, so
        // it stays visible for the rest of the page's life.
        if (!string.IsNullOrEmpty(_message))
        {
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "alert alert-info mb-4");
            builder.AddAttribute(9, "style", "background: rgba(59, 130, 246, 0.15); color: #60a5fa; border: 1px solid rgba(59, 130, 246, 0.3); border-radius: 10px;");
            builder.AddContent(10, _message);
            builder.CloseElement();
        }

        // The loading check must come first: _teamLeadUser is also null while data loads, so the
        // reverse order would flash the not-found alert during every load.
        if (_isLoading)
        {
            builder.AddMarkupContent(11, "<p style=\"color: var(--text-muted);\">Loading allocated constituencies...</p>");
        }
        else if (_teamLeadUser == null)
        {
            builder.AddMarkupContent(12, "<div class=\"alert alert-danger\" style=\"background: rgba(239, 68, 68, 0.15); color: #ef4444; border: 1px solid rgba(239, 68, 68, 0.3);\">\n            Team Leader record not found.\n        </div>");
        }
        else
        {
            RenderProfileCard(builder, _teamLeadUser);
            RenderFilters(builder);
            RenderAllocations(builder);
        }

        builder.CloseElement();
    }

    /// <summary>
    /// The avatar shows the first character of CustomerName, or 'T' when the name is null or empty;
    /// for example "Ravi" gives 'R'.
    /// </summary>
    private void RenderProfileCard(RenderTreeBuilder builder, ApplicationUser user)
    {
        var name = user.CustomerName;
        char initial = string.IsNullOrEmpty(name) ? 'T' : name[0];

        builder.OpenElement(20, "div");
        builder.AddAttribute(21, "style", "background: rgba(255, 255, 255, 0.03); padding: 1.5rem 2rem; border-radius: 16px; border: 1px solid rgba(255, 255, 255, 0.08); margin-bottom: 2rem; display: flex; justify-content: space-between; align-items: center; flex-wrap: wrap; gap: 1.5rem;");

        builder.OpenElement(22, "div");
        builder.AddAttribute(23, "style", "display: flex; align-items: center; gap: 1.25rem;");

        builder.OpenElement(24, "div");
        builder.AddAttribute(25, "style", "width: 56px; height: 56px; border-radius: 50%; background: linear-gradient(135deg, #f59e0b, #d97706); display: flex; align-items: center; justify-content: center; font-size: 1.5rem; font-weight: bold; color: #18181b;");
        builder.AddContent(26, initial);
        builder.CloseElement();

        builder.OpenElement(27, "div");
        builder.OpenElement(28, "h3");
        builder.AddAttribute(29, "style", "margin: 0; font-weight: 700;");
        builder.AddContent(30, name);
        builder.CloseElement();

        builder.OpenElement(31, "div");
        builder.AddAttribute(32, "style", "font-size: 0.88rem; color: #94a3b8; margin-top: 0.25rem; display: flex; gap: 1.25rem;");
        builder.OpenElement(33, "span");
        builder.AddMarkupContent(34, "<i class=\"bi bi-envelope me-1\"></i> ");
        builder.AddContent(35, user.Email);
        builder.CloseElement();
        builder.OpenElement(36, "span");
        builder.AddMarkupContent(37, "<i class=\"bi bi-telephone me-1\"></i> ");
        // A missing phone number shows as a dash.
        builder.AddContent(38, user.PhoneNumber ?? "—");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(39, "div");
        builder.AddAttribute(40, "style", "display: flex; gap: 1rem;");

        builder.OpenElement(41, "div");
        builder.AddAttribute(42, "style", "background: rgba(245, 158, 11, 0.12); border: 1px solid rgba(245, 158, 11, 0.3); padding: 0.75rem 1.25rem; border-radius: 12px; text-align: center;");
        builder.OpenElement(43, "div");
        builder.AddAttribute(44, "style", "font-size: 1.5rem; font-weight: 800; color: #fde68a;");
        // Counts every allocation, not the filtered rows, so this figure stays fixed as the
        // filters change.
        builder.AddContent(45, _allocatedConstituencies.Count);
        builder.CloseElement();
        builder.AddMarkupContent(46, "<div style=\"font-size: 0.75rem; color: #f59e0b; font-weight: 600; text-transform: uppercase;\">Allotted Constituencies</div>");
        builder.CloseElement();

        builder.OpenElement(47, "div");
        builder.AddAttribute(48, "style", "background: rgba(16, 185, 129, 0.12); border: 1px solid rgba(16, 185, 129, 0.3); padding: 0.75rem 1.25rem; border-radius: 12px; text-align: center;");
        builder.OpenElement(49, "div");
        builder.AddAttribute(50, "style", "font-size: 1.5rem; font-weight: 800; color: #6ee7b7;");
        builder.AddContent(51, _totalEmployeesCount);
        builder.CloseElement();
        builder.AddMarkupContent(52, "<div style=\"font-size: 0.75rem; color: #10b981; font-weight: 600; text-transform: uppercase;\">Total Employees</div>");
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Three filters sit in one grid. The state select uses a custom onchange handler so that
    /// changing the state also clears the district choice, while the district select and the search
    /// box use two-way binders.
    /// </summary>
    private void RenderFilters(RenderTreeBuilder builder)
    {
        builder.OpenElement(60, "div");
        builder.AddAttribute(61, "style", "display: grid; grid-template-columns: 1fr 1fr 1.2fr; gap: 1rem; margin-bottom: 1.5rem;");

        builder.OpenElement(62, "div");
        builder.AddMarkupContent(63, $"<label style=\"{FilterLabelStyle}\">Filter by State</label>");
        builder.OpenElement(64, "select");
        builder.AddAttribute(65, "value", _selectedStateFilter);
        // OnStateFilterChanged runs instead of a binder because it must reset
        // _selectedDistrictFilter as well as store the state.
        builder.AddAttribute(66, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnStateFilterChanged));
        builder.AddAttribute(67, "class", "form-select bg-transparent text-light");
        builder.AddAttribute(68, "style", FilterControlStyle);
        builder.OpenElement(69, "option");
        builder.AddAttribute(70, "value", "0");
        builder.AddAttribute(71, "class", "text-dark");
        builder.AddContent(72, "All States");
        builder.CloseElement();
        foreach (var state in _states)
        {
            builder.OpenElement(73, "option");
            builder.AddAttribute(74, "value", state.Id);
            builder.AddAttribute(75, "class", "text-dark");
            builder.AddContent(76, state.Name);
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(77, "div");
        builder.AddMarkupContent(78, $"<label style=\"{FilterLabelStyle}\">Filter by District</label>");
        builder.OpenElement(79, "select");
        builder.AddAttribute(80, "class", "form-select bg-transparent text-light");
        builder.AddAttribute(81, "style", FilterControlStyle);
        builder.AddAttribute(82, "value", BindConverter.FormatValue(_selectedDistrictFilter));
        // The binder parses the selected option's string back into an int and assigns it;
        // SetUpdatesAttributeName marks "value" as updated by this event, which keeps the DOM
        // value and the field in sync.
        builder.AddAttribute(83, "onchange", EventCallback.Factory.CreateBinder(this, value => _selectedDistrictFilter = value, _selectedDistrictFilter));
        builder.SetUpdatesAttributeName("value");
        builder.OpenElement(84, "option");
        builder.AddAttribute(85, "value", "0");
        builder.AddAttribute(86, "class", "text-dark");
        builder.AddContent(87, "All Districts");
        builder.CloseElement();
        // District options are narrowed to the chosen state, so a state change also changes this
        // list.
        foreach (var district in FilteredDistricts)
        {
            builder.OpenElement(88, "option");
            builder.AddAttribute(89, "value", district.Id);
            builder.AddAttribute(90, "class", "text-dark");
            builder.AddContent(91, district.Name);
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(92, "div");
        builder.AddMarkupContent(93, $"<label style=\"{FilterLabelStyle}\">Search Name</label>");
        builder.OpenElement(94, "input");
        builder.AddAttribute(95, "type", "text");
        builder.AddAttribute(96, "placeholder", "🔍 Search constituency...");
        builder.AddAttribute(97, "class", "form-control bg-transparent text-light");
        builder.AddAttribute(98, "style", FilterControlStyle);
        builder.AddAttribute(99, "value", BindConverter.FormatValue(_searchQuery));
        // Binds on oninput rather than onchange, so the table refilters on each keystroke.
        builder.AddAttribute(100, "oninput", EventCallback.Factory.CreateBinder(this, value => _searchQuery = value, _searchQuery));
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// FilteredAllocatedConstituencies is a lazy query, so it is evaluated once for Any and again
    /// for the loop on every render.
    /// </summary>
    private void RenderAllocations(RenderTreeBuilder builder)
    {
        if (!FilteredAllocatedConstituencies.Any())
        {
            builder.AddMarkupContent(110, "<div style=\"padding: 4rem 2rem; text-align: center; background: rgba(255, 255, 255, 0.02); border-radius: 12px; border: 1px dashed rgba(255, 255, 255, 0.1);\"><p style=\"color: var(--text-muted); margin: 0;\">No allotted constituencies match the selected filters.</p></div>");
            return;
        }

        builder.OpenElement(111, "div");
        builder.AddAttribute(112, "style", "overflow-x: auto; border-radius: 12px; border: 1px solid rgba(255, 255, 255, 0.08);");
        builder.OpenElement(113, "table");
        builder.AddAttribute(114, "style", "width: 100%; border-collapse: collapse; background-color: #1a1d23; color: #f3f4f6;");
        builder.AddMarkupContent(115, TableHeadMarkup);
        builder.OpenElement(116, "tbody");

        // Row numbers count from 1 over the filtered rows, so they give the position in the
        // current view and are not ids.
        int rowNumber = 1;
        foreach (var item in FilteredAllocatedConstituencies)
        {
            var constituency = item.Constituency;
            string districtName = constituency != null && _districtMap.TryGetValue(constituency.DistrictId, out var district)
                ? district.Name : "—";
            // State is found through two lookups, constituency to district to state; for example
            // DistrictId 7, whose district has StateId 2, shows the name of state 2. A missing
            // link at either step gives a dash.
            string stateName = constituency != null && _districtMap.TryGetValue(constituency.DistrictId, out var parentDistrict)
                && _stateMap.TryGetValue(parentDistrict.StateId, out var state)
                ? state.Name : "—";
            // A constituency with no active careers has no entry in the map and shows 0.
            int employeeCount = constituency != null && _employeeCountPerConstituency.TryGetValue(constituency.Id, out var count)
                ? count : 0;

            builder.OpenElement(117, "tr");
            builder.AddAttribute(118, "style", "border-bottom: 1px solid rgba(255, 255, 255, 0.05);");

            builder.OpenElement(119, "td");
            builder.AddAttribute(120, "style", "padding: 14px 18px; color: #94a3b8; font-weight: 600;");
            builder.AddContent(121, rowNumber++);
            builder.CloseElement();

            builder.OpenElement(122, "td");
            builder.AddAttribute(123, "style", "padding: 14px 18px; font-weight: 700; color: #fde68a;");
            builder.AddMarkupContent(124, "🏛\uFE0F ");
            builder.AddContent(125, constituency?.Name ?? "—");
            builder.CloseElement();

            builder.OpenElement(126, "td");
            builder.AddAttribute(127, "style", "padding: 14px 18px; color: #f3f4f6;");
            builder.AddContent(128, districtName);
            builder.CloseElement();

            builder.OpenElement(129, "td");
            builder.AddAttribute(130, "style", "padding: 14px 18px; color: #94a3b8;");
            builder.AddContent(131, stateName);
            builder.CloseElement();

            builder.OpenElement(132, "td");
            builder.AddAttribute(133, "style", "padding: 14px 18px; text-align: center;");
            builder.OpenElement(134, "span");
            builder.AddAttribute(135, "class", "badge");
            builder.AddAttribute(136, "style", "background: rgba(16, 185, 129, 0.15); color: #10b981; border: 1px solid rgba(16, 185, 129, 0.3); font-size: 0.85rem; font-weight: 700;");
            builder.AddMarkupContent(137, "👥 ");
            builder.AddContent(138, employeeCount);
            builder.AddMarkupContent(139, " Employees");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(140, "td");
            builder.AddAttribute(141, "style", "padding: 14px 18px; text-align: right;");
            builder.OpenElement(142, "button");
            builder.AddAttribute(143, "class", "btn btn-sm");
            builder.AddAttribute(144, "style", "background: rgba(239, 68, 68, 0.15); color: #ef4444; border: 1px solid rgba(239, 68, 68, 0.3);");
            // The foreach variable is fresh on each pass, so each button's lambda captures its own
            // row's allocation.
            builder.AddAttribute(145, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DeallocateConstituency(item.Allocation)));
            builder.AddMarkupContent(146, "<i class=\"bi bi-x-circle me-1\"></i> Deallocate");
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Runs once when the component is initialised; all page data comes from this single LoadData
    /// call until a deallocation reloads it.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await LoadData();
    }

    /// <summary>
    /// Rebuilds all page state from the repositories. If the user is not found it stops early,
    /// leaving the lists and maps empty, and the page shows the not-found alert.
    /// </summary>
    private async Task LoadData()
    {
        _isLoading = true;
        // Clearing first means a reload after deallocation does not append rows or counts on top
        // of the old ones.
        _allocatedConstituencies.Clear();
        _districtMap.Clear();
        _stateMap.Clear();
        _employeeCountPerConstituency.Clear();

        _teamLeadUser = await UserManager.FindByIdAsync(TeamLeadUserId);
        if (_teamLeadUser == null)
        {
            _isLoading = false;
            return;
        }

        var allStates = await StateRepo.GetAllAsync();
        // States are sorted by name for the dropdown, and the id map is built from the same list;
        // ToDictionary throws if two rows share an Id.
        _states = allStates.OrderBy(s => s.Name).ToList();
        _stateMap = _states.ToDictionary(s => s.Id);

        var allDistricts = await DistrictRepo.GetAllAsync();
        _districts = allDistricts.OrderBy(d => d.Name).ToList();
        _districtMap = _districts.ToDictionary(d => d.Id);

        var allConstituencies = await ConstituencyRepo.GetAllAsync();
        // Local lookup used only to join allocation rows to their constituencies.
        var constituencyMap = allConstituencies.ToDictionary(c => c.Id);

        var allCareers = await CareerRepo.GetAllAsync();
        // Only active careers count toward employee totals.
        var activeCareers = allCareers.Where(c => c.IsActive).ToList();

        foreach (var career in activeCareers)
        {
            // Prefers AssemblyConstituencyId and falls back to SelectedAssemblyConstituencyId; for
            // example a career with the first null and the second 12 counts toward constituency
            // 12. Careers with neither id are skipped.
            int? cId = career.AssemblyConstituencyId ?? career.SelectedAssemblyConstituencyId;
            if (cId.HasValue)
            {
                // The entry is created at 0 the first time an id appears and is then incremented,
                // so three active careers for id 5 give a count of 3.
                if (!_employeeCountPerConstituency.ContainsKey(cId.Value))
                {
                    _employeeCountPerConstituency[cId.Value] = 0;
                }
                _employeeCountPerConstituency[cId.Value] += 1;
            }
        }

        // Fetches only this team leader's rows, matched by exact string equality on the user id.
        var allocations = await TeamLeadConstituencyRepo.FindAsync(a => a.TeamLeadUserId == TeamLeadUserId);
        foreach (var allocation in allocations)
        {
            // Allocations whose constituency id is not among the loaded constituencies are left
            // out of the list, the counts and the total.
            if (constituencyMap.TryGetValue(allocation.AssemblyConstituencyId, out var constituency))
            {
                _allocatedConstituencies.Add(new AllocatedConstituencyViewModel
                {
                    Allocation = allocation,
                    Constituency = constituency
                });
            }
        }

        // Sorted by constituency name, which is also the order of rows and row numbers in the
        // table.
        _allocatedConstituencies = _allocatedConstituencies.OrderBy(c => c.Constituency.Name).ToList();
        // For example, two allotted constituencies whose counts are 3 and missing give a total of
        // 3 + 0 = 3.
        _totalEmployeesCount = _allocatedConstituencies.Sum(c => _employeeCountPerConstituency.TryGetValue(c.Constituency.Id, out var count) ? count : 0);

        _isLoading = false;
    }

    /// <summary>
    /// With no state chosen (0) it returns every district; otherwise it returns a lazy filter on
    /// StateId that is evaluated during rendering.
    /// </summary>
    private IEnumerable<District> FilteredDistricts
    {
        get
        {
            if (_selectedStateFilter == 0)
                return _districts;
            return _districts.Where(d => d.StateId == _selectedStateFilter);
        }
    }

    /// <summary>
    /// Applies the state, district and search filters in turn, and an item must pass every active
    /// filter. A district filter combined with a state filter from another state gives no rows.
    /// </summary>
    private IEnumerable<AllocatedConstituencyViewModel> FilteredAllocatedConstituencies
    {
        get
        {
            IEnumerable<AllocatedConstituencyViewModel> items = _allocatedConstituencies;

            if (_selectedStateFilter > 0)
            {
                // The set of district ids is rebuilt on each evaluation from the full district
                // list, so the state filter works without its own map.
                var districtIdsInState = _districts.Where(d => d.StateId == _selectedStateFilter).Select(d => d.Id).ToHashSet();
                items = items.Where(i => districtIdsInState.Contains(i.Constituency.DistrictId));
            }

            if (_selectedDistrictFilter > 0)
            {
                items = items.Where(i => i.Constituency.DistrictId == _selectedDistrictFilter);
            }

            if (!string.IsNullOrWhiteSpace(_searchQuery))
            {
                // Case-insensitive substring match; a whitespace-only query is ignored, but other
                // queries are not trimmed, so leading or trailing spaces take part in the match.
                items = items.Where(i => i.Constituency.Name.Contains(_searchQuery, StringComparison.OrdinalIgnoreCase));
            }

            return items;
        }
    }

    /// <summary>
    /// Values that do not parse as an int are ignored and leave both filters unchanged. A valid
    /// choice clears the district so no district from the previous state stays selected.
    /// </summary>
    private void OnStateFilterChanged(ChangeEventArgs e)
    {
        if (int.TryParse(e.Value?.ToString(), out int val))
        {
            _selectedStateFilter = val;
            _selectedDistrictFilter = 0;
        }
    }

    /// <summary>
    /// The message is set and the data reloaded only after DeleteAsync completes; if the delete
    /// throws, neither step runs. LoadData sets _isLoading again, so a render between its awaits
    /// can show the loading text.
    /// </summary>
    private async Task DeallocateConstituency(TeamLeaderConstituency allocation)
    {
        await TeamLeadConstituencyRepo.DeleteAsync(allocation);
        _message = "Constituency deallocated successfully.";
        await LoadData();
    }
}
