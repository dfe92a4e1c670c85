/*
 * Admin page that shows one career application, picked by the integer Id in the route.
 * OnInitializedAsync loads the career first. It then resolves its optional state, district and
 * constituency ids into display names, each through its own repository. BuildRenderTree always
 * draws the header with the Back and Manage Status links. Below that it shows a loading message, a
 * not-found message or the detail panels, chosen from _isLoading and _career. The applicant's age
 * is worked out at render time from the date of birth and today's date.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using LorvaNo.SharedUI.Layout;
using LorvaNo.Application.Interfaces;
using LorvaNo.Domain.Entities;
using System;
using System.Threading.Tasks;

namespace LorvaNo.SharedUI.Pages.Admin;

/// <summary>
/// The :int constraint means a non-numeric segment never matches this route, so Id always holds a
/// parsed integer.
/// </summary>
[Layout(typeof(AdminLayout))]
[Authorize(Roles = "Admin")]
[Route("/admin/careers/details/{Id:int}")]
public class CareerDetails : ComponentBase
{
    /// <summary>
    /// The career repository supplies the application itself; the other three only turn its
    /// nullable foreign ids into names for the location line.
    /// </summary>
    [Inject] private IRepository<Career> CareerRepo { get; set; } = null!;
    [Inject] private IRepository<State> StateRepo { get; set; } = null!;
    [Inject] private IRepository<District> DistrictRepo { get; set; } = null!;
    [Inject] private IRepository<AssemblyConstituency> ConstituencyRepo { get; set; } = null!;
    [Inject] private NavigationManager NavigationManager { get; set; } = null!;

    /// <summary>
    /// Bound from the route segment and used both for the lookup and for the edit link.
    /// </summary>
    [Parameter] public int Id { get; set; }

    /// <summary>
    /// Null before loading finishes and also when no career has this Id; _isLoading tells the two
    /// cases apart.
    /// </summary>
    private Career? _career;
    /// <summary>
    /// Starts true so that a render before OnInitializedAsync completes shows "Loading..." instead
    /// of the not-found message.
    /// </summary>
    private bool _isLoading = true;

    /// <summary>
    /// These defaults stay in place when the career has no id for that level or when the lookup
    /// returns null.
    /// </summary>
    private string _stateName = "N/A";
    private string _districtName = "N/A";
    private string _constituencyName = "N/A";

    /// <summary>
    /// LabelStyle is spliced into the raw label markup of every field; PanelStyle is shared by the
    /// two half-width panels and appended to the full-width location panel.
    /// </summary>
    private const string LabelStyle = "color: var(--text-muted); font-size: 0.8rem; text-transform: uppercase; letter-spacing: 1px;";
    private const string PanelStyle = "background: rgba(255, 255, 255, 0.03); padding: 1.5rem; border-radius: 12px; border: 1px solid rgba(255, 255, 255, 0.05);";

    /// <summary>
    /// Sequence numbers are fixed literals per call site, so Blazor's diff can match the same
    /// frames across renders; each branch below uses its own range.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Admin - Career Details")));
        builder.CloseComponent();
        builder.AddMarkupContent(3, "\n\n");

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "checkout-container animate-fade-in");
        builder.AddAttribute(6, "style", "max-width: 900px; margin-bottom: 2rem;");

        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "style", "display: flex; align-items: center; justify-content: space-between; margin-bottom: 2rem;");
        builder.AddMarkupContent(9, "<div style=\"display: flex; align-items: center; gap: 1rem;\"><a href=\"/admin/careers\" class=\"btn\" style=\"background: rgba(255, 255, 255, 0.1); color: var(--text-main); text-decoration: none; padding: 0.5rem 1rem; border-radius: 8px;\">&larr; Back</a>\n            <h2 style=\"margin: 0;\">Application Details</h2></div>\n        ");
        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "style", "display: flex; gap: 0.75rem;");
        builder.OpenElement(12, "a");
        // Built from the route Id rather than _career.Id, so the link is present even while
        // loading or when the career is not found.
        builder.AddAttribute(13, "href", "/admin/careers/edit/" + Id);
        builder.AddAttribute(14, "class", "btn");
        builder.AddAttribute(15, "style", "background: rgba(59, 130, 246, 0.1); color: #60a5fa; border: 1px solid rgba(59, 130, 246, 0.2); text-decoration: none; padding: 0.5rem 1.5rem; border-radius: 8px; font-weight: 600;");
        builder.AddContent(16, "Manage Status");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        // Exactly one of three states renders: loading, not found (load finished with null), or
        // the full details.
        if (_isLoading)
        {
            builder.AddMarkupContent(17, "<p>Loading...</p>");
        }
        else if (_career == null)
        {
            builder.AddMarkupContent(18, "<p style=\"color: #ef4444;\">Career application not found.</p>");
        }
        else
        {
            // A two-column grid: the first two panels sit side by side, and the last two set
            // grid-column: span 2 to take a full row each.
            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "style", "display: grid; grid-template-columns: 1fr 1fr; gap: 2rem;");

            // Personal information
            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "style", PanelStyle);
            builder.AddMarkupContent(23, "<h4 style=\"margin-top: 0; color: #3b82f6; border-bottom: 1px solid rgba(59, 130, 246, 0.2); padding-bottom: 0.5rem;\">Personal Information</h4>\n                ");
            builder.OpenElement(24, "div");
            builder.AddAttribute(25, "style", "display: grid; gap: 1rem; margin-top: 1rem;");

            builder.OpenElement(26, "div");
            builder.AddMarkupContent(27, "<label style=\"" + LabelStyle + "\">Full Name</label>\n                        ");
            builder.OpenElement(28, "div");
            builder.AddAttribute(29, "style", "font-size: 1.1rem; font-weight: 600;");
            builder.AddContent(30, _career.Name);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(31, "\n                    ");

            builder.OpenElement(32, "div");
            builder.AddMarkupContent(33, "<label style=\"" + LabelStyle + "\">Email Address</label>\n                        ");
            builder.OpenElement(34, "div");
            builder.AddContent(35, _career.Email);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(36, "\n                    ");

            builder.OpenElement(37, "div");
            builder.AddMarkupContent(38, "<label style=\"" + LabelStyle + "\">Phone Number</label>\n                        ");
            builder.OpenElement(39, "div");
            builder.AddContent(40, _career.PhoneNo);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(41, "\n                    ");

            builder.OpenElement(42, "div");
            builder.AddMarkupContent(43, "<label style=\"" + LabelStyle + "\">DOB / Age / Gender</label>\n                        ");
            builder.OpenElement(44, "div");
            // ToShortDateString formats with the current culture, so the date layout depends on
            // the server or client culture.
            builder.AddContent(45, _career.DateOfBirth.ToShortDateString());
            builder.AddContent(46, " (");
            builder.AddContent(47, CalculateAge(_career.DateOfBirth));
            builder.AddContent(48, " Years) | ");
            builder.AddContent(49, _career.Gender);
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(50, "\n\n            ");

            // Professional summary
            builder.OpenElement(51, "div");
            builder.AddAttribute(52, "style", PanelStyle);
            builder.AddMarkupContent(53, "<h4 style=\"margin-top: 0; color: #10b981; border-bottom: 1px solid rgba(16, 185, 129, 0.2); padding-bottom: 0.5rem;\">Professional Summary</h4>\n                ");
            builder.OpenElement(54, "div");
            builder.AddAttribute(55, "style", "display: grid; gap: 1rem; margin-top: 1rem;");

            builder.OpenElement(56, "div");
            builder.AddMarkupContent(57, "<label style=\"" + LabelStyle + "\">Role Applied For</label>\n                        ");
            builder.OpenElement(58, "div");
            builder.AddAttribute(59, "style", "font-weight: 600;");
            builder.AddContent(60, _career.AppliedFor);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(61, "\n                    ");

            builder.OpenElement(62, "div");
            builder.AddMarkupContent(63, "<label style=\"" + LabelStyle + "\">Educational Qualification</label>\n                        ");
            builder.OpenElement(64, "div");
            builder.AddContent(65, _career.EducationalQualification);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(66, "\n                    ");

            builder.OpenElement(67, "div");
            builder.AddMarkupContent(68, "<label style=\"" + LabelStyle + "\">Professional Qualification</label>\n                        ");
            builder.OpenElement(69, "div");
            builder.AddContent(70, _career.ProfossionalQualification);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(71, "\n                    ");

            builder.OpenElement(72, "div");
            builder.AddMarkupContent(73, "<label style=\"" + LabelStyle + "\">Total Experience</label>\n                        ");
            builder.OpenElement(74, "div");
            builder.AddContent(75, _career.Experience);
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(76, "\n\n            ");

            // Location and message
            builder.OpenElement(77, "div");
            // The span rule is prefixed to PanelStyle so this panel keeps the shared look but
            // covers both grid columns.
            builder.AddAttribute(78, "style", "grid-column: span 2; " + PanelStyle);
            builder.AddMarkupContent(79, "<h4 style=\"margin-top: 0; color: #f59e0b; border-bottom: 1px solid rgba(245, 158, 11, 0.2); padding-bottom: 0.5rem;\">Location & Message</h4>\n                ");
            builder.OpenElement(80, "div");
            builder.AddAttribute(81, "style", "display: grid; grid-template-columns: 1fr 1fr; gap: 2rem; margin-top: 1rem;");

            builder.OpenElement(82, "div");
            builder.AddMarkupContent(83, "<label style=\"" + LabelStyle + "\">Location</label>\n                        ");
            builder.OpenElement(84, "div");
            // Prints whatever OnInitializedAsync resolved, so a career with a state but no
            // district id shows "<state name>, N/A".
            builder.AddContent(85, _stateName);
            builder.AddContent(86, ", ");
            builder.AddContent(87, _districtName);
            builder.AddMarkupContent(88, "<br>\n                            ");
            builder.AddContent(89, _constituencyName);
            builder.CloseElement();
            builder.AddMarkupContent(90, "\n                        ");
            builder.OpenElement(91, "div");
            builder.AddAttribute(92, "style", "margin-top: 1rem;");
            builder.AddMarkupContent(93, "<label style=\"" + LabelStyle + "\">Full Address</label>\n                            ");
            builder.OpenElement(94, "div");
            builder.AddAttribute(95, "style", "font-size: 0.9rem; color: var(--text-muted);");
            builder.AddContent(96, _career.Address);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(97, "\n                    ");

            builder.OpenElement(98, "div");
            builder.AddMarkupContent(99, "<label style=\"" + LabelStyle + "\">Candidate Message</label>\n                        ");
            builder.OpenElement(100, "div");
            builder.AddAttribute(101, "style", "font-size: 0.9rem; line-height: 1.5;");
            // Only a null Message gets the fallback text; an empty string renders as an empty
            // block.
            builder.AddContent(102, _career.Message ?? "No message provided.");
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(103, "\n\n            ");

            // Application status
            builder.OpenElement(104, "div");
            builder.AddAttribute(105, "style", "grid-column: span 2; background: rgba(59, 130, 246, 0.05); padding: 1.5rem; border-radius: 12px; border: 1px solid rgba(59, 130, 246, 0.1); display: flex; justify-content: space-between; align-items: center;");
            builder.OpenElement(106, "div");
            builder.AddMarkupContent(107, "<label style=\"" + LabelStyle + "\">Application Status</label>\n                    ");
            builder.OpenElement(108, "div");
            builder.AddAttribute(109, "style", "display: flex; align-items: center; gap: 0.5rem; margin-top: 0.25rem;");
            // The badge depends only on IsActive: true shows ACTIVE, false shows PENDING APPROVAL.
            if (_career.IsActive)
            {
                builder.AddMarkupContent(110, "<span style=\"background: rgba(16, 185, 129, 0.2); color: #10b981; padding: 0.25rem 0.75rem; border-radius: 50px; font-size: 0.8rem; font-weight: bold; border: 1px solid rgba(16, 185, 129, 0.4);\">ACTIVE</span>");
            }
            else
            {
                builder.AddMarkupContent(111, "<span style=\"background: rgba(245, 158, 11, 0.2); color: #f59e0b; padding: 0.25rem 0.75rem; border-radius: 50px; font-size: 0.8rem; font-weight: bold; border: 1px solid rgba(245, 158, 11, 0.4);\">PENDING APPROVAL</span>");
            }
            builder.CloseElement();
            builder.CloseElement();

            // The discount code appears only when the application is active and the code is
            // non-empty; an inactive career's code stays hidden.
            if (_career.IsActive && !string.IsNullOrEmpty(_career.DiscountCode))
            {
                builder.OpenElement(112, "div");
                builder.AddAttribute(113, "style", "text-align: right;");
                builder.AddMarkupContent(114, "<label style=\"" + LabelStyle + "\">Assigned Discount Code</label>\n                        ");
                builder.OpenElement(115, "div");
                builder.AddAttribute(116, "style", "font-family: monospace; font-size: 1.5rem; color: #60a5fa; font-weight: bold; letter-spacing: 2px;");
                builder.AddContent(117, _career.DiscountCode);
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.CloseElement();
        }

        // Closes the outer container opened at the top, which wraps the header in all three
        // branches.
        builder.CloseElement();
    }

    /// <summary>
    /// The lookups run one after another, each awaited in turn, and each is skipped when its id is
    /// null. _isLoading is cleared at the end even when the career was not found, which is what
    /// lets the not-found message appear.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        _career = await CareerRepo.GetByIdAsync(Id);
        if (_career != null)
        {
            if (_career.StateId.HasValue)
            {
                var s = await StateRepo.GetByIdAsync(_career.StateId.Value);
                // Covers an id that is set but matches no record, which leaves "N/A".
                _stateName = s?.Name ?? "N/A";
            }
            if (_career.DistrictId.HasValue)
            {
                var d = await DistrictRepo.GetByIdAsync(_career.DistrictId.Value);
                _districtName = d?.Name ?? "N/A";
            }
            if (_career.AssemblyConstituencyId.HasValue)
            {
                var c = await ConstituencyRepo.GetByIdAsync(_career.AssemblyConstituencyId.Value);
                _constituencyName = c?.Name ?? "N/A";
            }
        }
        _isLoading = false;
    }

    /// <summary>
    /// Subtracts the birth year from the current year, then takes one off if this year's birthday
    /// hasn't arrived yet. For example, if today falls in year Y and the person was born in Y-24 on
    /// a later month and day, age starts at 24. today.AddYears(-24) is then still before the
    /// birthday, so the result is 23.
    /// </summary>
    private int CalculateAge(DateTime dob)
    {
        var today = DateTime.Today;
        var age = today.Year - dob.Year;
        // dob.Date drops any time part so only calendar days are compared. For someone born on Feb
        // 29, in a non-leap year AddYears lands on Feb 28, so the age goes up on Mar 1.
        if (dob.Date > today.AddYears(-age)) age--;
        return age;
    }
}
