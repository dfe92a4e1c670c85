/*
 * Admin-only page for editing one pricing plan and its features through the pricing repository.
 * The plan loads by Id on initialization; adding or deleting a feature saves it at once and
 * reloads the plan, while plan fields are saved only on submit.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using LorvaNo.Application.Interfaces;
using LorvaNo.Domain.Entities;

namespace LorvaNo.SharedUI.Pages.Admin;

[Authorize(Roles = "Admin")]
public partial class EditPricing : ComponentBase
{
    [Parameter] public int Id { get; set; }
    
    [Inject] private NavigationManager NavigationManager { get; set; } = default!;
    [Inject] private IPricingRepository PricingRepository { get; set; } = default!;

    public PricingPlan? Model { get; set; }
    public string NewFeatureName { get; set; } = string.Empty;

    protected override async Task OnInitializedAsync()
    {
        await LoadPlan();
    }

    private async Task LoadPlan()
    {
        // A missing plan leaves Model null and sends the user back to the pricing list.
        Model = await PricingRepository.GetPlanWithFeaturesAsync(Id);
        if (Model == null) 
        {
             NavigationManager.NavigateTo("/admin/pricing");
        }
    }

    private async Task HandleSubmit()
    {
        if (Model != null)
        {
            await PricingRepository.UpdateAsync(Model);
            NavigationManager.NavigateTo("/admin/pricing");
        }
    }

    private async Task AddFeature()
    {
        // Blank or whitespace-only names, or a plan that never loaded, are ignored.
        if (!string.IsNullOrWhiteSpace(NewFeatureName) && Model != null)
        {
            var feature = new PricingFeature 
            { 
                Name = NewFeatureName, 
                PricingPlanId = Model.Id,
                IsIncluded = true 
            };
            await PricingRepository.AddFeatureAsync(feature);
            
            // Reset and reload
            NewFeatureName = string.Empty;
            // Reloading rebuilds Model from the repository so the feature list shows the saved
            // feature.
            await LoadPlan();
            StateHasChanged();
        }
    }

    private async Task DeleteFeature(PricingFeature feature)
    {
        await PricingRepository.DeleteFeatureAsync(feature);
        // The list is refetched rather than edited in place, so it matches what the repository
        // holds.
        await LoadPlan();
        StateHasChanged();
    }
}
