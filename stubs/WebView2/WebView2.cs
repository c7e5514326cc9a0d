// Stand-in für Microsoft Edge WebView2 außerhalb von Windows (siehe README):
// ein Control, das seine Hintergrundfarbe und die angezeigte Adresse malt,
// Tasten als 'keydown' an die Seite weitergibt und den Zoomfaktor hält.
using Microsoft.Web.WebView2.Core;
using System;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Microsoft.Web.WebView2.WinForms
{
    public class WebView2 : Control
    {
        private double zoomFactor = 1.0;

        public WebView2()
        {
            SetStyle(
                ControlStyles.Selectable |
                ControlStyles.ResizeRedraw,
                true
            );
        }

        public event EventHandler ZoomFactorChanged;

        public Color DefaultBackgroundColor { get; set; } = Color.White;

        public CoreWebView2 CoreWebView2 { get; private set; }

        /// <summary>
        /// Only stored and reported; no page is scaled, unlike WebView2.
        /// </summary>
        public double ZoomFactor
        {
            get
            {
                return zoomFactor;
            }

            set
            {
                if (value == zoomFactor)
                {
                    return;
                }

                zoomFactor = value;
                ZoomFactorChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// A null environment throws here, whereas WebView2 then uses a default one; the core is
        /// created at once, with no browser process.
        /// </summary>
        public Task EnsureCoreWebView2Async(
            CoreWebView2Environment environment)
        {
            CoreWebView2 = new CoreWebView2(
                this,
                environment.UserDataFolder
            );

            return Task.CompletedTask;
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            // Benannte Tasten wie Escape tragen im Browser denselben Namen.
            CoreWebView2?.DispatchKeyDown(
                e.KeyCode.ToString(),
                e.Control
            );
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.Clear(DefaultBackgroundColor);

            TextRenderer.DrawText(
                e.Graphics,
                Text,
                Font,
                ClientRectangle,
                Color.Gray
            );

            base.OnPaint(e);
        }
    }
}
