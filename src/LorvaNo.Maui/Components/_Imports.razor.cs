namespace LorvaNo.Maui.Components;

public partial class _Imports
{
}
