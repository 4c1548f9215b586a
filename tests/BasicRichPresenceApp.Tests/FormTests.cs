using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BasicRichPresenceApp.Tests
{
    /// <summary>
    /// Each test runs in a new temporary working folder, since the backup path is relative.
    /// </summary>
    public class FormTests : IDisposable
    {
        const string Backup = @"info\client.logs\DataBackup.txt";
        readonly string oldFolder = Directory.GetCurrentDirectory();
        readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public FormTests()
        {
            Directory.CreateDirectory(folder);
            Directory.SetCurrentDirectory(folder);
        }

        public void Dispose()
        {
            Directory.SetCurrentDirectory(oldFolder);
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// The text box on the same row as the label that reads caption.
        /// </summary>
        static TextBox Box(Form1 form, string caption)
        {
            Label label = form.Controls.OfType<Label>().Single(l => l.Text == caption);
            return form.Controls.OfType<TextBox>().Single(t => t.Top == label.Top);
        }

        static void Click(Form1 form, string text)
        {
            form.Controls.OfType<Button>().Single(b => b.Text == text).PerformClick();
        }

        static readonly string[] MainPage = { "State:", "Details:", "MaxSize:", "Time:" };
        static readonly string[] AssetsPage =
            { "Large Image Key:", "Large Image Text:", "Small Image Key:", "Small Image Text:" };

        /// <summary>
        /// Types the caption itself into each of the page's boxes.
        /// </summary>
        static void Type(Form1 form, string[] page)
        {
            foreach (string caption in page)
            {
                Box(form, caption).Text = caption;
            }
        }

        static void AssertTyped(Form1 form, string[] page)
        {
            foreach (string caption in page)
            {
                Assert.Equal(caption, Box(form, caption).Text);
            }
        }

        [Fact]
        public void StartFillsTheFieldsFromTheBackup()
        {
            string[] lines = new string[50];
            lines[0] = "in a match";
            lines[2] = "playing";
            lines[4] = "4";
            lines[5] = "90";
            Directory.CreateDirectory(@"info\client.logs");
            File.WriteAllLines(Backup, lines);

            using (Form1 form = new Form1())
            {
                Assert.Equal("playing", Box(form, "State:").Text);
                Assert.Equal("in a match", Box(form, "Details:").Text);
                Assert.Equal("4", Box(form, "MaxSize:").Text);
                Assert.Equal("90", Box(form, "Time:").Text);
            }
        }

        /// <summary>
        /// Every control lies inside the window and no control covers another.
        /// </summary>
        static void AssertFullyVisible(Form1 form)
        {
            Control[] controls = form.Controls.Cast<Control>().ToArray();
            foreach (Control c in controls)
            {
                Assert.True(form.ClientRectangle.Contains(c.Bounds), c.Text + " is cut off");
                Assert.DoesNotContain(controls, o => o != c && o.Bounds.IntersectsWith(c.Bounds));
            }
        }

        [Fact]
        public void EveryControlOfBothPagesIsFullyVisible()
        {
            using (Form1 form = new Form1())
            {
                form.Show();
                AssertFullyVisible(form);
                Click(form, "Assets Info");
                AssertFullyVisible(form);
            }
        }

        [Fact]
        public void FirstRunWritesTheBackup()
        {
            using (new Form1())
            {
                Assert.Equal(50, File.ReadAllLines(Backup).Length);
            }
        }
    
        [Fact]
        public void TypedValuesSurviveThePageSwaps()
        {
            using (Form1 form = new Form1())
            {
                form.Show();
                Type(form, MainPage);
                Click(form, "Assets Info");
                Type(form, AssetsPage);
                Click(form, "Main Page");
                AssertTyped(form, MainPage);
                Click(form, "Assets Info");
                AssertTyped(form, AssetsPage);
            }
        }

        [Fact]
        public void SaveWritesTheTypedValuesAndTheNextStartShowsThem()
        {
            using (Form1 form = new Form1())
            {
                form.Show();
                Click(form, "Assets Info");
                Type(form, AssetsPage);
                Click(form, "Main Page");
                Type(form, MainPage);
                Click(form, "Save");
            }

            string[] lines = File.ReadAllLines(Backup);
            Assert.Equal(new[] { "Details:", "State:", "MaxSize:", "Time:" },
                new[] { lines[0], lines[2], lines[4], lines[5] });
            Assert.Equal(AssetsPage, lines.Skip(6).Take(4));
            using (Form1 form = new Form1())
            {
                AssertTyped(form, MainPage);
            }
        }
    }
}
