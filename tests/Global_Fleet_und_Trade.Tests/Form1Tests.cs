/*
 * Drives the real Form1 end to end: each test runs it in its own message loop, performs its steps
 * inside that loop and fails through an exception that Play carries out of the loop. XDG_DATA_HOME
 * points at a fresh temp folder for each test. Menu tests press a real Escape through xdotool,
 * wait for the QuitMenuForm and click its buttons by caption. Tests run one at a time because they
 * share the process environment, the open forms and the keyboard focus.
 */
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Global_Fleet_und_Trade.Tests
{
    public class Form1Tests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own random folder,
        /// created in the constructor and removed recursively in Dispose.
        /// </summary>
        private readonly string dataFolder =
            Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public Form1Tests()
        {
            Directory.CreateDirectory(dataFolder);
            // The cache test finds the app's WebView2 cache beneath this folder, so each test
            // starts from an empty data folder.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataFolder);
        }

        public void Dispose()
        {
            Directory.Delete(dataFolder, true);
        }

        [Fact]
        public void Spielansicht_ZeigtSpielMitEinstellungenUndSchutzskript()
        {
            Play(async form =>
            {
                WebView2 view = await GameView(form);

                Assert.Equal("https://game.example", view.Text);
                Assert.True(view.Focused);

                CoreWebView2Settings settings = view.CoreWebView2.Settings;

                Assert.False(settings.AreDefaultContextMenusEnabled);
                Assert.True(settings.AreDevToolsEnabled);
                Assert.False(settings.IsZoomControlEnabled);
                Assert.False(settings.IsStatusBarEnabled);
                Assert.False(settings.AreBrowserAcceleratorKeysEnabled);

                string style = null;

                view.CoreWebView2.WebMessageReceived += (_, e) =>
                    style = e.TryGetWebMessageAsString();

                // The stub's document starts with no elements, so a style element can only come
                // from Form1's own scripts; this added script runs only on the next navigation,
                // hence the Reload.
                await view.CoreWebView2.AddScriptToExecuteOnDocumentCreatedAsync(
                    "chrome.webview.postMessage(document.querySelectorAll('style')[0].innerHTML);"
                );

                view.CoreWebView2.Reload();

                // Messages arrive through BeginInvoke, so the handler runs on a later pass of the
                // message loop.
                await Until(() => style != null);

                Assert.Contains("user-select:", style);

                form.Close();
            });
        }

        [Fact]
        public void Escape_OeffnetSpielmenue_ZurueckLaesstDasSpielOffen()
        {
            Play(async form =>
            {
                WebView2 view = await GameView(form);

                Click(await PressEscape(), "Zurück zum Spiel");
                await Until(() => OpenMenu() == null && view.Focused);

                Assert.True(form.Visible);
                Assert.True(view.Visible);

                form.Close();
            });
        }

        [Fact]
        public void CacheLeeren_LeertDenCacheOrdnerUndLaedtNeu()
        {
            string cacheFolder = Path.Combine(
                dataFolder,
                "Global Fleet & Trade",
                "WebView2",
                "Cache"
            );

            // Seeding a subfolder and a file lets the emptiness check prove that existing content
            // was removed.
            Directory.CreateDirectory(Path.Combine(cacheFolder, "Code"));
            File.WriteAllText(Path.Combine(cacheFolder, "data_0"), "alt");

            Play(async form =>
            {
                WebView2 view = await GameView(form);

                int navigations = 0;

                view.CoreWebView2.NavigationCompleted += (_, _) => navigations++;

                Click(await PressEscape(), "Cache leeren");
                // Completions are counted only once the handler is attached, so one completion
                // marks the reload after the click.
                await Until(() => navigations == 1);

                Assert.Empty(Directory.GetFileSystemEntries(cacheFolder));

                form.Close();
            });
        }

        [Fact]
        public void SpielBeenden_BeendetDieAnwendung()
        {
            Play(async form =>
            {
                await GameView(form);

                // Nothing closes the form here: the test passes only if the button ends
                // Application.Run before the 20 second guard fires.
                Click(await PressEscape(), "Spiel beenden");
            });
        }

        [Fact]
        public void Zoom_KehrtAuf100ProzentZurueck()
        {
            Play(async form =>
            {
                WebView2 view = await GameView(form);

                view.ZoomFactor = 1.25;

                // The stub raises ZoomFactorChanged inside the setter, so the reset to 1.0 must
                // already have happened when this line reads the value.
                Assert.Equal(1.0, view.ZoomFactor);

                form.Close();
            });
        }

        [Fact]
        public void Startfehler_ZeigtMeldung()
        {
            string file = Path.Combine(dataFolder, "Datei");

            File.WriteAllText(file, "");
            // An existing file stands where the data folder should be, so creating folders beneath
            // it fails during startup.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", file);

            Play(async form =>
            {
                bool shown = false;

                form.Shown += (_, _) => shown = true;

                Form messageBox = null;

                await Until(() =>
                    (messageBox = Application.OpenForms
                        .Cast<Form>()
                        .FirstOrDefault(f => f is not Form1)) != null
                );

                // Monos MessageBox hält ihren Text im Feld msgbox_text.
                string text = (string)messageBox.GetType()
                    .GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)
                    .GetValue(messageBox);

                Assert.StartsWith("WebView2 konnte nicht gestartet werden", text);

                Click(messageBox, "OK");
                await Until(() => shown);

                form.Close();
            });
        }

        /// <summary>
        /// Steps start from a 100 ms timer tick so they run inside the loop that Application.Run
        /// starts; a failing step or the 20 second guard stores an exception and exits the loop,
        /// and it is rethrown after disposal with its original stack trace.
        /// </summary>
        private static void Play(Func<Form1, Task> steps)
        {
            Exception failure = null;

            using (Form1 form = new Form1())
            using (Timer start = new Timer { Interval = 100 })
            using (Timer guard = new Timer { Interval = 20000 })
            {
                start.Tick += async (_, _) =>
                {
                    start.Stop();

                    try
                    {
                        await steps(form);
                    }
                    catch (Exception exception)
                    {
                        failure = exception;
                        Application.Exit();
                    }
                };

                guard.Tick += (_, _) =>
                {
                    failure = new TimeoutException("Das Spielfenster blieb offen.");
                    Application.Exit();
                };

                start.Start();
                guard.Start();
                Application.Run(form);
            }

            if (failure != null)
            {
                ExceptionDispatchInfo.Capture(failure).Throw();
            }
        }

        private static async Task<WebView2> GameView(Form1 form)
        {
            // Single throws unless the form has exactly one WebView2 among its direct children.
            WebView2 view = form.Controls.OfType<WebView2>().Single();

            await Until(() => view.Visible);

            return view;
        }

        private static async Task<Form> PressEscape()
        {
            // Eine echte Taste über X, wie sie ein Spieler drückt.
            Process.Start("xdotool", "key Escape").WaitForExit();

            // WaitForExit only means xdotool has sent the key, so the menu is polled for.
            await Until(() => OpenMenu() != null);

            return OpenMenu();
        }

        private static Form OpenMenu()
        {
            return Application.OpenForms
                .Cast<Form>()
                .FirstOrDefault(f => f is QuitMenuForm);
        }

        private static void Click(Control parent, string text)
        {
            // Searches the whole control tree and clicks every button with this exact caption, not
            // just the first.
            foreach (Control control in parent.Controls)
            {
                if (control is Button button && button.Text == text)
                {
                    button.PerformClick();
                }

                Click(control, text);
            }
        }

        /// <summary>
        /// Polls every 20 ms, yielding with await so the message loop keeps running, checks before
        /// the first wait, and throws after 10 seconds, which Play turns into a test failure.
        /// </summary>
        private static async Task Until(Func<bool> condition)
        {
            DateTime deadline = DateTime.Now.AddSeconds(10);

            while (!condition())
            {
                if (DateTime.Now > deadline)
                {
                    throw new TimeoutException("Der erwartete Zustand trat nicht ein.");
                }

                await Task.Delay(20);
            }
        }
    }
}
