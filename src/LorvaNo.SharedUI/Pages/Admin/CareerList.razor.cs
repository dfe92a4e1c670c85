/*
 * Admin page that lists career applications and filters them by active status. OnInitializedAsync
 * calls LoadCareers, which fetches every career into _allCareers; ApplyFilter then derives
 * _careers from that cached list. The filter buttons call SetFilter, which only re-filters in
 * memory and does not fetch again. Deleting goes to the repository and then reloads the whole
 * list, so the change shows under the current filter. _careers stays null until the first load,
 * and the render shows Loading, an empty-state message or one card per application.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using LorvaNo.SharedUI.Layout;
using LorvaNo.Application.Interfaces;
using LorvaNo.Domain.Entities;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace LorvaNo.SharedUI.Pages.Admin;

[Layout(typeof(AdminLayout))]
[Authorize(Roles = "Admin")]
[Route("/admin/careers")]
public class CareerList : ComponentBase
{
    [Inject] private IRepository<Career> CareerRepo { get; set; } = null!;

    /// <summary>
    /// _allCareers is the last fetched result. _careers is a deferred Where over it, so it is
    /// evaluated again each time it is enumerated, by both Any() and the foreach.
    /// </summary>
    private IEnumerable<Career>? _allCareers;
    private IEnumerable<Career>? _careers;
    /// <summary>
    /// Expected values are "all", "active" and "inactive"; any other string falls through to the
    /// default arm and shows everything.
    /// </summary>
    private string _filterStatus = "all";

    /// <summary>
    /// FilterButtonStyle ends with a trailing space after its last semicolon, so the highlight
    /// string or InactiveButtonStyle can be appended directly.
    /// </summary>
    private const string FilterButtonStyle = "padding: 0.5rem 1.25rem; border: none; border-radius: 8px; font-weight: 600; font-size: 0.85rem; cursor: pointer; transition: all 0.2s; ";
    private const string InactiveButtonStyle = "background: transparent; color: var(--text-muted);";

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Admin - Careers")));
        builder.CloseComponent();
        builder.AddMarkupContent(3, "\n\n");

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "checkout-container animate-fade-in");
        builder.AddAttribute(6, "style", "max-width: 1000px;");

        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "style", "display: flex; justify-content: space-between; align-items: center; margin-bottom: 2rem; flex-wrap: wrap; gap: 1.5rem;");
        builder.AddMarkupContent(9, "<h2 style=\"margin: 0; font-size: 1.75rem; font-weight: 700;\">Career Applications</h2>\n        \n        ");
        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "style", "display: flex; background: rgba(255, 255, 255, 0.05); padding: 0.25rem; border-radius: 10px; border: 1px solid rgba(255, 255, 255, 0.1);");

        builder.OpenElement(12, "button");
        // Created with this as the receiver, so Blazor re-renders this component after the handler
        // runs.
        builder.AddAttribute(13, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetFilter("all")));
        // Only the button whose value equals _filterStatus gets the coloured background; the other
        // two get InactiveButtonStyle.
        builder.AddAttribute(14, "style", FilterButtonStyle + (_filterStatus == "all" ? "background: #3b82f6; color: white; box-shadow: 0 4px 12px rgba(59, 130, 246, 0.3);" : InactiveButtonStyle));
        builder.AddMarkupContent(15, "\n                All Applications\n            ");
        builder.CloseElement();
        builder.AddMarkupContent(16, "\n            ");

        builder.OpenElement(17, "button");
        builder.AddAttribute(18, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetFilter("active")));
        builder.AddAttribute(19, "style", FilterButtonStyle + (_filterStatus == "active" ? "background: #10b981; color: white; box-shadow: 0 4px 12px rgba(16, 185, 129, 0.3);" : InactiveButtonStyle));
        builder.AddMarkupContent(20, "\n                Active / Approved\n            ");
        builder.CloseElement();
        builder.AddMarkupContent(21, "\n            ");

        builder.OpenElement(22, "button");
        builder.AddAttribute(23, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetFilter("inactive")));
        builder.AddAttribute(24, "style", FilterButtonStyle + (_filterStatus == "inactive" ? "background: #f59e0b; color: white; box-shadow: 0 4px 12px rgba(245, 158, 11, 0.3);" : InactiveButtonStyle));
        builder.AddMarkupContent(25, "\n                Inactive / Pending\n            ");
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();

        // Null means ApplyFilter has not yet run after a successful fetch; an empty filtered
        // result goes to the next branch instead.
        if (_careers == null)
        {
            builder.AddMarkupContent(26, "<p>Loading...</p>");
        }
        else if (!_careers.Any())
        {
            builder.AddMarkupContent(27, "<div style=\"text-align: center; padding: 4rem 2rem; background: rgba(255, 255, 255, 0.02); border-radius: 12px; border: 1px dashed rgba(255, 255, 255, 0.1);\"><p style=\"color: var(--text-muted); margin: 0;\">No career applications found matching the selected filter.</p></div>");
        }
        else
        {
            builder.OpenElement(28, "div");
            builder.AddAttribute(29, "style", "display: grid; gap: 1rem;");
            // Each card reuses the same sequence numbers and has no @key, so the diff matches
            // cards by position when the filter or list changes.
            foreach (var career in _careers)
            {
                builder.OpenElement(30, "div");
                builder.AddAttribute(31, "style", "background-color: rgba(255, 255, 255, 0.03); padding: 1.25rem; border-radius: 12px; display: flex; align-items: center; justify-content: space-between; flex-wrap: wrap; gap: 1rem; border: 1px solid rgba(255, 255, 255, 0.05); transition: all 0.2s ease;");
                builder.AddAttribute(32, "class", "career-card");

                builder.OpenElement(33, "div");
                builder.AddAttribute(34, "style", "display: flex; flex-direction: column; gap: 0.5rem;");

                builder.OpenElement(35, "div");
                builder.AddAttribute(36, "style", "display: flex; align-items: center; gap: 0.75rem;");
                builder.OpenElement(37, "span");
                builder.AddAttribute(38, "style", "font-weight: 600; font-size: 1.1rem; color: var(--text-main);");
                builder.AddContent(39, career.Name);
                builder.CloseElement();
                builder.AddMarkupContent(40, "\n                            ");
                builder.OpenElement(41, "span");
                builder.AddAttribute(42, "style", "background: rgba(59, 130, 246, 0.15); color: #60a5fa; padding: 0.2rem 0.6rem; border-radius: 6px; font-size: 0.75rem; font-weight: 600; border: 1px solid rgba(59, 130, 246, 0.3);");
                builder.AddContent(43, career.AppliedFor);
                builder.CloseElement();
                if (career.IsActive)
                {
                    builder.AddMarkupContent(44, "<span style=\"background: rgba(16, 185, 129, 0.15); color: #10b981; padding: 0.2rem 0.6rem; border-radius: 6px; font-size: 0.75rem; font-weight: 600; border: 1px solid rgba(16, 185, 129, 0.3);\">ACTIVE</span>");
                }
                else
                {
                    builder.AddMarkupContent(45, "<span style=\"background: rgba(245, 158, 11, 0.15); color: #f59e0b; padding: 0.2rem 0.6rem; border-radius: 6px; font-size: 0.75rem; font-weight: 600; border: 1px solid rgba(245, 158, 11, 0.3);\">PENDING</span>");
                }
                builder.CloseElement();
                builder.AddMarkupContent(46, "\n                        ");

                builder.OpenElement(47, "div");
                builder.AddAttribute(48, "style", "font-size: 0.85rem; color: var(--text-muted); display: flex; gap: 1rem; align-items: center;");
                builder.OpenElement(49, "span");
                builder.AddMarkupContent(50, "<i class=\"bi bi-envelope me-1\"></i> ");
                builder.AddContent(51, career.Email);
                builder.CloseElement();
                builder.AddMarkupContent(52, "\n                            ");
                builder.OpenElement(53, "span");
                builder.AddMarkupContent(54, "<i class=\"bi bi-telephone me-1\"></i> ");
                builder.AddContent(55, career.PhoneNo);
                builder.CloseElement();
                builder.AddMarkupContent(56, "\n                            ");
                builder.OpenElement(57, "span");
                builder.AddMarkupContent(58, "<i class=\"bi bi-briefcase me-1\"></i> ");
                builder.AddContent(59, career.Experience);
                builder.CloseElement();
                builder.CloseElement();

                builder.CloseElement();
                builder.AddMarkupContent(60, "\n                    ");

                builder.OpenElement(61, "div");
                builder.AddAttribute(62, "style", "display: flex; align-items: center; gap: 0.75rem;");
                builder.OpenElement(63, "a");
                builder.AddAttribute(64, "href", "/admin/careers/details/" + career.Id);
                builder.AddAttribute(65, "class", "btn");
                builder.AddAttribute(66, "style", "padding: 0.5rem 1.25rem; font-size: 0.85rem; background: rgba(59, 130, 246, 0.1); color: #60a5fa; border: 1px solid rgba(59, 130, 246, 0.2); text-decoration: none; border-radius: 8px; font-weight: 600;");
                builder.AddContent(67, "View Details");
                builder.CloseElement();
                builder.AddMarkupContent(68, "\n                        ");
                builder.OpenElement(69, "button");
                builder.AddAttribute(70, "class", "btn");
                builder.AddAttribute(71, "style", "padding: 0.5rem 1rem; font-size: 0.85rem; background: rgba(239, 68, 68, 0.05); color: #ef4444; border: 1px solid rgba(239, 68, 68, 0.1); border-radius: 8px;");
                // The foreach variable is a new variable on each iteration, so each lambda
                // captures its own career and deletes the card it belongs to.
                builder.AddAttribute(72, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DeleteCareer(career)));
                builder.AddMarkupContent(73, "<i class=\"bi bi-trash\"></i>");
                builder.CloseElement();
                builder.CloseElement();

                builder.CloseElement();
            }
            builder.CloseElement();
        }

        builder.CloseElement();
        builder.AddMarkupContent(74, "\n\n");
        // The hover rule cannot be written as an inline style, so a style block for .career-card
        // is emitted with the page on every render.
        builder.AddMarkupContent(75, "<style>\n    .career-card:hover {\n        background-color: rgba(255, 255, 255, 0.05) !important;\n        border-color: rgba(59, 130, 246, 0.3) !important;\n        transform: translateY(-2px);\n    }\n</style>");
    }

    protected override async Task OnInitializedAsync()
    {
        await LoadCareers();
    }

    /// <summary>
    /// Replaces the cached list and keeps _filterStatus, so a reload after a delete stays on the
    /// same filter.
    /// </summary>
    private async Task LoadCareers()
    {
        _allCareers = await CareerRepo.GetAllAsync();
        ApplyFilter();
    }

    private void SetFilter(string status)
    {
        _filterStatus = status;
        ApplyFilter();
    }

    /// <summary>
    /// Returns early while nothing has been fetched, which leaves _careers null and the page on
    /// Loading. For example, with filter "active" and three careers of which one is active,
    /// _careers yields one item. StateHasChanged then asks for a re-render so the new sequence
    /// shows, including on the initial load path.
    /// </summary>
    private void ApplyFilter()
    {
        if (_allCareers == null) return;

        _careers = _filterStatus switch
        {
            "active" => _allCareers.Where(c => c.IsActive),
            "inactive" => _allCareers.Where(c => !c.IsActive),
            _ => _allCareers
        };
        StateHasChanged();
    }

    /// <summary>
    /// The whole list is fetched again after the delete instead of the item being removed locally,
    /// so the display matches what the repository now holds.
    /// </summary>
    private async Task DeleteCareer(Career career)
    {
        await CareerRepo.DeleteAsync(career);
        await LoadCareers();
    }
}
