namespace LorvaNo.Maui;

/// <summary>
/// Empty subclass that exposes the generated Android resource constants under this namespace.
/// </summary>
public class Resource : _Microsoft.Android.Resource.Designer.ResourceConstant
{
	
}
