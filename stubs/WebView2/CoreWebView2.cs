// Stand-in für Microsoft Edge WebView2 außerhalb von Windows (siehe README):
// jede Navigation legt ein kleinstes Dokument an und führt darin die
// eingefügten Skripte auf Jint aus. Die Adresse selbst wird nicht geladen,
// der Spielserver ist auf diesem Rechner nicht erreichbar.
using Jint;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Microsoft.Web.WebView2.Core
{
    /// <summary>
    /// Imitates the WebView2 core types with no browser: pages are small Jint documents, and
    /// messages and navigation events are posted to the control's UI thread.
    /// </summary>
    public enum CoreWebView2BrowsingDataKinds
    {
        DiskCache
    }

    public class CoreWebView2EnvironmentOptions
    {
        public string AdditionalBrowserArguments { get; set; }
    }

    public class CoreWebView2Environment
    {
        internal string UserDataFolder { get; private set; }

        /// <summary>
        /// Ignores the browser folder and the options, which WebView2 uses to start its browser.
        /// </summary>
        public static Task<CoreWebView2Environment> CreateAsync(
            string browserExecutableFolder,
            string userDataFolder,
            CoreWebView2EnvironmentOptions options)
        {
            return Task.FromResult(
                new CoreWebView2Environment
                {
                    UserDataFolder = userDataFolder
                }
            );
        }
    }

    /// <summary>
    /// These settings are only stored and change nothing here, unlike in WebView2.
    /// </summary>
    public class CoreWebView2Settings
    {
        public bool AreDefaultContextMenusEnabled { get; set; } = true;

        public bool AreDevToolsEnabled { get; set; } = true;

        public bool IsZoomControlEnabled { get; set; } = true;

        public bool IsStatusBarEnabled { get; set; } = true;

        public bool AreBrowserAcceleratorKeysEnabled { get; set; } = true;
    }

    public class CoreWebView2Profile
    {
        private readonly string cacheFolder;

        internal CoreWebView2Profile(string userDataFolder)
        {
            cacheFolder = Path.Combine(userDataFolder, "Cache");
        }

        /// <summary>
        /// Ignores dataKinds and just empties the Cache folder if it exists, whereas WebView2
        /// clears the requested kinds of profile data.
        /// </summary>
        public Task ClearBrowsingDataAsync(
            CoreWebView2BrowsingDataKinds dataKinds)
        {
            return Task.Run(() =>
            {
                if (Directory.Exists(cacheFolder))
                {
                    Directory.Delete(cacheFolder, true);
                    Directory.CreateDirectory(cacheFolder);
                }
            });
        }
    }

    public class CoreWebView2NavigationCompletedEventArgs : EventArgs
    {
    }

    public class CoreWebView2WebMessageReceivedEventArgs : EventArgs
    {
        private readonly string message;

        internal CoreWebView2WebMessageReceivedEventArgs(string message)
        {
            this.message = message;
        }

        public string TryGetWebMessageAsString()
        {
            return message;
        }
    }

    public class CoreWebView2
    {
        /*
            Das kleinste Dokument, das die Skripte von Form1 brauchen.
        */
        private const string Document = @"
            var chrome = { webview: { postMessage: postMessage } };

            var listeners = {};

            var document = {
                documentElement: {
                    children: [],
                    appendChild: function(child) {
                        this.children.push(child);
                        return child;
                    }
                },
                createElement: function(tagName) {
                    return { tagName: tagName.toUpperCase() };
                },
                addEventListener: function(type, listener) {
                    (listeners[type] = listeners[type] || []).push(listener);
                },
                querySelectorAll: function(tagName) {
                    return document.documentElement.children.filter(
                        function(element) {
                            return element.tagName === tagName.toUpperCase();
                        }
                    );
                }
            };

            function dispatchEvent(type, key, ctrlKey) {
                var event = {
                    type: type,
                    key: key,
                    ctrlKey: ctrlKey,
                    metaKey: false,
                    preventDefault: function() {},
                    stopPropagation: function() {}
                };

                (listeners[type] || []).forEach(function(listener) {
                    listener.call(document, event);
                });
            }
        ";

        private readonly Control view;
        private readonly List<string> scripts = new();

        private Engine page;

        internal CoreWebView2(Control view, string userDataFolder)
        {
            this.view = view;
            Profile = new CoreWebView2Profile(userDataFolder);
        }

        public event EventHandler<CoreWebView2WebMessageReceivedEventArgs> WebMessageReceived;

        public event EventHandler<CoreWebView2NavigationCompletedEventArgs> NavigationCompleted;

        public bool IsMuted { get; set; }

        public CoreWebView2Settings Settings { get; } = new();

        public CoreWebView2Profile Profile { get; }

        public Task AddScriptToExecuteOnDocumentCreatedAsync(string javaScript)
        {
            scripts.Add(javaScript);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Never loads the address, unlike WebView2: each call builds a fresh Jint engine with the
        /// small document, reruns every added script and fires DOMContentLoaded at once.
        /// </summary>
        public void Navigate(string uri)
        {
            view.Text = uri;

            page = new Engine();
            page.SetValue("postMessage", new Action<string>(PostMessage));
            page.Execute(Document);

            foreach (string script in scripts)
            {
                page.Execute(script);
            }

            page.Invoke("dispatchEvent", "DOMContentLoaded", null, false);

            view.BeginInvoke(new Action(() =>
                NavigationCompleted?.Invoke(
                    this,
                    new CoreWebView2NavigationCompletedEventArgs()
                )
            ));
        }

        public void Reload()
        {
            Navigate(view.Text);
        }

        internal void DispatchKeyDown(string key, bool ctrlKey)
        {
            page?.Invoke("dispatchEvent", "keydown", key, ctrlKey);
        }

        private void PostMessage(string message)
        {
            view.BeginInvoke(new Action(() =>
                WebMessageReceived?.Invoke(
                    this,
                    new CoreWebView2WebMessageReceivedEventArgs(message)
                )
            ));
        }
    }
}
