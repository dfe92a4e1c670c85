/*
 * Starts the app in one window, titled LorvaNo, holding MainPage.
 */
namespace LorvaNo.Maui;

public class App : Microsoft.Maui.Controls.Application
{
	protected override Window CreateWindow(IActivationState? activationState) => new(new MainPage()) { Title = "LorvaNo" };
}
