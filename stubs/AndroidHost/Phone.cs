// Stands in for the Android system and the phone screen: starts the app as Android does, runs its main thread, shows its screen and takes a finger's commands.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Acr.UserDialogs;
using Android.OS;
using Plugin.SimpleAudioPlayer;
using Plugin.Vibrate;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace AndroidHost
{
    /// <summary>The phone: each operation returns the screen printed after it.</summary>
    public sealed class Phone
    {
        static readonly TimeSpan Idle = TimeSpan.FromMilliseconds(150);
        // How long the main thread may keep working before the screen is printed anyway: long at
        // the start (async loads), short after a command (a running countdown never goes idle).
        static readonly TimeSpan StartSettle = TimeSpan.FromSeconds(10);
        static readonly TimeSpan CommandSettle = TimeSpan.FromSeconds(1);
        TimeSpan _settle = StartSettle;

        static Phone _latest;
        readonly Display _screen;
        readonly List<string> _errors = new List<string>();
        List<Page> _attached = new List<Page>();
        List<Shown> _items = new List<Shown>();
        List<Shown> _dialogItems = new List<Shown>();
        bool _newRenderer;

        Phone()
        {
            _screen = new Display(NativeLine);
        }

        /// <summary>The app's data folder (its personal folder).</summary>
        public string DataDir { get; private set; }

        /// <summary>The last screen printed.</summary>
        public string Screen { get; private set; }

        /// <summary>Starts the app on the calling thread, which becomes its main thread, with DIR as its personal folder.</summary>
        public static Phone Start(string dataDir = null)
        {
            dataDir = Path.GetFullPath(dataDir ?? Path.Combine(Path.GetTempPath(), "pubg-companion"));
            var config = Path.Combine(dataDir, ".config");
            Directory.CreateDirectory(config);
            File.WriteAllText(Path.Combine(config, "user-dirs.dirs"), "XDG_DOCUMENTS_DIR=\"" + dataDir + "\"\n");
            System.Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);

            Looper.PrepareMainLooper();
            MvvmCross.Platform.Mvx.Reset();
            MvvmCross.Droid.Views.MvxSplashScreenActivity.Reset();
            UserDialogs.Reset();
            Microsoft.AppCenter.Push.Push.Reset();
            Android.App.Activity.Reset();
            Forms.Reset();
            Application.Current = null;
            TakeNotices();

            var phone = _latest = new Phone { DataDir = dataDir };
            var launcher = Assembly.Load("PubgCompanion.Droid").GetTypes()
                .Single(t => t.GetCustomAttribute<Android.App.ActivityAttribute>()?.MainLauncher == true);
            phone.Do(() => Android.App.Activity.Launch(launcher));
            phone._settle = CommandSettle;
            return phone;
        }

        public string Show()
        {
            return Do(() => { });
        }

        public string Tap(string text)
        {
            return Do(() => Find(text, s => s.Tap != null).Tap());
        }

        public string Type(string text, string value)
        {
            return Do(() => Find(text, s => s.Type != null).Type(value));
        }

        public string Toggle(string text)
        {
            return Do(() => Find(text, s => s.Toggle != null).Toggle());
        }

        /// <summary>Presses the element's native view, lets that many real seconds pass and releases it; a release that the view leaves unhandled clicks, as Android's button does.</summary>
        public string Hold(string text, double seconds)
        {
            return Do(() =>
            {
                var shown = Find(text, s => s.Element != null);
                var renderer = RendererOf(shown.Element);
                var native = ControlOf(renderer) ?? renderer.View;
                native.DispatchTouchEvent(Android.Views.MotionEvent.Obtain(0, 0, Android.Views.MotionEventActions.Down, 0, 0, 0));
                Pump(TimeSpan.FromSeconds(seconds), false);
                if (!native.DispatchTouchEvent(Android.Views.MotionEvent.Obtain(0, 0, Android.Views.MotionEventActions.Up, 0, 0, 0)))
                    shown.Tap();
            });
        }

        /// <summary>The back key: closes a dialog, else the menu, else goes back a page, else the activity handles it.</summary>
        public string Back()
        {
            return Do(() =>
            {
                var dialog = UserDialogs.Shown.LastOrDefault();
                if (dialog != null)
                {
                    if (dialog.Options.Count == 0)
                        throw new HostError("the " + dialog.Kind + " dialog can't be closed");
                    dialog.Choose(dialog.Options.Last());
                    return;
                }
                var root = Application.Current?.MainPage;
                var chain = Display.VisibleChain(root);
                var menu = chain.OfType<MasterDetailPage>().LastOrDefault();
                var nav = chain.OfType<NavigationPage>().LastOrDefault();
                if (menu != null && menu.IsPresented)
                    menu.IsPresented = false;
                else if (nav != null && nav.StackDepth > 1)
                    nav.PopAsync();
                else if (root != null && root.Navigation.ModalStack.Count > 0)
                    root.Navigation.PopModalAsync();
                else
                    throw new HostError("nothing to go back to here (Android would hand the back key to the activity, which would close)");
            });
        }

        /// <summary>Opens the side menu.</summary>
        public string Menu()
        {
            return Do(() =>
            {
                var menu = Display.VisibleChain(Application.Current?.MainPage).OfType<MasterDetailPage>().LastOrDefault();
                if (menu == null)
                    throw new HostError("there is no side menu");
                menu.IsPresented = true;
            });
        }

        /// <summary>Lets the main thread run for that many real seconds (timers, downloads).</summary>
        public string Wait(double seconds)
        {
            return Do(() => Pump(TimeSpan.FromSeconds(seconds), false));
        }

        /// <summary>Delivers a push notification with that payload.</summary>
        public string Push(IDictionary<string, string> customData)
        {
            return Do(() => Microsoft.AppCenter.Push.Push.Deliver("", "", customData));
        }

        /// <summary>One command line as the console takes it: show, tap TEXT, type TEXT VALUE, toggle TEXT, hold TEXT SECONDS, back, menu, wait SECONDS, push key=value ...</summary>
        public string Run(string line)
        {
            var words = Words(line);
            if (words.Count == 0)
                return Show();
            var rest = string.Join(" ", words.Skip(1));
            switch (words[0].ToLowerInvariant())
            {
                case "show": return Show();
                case "tap" when words.Count > 1: return Tap(rest);
                case "toggle" when words.Count > 1: return Toggle(rest);
                case "type" when words.Count > 2: return Type(words[1], string.Join(" ", words.Skip(2)));
                case "back": return Back();
                case "menu": return Menu();
                case "hold" when words.Count > 2 && Seconds(words[words.Count - 1], out var held):
                    return Hold(string.Join(" ", words.Skip(1).Take(words.Count - 2)), held);
                case "wait" when words.Count == 2 && Seconds(words[1], out var seconds):
                    return Wait(seconds);
                case "push":
                    var data = new Dictionary<string, string>();
                    foreach (var pair in words.Skip(1))
                    {
                        var eq = pair.IndexOf('=');
                        if (eq <= 0)
                            return Do(() => throw new HostError("push takes key=value pairs, not '" + pair + "'"));
                        data[pair.Substring(0, eq)] = pair.Substring(eq + 1);
                    }
                    return Push(data);
                default:
                    return Do(() => throw new HostError("unknown command: " + line.Trim()
                        + " (show, tap TEXT, type TEXT VALUE, toggle TEXT, hold TEXT SECONDS, back, menu, wait SECONDS, push key=value ..., quit)"));
            }
        }

        static bool Seconds(string word, out double seconds)
        {
            return double.TryParse(word, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out seconds);
        }

        /// <summary>Splits a command line into words; "double quotes" keep spaces in one word.</summary>
        static List<string> Words(string line)
        {
            var words = new List<string>();
            var word = new StringBuilder();
            bool quoted = false, any = false;
            foreach (var c in line ?? "")
            {
                if (c == '"')
                {
                    quoted = !quoted;
                    any = true;
                }
                else if (char.IsWhiteSpace(c) && !quoted)
                {
                    if (any)
                        words.Add(word.ToString());
                    word.Clear();
                    any = false;
                }
                else
                {
                    word.Append(c);
                    any = true;
                }
            }
            if (any)
                words.Add(word.ToString());
            return words;
        }

        /// <summary>Runs the finger's action on the main thread, lets the app settle, and prints the screen.</summary>
        string Do(Action action)
        {
            if (this != _latest)
                throw new InvalidOperationException("A newer start has replaced this phone.");
            if (!Looper.MainLooper.IsCurrentThread)
                throw new InvalidOperationException("Use the phone on the thread that started it (the app's main thread).");
            var errors = new List<string>();
            try
            {
                action();
            }
            catch (HostError e)
            {
                errors.Add("! " + e.Message);
            }
            catch (Exception e)
            {
                errors.Add("! the app failed: " + Unwrap(e));
            }
            // New cells and renderers may start loads of their own: settle and read again.
            for (var round = 0; round < 3; round++)
            {
                Settle();
                _newRenderer = _screen.Created = false;
                Read();
                if (!_newRenderer && !_screen.Created)
                    break;
            }

            var text = new StringBuilder();
            foreach (var error in errors.Concat(_errors))
                text.Append(error).Append('\n');
            _errors.Clear();
            text.Append(Display.Print(_items));
            text.Append(Display.Print(_dialogItems));
            foreach (var notice in TakeNotices())
                text.Append("notice: ").Append(notice).Append('\n');
            return Screen = text.ToString();
        }

        static string Unwrap(Exception e)
        {
            while (e is TargetInvocationException || e is AggregateException && e.InnerException != null)
                e = e.InnerException;
            return e.GetType().Name + ": " + e.Message;
        }

        Shown Find(string text, Func<Shown, bool> can)
        {
            if (_dialogItems.Count > 0)
            {
                try
                {
                    return Display.Find(_dialogItems, text, can);
                }
                catch (HostError)
                {
                }
            }
            return Display.Find(_items, text, can);
        }

        void Read()
        {
            _items = _screen.Read(Application.Current?.MainPage);
            _dialogItems = new List<Shown>();
            foreach (var dialog in UserDialogs.Shown)
            {
                var d = dialog;
                AddDialogLine(0, "dialog " + d.Kind + ": " + d.Title);
                if (!string.IsNullOrEmpty(d.Message))
                    AddDialogLine(1, d.Message);
                if (d.Kind == "prompt")
                {
                    var input = AddDialogLine(1, "input: " + (!string.IsNullOrEmpty(d.Text) ? d.Text : !string.IsNullOrEmpty(d.Placeholder) ? "(" + d.Placeholder + ")" : ""));
                    input.Text = string.IsNullOrEmpty(d.Text) ? null : d.Text;
                    input.Alt = string.IsNullOrEmpty(d.Placeholder) ? "input" : d.Placeholder;
                    input.Type = v => d.Enter(v);
                }
                if (d.Kind == "progress")
                    AddDialogLine(1, "progress: " + d.Percent + "%");
                foreach (var option in d.Options)
                {
                    var o = option;
                    var shown = AddDialogLine(1, "[" + o + "]");
                    shown.Text = o;
                    shown.Tap = () => d.Choose(o);
                }
            }
        }

        Shown AddDialogLine(int depth, string line)
        {
            var shown = new Shown { Depth = depth, Line = line };
            _dialogItems.Add(shown);
            return shown;
        }

        static List<string> TakeNotices()
        {
            var notices = new List<string>();
            foreach (var list in new[] { CrossSimpleAudioPlayer.ScreenNotices, CrossVibrate.ScreenNotices, Forms.ScreenNotices, Android.Views.Window.ScreenNotices })
            {
                lock (list)
                {
                    notices.AddRange(list);
                    list.Clear();
                }
            }
            return notices;
        }

        /// <summary>Runs the main queue until it has been idle a while, and shows the pages that came on screen (they appear) and hid those that left it.</summary>
        void Settle()
        {
            for (var i = 0; i < 10; i++)
            {
                Pump(_settle, true);
                if (!Attach())
                    break;
            }
        }

        void Pump(TimeSpan time, bool untilIdle)
        {
            var clock = Stopwatch.StartNew();
            var lastWork = TimeSpan.Zero;
            while (clock.Elapsed < time)
            {
                bool ran;
                try
                {
                    ran = Looper.MainLooper.RunPending();
                }
                catch (Exception e)
                {
                    _errors.Add("! the app failed: " + Unwrap(e));
                    ran = true;
                }
                if (ran)
                    lastWork = clock.Elapsed;
                else if (ThreadPool.PendingWorkItemCount > 0)
                {
                    // Background loads the app has queued (e.g. images) post back when done: still work.
                    lastWork = clock.Elapsed;
                    Thread.Sleep(5);
                }
                else if (untilIdle && clock.Elapsed - lastWork >= Idle)
                    return;
                else
                    Thread.Sleep(5);
            }
        }

        /// <summary>Pages on the screen: the top modal page, else the main page; both sides of a side-menu page (the drawer holds both); the current page of navigation and tabbed pages.</summary>
        bool Attach()
        {
            var now = new List<Page>();
            var root = Application.Current?.MainPage;
            Collect(root?.Navigation.ModalStack.LastOrDefault() ?? root, now);
            var changed = false;
            foreach (var gone in _attached.Where(p => !now.Contains(p)).Reverse())
            {
                gone.SendDisappearing();
                changed = true;
            }
            foreach (var come in now.Where(p => !_attached.Contains(p)))
            {
                come.SendAppearing();
                changed = true;
            }
            _attached = now;
            return changed;
        }

        static void Collect(Page page, List<Page> pages)
        {
            if (page == null)
                return;
            pages.Add(page);
            if (page is MasterDetailPage mdp)
            {
                Collect(mdp.Master, pages);
                Collect(mdp.Detail, pages);
            }
            else if (page is IPageContainer<Page> container)
                Collect(container.CurrentPage, pages);
            else if (page is CarouselPage carousel)
                Collect(carousel.CurrentPage, pages);
        }

        /// <summary>The native control a shown element gets from its registered renderer (and effects); its summary line when its class has one.</summary>
        string NativeLine(VisualElement element)
        {
            if (Xamarin.Forms.Internals.Registrar.Registered.GetHandlerType(element.GetType()) == null && element.Effects.Count == 0)
                return null;
            var control = ControlOf(RendererOf(element));
            if (control == null)
                return null;
            var toString = control.GetType().GetMethod("ToString", System.Type.EmptyTypes);
            return toString.DeclaringType != typeof(object) ? control.ToString() : null;
        }

        /// <summary>The element's renderer, created (as Android does when it comes on screen) if it has none yet.</summary>
        IVisualElementRenderer RendererOf(VisualElement element)
        {
            var renderer = Platform.GetRenderer(element);
            if (renderer == null)
            {
                renderer = Platform.CreateRendererWithContext(element, Forms.Context);
                _newRenderer = true;
            }
            return renderer;
        }

        static Android.Views.View ControlOf(IVisualElementRenderer renderer)
        {
            return renderer?.GetType().GetProperty("Control")?.GetValue(renderer) as Android.Views.View;
        }
    }
}
