/*
 * Checks that SplashForm's first control keeps only the last eight added lines, each prefixed by a
 * bracketed two-digit time stamp.
 */
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Xunit;

namespace Global_Fleet_und_Trade.Tests
{
    public class SplashFormTests
    {
        [Fact]
        public void AddLine_ZeigtZeitstempelUndNurDieLetztenAchtZeilen()
        {
            using (SplashForm splash = new SplashForm())
            {
                splash.Show();

                for (int i = 1; i <= 9; i++)
                {
                    splash.AddLine("Zeile " + i);
                }

                string[] lines = splash.Controls[0].Text.Split('\n');

                Assert.Equal(8, lines.Length);

                // Nine lines went in, so the first kept one is Zeile 2: index i expects Zeile i +
                // 2, and TrimEnd drops a carriage return left by CRLF breaks.
                for (int i = 0; i < 8; i++)
                {
                    Assert.Matches(
                        @"^\[\d\d:\d\d:\d\d\] Zeile " + (i + 2) + "$",
                        lines[i].TrimEnd('\r')
                    );
                }
            }
        }
    }
}
