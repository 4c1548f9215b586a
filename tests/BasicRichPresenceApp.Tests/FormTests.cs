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

        [Fact]
        public void FirstRunWritesTheBackup()
        {
            using (new Form1())
            {
                Assert.Equal(50, File.ReadAllLines(Backup).Length);
            }
        }
    }
}
