/*
 * Android entry activity hosting the MAUI app; it also opens for view intents from browsable links
 * that use the lorvano scheme.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;

namespace LorvaNo.Maui;

[Activity(Theme = "@style/Maui.SplashTheme", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize | ConfigChanges.Density)]
[IntentFilter(new[] { Android.Content.Intent.ActionView },
              Categories = new[] { Android.Content.Intent.CategoryDefault, Android.Content.Intent.CategoryBrowsable },
              DataScheme = "lorvano")]
public class MainActivity : MauiAppCompatActivity
{
	protected override void OnCreate(Bundle? savedInstanceState)
	{
		base.OnCreate(savedInstanceState);
		// Fits content inside the system bars instead of drawing beneath them.
		Window.SetDecorFitsSystemWindows(true);
	}
}
