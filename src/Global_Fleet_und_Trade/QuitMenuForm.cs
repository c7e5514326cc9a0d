/*
 * Modal game menu shown by Form1 when Escape is pressed, offering to return to the game, clear the
 * browser cache or exit. Each button stores a QuitMenuAction and a DialogResult, then closes the
 * form. The caller reads SelectedAction only when the result is OK, so continuing is signalled by
 * Cancel alone. All controls are placed at fixed pixel positions inside a 540 by 230 client area,
 * and Enter and Escape both act as continue.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Global_Fleet_und_Trade
{
    /// <summary>
    /// None is paired only with a Cancel result, so callers never need to handle it.
    /// </summary>
    internal enum QuitMenuAction
    {
        None,
        ClearCache,
        ExitGame
    }

    internal sealed class QuitMenuForm : Form
    {
        /// <summary>
        /// Keeps its default of None when the dialog is closed without pressing a button.
        /// </summary>
        public QuitMenuAction SelectedAction { get; private set; }

        /// <summary>
        /// Navy background with gold accents; the button fill and hover colors are set separately
        /// in CreateMenuButton.
        /// </summary>
        private readonly Color darkBackground =
            Color.FromArgb(8, 14, 24);

        private readonly Color panelBackground =
            Color.FromArgb(13, 27, 44);

        private readonly Color gold =
            Color.FromArgb(242, 212, 134);

        private readonly Color goldBorder =
            Color.FromArgb(218, 168, 72);

        private readonly Color normalText =
            Color.FromArgb(225, 229, 235);

        public QuitMenuForm()
        {
            Text = "Global Fleet & Trade";
            ClientSize = new Size(540, 230);

            FormBorderStyle = FormBorderStyle.FixedDialog;
            // CenterParent places the dialog over the owner passed to ShowDialog.
            StartPosition = FormStartPosition.CenterParent;

            MaximizeBox = false;
            MinimizeBox = false;

            ShowInTaskbar = false;
            TopMost = true;

            BackColor = darkBackground;
            ForeColor = normalText;

            InitializeMenu();
        }

        private void InitializeMenu()
        {
            // Inset by 10 pixels on each side: with the 540 by 230 client area the panel is 520 by
            // 210, and the child positions below are relative to it.
            Panel panel = new Panel
            {
                Left = 10,
                Top = 10,
                Width = ClientSize.Width - 20,
                Height = ClientSize.Height - 20,
                BackColor = panelBackground,
                BorderStyle = BorderStyle.FixedSingle
            };

            // 40 pixels narrower than the panel (480), leaving a 20-pixel margin on each side.
            Label titleLabel = new Label
            {
                Text = "SPIELMENÜ",
                Left = 20,
                Top = 20,
                Width = panel.Width - 40,
                Height = 34,
                TextAlign = ContentAlignment.MiddleCenter,
                ForeColor = gold,
                Font = new Font(
                    "Segoe UI",
                    16F,
                    FontStyle.Bold
                )
            };

            Label infoLabel = new Label
            {
                Text = "Was möchtest du tun?",
                Left = 20,
                Top = 60,
                Width = panel.Width - 40,
                Height = 28,
                TextAlign = ContentAlignment.MiddleCenter,
                ForeColor = normalText,
                Font = new Font(
                    "Segoe UI",
                    10F,
                    FontStyle.Regular
                )
            };

            // A one-pixel-high gold line, 450 pixels wide at a 35-pixel inset, between the prompt
            // and the buttons.
            Panel divider = new Panel
            {
                Left = 35,
                Top = 96,
                Width = panel.Width - 70,
                Height = 1,
                BackColor = goldBorder
            };

            // Three 150-pixel buttons at left 22, 187 and 352 leave 15-pixel gaps; the last ends
            // at 502 inside the 520-pixel panel. At top 125 with height 42 they end at 167 of 210.
            Button continueButton = CreateMenuButton(
                "Zurück zum Spiel",
                22,
                125,
                150
            );

            Button clearCacheButton = CreateMenuButton(
                "Cache leeren",
                187,
                125,
                150
            );

            Button exitButton = CreateMenuButton(
                "Spiel beenden",
                352,
                125,
                150
            );

            continueButton.Click += (_, _) =>
            {
                SelectedAction = QuitMenuAction.None;
                // Cancel tells ShowQuitMenuAsync to do nothing beyond returning focus to the game.
                DialogResult = DialogResult.Cancel;
                Close();
            };

            clearCacheButton.Click += (_, _) =>
            {
                SelectedAction = QuitMenuAction.ClearCache;
                // OK makes the caller read SelectedAction, which must be set before Close.
                DialogResult = DialogResult.OK;
                Close();
            };

            exitButton.Click += (_, _) =>
            {
                SelectedAction = QuitMenuAction.ExitGame;
                DialogResult = DialogResult.OK;
                Close();
            };

            // Enter and Escape both trigger continue, so neither key can clear the cache or exit
            // by accident.
            AcceptButton = continueButton;
            CancelButton = continueButton;

            panel.Controls.Add(titleLabel);
            panel.Controls.Add(infoLabel);
            panel.Controls.Add(divider);

            panel.Controls.Add(continueButton);
            panel.Controls.Add(clearCacheButton);
            panel.Controls.Add(exitButton);

            Controls.Add(panel);
        }

        /// <summary>
        /// Gives all three buttons the same flat gold-bordered style; only text, position and width
        /// vary, and the height is fixed at 42.
        /// </summary>
        private Button CreateMenuButton(
            string text,
            int left,
            int top,
            int width
        )
        {
            Button button = new Button
            {
                Text = text,
                Left = left,
                Top = top,
                Width = width,
                Height = 42,

                FlatStyle = FlatStyle.Flat,

                BackColor = Color.FromArgb(
                    18,
                    25,
                    35
                ),

                ForeColor = gold,

                Font = new Font(
                    "Segoe UI",
                    9F,
                    FontStyle.Bold
                ),

                Cursor = Cursors.Hand,
                TabStop = true
            };

            button.FlatAppearance.BorderSize = 1;

            button.FlatAppearance.BorderColor =
                goldBorder;

            // Darker brown fills for hover and press, contrasting with the navy resting fill.
            button.FlatAppearance.MouseOverBackColor =
                Color.FromArgb(42, 34, 20);

            button.FlatAppearance.MouseDownBackColor =
                Color.FromArgb(58, 43, 22);

            return button;
        }
    }
}
