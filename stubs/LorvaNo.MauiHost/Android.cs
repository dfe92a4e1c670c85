// Stand-ins of the Android types MauiDownloadService uses (Mono.Android is not served here): the download
// manager, its request, the application context, Uri, the public directory names and Toast.
namespace Android.App
{
    /// <summary>
    /// Enqueue fetches the request's URL in the background and saves the file under ExternalStorage, in the
    /// public directory and file name the request names; a taken name gets "-1", "-2"... as on Android.
    /// </summary>
    public class DownloadManager
    {
        public static string ExternalStorage { get; set; } = "device";
        private static readonly HttpClient Http = new();
        private static long _lastId;

        public long Enqueue(Request request)
        {
            var id = Interlocked.Increment(ref _lastId);
            _ = SaveAsync(id, request);
            return id;
        }

        private static async Task SaveAsync(long id, Request request)
        {
            try
            {
                var bytes = await Http.GetByteArrayAsync(request.Uri.ToString());
                var folder = Directory.CreateDirectory(Path.Combine(ExternalStorage, request.DirectoryType)).FullName;
                var path = Path.Combine(folder, request.SubPath);
                for (var n = 1; File.Exists(path); n++)
                    path = Path.Combine(folder, $"{Path.GetFileNameWithoutExtension(request.SubPath)}-{n}{Path.GetExtension(request.SubPath)}");
                await File.WriteAllBytesAsync(path, bytes);
                Console.WriteLine($"[device] download {id} ({request.Title}) saved: {path}");
            }
            catch (Exception ex)
            {
                Console.WriteLine($"[device] download {id} ({request.Title}) failed: {ex.Message}");
            }
        }

        public class Request(Android.Net.Uri uri)
        {
            public Android.Net.Uri Uri => uri;
            public string Title { get; private set; } = "";
            public string DirectoryType { get; private set; } = Android.OS.Environment.DirectoryDownloads;
            public string SubPath { get; private set; } = "download";

            public Request SetTitle(string title) { Title = title; return this; }
            /// <summary>
            /// The description is ignored in this stub, unlike Android, which shows it in the
            /// download's notification.
            /// </summary>
            public Request SetDescription(string description) => this;
            public Request SetNotificationVisibility(DownloadVisibility visibility) => this;
            public Request SetDestinationInExternalPublicDir(string dirType, string subPath) { DirectoryType = dirType; SubPath = subPath; return this; }
            /// <summary>
            /// Metered and roaming settings are ignored in this stub, unlike Android, where false
            /// can hold the download until an allowed network is available.
            /// </summary>
            public Request SetAllowedOverMetered(bool allow) => this;
            public Request SetAllowedOverRoaming(bool allow) => this;
        }
    }

    public enum DownloadVisibility { Visible, VisibleNotifyCompleted, Hidden, VisibleNotifyOnlyCompletion }

    public static class Application
    {
        public static Android.Content.Context Context { get; } = new();
    }
}

namespace Android.Content
{
    public class Context
    {
        public const string DownloadService = "download";
        private readonly Android.App.DownloadManager _downloads = new();

        /// <summary>
        /// Any name but the download service gives null in this stub, unlike Android, which returns
        /// its other system services.
        /// </summary>
        public object? GetSystemService(string name) => name == DownloadService ? _downloads : null;
    }
}

namespace Android.Net
{
    public class Uri(string text)
    {
        public static Uri Parse(string text) => new(text);
        public override string ToString() => text;
    }
}

namespace Android.OS
{
    public static class Environment
    {
        public const string DirectoryDownloads = "Download";
    }
}

namespace Android.Widget
{
    public enum ToastLength { Short, Long }

    /// <summary>
    /// A toast is written to the host's output.
    /// </summary>
    public class Toast(string text)
    {
        public static Toast MakeText(Android.Content.Context context, string text, ToastLength duration) => new(text);
        public void Show() => Console.WriteLine($"[device] toast: {text}");
    }
}
