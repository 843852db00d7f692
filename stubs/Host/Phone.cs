// Stand-in for the phone (not rebuilt): starts the app as a phone does, prints its screen as text
// after each command, and reads touches as commands, one a line, from standard input.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.RangeSlider.Forms;
using GPSSMobileNewGen;
using GPSSMobileNewGen.Services;

namespace Host
{
    public static class Phone
    {
        /// <summary>The phone's own folder: stored properties and downloads.</summary>
        public static string Folder;

        // MessagingCenter holds its subscribers weakly.
        static readonly object subscriber = new object();
        static MainThread main;
        static App app;
        static MainPage mainPage;
        static readonly List<Page> modals = new List<Page>();

        public static void Main(string[] args)
        {
            Folder = Directory.CreateDirectory(Environment.GetEnvironmentVariable("PHONE_FOLDER") ?? Path.Combine(AppContext.BaseDirectory, "phone")).FullName;
            Requests.Count();
            main = new MainThread();
            SynchronizationContext.SetSynchronizationContext(main);
            Device.PlatformServices = new PlatformServices(main);
            Device.SetIdiom(TargetIdiom.Phone);
            Device.Info = new DeviceInfo();
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            DependencyService.Register<IDeserializer, PropertiesFile>();
            DependencyService.Register<IDownloadFolder, DownloadFolder>();
            DependencyService.Register<IMessage, Message>();
            MessagingCenter.Unsubscribe<Page, AlertArguments>(subscriber, Page.AlertSignalName);
            MessagingCenter.Unsubscribe<Page, PromptArguments>(subscriber, Page.PromptSignalName);
            // An alert is answered at once, with no input: the result is true whenever the alert
            // has an accept button, while a phone waits for the user's choice.
            MessagingCenter.Subscribe<Page, AlertArguments>(subscriber, Page.AlertSignalName, (page, alert) =>
            {
                Console.WriteLine($"[alert] {alert.Title}: {alert.Message} [{alert.Accept ?? alert.Cancel}]");
                alert.SetResult(alert.Accept != null);
            });
            // A prompt's answer is one line of standard input, and the word cancel gives null as a
            // cancelled prompt does, while a phone shows a dialog to type into.
            MessagingCenter.Subscribe<Page, PromptArguments>(subscriber, Page.PromptSignalName, (page, prompt) =>
            {
                Console.WriteLine($"[prompt] {prompt.Title}: {prompt.Message} (now: {prompt.InitialValue}; type a line, or cancel)");
                var answer = Console.ReadLine();
                prompt.SetResult(answer == "cancel" ? null : answer);
            });
            GPSSMobileNewGen.GPSS.API.BaseAddress = Environment.GetEnvironmentVariable("GPSS_URL") ?? "http://127.0.0.1:8000/";
            modals.Clear();

            app = new App();
            app.NavigationProxy.Inner = new ModalNavigation();
            mainPage = (MainPage)app.MainPage;
            var detail = (NavigationPage)mainPage.Detail;
            detail.Pushed += (sender, e) =>
            {
                var stack = detail.Navigation.NavigationStack;
                Turn(stack[stack.Count - 2], e.Page);
            };
            detail.Popped += (sender, e) => Turn(e.Page, detail.CurrentPage);
            EnableAll();
            app.SendStart();
            ((IPageController)mainPage).SendAppearing();
            ((IPageController)detail).SendAppearing();
            Settle();
            Show();

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                Console.WriteLine($"> {line}");
                Do(line.Trim());
                Show();
            }
            app.SendSleep();
            Settle();
        }

        static void Do(string command)
        {
            var words = command.Split(' ', 2);
            var argument = words.Length > 1 ? words[1] : "";
            var shown = Lines(Shown).ToList();
            switch (words[0])
            {
                case "tap":
                    var tapped = shown.FirstOrDefault(l => l.Tap != null && l.Text.TrimStart('<').StartsWith(argument));
                    if (tapped == null)
                        Console.WriteLine($"(nothing to tap shows '{argument}')");
                    else
                        tapped.Tap();
                    break;
                case "set":
                    Set(shown, argument.Split(' '));
                    break;
                case "scroll" when Find<CollectionView>(Shown) is CollectionView list:
                    var count = ((System.Collections.IList)list.ItemsSource).Count;
                    // A scroll is a single event, not a layout: going down reports the last five
                    // items as visible, so 30 items give 25 to 29, and going up reports the first
                    // five, while a phone reports the items it actually shows.
                    list.SendScrolled(argument == "up"
                        ? new ItemsViewScrolledEventArgs { VerticalDelta = -1, FirstVisibleItemIndex = 0, LastVisibleItemIndex = Math.Min(4, count - 1) }
                        : new ItemsViewScrolledEventArgs { VerticalDelta = 1, FirstVisibleItemIndex = Math.Max(0, count - 5), LastVisibleItemIndex = count - 1 });
                    break;
                case "refresh" when Find<RefreshView>(Shown) is RefreshView refresh:
                    ((IElementController)refresh).SetValueFromRenderer(RefreshView.IsRefreshingProperty, true);
                    break;
                case "menu":
                    mainPage.IsPresented = true;
                    break;
                case "back":
                    Back();
                    break;
                default:
                    Console.WriteLine("(commands: tap <text>, set <text> <value>, scroll down|up and refresh on the list, menu, back)");
                    break;
            }
            Settle();
        }

