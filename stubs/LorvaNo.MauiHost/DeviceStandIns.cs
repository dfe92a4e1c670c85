// Stand-ins of the device parts of Microsoft.Maui.Essentials, whose net10.0 build has no platform (it throws
// NotImplementedInReferenceAssemblyException): the browser and launcher, the file system, the main thread
// and the preferences. Essentials' setters for them are internal, so Install hands them over by name.
using System.Reflection;
using System.Text.Json;

namespace LorvaNo.MauiHost;

public static class DeviceStandIns
{
    public static void Install(string deviceFolder, string appFolder)
    {
        var data = Directory.CreateDirectory(Path.Combine(deviceFolder, "data")).FullName;
        Android.App.DownloadManager.ExternalStorage = deviceFolder;
        Set(typeof(Browser), "SetDefault", new LoggedBrowser());
        Set(typeof(Launcher), "SetDefault", new LoggedBrowser());
        Set(typeof(FileSystem), "SetCurrent", new FolderFileSystem(data, appFolder));
        Set(typeof(Preferences), "SetDefault", new FilePreferences(Path.Combine(data, "preferences.json")));
        // The host has no UI thread: work meant for it runs where it is asked for.
        Set(typeof(MainThread), "SetCustomImplementation", (Func<bool>)(() => true), (Action<Action>)(action => action()));
    }

    private static void Set(Type facade, string setter, params object[] values) =>
        facade.GetMethod(setter, BindingFlags.Static | BindingFlags.NonPublic)!.Invoke(null, values);
}

/// <summary>
/// "Opens" a URL by writing it to the host's output, for the tester to open in a browser.
/// </summary>
public class LoggedBrowser : IBrowser, ILauncher
{
    private static Task<bool> Open(string what)
    {
        Console.WriteLine($"[device] open in a browser: {what}");
        return Task.FromResult(true);
    }

    public Task<bool> OpenAsync(Uri uri, BrowserLaunchOptions options) => Open(uri.ToString());
    public Task<bool> CanOpenAsync(Uri uri) => Task.FromResult(true);
    public Task<bool> OpenAsync(Uri uri) => Open(uri.ToString());
    public Task<bool> OpenAsync(OpenFileRequest request) => Open(request.File.FullPath);
    public Task<bool> TryOpenAsync(Uri uri) => Open(uri.ToString());
}

/// <summary>
/// The app's data folder is a folder on this machine; its package files are read from the app's project folder.
/// </summary>
public class FolderFileSystem(string dataFolder, string packageFolder) : IFileSystem
{
    public string CacheDirectory => Directory.CreateDirectory(Path.Combine(dataFolder, "cache")).FullName;
    public string AppDataDirectory => dataFolder;
    public Task<Stream> OpenAppPackageFileAsync(string filename) => Task.FromResult<Stream>(File.OpenRead(Path.Combine(packageFolder, filename)));
    public Task<bool> AppPackageFileExistsAsync(string filename) => Task.FromResult(File.Exists(Path.Combine(packageFolder, filename)));
}

/// <summary>
/// Preferences kept as JSON in one file, so they last across starts as on the phone.
/// </summary>
public class FilePreferences(string file) : IPreferences
{
    private readonly object _lock = new();

    private Dictionary<string, string> Read() =>
        File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file))! : new();

    private void Change(Action<Dictionary<string, string>> change)
    {
        lock (_lock)
        {
            var values = Read();
            change(values);
            File.WriteAllText(file, JsonSerializer.Serialize(values));
        }
    }

    private static string Key(string key, string? sharedName) => (sharedName ?? "") + "/" + key;

    public bool ContainsKey(string key, string? sharedName = null) => Read().ContainsKey(Key(key, sharedName));
    public void Remove(string key, string? sharedName = null) => Change(v => v.Remove(Key(key, sharedName)));
    public void Clear(string? sharedName = null) => Change(v => v.Keys.Where(k => k.StartsWith((sharedName ?? "") + "/")).ToList().ForEach(k => v.Remove(k)));
    public void Set<T>(string key, T value, string? sharedName = null) => Change(v => v[Key(key, sharedName)] = JsonSerializer.Serialize(value));
    public T Get<T>(string key, T defaultValue, string? sharedName = null) =>
        Read().TryGetValue(Key(key, sharedName), out var json) ? JsonSerializer.Deserialize<T>(json)! : defaultValue;
}
