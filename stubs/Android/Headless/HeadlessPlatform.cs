// Stand-in (stubs/Android) of the Android Forms platform, headless: it follows which pages are
// shown, enables them, raises Appearing/Disappearing, holds alerts until the user answers them
// and creates the renderers the app's head exports for views on shown pages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace DalneRia.Stubs
{
    /// <summary>An alert or permission request waiting for the user.</summary>
    public sealed class Dialog
    {
        public Dialog(string kind, string title, string message, IEnumerable<string> buttons, Action<string> complete)
        {
            Kind = kind;
            Title = title;
            Message = message;
            Buttons = buttons.Where(b => b != null).ToList();
            Complete = complete;
        }

        public string Kind { get; }
        public string Title { get; }
        public string Message { get; }
        public IReadOnlyList<string> Buttons { get; }
        internal Action<string> Complete { get; }
    }

    public sealed class HeadlessPlatform : IDisposable
    {
        public static HeadlessPlatform Current { get; private set; }

        readonly List<Dialog> dialogs = new List<Dialog>();
        readonly List<string> notices = new List<string>();
        readonly Dictionary<VisualElement, IVisualElementRenderer> renderers = new Dictionary<VisualElement, IVisualElementRenderer>();
        List<Page> shown = new List<Page>();

        HeadlessPlatform(UiLoop loop, Android.Content.Context context)
        {
            Loop = loop;
            Context = context;
            loop.AfterEach += Refresh;
            loop.Unhandled += Report;
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (_, a) =>
                Show(new Dialog("alert", a.Title, a.Message, new[] { a.Accept, a.Cancel },
                    answer => a.SetResult(a.Accept != null && answer == a.Accept))));
        }

        /// <summary>Called by Forms.Init on the loop thread: sets up Forms for a new start.</summary>
        internal static void Init(Android.Content.Context activity)
        {
            var loop = UiLoop.Current ?? throw new InvalidOperationException("Forms.Init must run on the device's loop thread.");
            Current?.Dispose();
            HttpWatch.Start();
            Application.ClearCurrent();
            Device.PlatformServices = new HeadlessPlatformServices(loop, activity.GetType().Assembly);
            Device.SetIdiom(TargetIdiom.Phone);
            // A new start gets new instances of the app's [assembly: Dependency] services.
            ((IDictionary)typeof(DependencyService).GetField("DependencyImplementations", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            DependencyService.Register<IDeserializer, PropertiesFile>();
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
            Current = new HeadlessPlatform(loop, activity);
        }

        public UiLoop Loop { get; }
        /// <summary>The activity, handed to renderers as their context.</summary>
        public Android.Content.Context Context { get; }
        public Application Application { get; private set; }

        /// <summary>Pages shown now, outermost first: the top modal (else MainPage) and the
        /// pages inside it that are on screen (a navigation page's current page, a flyout page's
        /// flyout when presented and its detail).</summary>
        public IReadOnlyList<Page> ShownPages => shown;

        /// <summary>The innermost shown page: what the user looks at.</summary>
        public Page CurrentPage => shown.LastOrDefault();

        /// <summary>Dialogs waiting for an answer; the last one is on top.</summary>
        public IReadOnlyList<Dialog> Dialogs => dialogs;

        internal void Load(Application application)
        {
            Application = application;
            Refresh();
        }

        public void Show(Dialog dialog)
        {
            dialogs.Add(dialog);
        }

        /// <summary>Presses a button of the top dialog. Loop thread only.</summary>
        /// <returns>null, or why there is nothing to press.</returns>
        public string Answer(string text)
        {
            var dialog = dialogs.LastOrDefault();
            if (dialog == null) return "No alert is showing.";
            var button = dialog.Buttons.FirstOrDefault(b => string.Equals(b, text, StringComparison.OrdinalIgnoreCase));
            if (button == null)
                return $"The {dialog.Kind} has no button \"{text}\"; it has: {string.Join(", ", dialog.Buttons)}.";
            dialogs.Remove(dialog);
            dialog.Complete(button);
            return null;
        }

        /// <summary>The app goes to the background: OnSleep, then Properties are saved.</summary>
        public void Sleep()
        {
            Application.SendSleep();
            // Completes at once: the Properties file is written synchronously.
            _ = Application.SavePropertiesAsync();
        }

        public void Resume() => Application.SendResume();

        /// <summary>The renderer made for an element of a shown page, if its head exports one.</summary>
        public IVisualElementRenderer GetRenderer(VisualElement element) =>
            renderers.TryGetValue(element, out var renderer) ? renderer : null;

        /// <summary>Notes for the user (exceptions the app let escape); each is returned once.</summary>
        public IReadOnlyList<string> TakeNotices()
        {
            lock (notices)
            {
                var taken = notices.ToList();
                notices.Clear();
                return taken;
            }
        }

        public void Report(Exception e)
        {
            Console.Error.WriteLine($"[app exception] {e}");
            lock (notices) notices.Add($"exception {e.GetType().Name}: {e.Message}");
        }

        /// <summary>
        /// Waits until the loop has been empty and no HTTP request in flight for
        /// <paramref name="settle"/>, with no async void handler still running unless a dialog
        /// waits for the user; false once <paramref name="max"/> has passed.
        /// </summary>
        public bool WaitIdle(TimeSpan settle, TimeSpan max)
        {
            var clock = Stopwatch.StartNew();
            while (clock.Elapsed < max)
            {
                if (Loop.IsEmpty && HttpWatch.InFlight <= 0 && (Loop.Operations <= 0 || dialogs.Count > 0)
                    && Loop.QuietMilliseconds >= settle.TotalMilliseconds
                    && HttpWatch.QuietMilliseconds >= settle.TotalMilliseconds)
                    return true;
                Thread.Sleep(5);
            }
            return false;
        }

        /// <summary>Runs after each loop item: follows the shown pages and their renderers.</summary>
        void Refresh()
        {
            if (Application == null || Current != this) return;
            // Appearing handlers may change the pages again; follow until it settles.
            for (int pass = 0; pass < 10; pass++)
            {
                var now = Shown().Distinct().ToList();
                if (now.SequenceEqual(shown)) break;
                var gone = shown.Except(now).Reverse().ToList();
                var added = now.Except(shown).ToList();
                shown = now;
                foreach (var page in now) ((IVisualElementController)page).IsPlatformEnabled = true;
                foreach (var page in gone) Guard(page.SendDisappearing);
                foreach (var page in added) NameFields(page);
                foreach (var page in added) Guard(page.SendAppearing);
            }
            UpdateRenderers();
        }

        /// <summary>Pages that build their layout in code have no x:Name: their view fields name the views, as XAML does.</summary>
        static void NameFields(Page page)
        {
            for (var type = page.GetType(); type.Assembly != typeof(Page).Assembly; type = type.BaseType)
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (typeof(View).IsAssignableFrom(field.FieldType) && field.GetValue(page) is View view && string.IsNullOrEmpty(view.StyleId))
                        view.StyleId = field.Name;
        }

        void Guard(Action action)
        {
            try { action(); }
            catch (Exception e) { Report(e); }
        }

        IEnumerable<Page> Shown()
        {
            var modals = Application.NavigationProxy.ModalStack;
            var top = modals.Count > 0 ? modals[modals.Count - 1] : Application.MainPage;
            return Inside(top, all: false);
        }

        /// <summary>A page and the pages within it: those on screen, or all it holds.</summary>
        static IEnumerable<Page> Inside(Page page, bool all)
        {
            if (page == null) return Enumerable.Empty<Page>();
            IEnumerable<Page> inner = page switch
            {
                NavigationPage nav => all ? nav.Navigation.NavigationStack : new[] { nav.CurrentPage },
                FlyoutPage flyout => (all || flyout.IsPresented ? new[] { flyout.Flyout } : new Page[0]).Append(flyout.Detail),
                _ => Enumerable.Empty<Page>(),
            };
            return new[] { page }.Concat(inner.SelectMany(p => Inside(p, all)));
        }

        /// <summary>
        /// Creates the exported renderer (with the activity as context) for each view of a shown
        /// page whose type has one, and disposes those whose view left every page the app holds.
        /// </summary>
        void UpdateRenderers()
        {
            foreach (var view in shown.SelectMany(Descendants).OfType<View>())
            {
                if (renderers.ContainsKey(view)) continue;
                var type = Registrar.Registered.GetHandlerType(view.GetType());
                if (type == null || !typeof(IVisualElementRenderer).IsAssignableFrom(type)) continue;
                var renderer = (IVisualElementRenderer)(type.GetConstructor(new[] { typeof(Android.Content.Context) }) != null
                    ? Activator.CreateInstance(type, Context)
                    : Activator.CreateInstance(type));
                renderers[view] = renderer;
                Guard(() => renderer.SetElement(view));
            }
            if (renderers.Count == 0) return;
            var modals = Application.NavigationProxy.ModalStack;
            var live = new HashSet<Element>(new[] { Application.MainPage }.Concat(modals)
                .SelectMany(p => Inside(p, all: true)).SelectMany(Descendants));
            foreach (var pair in renderers.Where(r => !live.Contains(r.Key)).ToList())
            {
                renderers.Remove(pair.Key);
                Guard(pair.Value.Dispose);
            }
        }

        /// <summary>The element and all its logical children, depth first.</summary>
        public static IEnumerable<Element> Descendants(Element element)
        {
            yield return element;
            if (element is Page && !(element is ContentPage)) yield break;
            foreach (var child in ((IElementController)element).LogicalChildren)
                foreach (var e in Descendants(child))
                    yield return e;
        }

        public void Dispose()
        {
            Loop.AfterEach -= Refresh;
            Loop.Unhandled -= Report;
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
            foreach (var renderer in renderers.Values) Guard(renderer.Dispose);
            renderers.Clear();
            if (Current == this) Current = null;
        }
    }
}
