/*
 * Code-behind for the Routes component, injecting the app's NavigationManager instance.
 */
namespace LorvaNo.Maui.Components;

using Microsoft.AspNetCore.Components;

public partial class Routes
{
    [Inject]
    private NavigationManager Navigation { get; set; }
}