        /// <summary>
        /// The words are a shown text and a value: the longest text that a control shows wins.
        /// </summary>
        static void Set(List<Line> shown, string[] words)
        {
            for (int i = words.Length; i > 0; i--)
            {
                var label = string.Join(" ", words.Take(i));
                var line = shown.FirstOrDefault(l => l.Set != null && l.Text.StartsWith(label));
                if (line != null)
                {
                    line.Set(string.Join(" ", words.Skip(i)));
                    return;
                }
            }
            Console.WriteLine("(nothing to set shows that text)");
        }

        static void Back()
        {
            if (modals.Count > 0)
            {
                if (!modals.Last().SendBackButtonPressed())
                    app.NavigationProxy.PopModalAsync();
            }
            else if (mainPage.IsPresented)
                mainPage.IsPresented = false;
            else if (!mainPage.SendBackButtonPressed())
                Console.WriteLine("(nothing to go back to)");
        }

        /// <summary>
        /// Runs the main thread's queue until the app is idle for a moment: no handler running,
        /// no request in flight, no work waiting for the pool, nothing queued. It gives up on work
        /// still busy after ten seconds.
        /// </summary>
        static void Settle()
        {
            for (int idle = 0, busy = 0; idle < 100 && busy < 10000;)
            {
                if (main.Queue.TryTake(out var action, 10))
                {
                    action();
                    EnableAll();
                    idle = 0;
                }
                else if (main.Running > 0 || Requests.InFlight > 0 || ThreadPool.PendingWorkItemCount > 0)
                {
                    idle = 0;
                    busy += 10;
                }
                else
                    idle += 10;
            }
        }

        /// <summary>
        /// Marks each page shown as on the platform: until then Forms holds back its alerts and
        /// prompts.
        /// </summary>
        static void EnableAll()
        {
            void Enable(Page page)
            {
                if (page == null)
                    return;
                page.IsPlatformEnabled = true;
                if (page is MasterDetailPage master)
                {
                    Enable(master.Master);
                    Enable(master.Detail);
                }
                if (page is NavigationPage navigation)
                    foreach (var child in navigation.Navigation.NavigationStack)
                        Enable(child);
            }
            Enable(mainPage);
            modals.ForEach(Enable);
        }

        static void Turn(Page from, Page to)
        {
            EnableAll();
            ((IPageController)from)?.SendDisappearing();
            ((IPageController)to).SendAppearing();
        }

        /// <summary>The top page: a modal, else the open sidebar, else the detail's page.</summary>
        static Page Top => modals.Count > 0 ? modals.Last() : mainPage.IsPresented ? mainPage.Master : mainPage.Detail;

        static Page Shown => Top is NavigationPage navigation ? navigation.CurrentPage : Top;

        static void Show()
        {
            var page = Shown;
            Console.WriteLine($"=== {page.Title} ({page.BackgroundColor.ToHex()}) ===");
            if (NavigationPage.GetTitleView(page) is View title)
                Console.WriteLine(string.Join(" | ", Lines(title).Select(l => l.Text)));
            foreach (var line in Lines(page))
                Console.WriteLine(line.Text);
            Console.WriteLine();
        }

        class Line
        {
            public string Text;
            public Action Tap;
            public Action<string> Set;
        }

        /// <summary>The texts an element shows, a line each, with what a touch on them does.</summary>
        static IEnumerable<Line> Lines(Element element)
        {
            switch (element)
            {
                case ContentPage page:
                    return Lines(page.Content);
                case TableView table:
                    var model = ((ITableViewController)table).Model;
                    return Enumerable.Range(0, model.GetSectionCount()).SelectMany(section =>
                        new[] { new Line { Text = $"-- {model.GetSectionTitle(section)} --" } }.Concat(
                        Enumerable.Range(0, model.GetRowCount(section)).Select(row =>
                        {
                            var cell = (Cell)model.GetItem(section, row);
                            var line = cell is ViewCell viewCell ? Row(viewCell.View) : new Line { Text = ((TextCell)cell).Text };
                            line.Tap = () => model.RowSelected(section, row);
                            return line;
                        })));
                case CollectionView list:
                    var items = ((System.Collections.IEnumerable)list.ItemsSource).Cast<object>().ToList();
                    if (items.Count == 0)
                        return Lines((Element)list.EmptyView);
                    return items.Select(item =>
                    {
                        var view = (View)list.ItemTemplate.CreateContent();
                        view.BindingContext = item;
                        var line = Row(view, " | ");
                        line.Tap = () => list.SelectedItem = item;
                        return line;
                    }).ToList();
                case StackLayout row when row.Orientation == StackOrientation.Horizontal:
                    return new[] { Row(row) };
                case Layout<View> layout:
                    return layout.Children.SelectMany(Lines).ToList();
                case ContentView content:
                    return Lines(content.Content);
                case View view:
                    var shown = Control(view);
                    return shown == null ? new Line[0] : new[] { shown };
                default:
                    return new Line[0];
            }
        }

