using System.Net.Http;
using System.Net.Http.Json;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;

namespace LorvaNo.SharedUI;

/// <summary>
/// Gives the admin layout and the Admin role requirement to this class. Execute has an empty body.
/// </summary>
[Authorize(Roles = "Admin")]
[Layout(typeof(LorvaNo.SharedUI.Layout.AdminLayout))]
public class _Imports
{
    protected void Execute()
    {
    }
}
