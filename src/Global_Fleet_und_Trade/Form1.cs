/*
 * Hosts a web game in a borderless, maximized window through an embedded WebView2 browser control.
 * On load it creates a browser environment with its own user data folder and turns off browser
 * features such as context menus, zoom controls and the status bar. It also registers a script for
 * each new document that forwards the Escape key as a web message and blocks zoom, dragging and
 * text selection, then navigates to the game. The control stays hidden until a navigation
 * completes. Zoom is held at 1.0 through a reentrancy flag. An Escape message opens a modal
 * QuitMenuForm, guarded by quitMenuOpen, and its choice either clears the disk cache and reloads
 * or exits the application.
 */
using Microsoft.Web.WebView2.Core;
using System;
using System.Drawing;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Global_Fleet_und_Trade
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Stays null until Form1_Load runs, which is why RestoreWebViewZoom100 and the focus code
        /// check it first.
        /// </summary>
        private Microsoft.Web.WebView2.WinForms.WebView2 webView;

        /// <summary>
        /// True from the moment the quit menu opens until its chosen action has finished, so a
        /// second Escape message arriving meanwhile cannot stack another dialog.
        /// </summary>
        private bool quitMenuOpen;
        /// <summary>
        /// Set only while RestoreWebViewZoom100 writes ZoomFactor itself, so that a
        /// ZoomFactorChanged raised by that write returns early instead of recursing.
        /// </summary>
        private bool restoringZoomFactor;

        /// <summary>
        /// Loaded once, after the browser is fully configured; a later cache clear reloads whatever
        /// page is current rather than this address.
        /// </summary>
        private const string GameUrl =
            "https://game.example";

        /// <summary>
        /// Used for both the form background and the browser's default background, and it equals
        /// the #080705 the injected stylesheet forces on html and body, so no lighter area shows
        /// while the page loads.
        /// </summary>
        private readonly Color darkBackground =
            Color.FromArgb(8, 7, 5);

        public Form1()
        {
            InitializeComponent();

            // Overrides the font-based scaling mode set by the designer in InitializeComponent, so
            // these assignments must stay after that call.
            AutoScaleMode = AutoScaleMode.Dpi;

            BackColor = darkBackground;

            FormBorderStyle = FormBorderStyle.None;
            WindowState = FormWindowState.Maximized;

            StartPosition = FormStartPosition.CenterScreen;

            KeyPreview = true;
        }

        /// <summary>
        /// Async void event handler: every step that can fail sits inside the try, because an
        /// exception escaping here would not reach the caller. The order matters: the environment
        /// must exist before EnsureCoreWebView2Async, and CoreWebView2 is null until that await
        /// completes, so all settings and handlers come after it.
        /// </summary>
        private async void Form1_Load(
            object sender,
            EventArgs e)
        {
            // Starts hidden; WebView_NavigationCompleted makes it visible once the first page has
            // loaded.
            webView = new Microsoft.Web.WebView2.WinForms.WebView2
            {
                Dock = DockStyle.Fill,

                Margin = Padding.Empty,
                Padding = Padding.Empty,

                DefaultBackgroundColor = darkBackground,

                Visible = false
            };

            // Added to the form before initialization so the control has a parent window when the
            // browser is created.
            Controls.Add(webView);

            try
            {
                // Lets the page start audio or video without the user having clicked first.
                CoreWebView2EnvironmentOptions options =
                    new CoreWebView2EnvironmentOptions
                    {
                        AdditionalBrowserArguments =
                            "--autoplay-policy=no-user-gesture-required"
                    };

                // Per-user profile folder under LocalApplicationData, which holds the browser
                // cache that ClearCacheAndReloadAsync empties; CreateDirectory does nothing when
                // the folder already exists.
                string webViewFolder =
                    Path.Combine(
                        Environment.GetFolderPath(
                            Environment.SpecialFolder.LocalApplicationData
                        ),
                        "Global Fleet & Trade",
                        "WebView2"
                    );

                Directory.CreateDirectory(
                    webViewFolder
                );

                // A null browserExecutableFolder makes WebView2 use the installed runtime instead
                // of a bundled copy.
                CoreWebView2Environment environment =
                    await CoreWebView2Environment.CreateAsync(
                        browserExecutableFolder: null,
                        userDataFolder: webViewFolder,
                        options: options
                    );

                await webView.EnsureCoreWebView2Async(
                    environment
                );

                webView.CoreWebView2.IsMuted = false;

                // Set before the handler is attached, so this first assignment does not pass
                // through RestoreWebViewZoom100.
                webView.ZoomFactor = 1.0;
                webView.ZoomFactorChanged +=
                    WebView_ZoomFactorChanged;

                // Together these hide the right-click menu, the built-in zoom controls and the
                // status bar, while developer tools stay available.
                webView.CoreWebView2.Settings
                    .AreDefaultContextMenusEnabled = false;

                webView.CoreWebView2.Settings
                    .AreDevToolsEnabled = true;

                webView.CoreWebView2.Settings
                    .IsZoomControlEnabled = false;

                webView.CoreWebView2.Settings
                    .IsStatusBarEnabled = false;

                // Any exception from this one setting is swallowed so the rest of setup still
                // runs, leaving browser shortcut keys at their default.
                try
                {
                    webView.CoreWebView2.Settings
                        .AreBrowserAcceleratorKeysEnabled = false;
                }
                catch
                {
                    // Wird von älteren WebView2-Versionen unter Umständen nicht unterstützt.
                }

                // Both handlers are attached before Navigate so the first navigation and any early
                // message are not missed.
                webView.CoreWebView2.WebMessageReceived +=
                    CoreWebView2_WebMessageReceived;

                webView.CoreWebView2.NavigationCompleted +=
                    WebView_NavigationCompleted;

                // Registered before Navigate so it also runs for the first page. The listeners use
                // the capture phase so the page's own handlers never see the blocked keys, wheel,
                // middle-click, drag or selection events. The wheel listener is non-passive
                // because preventDefault is ignored on passive listeners. The posted text must
                // match the string compared in CoreWebView2_WebMessageReceived exactly.
                await webView.CoreWebView2
                    .AddScriptToExecuteOnDocumentCreatedAsync(
                        @"
                    /*
                        WebView2-Schutz:

                        - ESC an die C#-Anwendung senden
                        - Browserzoom verhindern
                        - Ziehen von Bildern verhindern
                        - Textauswahl verhindern
                        - Schriftglättung verbessern
                    */

                    document.addEventListener(
                        'keydown',
                        function(e) {
                            if (e.key === 'Escape') {
                                e.preventDefault();
                                e.stopPropagation();

                                chrome.webview.postMessage(
                                    'ESCAPE_PRESSED'
                                );

                                return false;
                            }

                            /*
                                Browserzoom mit STRG und
                                Plus, Minus oder 0 blockieren.
                            */
                            if (e.ctrlKey || e.metaKey) {
                                const key = String(
                                    e.key || ''
                                ).toLowerCase();

                                if (
                                    key === '+' ||
                                    key === '-' ||
                                    key === '=' ||
                                    key === '0' ||
                                    key === 'numpadadd' ||
                                    key === 'numpadsubtract'
                                ) {
                                    e.preventDefault();
                                    e.stopPropagation();

                                    return false;
                                }
                            }
                        },
                        true
                    );

                    /*
                        Browserzoom mit STRG und Mausrad blockieren.

                        Normales Mausrad innerhalb der Webseite
                        bleibt erlaubt.
                    */
                    document.addEventListener(
                        'wheel',
                        function(e) {
                            if (e.ctrlKey || e.metaKey) {
                                e.preventDefault();
                                e.stopPropagation();

                                return false;
                            }
                        },
                        {
                            passive: false,
                            capture: true
                        }
                    );

                    /*
                        Mittlere Maustaste blockieren.
                    */
                    document.addEventListener(
                        'mousedown',
                        function(e) {
                            if (e.button === 1) {
                                e.preventDefault();
                                e.stopPropagation();

                                return false;
                            }
                        },
                        true
                    );

                    document.addEventListener(
                        'auxclick',
                        function(e) {
                            if (e.button === 1) {
                                e.preventDefault();
                                e.stopPropagation();

                                return false;
                            }
                        },
                        true
                    );

                    /*
                        Bilder und Seitenelemente nicht ziehen.
                    */
                    document.addEventListener(
                        'dragstart',
                        function(e) {
                            e.preventDefault();
                            e.stopPropagation();

                            return false;
                        },
                        true
                    );

                    /*
                        Textauswahl verhindern.
                    */
                    document.addEventListener(
                        'selectstart',
                        function(e) {
                            e.preventDefault();
                            e.stopPropagation();

                            return false;
                        },
                        true
                    );

                    document.addEventListener(
                        'DOMContentLoaded',
                        function() {
                            document
                                .querySelectorAll('img')
                                .forEach(function(img) {
                                    img.setAttribute(
                                        'draggable',
                                        'false'
                                    );

                                    img.style.webkitUserDrag =
                                        'none';

                                    img.style.userSelect =
                                        'none';
                                });
                        }
                    );

                    /*
                        Zusätzliche Darstellungsregeln.
                    */
                    var style =
                        document.createElement('style');

                    style.innerHTML = `
                        html,
                        body {
                            background: #080705 !important;

                            overflow: hidden !important;

                            overscroll-behavior:
                                none !important;

                            -webkit-user-select:
                                none !important;

                            user-select:
                                none !important;

                            -webkit-font-smoothing:
                                antialiased !important;

                            text-rendering:
                                geometricPrecision !important;
                        }

                        button,
                        input,
                        textarea,
                        select {
                            -webkit-font-smoothing:
                                antialiased !important;

                            text-rendering:
                                geometricPrecision !important;
                        }

                        img {
                            -webkit-user-drag:
                                none !important;

                            user-drag:
                                none !important;

                            user-select:
                                none !important;

                            pointer-events:
                                none !important;
                        }

                        canvas,
                        svg {
                            -webkit-user-drag:
                                none !important;

                            user-select:
                                none !important;
                        }

                        a {
                            cursor:
                                pointer !important;
                        }
                    `;

                    document.documentElement.appendChild(
                        style
                    );
                "
                    );

                // Returns right away; the outcome of the load arrives later in
                // WebView_NavigationCompleted.
                webView.CoreWebView2.Navigate(GameUrl);
            }
            catch (Exception exception)
            {
                // Reached when the runtime cannot be created or any setup step throws; the form
                // stays open with the browser hidden.
                MessageBox.Show(
                    "WebView2 konnte nicht gestartet werden:\n\n" +
                    exception.Message,
                    "Global Fleet & Trade",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error
                );
            }
        }

        /// <summary>
        /// Runs after every navigation, including reloads, and does not check whether the load
        /// succeeded, so the control is shown even for a failed page.
        /// </summary>
        private void WebView_NavigationCompleted(
            object sender,
            CoreWebView2NavigationCompletedEventArgs e
        )
        {
            // Clears any zoom the session may have kept before the page becomes visible.
            RestoreWebViewZoom100();

            webView.Visible = true;

            // Bringing the control to the front and focusing it sends keystrokes to the page,
            // where the injected Escape listener can see them.
            webView.BringToFront();
            webView.Focus();
        }

        private void WebView_ZoomFactorChanged(
            object sender,
            EventArgs e
        )
        {
            // Every zoom change is undone at once, which keeps the page at 100 percent even if
            // some path bypasses the blocked keys.
            RestoreWebViewZoom100();
        }

        /// <summary>
        /// Example: at a zoom of 1.25 the difference 0.25 is above the tolerance, so the flag is
        /// set and 1.0 is written. If that write raises ZoomFactorChanged, the nested call sees the
        /// flag and returns. The finally block clears the flag even if the write throws. At 1.00005
        /// the difference is under 0.0001 and nothing is written, which avoids comparing
        /// floating-point values for equality.
        /// </summary>
        private void RestoreWebViewZoom100()
        {
            if (webView == null || restoringZoomFactor)
            {
                return;
            }

            if (Math.Abs(webView.ZoomFactor - 1.0) < 0.0001)
            {
                return;
            }

            try
            {
                restoringZoomFactor = true;
                webView.ZoomFactor = 1.0;
            }
            finally
            {
                restoringZoomFactor = false;
            }
        }

        /// <summary>
        /// Async void because it is an event handler; ShowQuitMenuAsync catches nothing from its
        /// action itself, but ClearCacheAndReloadAsync handles its own errors.
        /// </summary>
        private async void CoreWebView2_WebMessageReceived(
            object sender,
            CoreWebView2WebMessageReceivedEventArgs e
        )
        {
            string message;

            try
            {
                // Throws when the posted message is not a string, for example a JSON object, so
                // such messages are dropped here.
                message = e.TryGetWebMessageAsString();
            }
            catch
            {
                return;
            }

            // Any other string is ignored.
            if (message == "ESCAPE_PRESSED")
            {
                await ShowQuitMenuAsync();
            }
        }

        /// <summary>
        /// The guard and the finally block together keep quitMenuOpen accurate on every path: a
        /// cancelled dialog, a finished cache clear, or an exit. Focus goes back to the browser
        /// afterwards so the next Escape is caught again.
        /// </summary>
        private async Task ShowQuitMenuAsync()
        {
            if (quitMenuOpen)
            {
                return;
            }

            quitMenuOpen = true;

            try
            {
                using (QuitMenuForm quitMenu = new QuitMenuForm())
                {
                    // Modal with this form as owner, which the dialog's CenterParent placement
                    // uses.
                    DialogResult result =
                        quitMenu.ShowDialog(this);

                    // Closing the dialog or choosing to continue gives Cancel, so only the two
                    // real actions reach the switch.
                    if (result != DialogResult.OK)
                    {
                        return;
                    }

                    switch (quitMenu.SelectedAction)
                    {
                        case QuitMenuAction.ClearCache:
                            await ClearCacheAndReloadAsync();
                            break;

                        case QuitMenuAction.ExitGame:
                            // The finally block still runs after this; the IsDisposed check guards
                            // the focus call.
                            Application.Exit();
                            break;
                    }
                }
            }
            finally
            {
                quitMenuOpen = false;

                if (
                    webView != null &&
                    !webView.IsDisposed
                )
                {
                    webView.Focus();
                }
            }
        }

        /// <summary>
        /// Only the disk cache is removed, so cookies and other stored site data in the profile
        /// folder remain. Returns quietly if the browser was never initialized.
        /// </summary>
        private async Task ClearCacheAndReloadAsync()
        {
            if (webView?.CoreWebView2 == null)
            {
                return;
            }

            try
            {
                // Both the form-wide wait cursor and the form's own cursor are set, and the
                // finally block resets both, even when clearing fails.
                UseWaitCursor = true;
                Cursor = Cursors.WaitCursor;

                await webView.CoreWebView2.Profile
                    .ClearBrowsingDataAsync(
                        CoreWebView2BrowsingDataKinds.DiskCache
                    );

                // Zoom is reset before reloading so the fresh page starts at 100 percent.
                RestoreWebViewZoom100();
                webView.CoreWebView2.Reload();
            }
            catch (Exception exception)
            {
                MessageBox.Show(
                    "Der Cache konnte nicht geleert werden:\n\n" +
                    exception.Message,
                    "Global Fleet & Trade",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error
                );
            }
            finally
            {
                UseWaitCursor = false;
                Cursor = Cursors.Default;

                if (
                    webView != null &&
                    !webView.IsDisposed
                )
                {
                    webView.Focus();
                }
            }
        }
    }
}
