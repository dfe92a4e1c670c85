/*
 * Admin-only page component whose only state is a ProductId supplied as a component parameter.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;

namespace LorvaNo.SharedUI.Pages.Admin;

[Authorize(Roles = "Admin")]
public partial class ProductOrderList : ComponentBase
{
    [Parameter] public int ProductId { get; set; }
}
