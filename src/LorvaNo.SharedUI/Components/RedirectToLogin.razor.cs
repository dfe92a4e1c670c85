using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using System.Threading.Tasks;

namespace LorvaNo.SharedUI.Components
{
    /// <summary>
    /// Sends signed-in users to their role's home page and everyone else to TargetUrl. Every
    /// navigation replaces the history entry, so Back does not come back here.
    /// </summary>
    public class RedirectToLogin : ComponentBase
    {
        [Inject]
        private NavigationManager Navigation { get; set; } = default!;

        [Parameter]
        public string TargetUrl { get; set; } = "/login";

        [CascadingParameter]
        private Task<AuthenticationState>? AuthStateTask { get; set; }

        protected override async Task OnInitializedAsync()
        {
            // With no cascading auth state, the user is treated as unauthenticated.
            if (AuthStateTask != null)
            {
                try
                {
                    var authState = await AuthStateTask;
                    // If the user is logged in, redirect them to their respective role dashboard
                    if (authState.User.Identity?.IsAuthenticated == true)
                    {
                        // Using ForceLoad: false and replace: true to ensure a smooth, single-page transition
                        // for an authenticated user context.
                        if (authState.User.IsInRole("Admin"))
                        {
                            Navigation.NavigateTo("/admin", forceLoad: false, replace: true);
                        }
                        else if (authState.User.IsInRole("TeamLead"))
                        {
                            Navigation.NavigateTo("/teamlead/dashboard", forceLoad: false, replace: true);
                        }
                        else if (authState.User.IsInRole("Employee"))
                        {
                            Navigation.NavigateTo("/employee/dashboard", forceLoad: false, replace: true);
                        }
                        else
                        {
                            // Authenticated but with none of the known roles, so the user goes to
                            // the root page.
                            Navigation.NavigateTo("/", forceLoad: false, replace: true);
                        }
                        // Stops here so the login redirect below does not override the role
                        // redirect.
                        return;
                    }
                }
                catch
                {
                    // Fallback to login page
                }
            }

            // Unauthenticated users are sent to the login page
            Navigation.NavigateTo(TargetUrl, forceLoad: false, replace: true);
        }
    }
}
