/*
 * Admin-only page that lists pricing plans, with their features, from the injected pricing
 * repository and lets an admin delete each plan in place. OnInitializedAsync and DeletePlan both
 * go through LoadPlans, which replaces _plans with a fresh query. After a delete, the list
 * therefore reflects what the repository now holds rather than a locally edited copy. _plans stays
 * null until the first load completes. BuildRenderTree uses that null to show a loading message
 * and an empty result to show a no-plans message. Otherwise it renders one card per plan, with
 * edit and delete controls and three figure columns.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using LorvaNo.Application.Interfaces;
using LorvaNo.Domain.Entities;
using LorvaNo.SharedUI.Layout;

namespace LorvaNo.SharedUI.Pages.Admin;

[Authorize(Roles = "Admin")]
[Layout(typeof(AdminLayout))]
[Route("/admin/pricing")]
public class PricingList : ComponentBase
{
    /// <summary>
    /// Used by the label and value of all three figure columns. The label style is spliced into raw
    /// markup inside double quotes, so it cannot itself contain a double quote.
    /// </summary>
    private const string PriceLabelStyle = "color: var(--text-muted); font-size: 0.85rem; display: block;";
    private const string PriceValueStyle = "font-weight: 600; font-size: 1.1rem;";

    [Inject] private IPricingRepository PricingRepo { get; set; } = default!;

    private IEnumerable<PricingPlan>? _plans;

    protected override async Task OnInitializedAsync()
    {
        await LoadPlans();
    }

    private async Task LoadPlans()
    {
        _plans = await PricingRepo.GetPlansWithFeaturesAsync();
    }

    /// <summary>
    /// Deletes through the repository, then reloads the whole list instead of removing the item
    /// from _plans, and then asks for a re-render. If DeleteAsync throws, the reload and re-render
    /// are skipped and the exception leaves the click handler.
    /// </summary>
    private async Task DeletePlan(PricingPlan plan)
    {
        await PricingRepo.DeleteAsync(plan);
        await LoadPlans();
        StateHasChanged();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Admin - Pricing Plans")));
        builder.CloseComponent();
        builder.AddMarkupContent(3, "\n\n");

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "checkout-container animate-fade-in");
        builder.AddAttribute(6, "style", "max-width: 1000px;");
        builder.AddMarkupContent(7, "<div style=\"display: flex; justify-content: space-between; align-items: center; margin-bottom: 2rem;\"><h2 style=\"margin: 0;\">Pricing Plans</h2>\n        <a href=\"/admin/pricing/add\" class=\"btn btn-primary\">+ Add New Plan</a></div>");

        if (_plans == null)
        {
            builder.AddMarkupContent(8, "<p>Loading...</p>");
        }
        else if (!_plans.Any())
        {
            builder.AddMarkupContent(9, "<p style=\"color: var(--text-muted);\">No pricing plans found.</p>");
        }
        else
        {
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "style", "display: grid; gap: 1rem;");

            // Sequence numbers inside the loop repeat for every plan and no key is set. Blazor
            // therefore matches cards to plans by position when the list changes, for example when
            // a delete shifts later plans up one place.
            foreach (var plan in _plans)
            {
                builder.OpenElement(12, "div");
                builder.AddAttribute(13, "style", "background-color: rgba(0,0,0,0.2); padding: 1.5rem; border-radius: 8px; display: flex; flex-direction: column; gap: 1rem;");

                builder.OpenElement(14, "div");
                builder.AddAttribute(15, "style", "display: flex; align-items: center; justify-content: space-between;");
                builder.OpenElement(16, "div");
                builder.AddAttribute(17, "style", "display: flex; align-items: center; gap: 1rem;");
                builder.OpenElement(18, "div");
                builder.AddAttribute(19, "style", "font-size: 1.25rem; font-weight: bold; color: white;");
                builder.AddContent(20, plan.Name);
                // The badge is added inside the name element, directly after the name text.
                if (plan.IsMostPopular)
                {
                    builder.AddMarkupContent(21, "<span style=\"margin-left: 0.5rem; background: rgba(59, 130, 246, 0.2); color: #60a5fa; padding: 0.2rem 0.6rem; border-radius: 4px; font-size: 0.75rem; border: 1px solid rgba(59, 130, 246, 0.4);\">Most Popular</span>");
                }
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(22, "\n                        ");

                builder.OpenElement(23, "div");
                builder.AddAttribute(24, "style", "display: flex; gap: 0.5rem;");
                builder.OpenElement(25, "a");
                // Edit is a plain link to the edit route built from the plan's Id; this component
                // handles nothing for it.
                builder.AddAttribute(26, "href", "/admin/pricing/edit/" + plan.Id);
                builder.AddAttribute(27, "class", "btn btn-primary");
                builder.AddAttribute(28, "style", "padding: 0.5rem 1rem; font-size: 0.85rem;");
                builder.AddContent(29, "Edit");
                builder.CloseElement();
                builder.AddMarkupContent(30, "\n                            ");
                builder.OpenElement(31, "button");
                builder.AddAttribute(32, "class", "btn btn-success");
                builder.AddAttribute(33, "style", "padding: 0.5rem 1rem; font-size: 0.85rem; background: rgba(239, 68, 68, 0.2); color: #ef4444; border: 1px solid rgba(239, 68, 68, 0.4);");
                // The lambda captures the foreach variable, which C# scopes per iteration, so each
                // button deletes the plan of its own card. Creating the callback with this as
                // receiver makes the component re-render after the handler's task completes.
                builder.AddAttribute(34, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DeletePlan(plan)));
                builder.AddContent(35, "Delete");
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(36, "\n                    ");

                builder.OpenElement(37, "div");
                builder.AddAttribute(38, "style", "color: var(--text-muted); font-size: 0.9rem;");
                // Description is added as content, so any markup in it is shown as literal text
                // rather than interpreted.
                builder.AddContent(39, plan.Description);
                builder.CloseElement();
                builder.AddMarkupContent(40, "\n                    ");

                builder.OpenElement(41, "div");
                builder.AddAttribute(42, "style", "display: flex; gap: 2rem; border-top: 1px solid rgba(255,255,255,0.1); padding-top: 1rem; margin-top: 0.5rem;");

                builder.OpenElement(43, "div");
                // The label is raw markup built by concatenating the style constant. The price
                // that follows is added separately as content.
                builder.AddMarkupContent(44, "<span style=\"" + PriceLabelStyle + "\">Monthly Price</span>\n                            ");
                builder.OpenElement(45, "span");
                builder.AddAttribute(46, "style", PriceValueStyle);
                builder.AddMarkupContent(47, "₹");
                // Added with no format string, so decimals and separators come from the value's
                // default formatting for the current culture. This differs from the N2 formatting
                // used on the dashboard.
                builder.AddContent(48, plan.MonthlyPrice);
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(49, "\n                        ");

                builder.OpenElement(50, "div");
                builder.AddMarkupContent(51, "<span style=\"" + PriceLabelStyle + "\">Annual Price</span>\n                            ");
                builder.OpenElement(52, "span");
                builder.AddAttribute(53, "style", PriceValueStyle);
                builder.AddMarkupContent(54, "₹");
                builder.AddContent(55, plan.AnnualPrice);
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(56, "\n                        ");

                builder.OpenElement(57, "div");
                builder.AddMarkupContent(58, "<span style=\"" + PriceLabelStyle + "\">Features</span>\n                            ");
                builder.OpenElement(59, "span");
                builder.AddAttribute(60, "style", PriceValueStyle);
                // A null Features collection shows 0 instead of throwing. The figure is a count,
                // not the feature names.
                builder.AddContent(61, plan.Features?.Count ?? 0);
                builder.CloseElement();
                builder.CloseElement();

                // Closes the figures row first, then the plan card.
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.CloseElement();
        }

        builder.CloseElement();
    }
}
