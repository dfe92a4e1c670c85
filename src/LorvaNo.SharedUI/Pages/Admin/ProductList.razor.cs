/*
 * Admin-only page that loads every product on initialization, records a pending deletion through
 * ConfirmDelete and clears it through CancelDelete. DeleteConfirmed acts only on that pending id,
 * deletes the matching loaded product through the injected repository, then reloads the list.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using LorvaNo.Application.Interfaces;
using LorvaNo.Domain.Entities;

namespace LorvaNo.SharedUI.Pages.Admin;

[Authorize(Roles = "Admin")]
public partial class ProductList : ComponentBase
{
    private IEnumerable<Product>? _products;
    private int? _deleteProductId;
    private string? _deleteProductName;

    protected override async Task OnInitializedAsync()
    {
        await LoadProducts();
    }

    private async Task LoadProducts()
    {
        _products = await ProductRepo.GetAllAsync();
    }

    private void ConfirmDelete(int id, string name)
    {
        _deleteProductId = id;
        _deleteProductName = name;
    }

    private void CancelDelete()
    {
        _deleteProductId = null;
        _deleteProductName = null;
    }

    private async Task DeleteConfirmed()
    {
        if (_deleteProductId.HasValue)
        {
            // The product is found in the already loaded list; if it is absent, nothing is deleted
            // and the pending id and name stay set.
            var product = _products?.FirstOrDefault(p => p.Id == _deleteProductId!.Value);
            if (product != null)
            {
                await ProductRepo.DeleteAsync(product);
                _deleteProductId = null;
                _deleteProductName = null;
                await LoadProducts();
            }
            StateHasChanged();
        }
    }

    [Inject] private IProductRepository ProductRepo { get; set; } = default!;
}
