// Stand-in (stubs/Device) of the phone running DalneRia: starts MainActivity on the headless
// platform of stubs/Android and acts as the user's finger and keyboard. Usable in-process.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using DalneRia.Stubs;
using Xamarin.Forms;

namespace DalneRia.Device
{
    /// <summary>A command the phone cannot carry out (no such element, no such button...).</summary>
    public sealed class CommandException : Exception
    {
        public CommandException(string message) : base(message) { }
    }

    public sealed class Phone : IDisposable
    {
        public const string Commands =
            "type NAME TEXT | tap NAME|TEXT | toggle NAME | pick NAME INDEX|TEXT | date NAME yyyy-MM-dd | " +
            "row NAME INDEX | context NAME INDEX TEXT | refresh NAME | menu [TITLE] | web INDEX | answer BUTTON | back | sleep | resume | screen | quit";

        static readonly MethodInfo OnCreate = typeof(Android.App.Activity)
            .GetMethod("OnCreate", BindingFlags.Instance | BindingFlags.NonPublic);
        static Phone running;

        readonly UiLoop loop;
        readonly HeadlessPlatform platform;
        bool disposed;

        Phone(UiLoop loop, HeadlessPlatform platform)
        {
            this.loop = loop;
            this.platform = platform;
        }

        /// <summary>
        /// Starts the app as Android would: MainActivity.OnCreate, then Application start, and
        /// waits until it is idle. A phone still running in this process is turned off first.
        /// </summary>
        public static Phone Start()
        {
            running?.Dispose();
            var loop = new UiLoop();
            var platform = loop.Invoke(() =>
            {
                OnCreate.Invoke(new DalneRia.Droid.MainActivity(), new object[] { null });
                HeadlessPlatform.Current.Application.SendStart();
                return HeadlessPlatform.Current;
            });
            running = new Phone(loop, platform);
            running.WaitIdle();
            return running;
        }

        /// <summary>How long the loop and the network must be quiet to count as idle.</summary>
        public TimeSpan Settle { get; set; } = TimeSpan.FromMilliseconds(100);

        /// <summary>The longest a command waits for idle.</summary>
        public TimeSpan IdleTimeout { get; set; } = TimeSpan.FromSeconds(5);

        public bool HasQuit { get; private set; }

        public Application App => platform.Application;

        public HeadlessPlatform Platform => platform;

        /// <summary>The innermost page shown (top modal first), as the screen prints it.</summary>
        public Page CurrentPage => loop.Invoke(() => platform.CurrentPage);

        /// <summary>Runs a command as the user, waits for idle and returns the screen.</summary>
        public string Run(string command)
        {
            if (HasQuit) return "(the phone is off)";
            var error = "";
            try
            {
                // Only a CommandException becomes an error line. Any other exception a command
                // throws goes to platform.Report, and the run still waits for idle and prints the
                // screen, whereas an unhandled exception on a real phone's UI thread ends the app.
                loop.Invoke(() => Execute(command.Trim()));
            }
            catch (CommandException e) { error = "! " + e.Message + "\n"; }
            catch (Exception e) { platform.Report(e); }
            if (HasQuit)
            {
                Dispose();
                return error + "(the app has quit)";
            }
            var busy = WaitIdle() ? "" : $"! still busy after {IdleTimeout.TotalSeconds:0.#} s\n";
            return error + busy + Screen();
        }

        /// <summary>The screen now: notices, shown pages with their elements, pending dialogs.</summary>
        public string Screen() => loop.Invoke(() => ScreenText.Of(platform));

        /// <summary>The element named NAME (x:Name) on a shown page, visible or not.</summary>
        public T Find<T>(string name) where T : Element =>
            loop.Invoke(() => Named(name, visibleOnly: false) as T)
            ?? throw new CommandException($"No {typeof(T).Name} named {name} on the screen.");

        /// <summary>Runs code on the app's loop thread (where Forms objects belong).</summary>
        public T OnLoop<T>(Func<T> func) => loop.Invoke(func);

        public bool WaitIdle() => platform.WaitIdle(Settle, IdleTimeout);

        public void Dispose()
        {
            if (disposed) return;
            disposed = true;
            try { loop.Invoke(platform.Dispose); } catch (Exception) { }
            loop.Dispose();
            if (running == this) running = null;
        }

