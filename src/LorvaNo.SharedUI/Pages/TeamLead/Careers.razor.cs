/*
 * Shows a team lead the career applications from their allotted constituencies, with status tabs,
 * a constituency dropdown, free-text search and a confirmed delete. OnInitializedAsync loads the
 * dropdown options and then the applications from ITeamLeadPortalService into fields that the
 * hand-written render tree reads. Tab clicks, dropdown changes and keystrokes only change filter
 * fields, and each re-render runs the FilteredCareers query again over the in-memory list.
 * Deleting takes two steps: the trash button stores the chosen application and opens the modal,
 * then the modal's Delete button calls the service and reloads the whole list.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using LorvaNo.Domain.Entities;
using LorvaNo.SharedUI.Layout;
using LorvaNo.SharedUI.Services;

namespace LorvaNo.SharedUI.Pages.TeamLead;

/// <summary>
/// TeamLead → Career Applications page, rendered inside the TeamLeadLayout sidebar.
/// Supports filtering by Assembly Constituency, status tabs, and real-time search.
/// </summary>
[Authorize(Roles = "TeamLead,Admin")]
[Layout(typeof(TeamLeadLayout))]
[Route("/teamlead/careers")]
public class Careers : ComponentBase
{
    /// <summary>
    /// Ends with a semicolon and a space so that RenderStatusTab can append either the active or
    /// the inactive style and still produce valid inline CSS.
    /// </summary>
    private const string TabBaseStyle = "padding: 0.5rem 1.25rem; border: none; border-radius: 8px; font-weight: 600; font-size: 0.85rem; cursor: pointer; transition: all 0.2s; ";
    private const string TabInactiveStyle = "background: transparent; color: var(--text-muted);";

    [Inject] private IJSRuntime JS { get; set; } = null!;
    [Inject] private NavigationManager NavigationManager { get; set; } = null!;
    /// <summary>
    /// Supplies the constituency options, the application list and the delete call, so every read
    /// and write on this page goes through it.
    /// </summary>
    [Inject] private ITeamLeadPortalService PortalService { get; set; } = null!;

    // Backing collection of all job applications (sourced from existing Career entity)
    private List<Career> _allCareers = new();
    /// <summary>
    /// Filled once during initialisation and sorted by name; it stays empty if the service returns
    /// null, returns nothing, or throws.
    /// </summary>
    private List<ConstituencyOption> _constituencyOptions = new();
    /// <summary>
    /// Starts true so the first render, which Blazor produces while OnInitializedAsync is still
    /// awaiting, shows the spinner and not the "no applications" message.
    /// </summary>
    private bool _isLoading = true;

    // Filtering state controls
    private string _filterStatus = "all";
    /// <summary>
    /// Null means no constituency filter; OnConstituencyFilterChanged maps the "0" option and any
    /// unparsable value to null.
    /// </summary>
    private int? _selectedConstituencyId = null;
    /// <summary>
    /// Bound to the search input on every keystroke, so the list narrows while the user types, with
    /// no submit step.
    /// </summary>
    private string _searchText = string.Empty;

    // Dialog delete tracking
    private bool _showDeleteModal = false;
    /// <summary>
    /// Set together with _showDeleteModal by ConfirmDeleteCareer and cleared together by
    /// CancelDelete and ExecuteDeleteCareer; the modal renders only when both are set.
    /// </summary>
    private Career? _careerToDelete = null;

    /// <summary>
    /// Id becomes the option value that OnConstituencyFilterChanged parses back, and Name is the
    /// visible label and the sort key.
    /// </summary>
    public record ConstituencyOption(int Id, string Name);

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The title is passed as a ChildContent render fragment, because the component is built by
        // hand here and not in Razor markup.
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "TeamLead - Career Applications")));
        builder.CloseComponent();

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "animate-fade-in");
        builder.AddAttribute(5, "style", "max-width: 1100px; margin: 0 auto;");

        // Each helper gets its own sequence number and opens a region inside, so the numbers
        // inside each helper can restart at 0 without clashing with this method's numbers.
        RenderHeader(builder, 6);
        RenderToolbar(builder, 7);
        RenderCareerList(builder, 8);

        builder.CloseElement();

        // The modal is added after the main container closes, and its fixed, full-screen overlay
        // covers the page whatever the scroll position.
        if (_showDeleteModal && _careerToDelete != null)
        {
            RenderDeleteModal(builder, 9, _careerToDelete);
        }

        // !important is needed because each card sets its background and border inline, and inline
        // styles would otherwise win over this hover rule.
        builder.AddMarkupContent(10, "<style>\r\n    .career-card:hover {\r\n        background-color: rgba(255, 255, 255, 0.05) !important;\r\n        border-color: rgba(59, 130, 246, 0.3) !important;\r\n        transform: translateY(-2px);\r\n    }\r\n</style>");
    }

    // Page title block with the status tab switcher
    private void RenderHeader(RenderTreeBuilder builder, int sequence)
    {
        // The region scopes the sequence numbers 0 to 7 below, so the header's element tree diffs
        // on its own.
        builder.OpenRegion(sequence);

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "style", "display: flex; justify-content: space-between; align-items: center; margin-bottom: 2rem; flex-wrap: wrap; gap: 1.5rem;");
        builder.AddMarkupContent(2, "<div><h2 style=\"margin: 0; font-size: 1.75rem; font-weight: 700;\">Career Applications</h2>\r\n            <p style=\"margin: 0.25rem 0 0 0; color: var(--text-muted, #9ca3af); font-size: 0.9rem;\">\r\n                Candidates who applied from your allotted Assembly Constituencies\r\n            </p></div>");

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "style", "display: flex; background: rgba(255, 255, 255, 0.05); padding: 0.25rem; border-radius: 10px; border: 1px solid rgba(255, 255, 255, 0.1);");
        // Each tab passes its own status key and highlight colour; the three keys match the cases
        // in the FilteredCareers switch.
        RenderStatusTab(builder, 5, "all", "All Applications", "background: #3b82f6; color: white; box-shadow: 0 4px 12px rgba(59, 130, 246, 0.3);");
        RenderStatusTab(builder, 6, "active", "Active / Approved", "background: #10b981; color: white; box-shadow: 0 4px 12px rgba(16, 185, 129, 0.3);");
        RenderStatusTab(builder, 7, "inactive", "Inactive / Pending", "background: #f59e0b; color: white; box-shadow: 0 4px 12px rgba(245, 158, 11, 0.3);");
        builder.CloseElement();

        builder.CloseElement();

        builder.CloseRegion();
    }

    private void RenderStatusTab(RenderTreeBuilder builder, int sequence, string status, string label, string activeStyle)
    {
        builder.OpenRegion(sequence);

        builder.OpenElement(0, "button");
        // The lambda captures this tab's status, so a click on "Active / Approved" calls
        // SetFilter("active"), and the event callback re-renders the component.
        builder.AddAttribute(1, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetFilter(status)));
        // Only the tab whose key equals _filterStatus gets its coloured style; the other two fall
        // back to the transparent style.
        builder.AddAttribute(2, "style", TabBaseStyle + (_filterStatus == status ? activeStyle : TabInactiveStyle));
        builder.AddContent(3, label);
        builder.CloseElement();

        builder.CloseRegion();
    }

    // Search box, constituency dropdown and result counter
    private void RenderToolbar(RenderTreeBuilder builder, int sequence)
    {
        builder.OpenRegion(sequence);

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "style", "background: rgba(255, 255, 255, 0.03); padding: 1rem 1.25rem; border-radius: 12px; border: 1px solid rgba(255, 255, 255, 0.05); margin-bottom: 1.5rem; display: flex; justify-content: space-between; align-items: center; flex-wrap: wrap; gap: 1rem;");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "style", "display: flex; gap: 1rem; flex-wrap: wrap; flex-grow: 1; align-items: center;");

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "style", "position: relative; flex-grow: 1; min-width: 240px; max-width: 380px;");
        builder.OpenElement(6, "input");
        builder.AddAttribute(7, "type", "text");
        builder.AddAttribute(8, "class", "form-control bg-transparent text-white border-secondary");
        builder.AddAttribute(9, "placeholder", "Search by name, email, phone, role...");
        builder.AddAttribute(10, "style", "padding-left: 2.25rem; border-radius: 8px;");
        // Together with the binder below and SetUpdatesAttributeName, this makes a two-way
        // binding: the value shows _searchText, and each input event writes the typed text back.
        builder.AddAttribute(11, "value", BindConverter.FormatValue(_searchText));
        builder.AddAttribute(12, "oninput", EventCallback.Factory.CreateBinder(this, value => _searchText = value, _searchText));
        // Tells the renderer that the oninput event updates the "value" attribute, so diffing
        // keeps the text box and the field in step.
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
        builder.AddMarkupContent(13, "<i class=\"bi bi-search\" style=\"position: absolute; left: 0.75rem; top: 50%; transform: translateY(-50%); color: var(--text-muted);\"></i>");
        builder.CloseElement();

        builder.OpenElement(14, "div");
        builder.AddAttribute(15, "style", "min-width: 220px;");
        builder.OpenElement(16, "select");
        builder.AddAttribute(17, "class", "form-select bg-dark text-white border-secondary rounded-3");
        // GetValueOrDefault turns a null selection into 0, which matches the value of the "All
        // Allotted Constituencies" option, so the dropdown shows that option when no filter is
        // set.
        builder.AddAttribute(18, "value", _selectedConstituencyId.GetValueOrDefault());
        builder.AddAttribute(19, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnConstituencyFilterChanged));
        builder.AddAttribute(20, "style", "background: rgba(0,0,0,0.25) !important; border: 1px solid rgba(255,255,255,0.15) !important; color: white; padding: 0.45rem 0.75rem; border-radius: 8px;");

        builder.OpenElement(21, "option");
        builder.AddAttribute(22, "value", "0");
        // The label shows how many options were loaded; with three allotted constituencies it
        // reads "All Allotted Constituencies (3)".
        builder.AddContent(23, "All Allotted Constituencies (");
        builder.AddContent(24, _constituencyOptions.Count);
        builder.AddContent(25, ")");
        builder.CloseElement();

        foreach (var option in _constituencyOptions)
        {
            // Every option uses the same sequence numbers 26 to 28 because they come from one
            // place in the code; the renderer tells loop items apart by their position.
            builder.OpenElement(26, "option");
            builder.AddAttribute(27, "value", option.Id);
            builder.AddContent(28, option.Name);
            builder.CloseElement();
        }

        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();

        builder.OpenElement(29, "div");
        builder.AddAttribute(30, "style", "color: var(--text-muted); font-size: 0.85rem;");
        builder.AddContent(31, "Showing ");
        builder.OpenElement(32, "strong");
        builder.AddAttribute(33, "class", "text-light");
        // Counts the same filtered query that the list enumerates, so the number shown always
        // matches the cards rendered.
        builder.AddContent(34, FilteredCareers.Count());
        builder.CloseElement();
        builder.AddContent(35, " applicant(s)");
        builder.CloseElement();

        builder.CloseElement();

        builder.CloseRegion();
    }

    // Loading indicator, empty state or the list of application cards
    private void RenderCareerList(RenderTreeBuilder builder, int sequence)
    {
        builder.OpenRegion(sequence);

        // Loading takes precedence, so the empty-state message can appear only after LoadCareers
        // has finished and the filters leave nothing.
        if (_isLoading)
        {
            builder.AddMarkupContent(0, "<div style=\"padding: 3rem; text-align: center; color: var(--text-muted);\"><div class=\"spinner-border text-primary mb-2\" role=\"status\"></div>\r\n            <div>Loading career applications applied from your allotted constituencies...</div></div>");
        }
        else if (!FilteredCareers.Any())
        {
            builder.AddMarkupContent(1, "<div style=\"text-align: center; padding: 4rem 2rem; background: rgba(255, 255, 255, 0.02); border-radius: 12px; border: 1px dashed rgba(255, 255, 255, 0.1);\"><i class=\"bi bi-briefcase\" style=\"font-size: 2.5rem; display: block; margin-bottom: 0.75rem; color: rgba(255,255,255,0.2);\"></i>\r\n            <p style=\"color: var(--text-muted); margin: 0;\">No career applications found applied from your allotted assembly constituencies matching the filter.</p></div>");
        }
        else
        {
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "style", "display: grid; gap: 1rem;");
            foreach (var career in FilteredCareers)
            {
                // Every card is rendered through its own region with sequence 4, and
                // RenderCareerCard numbers its content from 0 inside it.
                RenderCareerCard(builder, 4, career);
            }
            builder.CloseElement();
        }

        builder.CloseRegion();
    }

    private void RenderCareerCard(RenderTreeBuilder builder, int sequence, Career career)
    {
        builder.OpenRegion(sequence);

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "style", "background-color: rgba(255, 255, 255, 0.03); padding: 1.25rem; border-radius: 12px; display: flex; align-items: center; justify-content: space-between; flex-wrap: wrap; gap: 1rem; border: 1px solid rgba(255, 255, 255, 0.05); transition: all 0.2s ease;");
        // This class is the hook for the hover rule that BuildRenderTree adds at the end of the
        // page.
        builder.AddAttribute(2, "class", "career-card");

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "style", "display: flex; flex-direction: column; gap: 0.5rem;");

        // Name, role and status badges
        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "style", "display: flex; align-items: center; gap: 0.75rem; flex-wrap: wrap;");
        builder.OpenElement(7, "span");
        builder.AddAttribute(8, "style", "font-weight: 600; font-size: 1.1rem; color: var(--text-main);");
        builder.AddContent(9, career.Name);
        builder.CloseElement();
        builder.OpenElement(10, "span");
        builder.AddAttribute(11, "style", "background: rgba(59, 130, 246, 0.15); color: #60a5fa; padding: 0.2rem 0.6rem; border-radius: 6px; font-size: 0.75rem; font-weight: 600; border: 1px solid rgba(59, 130, 246, 0.3);");
        builder.AddContent(12, career.AppliedFor);
        builder.CloseElement();
        // IsActive alone decides the badge, the same flag that the status tabs filter on: true
        // shows ACTIVE, false shows PENDING.
        if (career.IsActive)
        {
            builder.AddMarkupContent(13, "<span style=\"background: rgba(16, 185, 129, 0.15); color: #10b981; padding: 0.2rem 0.6rem; border-radius: 6px; font-size: 0.75rem; font-weight: 600; border: 1px solid rgba(16, 185, 129, 0.3);\">ACTIVE</span>");
        }
        else
        {
            builder.AddMarkupContent(14, "<span style=\"background: rgba(245, 158, 11, 0.15); color: #f59e0b; padding: 0.2rem 0.6rem; border-radius: 6px; font-size: 0.75rem; font-weight: 600; border: 1px solid rgba(245, 158, 11, 0.3);\">PENDING</span>");
        }
        // The constituency badge, and below it the district entry, appear only when the
        // application's navigation property is populated.
        if (career.AssemblyConstituency != null)
        {
            builder.OpenElement(15, "span");
            builder.AddAttribute(16, "style", "background: rgba(14, 165, 233, 0.15); color: #38bdf8; padding: 0.2rem 0.6rem; border-radius: 6px; font-size: 0.75rem; font-weight: 600; border: 1px solid rgba(14, 165, 233, 0.3);");
            builder.AddMarkupContent(17, "<i class=\"bi bi-geo-alt-fill me-1\"></i>Applied: ");
            builder.AddContent(18, career.AssemblyConstituency.Name);
            builder.CloseElement();
        }
        builder.CloseElement();

        // Contact and background details
        builder.OpenElement(19, "div");
        builder.AddAttribute(20, "style", "font-size: 0.85rem; color: var(--text-muted); display: flex; gap: 1.25rem; align-items: center; flex-wrap: wrap;");
        builder.OpenElement(21, "span");
        builder.AddMarkupContent(22, "<i class=\"bi bi-envelope me-1\"></i> ");
        builder.AddContent(23, career.Email);
        builder.CloseElement();
        builder.OpenElement(24, "span");
        builder.AddMarkupContent(25, "<i class=\"bi bi-telephone me-1\"></i> ");
        builder.AddContent(26, career.PhoneNo);
        builder.CloseElement();
        builder.OpenElement(27, "span");
        builder.AddMarkupContent(28, "<i class=\"bi bi-briefcase me-1\"></i> ");
        builder.AddContent(29, career.Experience);
        builder.CloseElement();
        if (career.District != null)
        {
            builder.OpenElement(30, "span");
            builder.AddMarkupContent(31, "<i class=\"bi bi-pin-map me-1 text-secondary\"></i> ");
            builder.AddContent(32, career.District.Name);
            builder.CloseElement();
        }
        builder.CloseElement();

        builder.CloseElement();

        // Row actions
        builder.OpenElement(33, "div");
        builder.AddAttribute(34, "style", "display: flex; align-items: center; gap: 0.75rem;");
        builder.OpenElement(35, "a");
        // Both links put the application Id into the route, so the details and edit pages work out
        // which record to load from the URL.
        builder.AddAttribute(36, "href", "/teamlead/careers/details/" + career.Id);
        builder.AddAttribute(37, "class", "btn");
        builder.AddAttribute(38, "style", "padding: 0.5rem 1.25rem; font-size: 0.85rem; background: rgba(59, 130, 246, 0.1); color: #60a5fa; border: 1px solid rgba(59, 130, 246, 0.2); text-decoration: none; border-radius: 8px; font-weight: 600;");
        builder.AddContent(39, "View Details");
        builder.CloseElement();
        builder.OpenElement(40, "a");
        builder.AddAttribute(41, "href", "/teamlead/careers/edit/" + career.Id);
        builder.AddAttribute(42, "class", "btn");
        builder.AddAttribute(43, "style", "padding: 0.5rem 1.25rem; font-size: 0.85rem; background: rgba(16, 185, 129, 0.1); color: #10b981; border: 1px solid rgba(16, 185, 129, 0.2); text-decoration: none; border-radius: 8px; font-weight: 600;");
        builder.AddContent(44, "Manage Status");
        builder.CloseElement();
        builder.OpenElement(45, "button");
        builder.AddAttribute(46, "class", "btn");
        builder.AddAttribute(47, "style", "padding: 0.5rem 1rem; font-size: 0.85rem; background: rgba(239, 68, 68, 0.05); color: #ef4444; border: 1px solid rgba(239, 68, 68, 0.1); border-radius: 8px;");
        // The lambda captures this card's career, so each trash button opens the confirmation for
        // its own row and does not delete anything yet.
        builder.AddAttribute(48, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ConfirmDeleteCareer(career)));
        builder.AddAttribute(49, "title", "Delete application");
        builder.AddMarkupContent(50, "<i class=\"bi bi-trash\"></i>");
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();

        builder.CloseRegion();
    }

    // Custom confirm pop-up shown before an application is removed
    private void RenderDeleteModal(RenderTreeBuilder builder, int sequence, Career career)
    {
        builder.OpenRegion(sequence);

        builder.OpenElement(0, "div");
        // The dark overlay fills the viewport and sits above the page content, which blocks the
        // cards while the confirmation is open.
        builder.AddAttribute(1, "style", "position: fixed; inset: 0; background: rgba(0,0,0,0.7); display: flex; align-items: center; justify-content: center; z-index: 9999; padding: 1rem;");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "style", "background: #1e293b; border: 1px solid rgba(255,255,255,0.1); border-radius: 12px; padding: 1.5rem; max-width: 450px; width: 100%;");
        builder.AddAttribute(4, "class", "animate-fade-in");
        builder.AddMarkupContent(5, "<h4 style=\"margin-top: 0; color: #ef4444; display: flex; align-items: center; gap: 0.5rem;\"><i class=\"bi bi-exclamation-triangle\"></i> Confirm Delete\r\n            </h4>");

        builder.OpenElement(6, "p");
        builder.AddAttribute(7, "style", "color: var(--text-muted); font-size: 0.95rem;");
        builder.AddContent(8, "Are you sure you want to delete the career application for ");
        builder.OpenElement(9, "strong");
        builder.AddAttribute(10, "class", "text-white");
        builder.AddContent(11, career.Name);
        builder.CloseElement();
        builder.AddContent(12, "? This action cannot be undone.");
        builder.CloseElement();

        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "style", "display: flex; justify-content: flex-end; gap: 0.75rem; margin-top: 1.5rem;");
        builder.OpenElement(15, "button");
        builder.AddAttribute(16, "class", "btn btn-secondary");
        // Cancel only clears the pending selection, and the re-render after the event removes the
        // modal.
        builder.AddAttribute(17, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CancelDelete));
        builder.AddContent(18, "Cancel");
        builder.CloseElement();
        builder.OpenElement(19, "button");
        builder.AddAttribute(20, "class", "btn btn-danger");
        // ExecuteDeleteCareer reads the stored _careerToDelete and not the career passed in here,
        // so the record it deletes is the one chosen by the trash button.
        builder.AddAttribute(21, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ExecuteDeleteCareer));
        builder.AddContent(22, "Delete");
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();

        builder.CloseElement();

        builder.CloseRegion();
    }

    /// <summary>
    /// Constituencies are awaited before applications, so the two service calls run one after the
    /// other and never overlap.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        // Fetch allotted constituencies for the Filter Dropdown
        await LoadConstituencyOptions();

        await LoadCareers();
    }

    private async Task LoadConstituencyOptions()
    {
        // Any exception from the service is caught and ignored, which leaves the dropdown showing
        // only the "All" option and lets LoadCareers still run.
        try
        {
            // Retrieves constituencies allotted to the current logged-in TeamLead
            var list = await PortalService.GetConstituenciesAsync();
            if (list != null && list.Any())
            {
                // Each service item is mapped to an Id and ConstituencyName pair and sorted
                // alphabetically, so the dropdown order comes from the names and not from the
                // service.
                _constituencyOptions = list
                    .Select(c => new ConstituencyOption(c.Id, c.ConstituencyName))
                    .OrderBy(c => c.Name)
                    .ToList();
            }
        }
        catch
        {
            // Fallback gracefully if the mapping fails
        }
    }

    private async Task LoadCareers()
    {
        // RenderCareerList reads this flag to choose between the spinner and the list.
        _isLoading = true;
        // Passing null parameters retrieves applications across ALL allotted constituencies
        _allCareers = await PortalService.GetTeamLeadCareersAsync(null, null);
        _isLoading = false;
    }

    /// <summary>
    /// Updates dashboard tab status.
    /// </summary>
    private void SetFilter(string status)
    {
        // Only the field changes here; the event callback that invoked this triggers the
        // re-render, and FilteredCareers picks up the new status.
        _filterStatus = status;
    }

    /// <summary>
    /// Updates the target constituency context when using the dynamic select menu.
    /// </summary>
    private void OnConstituencyFilterChanged(ChangeEventArgs e)
    {
        // For example "12" selects constituency 12, while "0" (the All option), an empty value or
        // non-numeric text all parse to nothing above zero and clear the filter.
        if (int.TryParse(e.Value?.ToString(), out var id) && id > 0)
        {
            _selectedConstituencyId = id;
        }
        else
        {
            _selectedConstituencyId = null; // Option "All Allotted"
        }
    }

    /// <summary>
    /// Applies Filter & Search query dynamically on the service layer data model.
    /// </summary>
    private IEnumerable<Career> FilteredCareers
    {
        // The filters are applied in a fixed order: status, then constituency, then search. Each
        // step narrows the result of the step before.
        get
        {
            // 1. Status Tab Filter
            IEnumerable<Career> query = _filterStatus switch
            {
                "active" => _allCareers.Where(c => c.IsActive),
                "inactive" => _allCareers.Where(c => !c.IsActive),
                _ => _allCareers
            };

            // 2. Constituency Filter
            if (_selectedConstituencyId.HasValue && _selectedConstituencyId.Value > 0)
            {
                // Matches on the application's foreign key and not on the navigation property, so
                // the filter still works when AssemblyConstituency is not loaded.
                query = query.Where(c => c.AssemblyConstituencyId == _selectedConstituencyId.Value);
            }

            // 3. Search Text Filter
            if (!string.IsNullOrWhiteSpace(_searchText))
            {
                // The search term is trimmed and lowercased once, and each field is lowercased in
                // turn, which gives a case-insensitive substring match: "  DevOps " becomes
                // "devops" and matches AppliedFor "Senior DevOps Engineer".
                var q = _searchText.Trim().ToLower();
                // A record passes if any one non-null field contains the term, so a phone fragment
                // or an address part is enough to match.
                query = query.Where(c =>
                    (c.Name != null && c.Name.ToLower().Contains(q)) ||
                    (c.Email != null && c.Email.ToLower().Contains(q)) ||
                    (c.PhoneNo != null && c.PhoneNo.ToLower().Contains(q)) ||
                    (c.AppliedFor != null && c.AppliedFor.ToLower().Contains(q)) ||
                    (c.EducationalQualification != null && c.EducationalQualification.ToLower().Contains(q)) ||
                    (c.Address != null && c.Address.ToLower().Contains(q)) ||
                    (c.AssemblyConstituency != null && c.AssemblyConstituency.Name.ToLower().Contains(q)));
            }

            // The query is deferred, so each enumeration (Count in the toolbar, Any and foreach in
            // the list) runs the filters again over _allCareers.
            return query;
        }
    }

    // Launch custom confirm pop-up modal instead of native browser confirm
    private void ConfirmDeleteCareer(Career career)
    {
        // Only stores the target and opens the modal; nothing is sent to the service until the
        // user confirms.
        _careerToDelete = career;
        _showDeleteModal = true;
    }

    private void CancelDelete()
    {
        // Clearing both fields hides the modal, because BuildRenderTree checks both before it
        // renders it.
        _careerToDelete = null;
        _showDeleteModal = false;
    }

    /// <summary>
    /// Executes the actual row purge call once confirmation is passed.
    /// </summary>
    private async Task ExecuteDeleteCareer()
    {
        // Guards against a Delete click when no application is pending, for example after the
        // state has already been cleared.
        if (_careerToDelete == null) return;

        // The delete is awaited before the modal state is cleared, so if the call throws, the
        // modal and the pending selection stay in place.
        await PortalService.DeleteTeamLeadCareerAsync(_careerToDelete.Id);
        _showDeleteModal = false;
        _careerToDelete = null;

        // The full list is fetched again instead of removing the item locally, so the page shows
        // whatever the service now returns for the team lead.
        await LoadCareers();
    }
}