        /// <summary>Every text of a view on one line.</summary>
        static Line Row(View view, string separator = " ")
        {
            var lines = (view is StackLayout row ? row.Children.SelectMany(Lines) : Lines(view)).ToList();
            return new Line { Text = string.Join(separator, lines.Select(l => l.Text)), Tap = lines.Select(l => l.Tap).FirstOrDefault(t => t != null), Set = lines.Select(l => l.Set).FirstOrDefault(s => s != null) };
        }

        static Line Control(View view)
        {
            var controller = (IElementController)view;
            switch (view)
            {
                case Label label:
                    return label.Text == null ? null : new Line { Text = label.Text };
                case Button button:
                    return new Line { Text = button.IsEnabled ? $"<{button.Text}>" : $"<{button.Text} (off)>", Tap = button.IsEnabled ? ((IButtonController)button).SendClicked : (Action)null };
                case Entry entry:
                    return new Line { Text = $"{entry.Placeholder}: [{entry.Text}]", Set = value => controller.SetValueFromRenderer(Entry.TextProperty, value) };
                case Switch toggle:
                    return new Line { Text = toggle.IsToggled ? "[on]" : "[off]", Set = value => controller.SetValueFromRenderer(Switch.IsToggledProperty, value == "on") };
                case Picker picker:
                    return new Line
                    {
                        Text = string.Join("/", picker.Items.Select((item, i) => i == picker.SelectedIndex ? $"[{item}]" : item)),
                        Set = value => controller.SetValueFromRenderer(Picker.SelectedIndexProperty, picker.Items.IndexOf(value))
                    };
                case RangeSlider range:
                    return new Line
                    {
                        Text = $"[{range.LowerValue}-{range.UpperValue}]",
                        Set = value =>
                        {
                            var bounds = value.Split(' ').Select(float.Parse).ToArray();
                            controller.SetValueFromRenderer(RangeSlider.LowerValueProperty, bounds[0]);
                            controller.SetValueFromRenderer(RangeSlider.UpperValueProperty, bounds[1]);
                        }
                    };
                case Image _:
                    return new Line { Text = "[image]" };
                default:
                    return null;
            }
        }

        static T Find<T>(Element element) where T : Element =>
            element as T ?? ((IElementController)element).LogicalChildren.Select(Find<T>).FirstOrDefault(found => found != null);

        /// <summary>The app's modal pushes and pops, before they complete, as a platform gets them.</summary>
        class ModalNavigation : INavigation
        {
            public IReadOnlyList<Page> ModalStack => modals;
            public IReadOnlyList<Page> NavigationStack => new List<Page>();

            public Task PushModalAsync(Page page) => PushModalAsync(page, true);

            /// <summary>
            /// The animated argument is ignored and the task is already complete once the page is
            /// added and turned to, while a platform's push can animate and finish later.
            /// </summary>
            public Task PushModalAsync(Page page, bool animated)
            {
                var below = modals.Count > 0 ? modals.Last() : mainPage.Detail;
                modals.Add(page);
                Turn(below, page);
                return Task.CompletedTask;
            }

            public Task<Page> PopModalAsync() => PopModalAsync(true);

            public Task<Page> PopModalAsync(bool animated)
            {
                var page = modals.Last();
                modals.Remove(page);
                Turn(page, modals.Count > 0 ? modals.Last() : mainPage.Detail);
                return Task.FromResult(page);
            }

            public void InsertPageBefore(Page page, Page before) => throw new NotSupportedException();
            public Task<Page> PopAsync() => throw new NotSupportedException();
            public Task<Page> PopAsync(bool animated) => throw new NotSupportedException();
            public Task PopToRootAsync() => throw new NotSupportedException();
            public Task PopToRootAsync(bool animated) => throw new NotSupportedException();
            public Task PushAsync(Page page) => throw new NotSupportedException();
            public Task PushAsync(Page page, bool animated) => throw new NotSupportedException();
            public void RemovePage(Page page) => throw new NotSupportedException();
        }
    }
}
