/*
 * Full-screen, topmost startup window that shows an optional background image and a console-style
 * list of timestamped status lines. Program calls AddLine between pauses before the main form
 * opens.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Global_Fleet_und_Trade
{
    public class SplashForm : Form
    {
        private readonly Label lblConsole;
        /// <summary>
        /// Rolling buffer of the displayed lines, capped at eight.
        /// </summary>
        private readonly List<string> lines = new();

        public SplashForm()
        {
            FormBorderStyle = FormBorderStyle.None;
            WindowState = FormWindowState.Maximized;

            StartPosition = FormStartPosition.CenterScreen;

            TopMost = true;
            ShowInTaskbar = false;

            string imagePath =
                @"C:\Users\player\source\repos\Global Fleet und Trade\splash.png";

            // Without the file the form stays plain, with only the text label shown.
            if (File.Exists(imagePath))
            {
                BackgroundImage =
                    Image.FromFile(imagePath);

                BackgroundImageLayout =
                    ImageLayout.Stretch;
            }

            lblConsole = new Label();

            lblConsole.BackColor = Color.Transparent;

            lblConsole.ForeColor =
                Color.FromArgb(80, 80, 80);

            lblConsole.Font = new Font(
                "Consolas",
                14,
                FontStyle.Regular
            );

            lblConsole.AutoSize = false;

            lblConsole.Width = 1500;
            lblConsole.Height = 240;

            lblConsole.Left = 60;

            // Placed relative to the primary screen height, for example 1080 − 550 = 530 pixels
            // from the top.
            lblConsole.Top =
                Screen.PrimaryScreen.Bounds.Height - 550;

            lblConsole.TextAlign =
                ContentAlignment.TopLeft;

            Controls.Add(lblConsole);
        }

        /// <summary>
        /// Example: adding a ninth line removes the oldest, so eight remain. DoEvents repaints the
        /// label because the caller blocks the UI thread with Sleep and no message loop is running
        /// yet.
        /// </summary>
        public void AddLine(string text)
        {
            string timestamp =
                DateTime.Now.ToString("HH:mm:ss");

            lines.Add($"[{timestamp}] {text}");

            if (lines.Count > 8)
                lines.RemoveAt(0);

            lblConsole.Text =
                string.Join(
                    Environment.NewLine,
                    lines
                );

            Application.DoEvents();
        }
    }
}
