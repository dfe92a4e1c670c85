/*
 * Shows an admin-only page that lists every Unipos record in a paginated grid and can export them
 * all to a CSV file. OnInitializedAsync loads the full set once into uniposList. BuildRenderTree
 * hands that list to QuickGrid as an in-memory query and shares one PaginationState between the
 * grid, the Paginator and the "Page x of y" label. ExportToCsv builds rows from the same list and
 * passes them to a browser function for download. Any failure during export is shown through
 * ServiceHelper.ShowAlert instead of being thrown.
 */
using ExcelDataReader;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.QuickGrid;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.EntityFrameworkCore;
using Microsoft.JSInterop;
using LorvaNo.Application.Interfaces;
using LorvaNo.Domain;
using LorvaNo.Domain.Entities;
using LorvaNo.Infrastructure.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace LorvaNo.SharedUI.Pages.Admin;

[Layout(typeof(LorvaNo.SharedUI.Layout.AdminLayout))]
[Authorize(Roles = "Admin")] // ✅ IMPORTANT: Protects the URL
[Route("/admin/unipos")]
public class UniposList : ComponentBase
{
    /// <summary>
    /// GetAllAsync on this repository supplies every row the page shows, fetched once at
    /// initialization.
    /// </summary>
    [Inject] private IRepository<Unipos> UniposRepo { get; set; } = default!;

    [Inject] private IJSRuntime JS { get; set; } = default!;

    /// <summary>
    /// One shared instance drives the grid's paging, the Paginator buttons and the page label, so
    /// all three stay in step at 25 rows per page.
    /// </summary>
    PaginationState pagination = new() { ItemsPerPage = 25 };
    /// <summary>
    /// Empty until OnInitializedAsync completes, so the first render shows "Page 1 of 0" with an
    /// empty grid.
    /// </summary>
    private List<Unipos> uniposList = new();

