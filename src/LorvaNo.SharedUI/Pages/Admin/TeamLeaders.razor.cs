/*
 * Renders an admin page for managing users in the "TeamLead" role, using a hand-built Blazor
 * render tree. LoadData fills the lists and lookup maps that rendering reads: users, careers,
 * constituencies, districts, states, allocations, and name and career maps. Three independent
 * boolean flags control three modal overlays: direct creation, promotion from a Career record, and
 * constituency allocation. The allocation modal edits a working set of constituency ids and writes
 * only the differences against the loaded allocation snapshot when saved. Every successful create,
 * save or delete ends by calling LoadData, so the lists and maps are rebuilt from storage before
 * the next render.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Identity;
using LorvaNo.Application.Interfaces;
using LorvaNo.Domain.Entities;
using LorvaNo.Infrastructure.Data;

namespace LorvaNo.SharedUI.Pages.Admin
{
    /// <summary>
    /// Only users in the Admin role can reach this route, and the page renders inside AdminLayout;
    /// the markup comes from BuildRenderTree rather than a template.
    /// </summary>
    [Authorize(Roles = "Admin")]
    [Microsoft.AspNetCore.Components.Layout(typeof(LorvaNo.SharedUI.Layout.AdminLayout))]
    [Route("/admin/team-leaders")]
    public class TeamLeaders : ComponentBase
    {
        /// <summary>
        /// Injected services. The repositories are used only through GetAllAsync, GetByIdAsync,
        /// AddAsync, UpdateAsync and DeleteAsync in this class.
        /// </summary>
        [Inject] private NavigationManager NavigationManager { get; set; } = default!;
        [Inject] private IRepository<TeamLeaderConstituency> TeamLeadConstituencyRepo { get; set; } = default!;
        [Inject] private IRepository<State> StateRepo { get; set; } = default!;
        [Inject] private IRepository<District> DistrictRepo { get; set; } = default!;
        [Inject] private IRepository<AssemblyConstituency> ConstituencyRepo { get; set; } = default!;
        [Inject] private IRepository<Career> CareerRepo { get; set; } = default!;
        /// <summary>
        /// UserManager handles every account operation here: looking users up by role, email or
        /// name, creating accounts, changing role membership and deleting accounts.
        /// </summary>
        [Inject] private UserManager<ApplicationUser> UserManager { get; set; } = default!;

        /// <summary>
        /// Starts true so the first render shows the loading text until OnInitializedAsync has
        /// filled the lists; LoadData sets it false at the end.
        /// </summary>
        private bool _isLoading = true;
        /// <summary>
        /// Replaced on each LoadData with the current members of the "TeamLead" role, in whatever
        /// order UserManager returns them.
        /// </summary>
        private List<ApplicationUser> _teamLeaders = new();
        /// <summary>
        /// Holds every Career row returned by GetAllAsync, and the promotion dropdown lists all of
        /// them.
        /// </summary>
        private List<Career> _availableCareers = new();
        private List<AssemblyConstituency> _constituencies = new();
        private List<District> _districts = new();
        private List<State> _states = new();
        /// <summary>
        /// Snapshot of every allocation row, taken at the last LoadData. Row counts, modal
        /// preselection, the save diff and the delete cleanup all read this list rather than
        /// querying again.
        /// </summary>
        private List<TeamLeaderConstituency> _allAllocations = new();
        /// <summary>
        /// Keyed by Career.ApplicationUserId. A team leader whose user id is a key here gets the
        /// "From Career" badge; any other gets "Direct Admin".
        /// </summary>
        private Dictionary<string, Career> _careerMap = new();
        
        /// <summary>
        /// Constituency id to name. Allocations whose constituency id is missing from this map are
        /// left out of a row's allocated count.
        /// </summary>
        private Dictionary<int, string> _constituencyNameMap = new();
        /// <summary>
        /// District id to name, used for the label beside each constituency and as a second field
        /// the search box matches.
        /// </summary>
        private Dictionary<int, string> _districtNameMap = new();

        /// <summary>
        /// A single banner text that every action overwrites; nothing here clears it back to empty,
        /// so the last message stays until another replaces it.
        /// </summary>
        private string _message = string.Empty;

        // Add TeamLead via Direct Admin Form
        private bool _showAddDirectModal;
        /// <summary>
        /// The form binds straight to this entity, and SaveDirectTeamLead passes the same instance
        /// to CreateAsync. ToggleAddDirectModal swaps in a fresh one each time.
        /// </summary>
        private ApplicationUser _newDirect = new();
        /// <summary>
        /// Kept outside the entity because CreateAsync takes the password as a separate argument.
        /// </summary>
        private string _newDirectPassword = string.Empty;

        // Add TeamLead via Career Selection
        private bool _showAssignCareerModal;
        /// <summary>
        /// Zero means no applicant is chosen, matching the value of the "-- Select Applicant --"
        /// option. AssignCareerAsTeamLead rejects it.
        /// </summary>
        private int _selectedCareerId;
        private string _careerUsername = string.Empty;
        private string _careerPassword = string.Empty;

        // Allocation Modal
        private bool _showAllocateModal;
        /// <summary>
        /// Non-null only while the allocation modal is open; BuildRenderTree requires both this and
        /// the flag before it renders the modal.
        /// </summary>
        private ApplicationUser? _selectedTeamLead;
        /// <summary>
        /// Working selection edited by the checkboxes and bulk buttons. Nothing is stored until
        /// SaveConstituencyAllocations runs, and OpenAllocateModal replaces the set each time.
        /// </summary>
        private HashSet<int> _selectedConstituencyIds = new();
        
        // Filtering
        private int _selectedStateFilter = 0;
        /// <summary>
        /// Zero means all districts. OnStateFilterChanged resets it whenever the state changes.
        /// </summary>
        private int _selectedDistrictFilter = 0;
        /// <summary>
        /// Matched case-insensitively against both the constituency name and its district name;
        /// whitespace-only text is ignored.
        /// </summary>
        private string _searchQuery = string.Empty;

        /// <summary>
        /// Styles shared by several inputs, cancel buttons and column headers across the modals and
        /// table.
        /// </summary>
        private const string ModalInputStyle = "border: 1px solid rgba(255,255,255,0.15);";
        private const string CancelButtonStyle = "background: transparent; color: #94a3b8; border: 1px solid rgba(255,255,255,0.1);";
        private const string ColumnHeaderStyle = "padding: 13px 16px; color: #94a3b8; font-weight: 600; font-size: 0.78rem; text-transform: uppercase;";

        /// <summary>
        /// Each frame's sequence number is a fixed literal tied to its place in the code, and
        /// Blazor's diff uses it to match frames between renders. Loop bodies reuse the same
        /// numbers on every iteration. New frames should get their own constant numbers rather than
        /// computed ones, or updates may be matched to the wrong element.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // PageTitle takes its text through a ChildContent fragment, which sets the browser tab
            // title while this page is shown.
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Admin - Team Leaders")));
            builder.CloseComponent();

            // This container holds the header, banner and table. It is closed before any modal is
            // emitted, so each open modal is a sibling overlay placed after the page content.
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "checkout-container animate-fade-in");
            builder.AddAttribute(6, "style", "max-width: 1250px;");

            // Page header with the two add buttons
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "style", "display: flex; justify-content: space-between; align-items: center; margin-bottom: 2rem; flex-wrap: wrap; gap: 1rem;");
            builder.AddMarkupContent(9,
                "<div><h2 style=\"margin: 0; font-weight: 700;\">Team Leaders Management</h2>" +
                "<p style=\"color: var(--text-muted); margin: 0.25rem 0 0 0; font-size: 0.9rem;\">Manage Team Leaders, allocate multiple constituencies by State & District, or promote applicants from Careers</p></div>");
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "style", "display: flex; gap: 0.75rem;");

            // Opens the direct-creation form; the same toggle also clears any values left from a
            // previous attempt.
            builder.OpenElement(12, "button");
            builder.AddAttribute(13, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleAddDirectModal));
            builder.AddAttribute(14, "class", "btn");
            builder.AddAttribute(15, "style", "background: linear-gradient(135deg, #6366f1, #4f46e5); color: #fff; font-weight: 600; padding: 0.6rem 1.2rem; border-radius: 8px; border: none; font-size: 0.9rem;");
            builder.AddMarkupContent(16, "<i class=\"bi bi-person-plus-fill me-1\"></i> Add Direct TeamLeader");
            builder.CloseElement();

            // Opens the promotion form and resets the applicant, username and password fields.
            builder.OpenElement(18, "button");
            builder.AddAttribute(19, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleAssignCareerModal));
            builder.AddAttribute(20, "class", "btn");
            builder.AddAttribute(21, "style", "background: rgba(16, 185, 129, 0.15); color: #10b981; border: 1px solid rgba(16, 185, 129, 0.3); font-weight: 600; padding: 0.6rem 1.2rem; border-radius: 8px; font-size: 0.9rem;");
            builder.AddMarkupContent(22, "<i class=\"bi bi-briefcase-fill me-1\"></i> Assign from Careers");
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();

            // The banner appears only when some action has set a message.
            if (!string.IsNullOrEmpty(_message))
            {
                builder.OpenElement(23, "div");
                builder.AddAttribute(24, "class", "alert alert-info mb-4");
                builder.AddAttribute(25, "style", "background: rgba(59, 130, 246, 0.15); color: #60a5fa; border: 1px solid rgba(59, 130, 246, 0.3); border-radius: 10px;");
                builder.AddContent(26, _message);
                builder.CloseElement();
            }

            // Exactly one of three bodies renders: loading text while data loads, an empty-state
            // note when the role has no members, or the table.
            if (_isLoading)
            {
                builder.AddMarkupContent(27, "<p style=\"color: var(--text-muted);\">Loading Team Leaders...</p>");
            }
            else if (!_teamLeaders.Any())
            {
                builder.AddMarkupContent(28,
                    "<div style=\"text-center; padding: 3rem 2rem; background: rgba(255, 255, 255, 0.02); border-radius: 12px; border: 1px dashed rgba(255, 255, 255, 0.1);\">" +
                    "<p style=\"color: var(--text-muted); margin: 0;\">No Team Leaders created yet. Use the buttons above to add or assign a Team Leader.</p></div>");
            }
            else
            {
                builder.OpenElement(29, "div");
                builder.AddAttribute(30, "style", "overflow-x: auto; border-radius: 10px; border: 1px solid rgba(255, 255, 255, 0.08);");
                builder.OpenElement(31, "table");
                builder.AddAttribute(32, "style", "width: 100%; border-collapse: collapse; background-color: #1a1d23; color: #f3f4f6;");
                // The header row is a single markup string; ColumnHeaderStyle is interpolated into
                // each cell, with only the text alignment differing.
                builder.AddMarkupContent(33,
                    "<thead><tr style=\"background-color: #111318; border-bottom: 2px solid rgba(255, 255, 255, 0.12);\">" +
                    $"<th style=\"{ColumnHeaderStyle} text-align: left;\">Name</th>" +
                    $"<th style=\"{ColumnHeaderStyle} text-align: left;\">Email</th>" +
                    $"<th style=\"{ColumnHeaderStyle} text-align: left;\">Phone</th>" +
                    $"<th style=\"{ColumnHeaderStyle} text-align: left;\">Source</th>" +
                    $"<th style=\"{ColumnHeaderStyle} text-align: left;\">Allotted Constituencies</th>" +
                    $"<th style=\"{ColumnHeaderStyle} text-align: right;\">Actions</th></tr></thead>");

                builder.OpenElement(34, "tbody");
                // One row per team leader, in the order LoadData stored them.
                foreach (var tl in _teamLeaders)
                {
                    // Builds the list of resolvable allocated constituency names for this user;
                    // only its Count is shown in the row.
                    var allocatedNames = GetAllocatedConstituencyNames(tl.Id);

                    builder.OpenElement(35, "tr");
                    builder.AddAttribute(36, "style", "border-bottom: 1px solid rgba(255, 255, 255, 0.05);");

                    builder.OpenElement(37, "td");
                    builder.AddAttribute(38, "style", "padding: 12px 16px; font-weight: 600;");
                    builder.AddContent(39, tl.CustomerName);
                    builder.CloseElement();

                    builder.OpenElement(41, "td");
                    builder.AddAttribute(42, "style", "padding: 12px 16px; color: #94a3b8;");
                    builder.AddContent(43, tl.Email);
                    builder.CloseElement();

                    builder.OpenElement(45, "td");
                    builder.AddAttribute(46, "style", "padding: 12px 16px; color: #94a3b8;");
                    // Users without a phone number show a dash instead of an empty cell.
                    builder.AddContent(47, tl.PhoneNumber ?? "—");
                    builder.CloseElement();

                    builder.OpenElement(49, "td");
                    builder.AddAttribute(50, "style", "padding: 12px 16px;");
                    // A user created through AssignCareerAsTeamLead has its id written to
                    // Career.ApplicationUserId, so after the reload it is found in _careerMap
                    // here.
                    if (_careerMap.ContainsKey(tl.Id))
                    {
                        builder.AddMarkupContent(51, "<span class=\"badge\" style=\"background: rgba(16, 185, 129, 0.15); color: #10b981; border: 1px solid rgba(16, 185, 129, 0.3);\">From Career</span>");
                    }
                    else
                    {
                        builder.AddMarkupContent(52, "<span class=\"badge\" style=\"background: rgba(99, 102, 241, 0.15); color: #818cf8; border: 1px solid rgba(99, 102, 241, 0.3);\">Direct Admin</span>");
                    }
                    builder.CloseElement();

                    builder.OpenElement(54, "td");
                    builder.AddAttribute(55, "style", "padding: 12px 16px;");
                    // A user with no resolvable allocation shows "None Allotted"; otherwise a
                    // badge shows how many were found.
                    if (allocatedNames.Any())
                    {
                        builder.OpenElement(56, "div");
                        builder.AddAttribute(57, "style", "display: flex; flex-wrap: wrap; gap: 0.35rem; max-width: 320px;");
                        builder.OpenElement(58, "span");
                        builder.AddAttribute(59, "class", "badge");
                        builder.AddAttribute(60, "style", "background: rgba(245, 158, 11, 0.2); color: #f59e0b; border: 1px solid rgba(245, 158, 11, 0.4); font-size: 0.8rem; font-weight: 700;");
                        builder.AddMarkupContent(61, "🏛\uFE0F ");
                        builder.AddContent(62, allocatedNames.Count);
                        builder.AddMarkupContent(63, " Allocated");
                        builder.CloseElement();
                        builder.CloseElement();
                    }
                    else
                    {
                        builder.AddMarkupContent(64, "<span style=\"color: #64748b; font-size: 0.85rem; font-style: italic;\">None Allotted</span>");
                    }
                    builder.CloseElement();

                    builder.OpenElement(66, "td");
                    builder.AddAttribute(67, "style", "padding: 12px 16px; text-align: right;");
                    builder.OpenElement(68, "div");
                    builder.AddAttribute(69, "style", "display: flex; justify-content: flex-end; gap: 0.5rem;");

                    // Links to a separate per-user page whose path ends with the user's id.
                    builder.OpenElement(70, "a");
                    builder.AddAttribute(71, "href", "/admin/team-leaders/constituencies/" + tl.Id);
                    builder.AddAttribute(72, "class", "btn btn-sm");
                    builder.AddAttribute(73, "style", "background: rgba(99, 102, 241, 0.15); color: #818cf8; border: 1px solid rgba(99, 102, 241, 0.3); text-decoration: none;");
                    builder.AddMarkupContent(74, "<i class=\"bi bi-eye me-1\"></i> View Allotted");
                    builder.CloseElement();

                    builder.OpenElement(76, "button");
                    builder.AddAttribute(77, "class", "btn btn-sm");
                    builder.AddAttribute(78, "style", "background: rgba(245, 158, 11, 0.15); color: #f59e0b; border: 1px solid rgba(245, 158, 11, 0.3);");
                    // The lambda captures the loop variable tl. A C# foreach creates a new
                    // variable each iteration, so each Allocate button opens the modal for its own
                    // row.
                    builder.AddAttribute(79, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenAllocateModal(tl)));
                    builder.AddMarkupContent(80, "<i class=\"bi bi-geo-alt me-1\"></i> Allocate");
                    builder.CloseElement();

                    builder.OpenElement(82, "button");
                    builder.AddAttribute(83, "class", "btn btn-sm");
                    builder.AddAttribute(84, "style", "background: rgba(239, 68, 68, 0.15); color: #ef4444; border: 1px solid rgba(239, 68, 68, 0.3);");
                    // Runs DeleteTeamLead right away for this row's user, which removes the role,
                    // the allocations and then the account.
                    builder.AddAttribute(85, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DeleteTeamLead(tl)));
                    builder.AddMarkupContent(86, "<i class=\"bi bi-trash me-1\"></i> Remove");
                    builder.CloseElement();

                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();

            // Both checks are needed because RenderAllocateModal reads _selectedTeamLead with a
            // null-forgiving operator.
            if (_showAllocateModal && _selectedTeamLead != null)
            {
                RenderAllocateModal(builder);
            }

            // The three modal flags are independent; each renders its overlay when set, in this
            // order.
            if (_showAddDirectModal)
            {
                RenderAddDirectModal(builder);
            }

            if (_showAssignCareerModal)
            {
                RenderAssignCareerModal(builder);
            }
        }

        /// <summary>
        /// Builds the allocation overlay. The panel is a flex column capped at 88% of the viewport
        /// height, so the checklist grows and scrolls inside it while the filters and footer stay
        /// in view.
        /// </summary>
        private void RenderAllocateModal(RenderTreeBuilder builder)
        {
            builder.OpenElement(87, "div");
            builder.AddAttribute(88, "style", "position: fixed; inset: 0; background: rgba(0,0,0,0.75); backdrop-filter: blur(5px); display: flex; align-items: center; justify-content: center; z-index: 1000;");
            builder.OpenElement(89, "div");
            builder.AddAttribute(90, "style", "background: #1a1d23; border: 1px solid rgba(255,255,255,0.1); border-radius: 16px; width: 100%; max-width: 750px; max-height: 88vh; padding: 2rem; display: flex; flex-direction: column;");

            builder.OpenElement(91, "div");
            builder.AddAttribute(92, "style", "margin-bottom: 1rem;");
            builder.AddMarkupContent(93, "<h3 style=\"margin: 0; font-weight: 700;\">Allocate Constituencies</h3>");
            builder.OpenElement(94, "p");
            builder.AddAttribute(95, "style", "color: #94a3b8; font-size: 0.88rem; margin: 0.25rem 0 0 0;");
            builder.AddMarkupContent(96, "Filter by State & District to allocate constituencies to ");
            builder.OpenElement(97, "strong");
            // Safe to dereference only because BuildRenderTree calls this method after checking
            // that _selectedTeamLead is not null.
            builder.AddContent(98, _selectedTeamLead!.CustomerName);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // Filters
            builder.OpenElement(100, "div");
            builder.AddAttribute(101, "style", "display: grid; grid-template-columns: 1fr 1fr 1.2fr; gap: 0.75rem; margin-bottom: 1rem;");

            builder.OpenElement(102, "div");
            builder.AddMarkupContent(103, "<label style=\"display: block; margin-bottom: 0.25rem; color: #94a3b8; font-size: 0.8rem; font-weight: 600;\">State</label>");
            // The state select uses a manual handler rather than a binder, because a state change
            // must also reset the district filter.
            builder.OpenElement(104, "select");
            builder.AddAttribute(105, "value", _selectedStateFilter);
            builder.AddAttribute(106, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnStateFilterChanged));
            builder.AddAttribute(107, "class", "form-select bg-transparent text-light");
            builder.AddAttribute(108, "style", "border: 1px solid rgba(255,255,255,0.15); font-size: 0.85rem;");
            builder.OpenElement(109, "option");
            builder.AddAttribute(110, "value", "0");
            builder.AddAttribute(111, "class", "text-dark");
            builder.AddContent(112, "All States");
            builder.CloseElement();
            foreach (var state in _states)
            {
                builder.OpenElement(113, "option");
                builder.AddAttribute(114, "value", state.Id);
                builder.AddAttribute(115, "class", "text-dark");
                builder.AddContent(116, state.Name);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(118, "div");
            builder.AddMarkupContent(119, "<label style=\"display: block; margin-bottom: 0.25rem; color: #94a3b8; font-size: 0.8rem; font-weight: 600;\">District</label>");
            builder.OpenElement(120, "select");
            builder.AddAttribute(121, "class", "form-select bg-transparent text-light");
            builder.AddAttribute(122, "style", "border: 1px solid rgba(255,255,255,0.15); font-size: 0.85rem;");
            // A two-way binding: the binder parses the posted value to an int and writes the
            // field. SetUpdatesAttributeName tells Blazor that the browser itself changes "value",
            // so the diff keeps it in sync.
            builder.AddAttribute(123, "value", BindConverter.FormatValue(_selectedDistrictFilter));
            builder.AddAttribute(124, "onchange", EventCallback.Factory.CreateBinder(this, (int value) => _selectedDistrictFilter = value, _selectedDistrictFilter));
            builder.SetUpdatesAttributeName("value");
            builder.OpenElement(125, "option");
            builder.AddAttribute(126, "value", "0");
            builder.AddAttribute(127, "class", "text-dark");
            builder.AddContent(128, "All Districts");
            builder.CloseElement();
            // Only districts of the chosen state are offered; with state 0 every district is
            // listed.
            foreach (var district in FilteredDistrictsForDropdown)
            {
                builder.OpenElement(129, "option");
                builder.AddAttribute(130, "value", district.Id);
                builder.AddAttribute(131, "class", "text-dark");
                builder.AddContent(132, district.Name);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(134, "div");
            builder.AddMarkupContent(135, "<label style=\"display: block; margin-bottom: 0.25rem; color: #94a3b8; font-size: 0.8rem; font-weight: 600;\">Search Name</label>");
            builder.OpenElement(136, "input");
            builder.AddAttribute(137, "type", "text");
            builder.AddAttribute(138, "placeholder", "🔍 Search constituency...");
            builder.AddAttribute(139, "class", "form-control bg-transparent text-light");
            builder.AddAttribute(140, "style", "border: 1px solid rgba(255,255,255,0.15); font-size: 0.85rem;");
            // Bound to oninput rather than onchange, so the list filters again on every keystroke
            // instead of when the field loses focus.
            builder.AddAttribute(141, "value", BindConverter.FormatValue(_searchQuery));
            builder.AddAttribute(142, "oninput", EventCallback.Factory.CreateBinder(this, (string value) => _searchQuery = value, _searchQuery));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();

            // Count and bulk selection
            builder.OpenElement(144, "div");
            builder.AddAttribute(145, "style", "display: flex; justify-content: space-between; align-items: center; margin-bottom: 0.75rem;");
            builder.OpenElement(146, "span");
            builder.AddAttribute(147, "style", "font-size: 0.82rem; color: #94a3b8;");
            builder.AddMarkupContent(148, "Showing ");
            builder.OpenElement(149, "strong");
            // FilteredConstituencies is a lazily built query, so this Count, the Any check and the
            // foreach below each run the full filter again.
            builder.AddContent(150, FilteredConstituencies.Count());
            builder.CloseElement();
            builder.AddMarkupContent(151, " constituency(ies)");
            builder.CloseElement();

            builder.OpenElement(153, "div");
            builder.AddAttribute(154, "style", "display: flex; gap: 0.5rem;");
            builder.OpenElement(155, "button");
            builder.AddAttribute(156, "class", "btn btn-sm");
            builder.AddAttribute(157, "style", "background: rgba(59, 130, 246, 0.15); color: #60a5fa; border: 1px solid rgba(59, 130, 246, 0.3); font-size: 0.78rem;");
            // Bulk actions affect only the constituencies that are currently visible; selections
            // hidden by the filters stay as they are.
            builder.AddAttribute(158, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SelectAllFiltered));
            builder.AddMarkupContent(159, "✓ Select All Filtered");
            builder.CloseElement();
            builder.OpenElement(161, "button");
            builder.AddAttribute(162, "class", "btn btn-sm");
            builder.AddAttribute(163, "style", "background: rgba(239, 68, 68, 0.15); color: #ef4444; border: 1px solid rgba(239, 68, 68, 0.3); font-size: 0.78rem;");
            builder.AddAttribute(164, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, DeselectAllFiltered));
            builder.AddMarkupContent(165, "✗ Deselect All Filtered");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // Constituency checklist
            builder.OpenElement(167, "div");
            builder.AddAttribute(168, "style", "flex-grow: 1; overflow-y: auto; border: 1px solid rgba(255,255,255,0.08); border-radius: 10px; padding: 1rem; background: rgba(0,0,0,0.2); margin-bottom: 1.5rem;");
            // An empty result means no constituency passed all the active filters, not that none
            // exist.
            if (!FilteredConstituencies.Any())
            {
                builder.AddMarkupContent(169, "<p style=\"color: #94a3b8; margin: 1rem 0; text-align: center; font-size: 0.9rem;\">No constituencies found matching the selected State / District / Search filter.</p>");
            }
            else
            {
                builder.OpenElement(170, "div");
                builder.AddAttribute(171, "style", "display: grid; grid-template-columns: repeat(auto-fill, minmax(220px, 1fr)); gap: 0.75rem;");
                foreach (var c in FilteredConstituencies)
                {
                    // The same membership test drives the checkbox state and the amber highlight
                    // of the label.
                    bool isSelected = _selectedConstituencyIds.Contains(c.Id);
                    var background = isSelected ? "rgba(245, 158, 11, 0.12)" : "rgba(255,255,255,0.02)";
                    var border = isSelected ? "rgba(245, 158, 11, 0.3)" : "rgba(255,255,255,0.05)";

                    builder.OpenElement(172, "label");
                    builder.AddAttribute(173, "style", $"display: flex; align-items: center; gap: 0.6rem; padding: 0.5rem 0.75rem; border-radius: 8px; background: {background}; border: 1px solid {border}; cursor: pointer; transition: all 0.2s;");
                    builder.OpenElement(174, "input");
                    builder.AddAttribute(175, "type", "checkbox");
                    builder.AddAttribute(176, "checked", isSelected);
                    // The lambda captures this iteration's c. The checkbox change event carries a
                    // bool in e.Value, which ToggleConstituencySelection reads.
                    builder.AddAttribute(177, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => ToggleConstituencySelection(c.Id, e.Value)));
                    builder.AddAttribute(178, "style", "accent-color: #f59e0b; width: 16px; height: 16px;");
                    builder.CloseElement();
                    builder.OpenElement(180, "span");
                    builder.AddAttribute(181, "style", "font-size: 0.88rem; font-weight: 500;");
                    builder.AddContent(182, c.Name);
                    builder.CloseElement();
                    builder.OpenElement(184, "span");
                    builder.AddAttribute(185, "style", "font-size: 0.75rem; color: #94a3b8; margin-left: auto;");
                    builder.AddContent(186, "(");
                    // Shows the district name in parentheses; an unknown district id yields an
                    // empty string, which renders as "()".
                    builder.AddContent(187, GetDistrictName(c.DistrictId));
                    builder.AddContent(188, ")");
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
            builder.CloseElement();

            // Footer
            builder.OpenElement(190, "div");
            builder.AddAttribute(191, "style", "display: flex; justify-content: space-between; align-items: center;");
            builder.OpenElement(192, "span");
            builder.AddAttribute(193, "style", "font-size: 0.88rem; color: #f59e0b; font-weight: 700;");
            builder.AddMarkupContent(194, "Total Selected: ");
            // Counts the whole working set, including selections hidden by the current filters, so
            // it can be larger than the visible checked count.
            builder.AddContent(195, _selectedConstituencyIds.Count);
            builder.AddMarkupContent(196, " constituencies");
            builder.CloseElement();
            builder.OpenElement(198, "div");
            builder.AddAttribute(199, "style", "display: flex; gap: 0.75rem;");
            builder.OpenElement(200, "button");
            // Cancel discards the working selection without touching stored allocations.
            builder.AddAttribute(201, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseAllocateModal));
            builder.AddAttribute(202, "class", "btn");
            builder.AddAttribute(203, "style", CancelButtonStyle);
            builder.AddContent(204, "Cancel");
            builder.CloseElement();
            builder.OpenElement(206, "button");
            // Writes the difference between the working set and the snapshot, then reloads.
            builder.AddAttribute(207, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveConstituencyAllocations));
            builder.AddAttribute(208, "class", "btn btn-warning");
            builder.AddAttribute(209, "style", "background: #f59e0b; border: none; color: #1e1e24; font-weight: 700;");
            builder.AddContent(210, "Save Allocations");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Builds the direct-creation form. Every input is bound with onchange, so each field's
        /// value reaches _newDirect when the field changes, not on each keystroke.
        /// </summary>
        private void RenderAddDirectModal(RenderTreeBuilder builder)
        {
            builder.OpenElement(211, "div");
            builder.AddAttribute(212, "style", "position: fixed; inset: 0; background: rgba(0,0,0,0.7); backdrop-filter: blur(5px); display: flex; align-items: center; justify-content: center; z-index: 1000;");
            builder.OpenElement(213, "div");
            builder.AddAttribute(214, "style", "background: #1a1d23; border: 1px solid rgba(255,255,255,0.1); border-radius: 16px; width: 100%; max-width: 500px; padding: 2rem;");
            builder.AddMarkupContent(215, "<h3 style=\"margin-top: 0; margin-bottom: 1.5rem; font-weight: 700;\">Add Direct Team Leader</h3>");

            builder.OpenElement(216, "div");
            builder.AddAttribute(217, "style", "margin-bottom: 1rem;");
            builder.AddMarkupContent(218, "<label style=\"display: block; margin-bottom: 0.5rem; color: #94a3b8; font-size: 0.85rem;\">Full Name</label>");
            builder.OpenElement(219, "input");
            builder.AddAttribute(220, "type", "text");
            builder.AddAttribute(221, "class", "form-control bg-transparent text-light");
            builder.AddAttribute(222, "style", ModalInputStyle);
            builder.AddAttribute(223, "placeholder", "John Doe");
            builder.AddAttribute(224, "value", BindConverter.FormatValue(_newDirect.CustomerName));
            builder.AddAttribute(225, "onchange", EventCallback.Factory.CreateBinder(this, (string value) => _newDirect.CustomerName = value, _newDirect.CustomerName));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(227, "div");
            builder.AddAttribute(228, "style", "margin-bottom: 1rem;");
            builder.AddMarkupContent(229, "<label style=\"display: block; margin-bottom: 0.5rem; color: #94a3b8; font-size: 0.85rem;\">Email Address</label>");
            builder.OpenElement(230, "input");
            builder.AddAttribute(231, "type", "email");
            builder.AddAttribute(232, "class", "form-control bg-transparent text-light");
            builder.AddAttribute(233, "style", ModalInputStyle);
            builder.AddAttribute(234, "placeholder", "teamlead@company.com");
            builder.AddAttribute(235, "value", BindConverter.FormatValue(_newDirect.Email));
            builder.AddAttribute(236, "onchange", EventCallback.Factory.CreateBinder(this, (string value) => _newDirect.Email = value, _newDirect.Email));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(238, "div");
            builder.AddAttribute(239, "style", "margin-bottom: 1rem;");
            builder.AddMarkupContent(240, "<label style=\"display: block; margin-bottom: 0.5rem; color: #94a3b8; font-size: 0.85rem;\">Phone Number</label>");
            builder.OpenElement(241, "input");
            builder.AddAttribute(242, "type", "tel");
            // These length limits are browser-side attributes; SaveDirectTeamLead itself checks
            // only that the phone number is not blank.
            builder.AddAttribute(243, "minlength", "10");
            builder.AddAttribute(244, "maxlength", "15");
            builder.AddAttribute(245, "class", "form-control bg-transparent text-light");
            builder.AddAttribute(246, "style", ModalInputStyle);
            builder.AddAttribute(247, "placeholder", "9876543210");
            builder.AddAttribute(248, "value", BindConverter.FormatValue(_newDirect.PhoneNumber));
            builder.AddAttribute(249, "onchange", EventCallback.Factory.CreateBinder(this, (string value) => _newDirect.PhoneNumber = value, _newDirect.PhoneNumber));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(251, "div");
            builder.AddAttribute(252, "style", "margin-bottom: 1.5rem;");
            builder.AddMarkupContent(253, "<label style=\"display: block; margin-bottom: 0.5rem; color: #94a3b8; font-size: 0.85rem;\">Password</label>");
            builder.OpenElement(254, "input");
            builder.AddAttribute(255, "type", "password");
            builder.AddAttribute(256, "class", "form-control bg-transparent text-light");
            builder.AddAttribute(257, "style", ModalInputStyle);
            builder.AddAttribute(258, "placeholder", "••••••••");
            builder.AddAttribute(259, "value", BindConverter.FormatValue(_newDirectPassword));
            builder.AddAttribute(260, "onchange", EventCallback.Factory.CreateBinder(this, (string value) => _newDirectPassword = value, _newDirectPassword));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(262, "div");
            builder.AddAttribute(263, "style", "display: flex; justify-content: flex-end; gap: 0.75rem;");
            builder.OpenElement(264, "button");
            // Cancel calls the same toggle as the header button, which closes the modal and resets
            // the form.
            builder.AddAttribute(265, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleAddDirectModal));
            builder.AddAttribute(266, "class", "btn");
            builder.AddAttribute(267, "style", CancelButtonStyle);
            builder.AddContent(268, "Cancel");
            builder.CloseElement();
            builder.OpenElement(270, "button");
            builder.AddAttribute(271, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveDirectTeamLead));
            builder.AddAttribute(272, "class", "btn btn-primary");
            builder.AddAttribute(273, "style", "background: #4f46e5; border: none;");
            builder.AddContent(274, "Create TeamLeader");
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Builds the promotion form: a Career dropdown plus the username and password for the new
        /// login. Name, email and phone come from the Career record.
        /// </summary>
        private void RenderAssignCareerModal(RenderTreeBuilder builder)
        {
            builder.OpenElement(275, "div");
            builder.AddAttribute(276, "style", "position: fixed; inset: 0; background: rgba(0,0,0,0.7); backdrop-filter: blur(5px); display: flex; align-items: center; justify-content: center; z-index: 1000;");
            builder.OpenElement(277, "div");
            builder.AddAttribute(278, "style", "background: #1a1d23; border: 1px solid rgba(255,255,255,0.1); border-radius: 16px; width: 100%; max-width: 550px; padding: 2rem;");
            builder.AddMarkupContent(279, "<h3 style=\"margin-top: 0; margin-bottom: 1.5rem; font-weight: 700;\">Promote Person from Careers</h3>");

            builder.OpenElement(280, "div");
            builder.AddAttribute(281, "style", "margin-bottom: 1rem;");
            builder.AddMarkupContent(282, "<label style=\"display: block; margin-bottom: 0.5rem; color: #94a3b8; font-size: 0.85rem;\">Select Career Applicant</label>");
            builder.OpenElement(283, "select");
            builder.AddAttribute(284, "class", "form-select bg-transparent text-light");
            builder.AddAttribute(285, "style", ModalInputStyle);
            // Bound as an int; option values are Career ids, with 0 for the placeholder.
            builder.AddAttribute(286, "value", BindConverter.FormatValue(_selectedCareerId));
            builder.AddAttribute(287, "onchange", EventCallback.Factory.CreateBinder(this, (int value) => _selectedCareerId = value, _selectedCareerId));
            builder.SetUpdatesAttributeName("value");
            builder.OpenElement(288, "option");
            builder.AddAttribute(289, "value", "0");
            builder.AddAttribute(290, "class", "text-dark");
            builder.AddContent(291, "-- Select Applicant --");
            builder.CloseElement();
            // Each option reads like "Name (AppliedFor - Email)", built from separate content
            // frames.
            foreach (var career in _availableCareers)
            {
                builder.OpenElement(292, "option");
                builder.AddAttribute(293, "value", career.Id);
                builder.AddAttribute(294, "class", "text-dark");
                builder.AddContent(295, career.Name);
                builder.AddContent(296, " (");
                builder.AddContent(297, career.AppliedFor);
                builder.AddContent(298, " - ");
                builder.AddContent(299, career.Email);
                builder.AddContent(300, ")");
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(302, "div");
            builder.AddAttribute(303, "style", "margin-bottom: 1rem;");
            builder.AddMarkupContent(304, "<label style=\"display: block; margin-bottom: 0.5rem; color: #94a3b8; font-size: 0.85rem;\">Username for Login</label>");
            builder.OpenElement(305, "input");
            builder.AddAttribute(306, "type", "text");
            builder.AddAttribute(307, "class", "form-control bg-transparent text-light");
            builder.AddAttribute(308, "style", ModalInputStyle);
            builder.AddAttribute(309, "placeholder", "username");
            builder.AddAttribute(310, "value", BindConverter.FormatValue(_careerUsername));
            builder.AddAttribute(311, "onchange", EventCallback.Factory.CreateBinder(this, (string value) => _careerUsername = value, _careerUsername));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(313, "div");
            builder.AddAttribute(314, "style", "margin-bottom: 1.5rem;");
            builder.AddMarkupContent(315, "<label style=\"display: block; margin-bottom: 0.5rem; color: #94a3b8; font-size: 0.85rem;\">Password for Login</label>");
            builder.OpenElement(316, "input");
            builder.AddAttribute(317, "type", "password");
            builder.AddAttribute(318, "class", "form-control bg-transparent text-light");
            builder.AddAttribute(319, "style", ModalInputStyle);
            builder.AddAttribute(320, "placeholder", "••••••••");
            builder.AddAttribute(321, "value", BindConverter.FormatValue(_careerPassword));
            builder.AddAttribute(322, "onchange", EventCallback.Factory.CreateBinder(this, (string value) => _careerPassword = value, _careerPassword));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(324, "div");
            builder.AddAttribute(325, "style", "display: flex; justify-content: flex-end; gap: 0.75rem;");
            builder.OpenElement(326, "button");
            builder.AddAttribute(327, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleAssignCareerModal));
            builder.AddAttribute(328, "class", "btn");
            builder.AddAttribute(329, "style", CancelButtonStyle);
            builder.AddContent(330, "Cancel");
            builder.CloseElement();
            builder.OpenElement(332, "button");
            // Creates the account and links it back to the chosen Career record.
            builder.AddAttribute(333, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, AssignCareerAsTeamLead));
            builder.AddAttribute(334, "class", "btn btn-success");
            builder.AddAttribute(335, "style", "background: #10b981; border: none;");
            builder.AddContent(336, "Promote to TeamLeader");
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// The page has no data until this finishes; until then the first render shows the loading
        /// text.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await LoadData();
        }

        /// <summary>
        /// Rebuilds all page state from storage. It loads users in the role, careers,
        /// constituencies, districts, states and allocations one after another, sorting the
        /// geographic lists by name. The name maps and career map are built only after their source
        /// lists are filled, because the maps are derived from those lists. This runs on first load
        /// and after every successful change.
        /// </summary>
        private async Task LoadData()
        {
            _isLoading = true;
            // The lookup maps are cleared because they are filled by key; the lists below are
            // replaced wholesale.
            _teamLeaders.Clear();
            _careerMap.Clear();
            _constituencyNameMap.Clear();
            _districtNameMap.Clear();

            // The role name must match the one used by AddToRoleAsync and RemoveFromRoleAsync
            // below, or users would not show up here.
            var tlUsers = await UserManager.GetUsersInRoleAsync("TeamLead");
            _teamLeaders = tlUsers.ToList();

            var allCareers = await CareerRepo.GetAllAsync();
            _availableCareers = allCareers.ToList();

            var allConstituencies = await ConstituencyRepo.GetAllAsync();
            // Sorting here fixes the display order of the checklist, the district dropdown and the
            // state dropdown.
            _constituencies = allConstituencies.OrderBy(c => c.Name).ToList();

            var allDistricts = await DistrictRepo.GetAllAsync();
            _districts = allDistricts.OrderBy(d => d.Name).ToList();

            var allStates = await StateRepo.GetAllAsync();
            _states = allStates.OrderBy(s => s.Name).ToList();

            var allAlloc = await TeamLeadConstituencyRepo.GetAllAsync();
            _allAllocations = allAlloc.ToList();

            // Later entries with the same id overwrite earlier ones, so each id maps to exactly
            // one name.
            foreach (var d in _districts) _districtNameMap[d.Id] = d.Name;
            foreach (var c in _constituencies) _constituencyNameMap[c.Id] = c.Name;

            // Careers with no linked user are skipped. If two careers point to the same user, the
            // one later in the list wins.
            foreach (var c in _availableCareers)
            {
                if (!string.IsNullOrEmpty(c.ApplicationUserId))
                    _careerMap[c.ApplicationUserId] = c;
            }

            _isLoading = false;
        }

        /// <summary>
        /// Filters the snapshot to one user, maps to constituency ids, and keeps only ids with a
        /// known name. For example, allocations to ids 3, 7 and 9 where the map knows only 3 and 7
        /// return two names, so the row shows 2.
        /// </summary>
        private List<string> GetAllocatedConstituencyNames(string teamLeadUserId)
        {
            return _allAllocations
                .Where(a => a.TeamLeadUserId == teamLeadUserId)
                .Select(a => a.AssemblyConstituencyId)
                .Where(id => _constituencyNameMap.ContainsKey(id))
                .Select(id => _constituencyNameMap[id])
                .ToList();
        }

        /// <summary>
        /// Returns an empty string for an unknown district id, so such constituencies match a
        /// search only by their own name.
        /// </summary>
        private string GetDistrictName(int districtId)
        {
            if (_districtNameMap.TryGetValue(districtId, out var name))
                return name;
            return string.Empty;
        }

        // Filtered dropdown and list properties
        private IEnumerable<District> FilteredDistrictsForDropdown =>
            _selectedStateFilter == 0
                ? _districts
                : _districts.Where(d => d.StateId == _selectedStateFilter);

        /// <summary>
        /// The filters narrow the list in turn and are composed lazily. For example, state 2 with
        /// districts 10 and 11, district filter 11 and search "nor" yields constituencies in
        /// district 11 whose name or district name contains "nor" in any case. A district outside
        /// the chosen state would give an empty list, which the reset in OnStateFilterChanged
        /// avoids.
        /// </summary>
        private IEnumerable<AssemblyConstituency> FilteredConstituencies
        {
            get
            {
                IEnumerable<AssemblyConstituency> list = _constituencies;

                if (_selectedStateFilter > 0)
                {
                    // The district id set is rebuilt on every evaluation, so it always reflects
                    // the current state filter.
                    var districtIdsInState = _districts.Where(d => d.StateId == _selectedStateFilter).Select(d => d.Id).ToHashSet();
                    list = list.Where(c => districtIdsInState.Contains(c.DistrictId));
                }

                if (_selectedDistrictFilter > 0)
                {
                    list = list.Where(c => c.DistrictId == _selectedDistrictFilter);
                }

                // A blank or whitespace-only query applies no name filter.
                if (!string.IsNullOrWhiteSpace(_searchQuery))
                {
                    list = list.Where(c => c.Name.Contains(_searchQuery, StringComparison.OrdinalIgnoreCase) || 
                                           GetDistrictName(c.DistrictId).Contains(_searchQuery, StringComparison.OrdinalIgnoreCase));
                }

                return list;
            }
        }

        /// <summary>
        /// If the posted value does not parse as an int, both filters stay unchanged. Otherwise the
        /// district filter resets to 0, because the old district may belong to another state and
        /// would empty the list.
        /// </summary>
        private void OnStateFilterChanged(ChangeEventArgs e)
        {
            if (int.TryParse(e.Value?.ToString(), out int stateId))
            {
                _selectedStateFilter = stateId;
                _selectedDistrictFilter = 0; // reset district filter on state change
            }
        }

        /// <summary>
        /// HashSet.Add ignores ids already present, so running this twice adds nothing more.
        /// </summary>
        private void SelectAllFiltered()
        {
            foreach (var c in FilteredConstituencies)
            {
                _selectedConstituencyIds.Add(c.Id);
            }
        }

        /// <summary>
        /// Removes only the visible constituencies from the working set; ids hidden by the filters
        /// stay selected.
        /// </summary>
        private void DeselectAllFiltered()
        {
            foreach (var c in FilteredConstituencies)
            {
                _selectedConstituencyIds.Remove(c.Id);
            }
        }

        // Allocate Constituencies Logic
        private void OpenAllocateModal(ApplicationUser user)
        {
            // Each time the modal opens, filters and search reset, so the admin first sees the
            // full list with current allocations pre-checked.
            _selectedTeamLead = user;
            _searchQuery = string.Empty;
            _selectedStateFilter = 0;
            _selectedDistrictFilter = 0;

            // Reads from the snapshot loaded by LoadData, not from the repository, so preselection
            // reflects data as of the last reload.
            var currentAllocations = _allAllocations
                .Where(a => a.TeamLeadUserId == user.Id)
                .Select(a => a.AssemblyConstituencyId);
                
            // A new set is made rather than clearing the old one, and the deferred query is
            // evaluated here.
            _selectedConstituencyIds = new HashSet<int>(currentAllocations);
            _showAllocateModal = true;
        }

        /// <summary>
        /// Clears the modal state. The allocation modal stops rendering as soon as
        /// _selectedTeamLead is null, whatever the flag.
        /// </summary>
        private void CloseAllocateModal()
        {
            _showAllocateModal = false;
            _selectedTeamLead = null;
            _selectedConstituencyIds.Clear();
        }

        /// <summary>
        /// Any value that is not a bool counts as unchecked and removes the id; removing an absent
        /// id has no effect.
        /// </summary>
        private void ToggleConstituencySelection(int constituencyId, object? isCheckedObj)
        {
            bool isChecked = isCheckedObj is bool b ? b : false;
            if (isChecked)
            {
                _selectedConstituencyIds.Add(constituencyId);
            }
            else
            {
                _selectedConstituencyIds.Remove(constituencyId);
            }
        }

        /// <summary>
        /// Applies the working set as a diff against the snapshot. For example, stored {3, 7} and
        /// selected {7, 9} delete 3 and add 9, while the row for 7 is left alone; the message then
        /// reports 2. Each change is a separate repository call, so a failure partway leaves the
        /// earlier calls applied.
        /// </summary>
        private async Task SaveConstituencyAllocations()
        {
            // Guards against a save with no team leader chosen; the button exists only while one
            // is, but the handler still checks.
            if (_selectedTeamLead == null) return;

            // 1. Remove allocations not in _selectedConstituencyIds
            var existingAllocations = _allAllocations.Where(a => a.TeamLeadUserId == _selectedTeamLead.Id).ToList();
            // Deletes every stored allocation for this user whose constituency is no longer in the
            // working set.
            foreach (var alloc in existingAllocations)
            {
                if (!_selectedConstituencyIds.Contains(alloc.AssemblyConstituencyId))
                {
                    await TeamLeadConstituencyRepo.DeleteAsync(alloc);
                }
            }

            // 2. Add new allocations
            var existingIds = existingAllocations.Select(a => a.AssemblyConstituencyId).ToHashSet();
            // Adds a row only for ids not already stored, so running the same selection again
            // creates no duplicate rows.
            foreach (var id in _selectedConstituencyIds)
            {
                if (!existingIds.Contains(id))
                {
                    var newAlloc = new TeamLeaderConstituency
                    {
                        TeamLeadUserId = _selectedTeamLead.Id,
                        AssemblyConstituencyId = id
                    };
                    await TeamLeadConstituencyRepo.AddAsync(newAlloc);
                }
            }

            // The message is built before CloseAllocateModal, which nulls _selectedTeamLead and
            // empties the set this text reads.
            _message = $"Constituencies updated for '{_selectedTeamLead.CustomerName}'. Total allocated: {_selectedConstituencyIds.Count}.";
            CloseAllocateModal();
            // Reloading refreshes the snapshot, so later opens and saves compare against the rows
            // just written.
            await LoadData();
        }

        // Add Direct
        private void ToggleAddDirectModal()
        {
            // Resets the form on both opening and closing, so a reopened modal never shows old
            // input.
            _showAddDirectModal = !_showAddDirectModal;
            _newDirect = new ApplicationUser();
            _newDirectPassword = string.Empty;
        }

        // Assign Career
        private void ToggleAssignCareerModal()
        {
            // The same open-or-close-and-reset pattern as the direct form, clearing the applicant
            // choice and credentials.
            _showAssignCareerModal = !_showAssignCareerModal;
            _selectedCareerId = 0;
            _careerUsername = string.Empty;
            _careerPassword = string.Empty;
        }

        /// <summary>
        /// Checks that all four fields are filled and that the email is not already used, then
        /// creates the account with the email as username and adds the "TeamLead" role. On any
        /// failure the modal stays open with the entered values and the banner explains why.
        /// </summary>
        private async Task SaveDirectTeamLead()
        {
            if (string.IsNullOrWhiteSpace(_newDirect.CustomerName) || 
                string.IsNullOrWhiteSpace(_newDirect.Email) || 
                string.IsNullOrWhiteSpace(_newDirectPassword) ||
                string.IsNullOrWhiteSpace(_newDirect.PhoneNumber))
            {
                _message = "Please fill in all fields (Name, Email, Phone, Password).";
                return;
            }

            // Only the email is checked here; a username clash is left to CreateAsync, which
            // reports it through its errors.
            var existing = await UserManager.FindByEmailAsync(_newDirect.Email);
            if (existing != null)
            {
                _message = "A user with this email already exists.";
                return;
            }

            // Set username to email by default
            _newDirect.UserName = _newDirect.Email;
            // The account is created already marked as email-confirmed and active.
            _newDirect.EmailConfirmed = true;
            _newDirect.IsActive = true;

            // CreateAsync applies Identity's configured user and password validators; their error
            // descriptions are joined into the banner on failure.
            var result = await UserManager.CreateAsync(_newDirect, _newDirectPassword);
            if (result.Succeeded)
            {
                // The role is added only after creation succeeds, so a failed create leaves no
                // role assignment behind.
                await UserManager.AddToRoleAsync(_newDirect, "TeamLead");
                _message = $"Team Leader '{_newDirect.CustomerName}' created successfully.";
                // The flag is true here, so the toggle closes the modal and clears the form before
                // the reload.
                ToggleAddDirectModal();
                await LoadData();
            }
            else
            {
                _message = "Error creating Team Leader: " + string.Join(", ", result.Errors.Select(e => e.Description));
            }
        }

        /// <summary>
        /// Promotes a Career applicant. It checks the selection and credentials, loads the Career
        /// again by id, rejects a username or email already in use, creates the account from the
        /// Career's details, adds the role, and links the Career to the new user.
        /// </summary>
        private async Task AssignCareerAsTeamLead()
        {
            if (_selectedCareerId == 0)
            {
                _message = "Please select a Career applicant.";
                return;
            }
            // Only username and password are typed in; name, email and phone are copied from the
            // Career record below.
            if (string.IsNullOrWhiteSpace(_careerUsername) || string.IsNullOrWhiteSpace(_careerPassword))
            {
                _message = "Please provide Username and Password for login.";
                return;
            }

            // Loaded fresh from the repository rather than from _availableCareers, so the update
            // below applies to the current stored row.
            var career = await CareerRepo.GetByIdAsync(_selectedCareerId);
            if (career == null)
            {
                _message = "Selected Career record not found.";
                return;
            }

            var existingUser = await UserManager.FindByNameAsync(_careerUsername);
            // The email lookup is skipped when the Career has no email, leaving only the username
            // check.
            if (existingUser == null && !string.IsNullOrWhiteSpace(career.Email))
            {
                existingUser = await UserManager.FindByEmailAsync(career.Email);
            }

            if (existingUser != null)
            {
                _message = "User already exists with this username or email.";
                return;
            }

            // Only the username is taken from the form; every other identity field comes from the
            // Career.
            var user = new ApplicationUser
            {
                UserName = _careerUsername,
                Email = career.Email,
                PhoneNumber = career.PhoneNo,
                CustomerName = career.Name,
                EmailConfirmed = true,
                IsActive = true
            };

            var result = await UserManager.CreateAsync(user, _careerPassword);
            if (result.Succeeded)
            {
                await UserManager.AddToRoleAsync(user, "TeamLead");

                // Linking ApplicationUserId is what puts this user in _careerMap on reload and
                // gives it the "From Career" badge.
                career.ApplicationUserId = user.Id;
                career.EmployeeUserName = _careerUsername;
                career.IsActive = true;
                await CareerRepo.UpdateAsync(career);

                _message = $"Applicant '{career.Name}' promoted to Team Leader successfully.";
                // Closes the promotion modal and resets its fields before the reload.
                ToggleAssignCareerModal();
                await LoadData();
            }
            else
            {
                _message = "Error creating user: " + string.Join(", ", result.Errors.Select(e => e.Description));
            }
        }

        /// <summary>
        /// Removes the role, then deletes this user's allocations from the snapshot, then deletes
        /// the account. The first two steps happen before DeleteAsync and stay done even if it
        /// fails.
        /// </summary>
        private async Task DeleteTeamLead(ApplicationUser user)
        {
            // The role is removed only if the user still has it.
            var roles = await UserManager.GetRolesAsync(user);
            if (roles.Contains("TeamLead"))
            {
                await UserManager.RemoveFromRoleAsync(user, "TeamLead");
            }

            // Also delete all allocations of this user
            var userAllocations = _allAllocations.Where(a => a.TeamLeadUserId == user.Id).ToList();
            foreach (var alloc in userAllocations)
            {
                await TeamLeadConstituencyRepo.DeleteAsync(alloc);
            }

            var result = await UserManager.DeleteAsync(user);
            if (result.Succeeded)
            {
                _message = $"Team Leader '{user.CustomerName}' removed successfully.";
                // Reloading happens only on success; after a failure the table keeps the snapshot
                // until the next load.
                await LoadData();
            }
            else
            {
                _message = "Error removing Team Leader: " + string.Join(", ", result.Errors.Select(e => e.Description));
            }
        }
    }
}
