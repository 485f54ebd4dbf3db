// Stand-in for the phone that hosts the Xamarin.Forms app: it does the platform's part and no
// more. It sets Device.PlatformServices and the system resources, runs a main loop with a
// SynchronizationContext so that the app's awaits come back to it, creates `new App()` on it, and
// shows the current screen as text through the pages' own XAML and bindings.
// One action a line on standard input:
//   show | tab <number or title> | tap <row number> | back | wait | quit
using System.Collections.Concurrent;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using BetCompareXamarin;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

class Program
{
    internal static readonly MainLoop Loop = new();

    static void Main()
    {
        Device.PlatformServices = new PlatformServices();
        DependencyService.Register<ISystemResourcesProvider, SystemResources>();
        Loop.Post(_ => Application.Current = new App(), null);
        new Thread(ReadActions) { IsBackground = true }.Start();
        Loop.Run();
    }

    static void ReadActions()
    {
        string line;
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            var done = new ManualResetEventSlim();
            Loop.Post(_ => Act(line.Trim(), done), null);
            done.Wait();
        }
        Environment.Exit(0);
    }

    static void Act(string line, ManualResetEventSlim done)
    {
        var parts = line.Split(' ', 2);
        var argument = parts.Length > 1 ? parts[1].Trim() : "";
        try
        {
            switch (parts[0])
            {
                case "show": Show(); break;
                case "tab": ChooseTab(argument); Show(); break;
                case "tap": Tap(int.Parse(argument)); break;
                case "back": Application.Current.MainPage.Navigation.PopModalAsync(); break;
                case "wait": WaitUntilIdle(done); return;
                case "": break;
                default: Console.WriteLine("actions: show | tab <n|title> | tap <n> | back | wait | quit"); break;
            }
        }
        catch (Exception exception)
        {
            Console.WriteLine("error: " + exception.Message);
        }
        done.Set();
    }

    static Page CurrentPage()
    {
        var modals = Application.Current.MainPage.Navigation.ModalStack;
        if (modals.Count > 0) return modals[modals.Count - 1];
        return Application.Current.MainPage is TabbedPage tabs ? tabs.CurrentPage : Application.Current.MainPage;
    }

    static void ChooseTab(string tab)
    {
        var tabs = (TabbedPage)Application.Current.MainPage;
        tabs.CurrentPage = int.TryParse(tab, out var number) ? tabs.Children[number - 1]
            : tabs.Children.First(page => page.Title.Equals(tab, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>Raises the current list's own row tap, as the platform does.</summary>
    static void Tap(int row)
    {
        var list = Find<ListView>(CurrentPage()).First();
        var rows = Rows(list);
        var (group, index) = rows[row - 1];
        if (list.IsGroupingEnabled) list.NotifyRowTapped(group, index, null);
        else list.NotifyRowTapped(index, null);
    }

    /// <summary>Done once no activity indicator runs, no async void method is under way and no work is queued.</summary>
    static void WaitUntilIdle(ManualResetEventSlim done)
    {
        if (Loop.Idle && !Find<ActivityIndicator>(CurrentPage()).Any(indicator => indicator.IsRunning)
            && !(Application.Current.MainPage is TabbedPage t && t.Children.Any(page => Find<ActivityIndicator>(page).Any(i => i.IsRunning))))
            done.Set();
        else
            Task.Delay(50).ContinueWith(_ => Loop.Post(__ => WaitUntilIdle(done), null));
    }

    static void Show()
    {
        var output = new StringBuilder();
        if (Application.Current.MainPage is TabbedPage tabs)
            output.AppendLine("tabs: " + string.Join(" | ", tabs.Children.Select((page, i) =>
                $"{i + 1} {page.Title}{(page == tabs.CurrentPage ? "*" : "")}")));
        var current = CurrentPage();
        output.AppendLine($"page: {current.Title ?? current.GetType().Name}");
        Describe(current, output, "  ");
        Console.Write(output.ToString());
    }

    static void Describe(Element element, StringBuilder output, string indent)
    {
        switch (element)
        {
            case ActivityIndicator indicator:
                if (indicator.IsRunning) output.AppendLine(indent + "(loading...)");
                return;
            case ListView list:
                var number = 0;
                foreach (var (group, index) in Rows(list))
                {
                    var cells = Cells(list, group);
                    if (list.IsGroupingEnabled && index == 0)
                        output.AppendLine(indent + "[" + ((TextCell)cells.HeaderContent).Text + "]");
                    output.AppendLine($"{indent}{++number}. {string.Join(" | ", Texts(((ViewCell)cells[index]).View))}");
                }
                return;
        }
        var text = Text(element);
        if (text != null) output.AppendLine(indent + text);
        foreach (var child in element.LogicalChildren) Describe(child, output, indent);
    }

    static IEnumerable<string> Texts(Element element)
    {
        var text = Text(element);
        if (text != null) yield return text;
        foreach (var child in element.LogicalChildren)
            foreach (var childText in Texts(child))
                yield return childText;
    }

    static string Text(Element element) => element switch
    {
        Label label => label.Text,
        Image image => image.Source is UriImageSource uri ? "image " + uri.Uri : image.Source is FileImageSource file ? "image " + file.File : null,
        WebView web => web.Source is HtmlWebViewSource html ? "html " + html.Html : null,
        _ => null,
    };

    static List<(int, int)> Rows(ListView list)
    {
        var rows = new List<(int, int)>();
        if (!list.IsGroupingEnabled)
            rows.AddRange(Enumerable.Range(0, list.TemplatedItems.Count).Select(i => (0, i)));
        else
            for (var group = 0; group < list.TemplatedItems.Count; group++)
                rows.AddRange(Enumerable.Range(0, Cells(list, group).Count).Select(i => (group, i)));
        return rows;
    }

    static ITemplatedItemsList<Cell> Cells(ListView list, int group) =>
        list.IsGroupingEnabled ? ((ITemplatedItemsList<Cell>)list.TemplatedItems).GetGroup(group) : list.TemplatedItems;

    static IEnumerable<T> Find<T>(Element element) where T : Element
    {
        if (element is T found) yield return found;
        if (element is ListView) yield break;
        foreach (var child in element.LogicalChildren)
            foreach (var descendant in Find<T>(child))
                yield return descendant;
    }
}

/// <summary>The phone's main loop: work posted to it runs one item at a time on its thread.</summary>
class MainLoop : SynchronizationContext
{
    readonly BlockingCollection<(SendOrPostCallback, object)> _queue = new();
    int _operations;
    public Thread Thread { get; private set; }
    public bool Idle => _queue.Count == 0 && Volatile.Read(ref _operations) == 0;

    public override void Post(SendOrPostCallback callback, object state) => _queue.Add((callback, state));
    public override void OperationStarted() => Interlocked.Increment(ref _operations);
    public override void OperationCompleted() => Interlocked.Decrement(ref _operations);

    public void Run()
    {
        Thread = Thread.CurrentThread;
        SetSynchronizationContext(this);
        foreach (var (callback, state) in _queue.GetConsumingEnumerable())
        {
            try { callback(state); }
            catch (Exception exception) { Console.WriteLine("error: " + exception); }
        }
    }
}

class PlatformServices : IPlatformServices
{
    static MainLoop Loop => Program.Loop;

    public bool IsInvokeRequired => Thread.CurrentThread != Loop.Thread;
    public void BeginInvokeOnMainThread(Action action) => Loop.Post(_ => action(), null);
    /// <summary>
    /// Only prints the address, where a device platform hands it to the system to open.
    /// </summary>
    public void OpenUriAction(Uri uri) => Console.WriteLine("open " + uri);
    public IIsolatedStorageFile GetUserStoreForApplication() => new UserStore();
    public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
    public string GetHash(string input) => GetMD5Hash(input);
    public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input)));
    public string RuntimePlatform => "FormsHost";
    public OSAppTheme RequestedTheme => OSAppTheme.Unspecified;
    /// <summary>
    /// Gives 14 for every named size and element type, where a device platform returns a size that
    /// depends on the NamedSize value.
    /// </summary>
    public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => 14;
    /// <summary>
    /// Gives Color.Default for every name, where a device platform looks up the named system color.
    /// </summary>
    public Color GetNamedColor(string name) => Color.Default;
    public void StartTimer(TimeSpan interval, Func<bool> callback) =>
        Task.Delay(interval).ContinueWith(_ => Loop.Post(__ => { if (callback()) StartTimer(interval, callback); }, null));
    /// <summary>
    /// Throws, so Forms animations, which run on a ticker, fail on this host; a device platform
    /// supplies a working ticker.
    /// </summary>
    public Ticker CreateTicker() => throw new NotImplementedException();
    /// <summary>
    /// Throws, where a device platform downloads the stream from the address.
    /// </summary>
    public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotImplementedException();
    public void QuitApplication() => Environment.Exit(0);
    /// <summary>
    /// Returns an empty size request for every view instead of measuring a native control, so
    /// nothing laid out here gets a measured size.
    /// </summary>
    public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest();
}

/// <summary>The application's store, in a temporary folder.</summary>
class UserStore : IIsolatedStorageFile
{
    static readonly string Root = Directory.CreateTempSubdirectory("FormsHost").FullName;
    static string Full(string path) => Path.Combine(Root, path);

    public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));
    public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));
    public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));
    public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));
    public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);
    public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) =>
        Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
}

class SystemResources : ISystemResourcesProvider
{
    public IResourceDictionary GetSystemResources() => new ResourceDictionary();
}