        void Execute(string command)
        {
            var (verb, rest) = Split(command);
            if (platform.Dialogs.Count > 0 && !"answer sleep resume screen quit".Split(' ').Contains(verb))
                throw new CommandException($"The {platform.Dialogs[platform.Dialogs.Count - 1].Kind} showing must be answered first.");
            switch (verb)
            {
                case "": case "screen": break;
                // The whole TEXT is set in one assignment, so TextChanged fires once with the full
                // value. A phone keyboard instead changes Text a key at a time, raising
                // TextChanged for each key.
                case "type": { var (name, text) = Split(rest); var input = Input<InputView>(name); Focus(input); input.Text = text; break; }
                case "tap": Tap(rest); break;
                case "toggle": Toggle(Input<View>(rest)); break;
                case "pick": { var (name, choice) = Split(rest); Pick(Input<Picker>(name), choice); break; }
                case "date": { var (name, date) = Split(rest); Input<DatePicker>(name).Date = Parse(date, d => DateTime.ParseExact(d, "yyyy-MM-dd", CultureInfo.InvariantCulture)); break; }
                case "row": { var (name, index) = Split(rest); Row(Input<View>(name), Parse(index, int.Parse)); break; }
                case "context": { var (name, more) = Split(rest); var (index, text) = Split(more); Context(Input<ListView>(name), Parse(index, int.Parse), text); break; }
                case "refresh": Refresh(Input<ListView>(rest)); break;
                case "menu": Menu(rest); break;
                case "web": Web(Parse(rest, int.Parse)); break;
                case "answer": if (platform.Answer(rest) is string problem) throw new CommandException(problem); break;
                case "back": Back(); break;
                case "sleep": platform.Sleep(); break;
                case "resume": platform.Resume(); break;
                case "quit":
                    platform.Sleep();
                    HasQuit = true;
                    break;
                default: throw new CommandException($"Unknown command \"{verb}\". Commands: {Commands}");
            }
        }

        static (string, string) Split(string text)
        {
            var at = text.IndexOf(' ');
            return at < 0 ? (text, "") : (text.Substring(0, at), text.Substring(at + 1));
        }

        static T Parse<T>(string text, Func<string, T> parse)
        {
            try { return parse(text.Trim()); }
            catch (FormatException) { throw new CommandException($"Cannot read \"{text}\"."); }
        }

        // --- finding what is on the screen ---

        /// <summary>Elements of the shown pages, page by page, plus their toolbar items.</summary>
        IEnumerable<Element> OnScreen() =>
            platform.ShownPages.SelectMany(p => p.ToolbarItems.Cast<Element>().Concat(HeadlessPlatform.Descendants(p)));

        static bool Visible(Element element)
        {
            for (var e = element; e != null && !(e is Page); e = e.Parent)
                if (e is VisualElement v && !v.IsVisible) return false;
            return true;
        }

        Element Named(string name, bool visibleOnly) =>
            OnScreen().Where(e => !visibleOnly || Visible(e)).FirstOrDefault(e => e.StyleId == name)
            ?? OnScreen().Where(e => !visibleOnly || Visible(e)).FirstOrDefault(e => string.Equals(e.StyleId, name, StringComparison.OrdinalIgnoreCase))
            // an unnamed element (a "-" line of the screen) by its type, e.g. the one Editor of a page
            ?? OnScreen().Where(e => !visibleOnly || Visible(e)).FirstOrDefault(e => e.StyleId == null && e.GetType().Name == name);

        /// <summary>An element the user can operate: named, of the right kind, enabled.</summary>
        T Input<T>(string name) where T : Element
        {
            var element = Named(name, visibleOnly: false) ?? throw new CommandException($"No element named {name} on the screen.");
            if (!(element is T found)) throw new CommandException($"{name} is a {element.GetType().Name}, not a {typeof(T).Name}.");
            if (element is VisualElement v && !v.IsEnabled) throw new CommandException($"{name} is disabled.");
            if (element is InputView input && input.IsReadOnly) throw new CommandException($"{name} is read-only.");
            return found;
        }

        // --- the commands ---

        static readonly BindablePropertyKey IsFocusedKey = (BindablePropertyKey)typeof(VisualElement)
            .GetField("IsFocusedPropertyKey", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).GetValue(null);
        VisualElement focused;

        /// <summary>A finger in a field before typing: the field on the screen that had the focus
        /// loses it (Unfocused), this one gains it (Focused).</summary>
        void Focus(VisualElement element)
        {
            if (focused == element) return;
            if (focused != null && OnScreen().Contains(focused)) ((IElementController)focused).SetValueFromRenderer(IsFocusedKey, false);
            focused = element;
            ((IElementController)element).SetValueFromRenderer(IsFocusedKey, true);
        }

        void Tap(string target)
        {
            var element = Named(target, visibleOnly: true)
                ?? OnScreen().OfType<ToolbarItem>().FirstOrDefault(t => t.Text == target)
                ?? OnScreen().OfType<ToolbarItem>().FirstOrDefault(t => string.IsNullOrEmpty(t.Text) && (t.IconImageSource as FileImageSource)?.File == target)
                ?? OnScreen().Where(Visible).FirstOrDefault(e => e is Button b && b.Text == target)
                ?? OnScreen().Where(Visible).FirstOrDefault(e => e is Label l && l.Text == target && TapTarget(l) != null)
                ?? throw new CommandException($"Nothing named or labelled \"{target}\" to tap.");
            if (element is VisualElement v && !v.IsEnabled || element is MenuItem m && !m.IsEnabled)
                throw new CommandException($"{target} is disabled.");
            switch (element)
            {
                case ToolbarItem item: ((IMenuItemController)item).Activate(); break;
                case Button button: button.SendClicked(); break;
                default:
                    var view = TapTarget(element) ?? throw new CommandException($"{target} does not react to taps.");
                    foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList()) tap.SendTapped(view);
                    break;
            }
        }

