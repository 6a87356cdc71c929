/*
 * A see-through, topmost overlay window that hosts a WebView2 browser next to a menu of saved
 * links and is shown or hidden by a global key combination. On load it initialises WebView2 and
 * registers page scripts that make page backgrounds see-through, except on blacklisted URLs, and
 * reapplies them on navigation events. It then fits itself to the working area of the monitor
 * showing the game process, sets extended window styles, loads menu.json, builds the menu, hides
 * itself, and starts hotkey polling and a tray icon. `_config` is the shared state: menu edits and
 * hotkey capture change it, write it back through SaveConfig and rebuild the menu. A 30 ms timer
 * reads physical key states, and `_keyLatch` makes a held combination toggle the overlay once.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;
using Microsoft.Web.WebView2.Wpf;
using Controls = System.Windows.Controls;
using System.Windows.Forms;
using System.Drawing;
using System.Windows.Media;
using Application = System.Windows.Application;

namespace GameOverlay
{
    public partial class MainWindow
    {
        /// <summary>
        /// Reads the physical key state whatever window has focus, so the hotkey works while
        /// another program is in front.
        /// </summary>
        [DllImport("user32.dll")] static extern short GetAsyncKeyState(int vKey);

        /// <summary>
        /// 32-bit entry points; GetWL and SetWL pick these or the Ptr variants below by process
        /// bitness.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "GetWindowLong")] static extern int GetWindowLong32(IntPtr hWnd, int nIndex);
        [DllImport("user32.dll", EntryPoint = "SetWindowLong")] static extern int SetWindowLong32(IntPtr hWnd, int nIndex, int val);

        [DllImport("user32.dll", EntryPoint = "GetWindowLongPtr")] static extern IntPtr GetWindowLongPtr64(IntPtr hWnd, int nIndex);
        [DllImport("user32.dll", EntryPoint = "SetWindowLongPtr")] static extern IntPtr SetWindowLongPtr64(IntPtr hWnd, int nIndex, IntPtr val);

        /// <summary>
        /// Fills RECT with the screen coordinates of the game window, which are used only to choose
        /// a monitor.
        /// </summary>
        [DllImport("user32.dll")] static extern bool GetWindowRect(IntPtr hWnd, out RECT r);

        /// <summary>
        /// Extended-style index and bits for GetWL/SetWL; a tool window is kept out of the taskbar
        /// and Alt+Tab.
        /// </summary>
        const int GWL_EXSTYLE = -20;
        const long WS_EX_LAYERED = 0x80000;
        const long WS_EX_TOOLWINDOW = 0x80;

        /// <summary>
        /// Tracks whether the overlay is shown; every Hide/Show path must flip it too, or the next
        /// hotkey press does the wrong thing.
        /// </summary>
        bool _visible;
        /// <summary>
        /// Set on the first timer tick where the combination is held and cleared on the first tick
        /// where it is not, so holding keys toggles once.
        /// </summary>
        bool _keyLatch;
        DispatcherTimer _keyTimer;
        NotifyIcon _tray;

        /// <summary>
        /// While true, OnKeyDown swallows key presses and collects them into `_capturedKeys`.
        /// </summary>
        bool _capturingHotkey;
        MenuConfig _config;

        /// <summary>
        /// Entry that EnsureFixedItem puts in the menu and the page BuildMenuUI navigates to.
        /// </summary>
        const string FixedName = "Fleet Hub";
        const string FixedUrl = "https://fleet-hub.example?initial=1";
        /// <summary>
        /// Returns a self-invoking script that writes base CSS into the style element with id
        /// overlay-force-css, rewrites rgb/rgba backgrounds and colour custom properties of common
        /// containers to alpha 0.5, and removes canvas and video elements. It starts a 500 ms
        /// repeat only when `window.__overlayWatchdog` is unset, so later content gets the same
        /// treatment without stacking timers. Example: rgb(10, 20, 30) becomes rgba(10, 20, 30,
        /// 0.5); a hex or named value gives null and is left alone.
        /// </summary>
        private string GetOverlayInjectionScript()
        {
            return @"
(function () {

    const ALPHA = 0.5;

    // 🔹 Body & HTML komplett transparent
    const baseCss = `
        html, body {
            background: transparent !important;
            background-color: transparent !important;
        }

        body::before,
        body::after {
            display: none !important;
        }

        * {
            background-image: none !important;
        }
    `;

    function ensureBaseCss() {
        let style = document.getElementById('overlay-force-css');
        if (!style) {
            style = document.createElement('style');
            style.id = 'overlay-force-css';
            document.head.appendChild(style);
        }
        style.innerHTML = baseCss;
    }

    // 🔹 RGB/RGBA beibehalten – nur Alpha ändern
    function withAlpha(color, alpha) {
        if (!color || color === 'transparent')
            return null;

        if (color.startsWith('rgba(')) {
            return color.replace(
                /rgba\(([^,]+),([^,]+),([^,]+),[^\)]+\)/,
                `rgba($1,$2,$3,${alpha})`
            );
        }

        if (color.startsWith('rgb(')) {
            return color.replace(
                'rgb(',
                'rgba('
            ).replace(')', `, ${alpha})`);
        }

        return null;
    }

    function forceElementAlpha(el) {
        if (!el || el === document.body || el === document.documentElement)
            return;

        const cs = getComputedStyle(el);

        const bg = cs.backgroundColor;
        const rgba = withAlpha(bg, ALPHA);

        if (rgba) {
            el.style.backgroundColor = rgba;
            el.style.background = rgba;
        }

        // CSS-Variablen (z. B. --bg)
        Array.from(cs)
            .filter(k => k.startsWith('--'))
            .forEach(varName => {
                const val = cs.getPropertyValue(varName);
                const converted = withAlpha(val.trim(), ALPHA);
                if (converted) {
                    el.style.setProperty(varName, converted);
                }
            });
    }

    function killAnimated() {
        document.querySelectorAll('canvas, video').forEach(el => el.remove());
    }

    function applyAll() {
        ensureBaseCss();

        // 🔹 Body / HTML explizit transparent halten
        document.documentElement.style.background = 'transparent';
        document.body.style.background = 'transparent';

        // 🔹 Alle relevanten Container abdunkeln (FARBE BEIBEHALTEN)
        document.querySelectorAll('div, main, section, article, header, footer')
            .forEach(forceElementAlpha);

        killAnimated();
    }

    // Initial
    applyAll();

    // 🔁 Watchdog für SPA / dynamische Seiten
    if (!window.__overlayWatchdog) {
        window.__overlayWatchdog = setInterval(applyAll, 500);
    }

})();
";
        }




        /// <summary>
        /// Acts only when tracked as shown, and clears `_visible` so the next hotkey press shows
        /// the window again.
        /// </summary>
        private void HideOverlay_Click(object sender, RoutedEventArgs e)
        {
      
            if (_visible)
            {
                Hide();
                _visible = false;
             
            }

        }

        /// <summary>
        /// Configuration beside the executable; LoadConfig reads it and every SaveConfig overwrites
        /// it whole.
        /// </summary>
        string MenuJsonPath => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "menu.json");
        private HashSet<Key> _capturedKeys = new();

        /// <summary>
        /// Pages whose URL contains any of these strings keep their own look; both the
        /// document-created script and ApplyTransparencyForCurrentUrl use the same substring test.
        /// </summary>
        readonly string[] TransparentPagesBlackList = new string[] {
          "https://robertsspaceindustries.com"
        };
        /// <summary>
        /// Maps key names stored in the config to Win32 virtual-key codes; names not listed are
        /// parsed as WPF Key values in IsHotkeyPressed.
        /// </summary>
        readonly Dictionary<string, int> KeyMap = new()
        {
            {"Ctrl",0x11},{"Alt",0x12},{"Shift",0x10},
            {"F1",0x70},{"F2",0x71},{"F3",0x72},
            {"A",0x41},{"B",0x42},{"C",0x43}
        };

        /// <summary>
        /// All setup waits for Loaded, where the WebView control and the window handle used for
        /// style changes are available.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            Loaded += OnLoaded;
        }

        /// <summary>
        /// CoreWebView2 must exist before scripts and events are attached, and the config must be
        /// loaded before BuildMenuUI and polling, because both read `_config`.
        /// </summary>
        async void OnLoaded(object sender, RoutedEventArgs e)
        {
            await WebView.EnsureCoreWebView2Async();

           

            WebView.DefaultBackgroundColor = System.Drawing.Color.Transparent;


            // The blacklist is serialized to a JS array literal and used as an if-condition, so on
            // each new document the wrapped script runs only when no entry is a substring of
            // location.href.
            await WebView.CoreWebView2.AddScriptToExecuteOnDocumentCreatedAsync(
                $"if (!{JsonSerializer.Serialize(TransparentPagesBlackList)}.some(x => location.href.includes(x)))" + GetOverlayInjectionScript());

            // All three handlers run ApplyTransparencyForCurrentUrl, so one page may receive the
            // scripts several times; the shared style id and the watchdog guard keep repeats from
            // piling up.
            WebView.CoreWebView2.NavigationStarting += async (_, __) => {
                await ApplyTransparencyForCurrentUrl();
            };

            WebView.SourceChanged += async (_, __) => {
                await ApplyTransparencyForCurrentUrl();
            };
          

            WebView.CoreWebView2.NavigationCompleted += async (_, __) => {
                await ApplyTransparencyForCurrentUrl();
            };

            PositionOnStarCitizenMonitor();
            ApplyBaseWindowStyles();
            LoadConfig();
            BuildMenuUI();
            // Starts hidden with `_visible` still false, so the first hotkey press shows the
            // overlay.
            Hide();

            StartHotkeyPolling();
            InitTray();
        }
        /// <summary>
        /// Does nothing without a Source URL; for a URL not on the blacklist it runs the CSS and
        /// removal script, then the full injection script, and swallows any script error.
        /// </summary>
        private async Task ApplyTransparencyForCurrentUrl()
        {
            var url = WebView.Source?.ToString();

            if (string.IsNullOrEmpty(url))
                return;

            try
            {
                // FirstOrDefault gives null when no blacklist entry is contained in the URL, which
                // means the page is treated.
                if (TransparentPagesBlackList.FirstOrDefault(x => url.Contains(x)) == null) {
                    await ForceTransparentBackground();
                    await WebView.CoreWebView2.ExecuteScriptAsync(
                        GetOverlayInjectionScript());

                }
 
            }
            catch
            {
                // Ignoriere Seiten, bei denen JS nicht misst
            }
        }

        /// <summary>
        /// Returns early if WebView2 is not initialised. The first part writes TransparentCss into
        /// the same overlay-force-css element the injection script uses, so both overwrite one
        /// element; the second pauses and removes videos and removes canvases.
        /// </summary>
        async Task ForceTransparentBackground()
        {
            if (WebView.CoreWebView2 == null) return;

            string js = @"
                (function() {
                    let style = document.getElementById('overlay-force-css');
                    if (!style) {
                        style = document.createElement('style');
                        style.id = 'overlay-force-css';
                        document.head.appendChild(style);
                    }
                    style.innerHTML = `" + TransparentCss + @"`;
                })();
(function () {

    // Entferne <canvas>
    document.querySelectorAll('canvas').forEach(c => {
        c.style.display = 'none';
        c.remove();
    });

    // Entferne <video>
    document.querySelectorAll('video').forEach(v => {
        v.pause();
        v.style.display = 'none';
        v.remove();
    });

})();
            ";

            await WebView.CoreWebView2.ExecuteScriptAsync(js);
        }

       
        /// <summary>
        /// Spliced between backticks of a JS template literal, so this text must not contain a
        /// backtick or `${`.
        /// </summary>
        const string TransparentCss = @"
            html, body {
    background: transparent !important;
}

body::before,
body::after {
    display: none !important;
}

* {
    background-image: none !important;
}
        ";

        /// <summary>
        /// Disposing removes the tray icon from the notification area when the window closes.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            _tray?.Dispose();
            base.OnClosed(e);
        }

        // -------- CONFIG ----------

        void LoadConfig()
        {
            // A parse failure leaves `_config` null, which falls through to the defaults below.
            if (File.Exists(MenuJsonPath))
            {
                try
                {
                    _config = JsonSerializer.Deserialize<MenuConfig>(
                        File.ReadAllText(MenuJsonPath));
                }
                catch
                {
                    // Keep the unreadable file: the defaults are saved over menu.json below.
                    File.Copy(MenuJsonPath, MenuJsonPath + ".bak", true);
                }
            }

            if (_config == null)
            {
                // Default hotkey Alt+F1 with no items; EnsureFixedItem then adds the fixed entry.
                _config = new MenuConfig(
                    hotkey: new HotkeyConfig(true, new() { "Alt", "F1" }),
                    items: new()
                );
            }

            // 🔹 ZUERST Hotkey anzeigen
            UpdateHotkeyLabel();

            // dann Fixed-Item sicherstellen
            EnsureFixedItem();
            // Saving right after loading writes the defaults or the added fixed entry, so the file
            // matches what is shown.
            SaveConfig();
        }

        /// <summary>
        /// Serializes the whole `_config` as indented JSON over the file, then refreshes the hotkey
        /// label.
        /// </summary>
        void SaveConfig()
        {
            File.WriteAllText(
                MenuJsonPath,
                JsonSerializer.Serialize(
                    _config,
                    new JsonSerializerOptions { WriteIndented = true }
                )
            );

            // 🔹 Nach Änderung erneut anzeigen
            UpdateHotkeyLabel();
        }



        void EnsureFixedItem()
        {
            // Inserts only when no item has the fixed flag, and at index 0 so it comes first; a
            // fixed item already in the file stays where it is.
            if (!_config.items.Any(i => i.fixedItem))
                _config.items.Insert(0, new MenuItem(FixedName, FixedUrl, true));
        }

        // -------- UI ----------

        void BuildMenuUI()
        {
            // Rebuilds every row from `_config` on each call, and each call also navigates to the
            // fixed page.
            MenuPanel.Children.Clear();

            foreach (var item in _config.items)
                MenuPanel.Children.Add(CreateMenuRow(item));

            MenuPanel.Children.Add(CreateAddButton());
            WebView.Source = new System.Uri(FixedUrl);
        }

        /// <summary>
        /// Two columns: a star-width open button and an auto-width remove button. The remove button
        /// is collapsed for the fixed item, so it cannot be deleted from the menu.
        /// </summary>
        UIElement CreateMenuRow(MenuItem item)
        {
            var grid = new Controls.Grid { Height = 56 };
            grid.ColumnDefinitions.Add(new Controls.ColumnDefinition());
            grid.ColumnDefinitions.Add(new Controls.ColumnDefinition { Width = GridLength.Auto });

            var open = new Controls.Button
            {
                Content = item.name,
                Style = (Style)FindResource("RsiMenuButtonStyle"),
                ToolTip = item.url
            };
            open.Click += (_, __) => WebView.Source = new System.Uri(item.url);

            var remove = new Controls.Button
            {
                Content = "−",
                Style = (Style)FindResource("RsiMenuRemoveButton"),
                Visibility = item.fixedItem ? Visibility.Collapsed : Visibility.Visible
            };
            // Records compare by value, so Remove drops the first entry equal to this one in name,
            // url and flag, which is this entry or an identical duplicate.
            remove.Click += (_, __) =>
            {
                _config.items.Remove(item);
                SaveConfig();
                BuildMenuUI();
            };

            Controls.Grid.SetColumn(open, 0);
            Controls.Grid.SetColumn(remove, 1);

            grid.Children.Add(open);
            grid.Children.Add(remove);
            return grid;
        }

        UIElement CreateAddButton()
        {
            var btn = new Controls.Button
            {
                Style = (Style)FindResource("RsiMenuAddButton"),
                Content = "+"
            };
            btn.Click += (_, __) => ShowAddDialog();
            return btn;
        }

        // -------- ADD DIALOG ----------

        void ShowAddDialog()
        {
            // The WebView is collapsed while the popup is up, because WebView2 content is drawn
            // above WPF elements laid over it.
            WebView.Visibility = Visibility.Collapsed;
            PopupBackdrop.Visibility = Visibility.Visible;
            AddPopup.Visibility = Visibility.Visible;
            AddNameBox.Focus();
        }

        void HideAddDialog()
        {
            AddPopup.Visibility = Visibility.Collapsed;
            PopupBackdrop.Visibility = Visibility.Collapsed;
            WebView.Visibility = Visibility.Visible;
        }

        void CancelAdd_Click(object s, RoutedEventArgs e) => HideAddDialog();

        void ConfirmAdd_Click(object s, RoutedEventArgs e)
        {
            var name = AddNameBox.Text.Trim();
            var url = AddUrlBox.Text.Trim();
            if (!url.StartsWith("http")) url = "https://" + url;
            if (string.IsNullOrWhiteSpace(name)) return;
            if (!Uri.TryCreate(url, UriKind.Absolute, out var uri)) return;

            _config.items.Add(new MenuItem(name, uri.ToString()));
            SaveConfig();
            BuildMenuUI();
            HideAddDialog();
        }


        // -------- HOTKEY ----------

        void OpenHotkeyPopup_Click(object sender, RoutedEventArgs e)
        {
            // Starts capture with an empty set and focuses the window so OnKeyDown receives the
            // presses.
            _capturedKeys.Clear();
            _capturingHotkey = true;
            HotkeyPreviewText.Text = "Press keys...";
            WebView.Visibility = Visibility.Collapsed;
            PopupBackdrop.Visibility = Visibility.Visible;
            HotkeyPopup.Visibility = Visibility.Visible;
            Focus();
            Keyboard.Focus(this);
        }

        void CancelHotkey_Click(object s, RoutedEventArgs e)
        {
            _capturingHotkey = false;
            _capturedKeys.Clear();
            HotkeyPopup.Visibility = Visibility.Collapsed;
            PopupBackdrop.Visibility = Visibility.Collapsed;
            WebView.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Ignores an empty capture. Distinct runs after NormalizeKey because LeftCtrl and
        /// RightCtrl both become "Ctrl". The with expression keeps the menu items, and calling
        /// CancelHotkey_Click closes the popup and ends capture.
        /// </summary>
        void SaveHotkey_Click(object s, RoutedEventArgs e)
        {
            if (_capturedKeys.Count == 0)
                return;

            _config = _config with
            {
                hotkey = new HotkeyConfig(
                    enabled: true,
                    keys: _capturedKeys
                        .Select(NormalizeKey)
                        .Distinct()
                        .ToList()
                )
            };

            SaveConfig();
            CancelHotkey_Click(null, null);
        }


     

        /// <summary>
        /// Only active during capture; marking the event handled keeps it from other handlers. Keys
        /// are never removed on release, so the set holds every key pressed since the popup opened.
        /// </summary>
        protected override void OnKeyDown(System.Windows.Input.KeyEventArgs e)
        {
            if (!_capturingHotkey) return;

            e.Handled = true;

            // With Alt held, WPF reports Key.System and puts the real key in SystemKey; Alt+F1
            // records LeftAlt and F1.
            Key key = e.Key == Key.System ? e.SystemKey : e.Key;
            _capturedKeys.Add(key);

            HotkeyPreviewText.Text =
                string.Join(" + ", _capturedKeys.Select(NormalizeKey));
        }

        /// <summary>
        /// Left and right modifiers become the KeyMap names; other keys use their enum name, e.g.
        /// Key.D1 gives "D1", which IsHotkeyPressed parses back with Enum.TryParse.
        /// </summary>
        string NormalizeKey(Key key)
        {
            return key switch
            {
                Key.LeftCtrl or Key.RightCtrl => "Ctrl",
                Key.LeftAlt or Key.RightAlt => "Alt",
                Key.LeftShift or Key.RightShift => "Shift",
                _ => key.ToString()
            };
        }


        // -------- GLOBAL POLLING ----------

        void StartHotkeyPolling()
        {
            // A DispatcherTimer ticks on the window's thread, so the tick can show and hide the
            // window directly.
            _keyTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(30) };
            _keyTimer.Tick += (_, __) =>
            {
                if (IsHotkeyPressed()) ToggleOverlayOnce();
                else _keyLatch = false;
            };
            _keyTimer.Start();
        }

        bool IsHotkeyPressed()
        {
            // Every configured key must be down. A name that is neither in KeyMap nor a Key value
            // makes the combination never match.
            if (!_config.hotkey.enabled)
                return false;

            foreach (var k in _config.hotkey.keys)
            {
                if (!KeyMap.TryGetValue(k, out int vk))
                {
                    if (!Enum.TryParse(k, out Key key))
                        return false;
                    vk = KeyInterop.VirtualKeyFromKey(key);
                }

                // The high bit 0x8000 of the returned state is set while the key is down.
                if ((GetAsyncKeyState(vk) & 0x8000) == 0)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Toggles only on the first tick of a press; the tick handler clears the latch once the
        /// combination is released.
        /// </summary>
        void ToggleOverlayOnce()
        {
            if (_keyLatch) return;
            _keyLatch = true;

            ToggleOverlay();
        }

        /// <summary>
        /// Topmost is set again on each show so the overlay comes back above the game; the tray
        /// menu uses this path too.
        /// </summary>
        void ToggleOverlay()
        {
            if (_visible)
            {
                Hide();
    
            }
            else
            {
                Show();
                Topmost = true;
            }
            _visible = !_visible;
        }

        // -------- TRAY ----------

        void InitTray()
        {
            // The tray menu actions go through Dispatcher.Invoke so they run on the window's
            // dispatcher thread.
            _tray = new NotifyIcon
            {
                Icon = SystemIcons.Application,
                Text = "Star Citizen Overlay",
                Visible = true
            };

            var menu = new ContextMenuStrip();
            menu.Items.Add("Show / Hide", null, (_, __) => Dispatcher.Invoke(ToggleOverlay));
            menu.Items.Add("Exit", null, (_, __) => Dispatcher.Invoke(Application.Current.Shutdown));

            _tray.ContextMenuStrip = menu;
        }

        /// <summary>
        /// The icon is disposed before shutdown so it does not stay in the notification area.
        /// </summary>
        void Quit_Click(object s, RoutedEventArgs e)
        {
            _tray?.Dispose();
            Application.Current.Shutdown();
        }


        /// <summary>
        /// Falls back to fixed text without keys; otherwise ["Alt","F1"] gives "Alt + F1  Open /
        /// Close".
        /// </summary>
        private void UpdateHotkeyLabel()
        {
            if (_config?.hotkey?.keys == null || _config.hotkey.keys.Count == 0)
            {
                HotkeyLabelText.Text = "ALT + F1";
                return;
            }

            var combo = string.Join(" + ", _config.hotkey.keys);
            HotkeyLabelText.Text = $"{combo}  Open / Close";
        }
        // ------------------------------
        // Win32 interop
        // ------------------------------

        static IntPtr GetWL(IntPtr h, int i)
            => IntPtr.Size == 8 ? GetWindowLongPtr64(h, i) : new IntPtr(GetWindowLong32(h, i));

        /// <summary>
        /// IntPtr.Size 8 means a 64-bit process; the 32-bit path passes the value as an int.
        /// </summary>
        static void SetWL(IntPtr h, int i, IntPtr v)
        {
            if (IntPtr.Size == 8) SetWindowLongPtr64(h, i, v);
            else SetWindowLong32(h, i, v.ToInt32());
        }

        // ------------------------------
        // Window styles
        // ------------------------------

        void ApplyBaseWindowStyles()
        {
            // Reads the current extended style and ORs in the layered and tool-window bits, so
            // existing bits are kept.
            var h = new WindowInteropHelper(this).Handle;
            long ex = GetWL(h, GWL_EXSTYLE).ToInt64()
                      | WS_EX_LAYERED
                      | WS_EX_TOOLWINDOW;
            SetWL(h, GWL_EXSTYLE, new IntPtr(ex));
        }

        // ------------------------------
        // Monitor handling
        // ------------------------------

        void PositionOnStarCitizenMonitor()
        {
            // Picks the monitor holding the first game process's main window, or the primary
            // screen when it is not running or has no main window.
            var proc = Process.GetProcessesByName("StarCitizen").FirstOrDefault();

            Screen screen;

            if (proc != null && proc.MainWindowHandle != IntPtr.Zero)
            {
                GetWindowRect(proc.MainWindowHandle, out var r);
                // FromRectangle returns the monitor that holds the largest part of the game
                // window.
                screen = System.Windows.Forms.Screen.FromRectangle(
                    new System.Drawing.Rectangle(
                        r.Left,
                        r.Top,
                        r.Right - r.Left,
                        r.Bottom - r.Top
                    )
                );
            }
            else
            {
                screen = System.Windows.Forms.Screen.PrimaryScreen;
            }

            var dpi = VisualTreeHelper.GetDpi(this);

            System.Drawing.Rectangle working = screen.WorkingArea;

            // WorkingArea is in device pixels and WPF sizes are in device-independent units; at
            // 150% scaling, 2560×1400 becomes about 1706.7×933.3.
            Left = working.Left / dpi.DpiScaleX;
            Top = working.Top / dpi.DpiScaleY;
            Width = working.Width / dpi.DpiScaleX;
            Height = working.Height / dpi.DpiScaleY;
        }


        // ------------------------------
        // Types
        // ------------------------------

        record MenuConfig(HotkeyConfig hotkey, List<MenuItem> items);
        /// <summary>
        /// Property names are lowercase and stay as written, so they are the JSON keys in
        /// menu.json.
        /// </summary>
        record HotkeyConfig(bool enabled, List<string> keys);
        /// <summary>
        /// fixedItem defaults to false, so only EnsureFixedItem creates the fixed entry.
        /// </summary>
        record MenuItem(string name, string url, bool fixedItem = false);

        /// <summary>
        /// Sequential layout matches the Win32 RECT field order that GetWindowRect fills.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        struct RECT { public int Left, Top, Right, Bottom; }
    }
}