    /// <summary>
    /// Sequence numbers are fixed literals because Blazor's diffing matches frames across renders
    /// by them. Computing or reusing them would break how updates are matched.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Unipos")));
        builder.CloseComponent();
        builder.AddMarkupContent(3, "\n\n");

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "d-flex justify-content-between align-items-center mb-3");
        builder.AddMarkupContent(6, "<h4 class=\"mb-0\">Unipos Activation Details</h4>\n    ");
        builder.OpenElement(7, "button");
        builder.AddAttribute(8, "class", "btn btn-success");
        // The callback is bound to this component, so the page re-renders after ExportToCsv
        // finishes.
        builder.AddAttribute(9, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ExportToCsv));
        builder.AddMarkupContent(10, "<i class=\"bi bi-file-earmark-spreadsheet me-1\"></i> Export CSV\n    ");
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(11, "\n\n");

        builder.OpenElement(12, "div");
        builder.AddAttribute(13, "class", "table-responsive");
        builder.OpenComponent<QuickGrid<Unipos>>(14);
        builder.AddComponentParameter(15, "Class", "table table-bordered table-hover table-light compact-table");
        // Each render wraps the current list again, so the grid sorts and pages in memory rather
        // than querying the database.
        builder.AddComponentParameter(16, "Items", GetUniposes());
        builder.AddComponentParameter(17, "Pagination", pagination);
        builder.AddComponentParameter(18, "ChildContent", (RenderFragment)(grid =>
        {
            grid.OpenComponent<PropertyColumn<Unipos, int>>(19);
            grid.AddComponentParameter(20, "Property", (Expression<Func<Unipos, int>>)(unipos => unipos.Id));
            grid.AddComponentParameter(21, "Title", "Id");
            grid.CloseComponent();
            grid.AddMarkupContent(22, "\n        ");

            grid.OpenComponent<PropertyColumn<Unipos, string>>(23);
            grid.AddComponentParameter(24, "Property", (Expression<Func<Unipos, string>>)(unipos => unipos.ActivationKey));
            grid.AddComponentParameter(25, "Title", "Activation Key");
            grid.CloseComponent();
            grid.AddMarkupContent(26, "\n        ");

            grid.OpenComponent<PropertyColumn<Unipos, string>>(27);
            grid.AddComponentParameter(28, "Property", (Expression<Func<Unipos, string>>)(unipos => unipos.Terminal));
            grid.AddComponentParameter(29, "Title", "Terminal");
            grid.CloseComponent();
            grid.AddMarkupContent(30, "\n        ");

            grid.OpenComponent<PropertyColumn<Unipos, DateTime>>(31);
            grid.AddComponentParameter(32, "Property", (Expression<Func<Unipos, DateTime>>)(unipos => unipos.Updated));
            grid.AddComponentParameter(33, "Title", "Updated");
            grid.CloseComponent();
            grid.AddMarkupContent(34, "\n        ");

            grid.OpenComponent<PropertyColumn<Unipos, bool>>(35);
            grid.AddComponentParameter(36, "Property", (Expression<Func<Unipos, bool>>)(unipos => unipos.IsNew));
            grid.AddComponentParameter(37, "Title", "Is New");
            grid.CloseComponent();
            grid.AddMarkupContent(38, "\n        ");

            grid.OpenComponent<PropertyColumn<Unipos, bool>>(39);
            grid.AddComponentParameter(40, "Property", (Expression<Func<Unipos, bool>>)(unipos => unipos.IsZatcaEnabled));
            grid.AddComponentParameter(41, "Title", "Zatca Enabled");
            grid.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(42, "\n\n");

        builder.OpenElement(43, "div");
        builder.AddAttribute(44, "class", "d-flex justify-content-between align-items-center mt-3");
        builder.OpenElement(45, "span");
        builder.AddAttribute(46, "class", "text-muted");
        builder.AddAttribute(47, "style", "font-size: 0.9rem;");
        builder.AddMarkupContent(48, "\n        Page ");
        // CurrentPageIndex is zero-based, so index 0 is shown as page 1.
        builder.AddContent(49, pagination.CurrentPageIndex + 1);
        builder.AddContent(50, " of ");
        // Total pages are rounded up from the loaded count. For example, 51 rows at 25 per page
        // gives 2.04, which becomes 3.
        builder.AddContent(51, (int)Math.Ceiling((double)uniposList.Count / pagination.ItemsPerPage));
        builder.CloseElement();
        builder.AddMarkupContent(52, "\n    ");
        builder.OpenComponent<Paginator>(53);
        builder.AddComponentParameter(54, "State", pagination);
        builder.CloseComponent();
        builder.CloseElement();
    }

    protected override async Task OnInitializedAsync()
    {

        // The list is materialized once. A repository failure here is not caught and propagates
        // out of initialization.
        uniposList = (await UniposRepo.GetAllAsync()).ToList();
    }
    /// <summary>
    /// AsQueryable over a List runs all grid LINQ in memory.
    /// </summary>
    IQueryable<Unipos> GetUniposes() => uniposList.AsQueryable();

    private async Task ExportToCsv()
    {
        try
        {
            // Building the rows sits inside the try, so errors from it and from the JS call both
            // end in the alert.
            var rows = BuildCsvRows();
            // A JS function named reportInterop.downloadCsv must exist on the page. It receives
            // the file name and the rows serialized as an array of string arrays.
            await JS.InvokeVoidAsync("reportInterop.downloadCsv", "Unipos_Export.csv", rows);
        }
        catch (Exception ex)
        {
            // Utilizing your custom alert helper instead of native browser alerts
            await ServiceHelper.ShowAlert(ex.Message, JS);
        }
    }
    /// <summary>
    /// Puts the header row first, then one row per loaded record in list order. The export covers
    /// every record, not just the grid's current page.
    /// </summary>
    private List<string[]> BuildCsvRows()
    {
        var rows = new List<string[]>
    {
        new[] { "Id", "Activation Key", "Terminal", "Updated", "Is New", "Zatca Enabled" }
    };

        foreach (var item in uniposList)
        {
            // Null text fields become "-". Dates are written day-first with a 24-hour clock, and
            // booleans appear as "True" or "False".
            rows.Add(new[]
            {
            item.Id.ToString(),
            item.ActivationKey ?? "-",
            item.Terminal ?? "-",
            item.Updated.ToString("dd-MM-yyyy HH:mm:ss"),
            item.IsNew.ToString(),
            item.IsZatcaEnabled.ToString(),
        });
        }

        return rows;
    }
}