        /// <summary>The element or its nearest ancestor with a tap recognizer.</summary>
        static View TapTarget(Element element)
        {
            for (var e = element; e != null && !(e is Page); e = e.Parent)
                if (e is View v && v.GestureRecognizers.OfType<TapGestureRecognizer>().Any()) return v;
            return null;
        }

        static void Toggle(View view)
        {
            switch (view)
            {
                case Switch s: s.IsToggled = !s.IsToggled; break;
                // Only a Switch is handled here. A CheckBox, which a user on a phone could check,
                // gives a CommandException.
                default: throw new CommandException($"{view.StyleId} cannot be toggled.");
            }
        }

        static void Pick(Picker picker, string choice)
        {
            var index = picker.Items.IndexOf(choice);
            if (index < 0) index = picker.Items.ToList().FindIndex(i => string.Equals(i, choice, StringComparison.OrdinalIgnoreCase));
            if (index < 0 && int.TryParse(choice, out var n)) index = n;
            if (index < 0 || index >= picker.Items.Count)
                throw new CommandException($"{picker.StyleId} has no item \"{choice}\"; it has {picker.Items.Count}: {string.Join(" | ", picker.Items)}.");
            picker.SelectedIndex = index;
        }

        static void Row(View view, int index)
        {
            switch (view)
            {
                case ListView list:
                    list.NotifyRowTapped(index, ListCell(list, index));
                    break;
                case CollectionView collection:
                    var items = ScreenText.Items(collection);
                    if (index < 0 || index >= items.Count) throw new CommandException($"{view.StyleId} has no item {index}; it has {items.Count}.");
                    if (collection.SelectionMode == SelectionMode.None) throw new CommandException($"{view.StyleId} does not select items.");
                    collection.SelectedItem = items[index];
                    break;
                default: throw new CommandException($"{view.StyleId} has no rows.");
            }
        }

        static Cell ListCell(ListView list, int index)
        {
            if (list.IsGroupingEnabled) throw new CommandException($"{list.StyleId}: grouped lists are not supported.");
            var cells = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            if (index < 0 || index >= cells.Count) throw new CommandException($"{list.StyleId} has no row {index}; it has {cells.Count}.");
            return cells[index];
        }

        /// <summary>A context action of a row (long press, or swipe, on a phone).</summary>
        static void Context(ListView list, int index, string text)
        {
            var action = ListCell(list, index).ContextActions.FirstOrDefault(a => string.Equals(a.Text, text, StringComparison.OrdinalIgnoreCase))
                ?? throw new CommandException($"Row {index} of {list.StyleId} has no action \"{text}\".");
            ((IMenuItemController)action).Activate();
        }

        /// <summary>A click on the INDEXth clickable element of the shown WebView.</summary>
        void Web(int index)
        {
            var web = OnScreen().Where(Visible).OfType<VisualElement>().Select(v => platform.GetRenderer(v)?.View)
                .OfType<Android.Webkit.WebView>().FirstOrDefault() ?? throw new CommandException("There is no web view on the screen.");
            if (index < 0 || index >= web.Clickables.Count) throw new CommandException($"The web view has no clickable {index}; it has {web.Clickables.Count}.");
            web.Click(index);
        }

        /// <summary>Pull to refresh.</summary>
        static void Refresh(ListView list)
        {
            if (!list.IsPullToRefreshEnabled) throw new CommandException($"{list.StyleId} cannot be pulled to refresh.");
            list.BeginRefresh();
        }

        /// <summary>Opens the flyout menu and, given a title, taps its item with that Title.</summary>
        void Menu(string title)
        {
            var flyout = platform.ShownPages.OfType<FlyoutPage>().FirstOrDefault()
                ?? throw new CommandException("There is no menu on this screen.");
            flyout.IsPresented = true;
            if (title == "") return;
            foreach (var list in HeadlessPlatform.Descendants(flyout.Flyout).OfType<ListView>())
            {
                var items = list.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
                var index = items.FindIndex(i => string.Equals(i?.GetType().GetProperty("Title")?.GetValue(i) as string, title, StringComparison.OrdinalIgnoreCase));
                if (index >= 0)
                {
                    list.NotifyRowTapped(index, ListCell(list, index));
                    return;
                }
            }
            throw new CommandException($"The menu has no item \"{title}\".");
        }

        /// <summary>The back key: closes an open menu; else the top modal, else the pages, may
        /// handle it; else they pop.</summary>
        void Back()
        {
            var open = platform.ShownPages.OfType<FlyoutPage>().FirstOrDefault(f => f.IsPresented);
            if (open != null)
            {
                open.IsPresented = false;
                return;
            }
            var modals = App.NavigationProxy.ModalStack;
            if (modals.Count > 0)
            {
                if (!modals[modals.Count - 1].SendBackButtonPressed()) _ = App.NavigationProxy.PopModalAsync();
            }
            else if (!(App.MainPage?.SendBackButtonPressed() ?? false))
                throw new CommandException("Nothing to go back to (on a phone, back would leave the app).");
        }
    }
}
