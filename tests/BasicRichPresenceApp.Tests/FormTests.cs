using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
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
        /// <summary>
        /// Captured when the fields are initialized, before the constructor changes the directory,
        /// so Dispose can go back to it.
        /// </summary>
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
            // Single throws unless exactly one label has this caption.
            Label label = form.Controls.OfType<Label>().Single(l => l.Text == caption);
            // Pairs by exact Top equality, so a box moved even one pixel off its label's row makes
            // Single throw.
            return form.Controls.OfType<TextBox>().Single(t => t.Top == label.Top);
        }

        static void Click(Form1 form, string text)
        {
            // PerformClick runs the Click handler on this thread, so an exception from the handler
            // reaches the test; the FormatException test relies on this.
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
                // Using the caption as the value makes every box's text distinct, so AssertTyped
                // needs no separate table of expected values.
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

        /// <summary>
        /// Pumps the form's messages until done holds, since the client's events reach tbx through
        /// Invoke.
        /// </summary>
        static void WaitFor(Func<bool> done, double seconds = 10)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            // Stops when done holds or when time runs out, without failing either way; callers
            // assert afterwards. The join test waits twice: first for the state to show, then for
            // the secret.
            while (!done() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        static void WriteBackup(Action<string[]> fill)
        {
            // Slots that fill leaves null are written as empty lines, so the file always has 50
            // lines.
            string[] lines = new string[50];
            fill(lines);
            Directory.CreateDirectory(@"info\client.logs");
            File.WriteAllLines(Backup, lines);
        }

        [Fact]
        public void StartFillsTheFieldsFromTheBackup()
        {
            // Matches the layout the Save test checks: Details at 0, State at 2, MaxSize at 4,
            // Time at 5.
            WriteBackup(l => { l[0] = "Details:"; l[2] = "State:"; l[4] = "MaxSize:"; l[5] = "Time:"; });

            using (Form1 form = new Form1())
            {
                AssertTyped(form, MainPage);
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
                // Both rectangles are in client coordinates, so a control partly past the right or
                // bottom edge fails here.
                Assert.True(form.ClientRectangle.Contains(c.Bounds), c.Text + " is cut off");
                // Each pair is checked from both sides, and any overlap fails, even a one-pixel
                // one.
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
                // The assets page swaps in other controls, so the layout is checked again after
                // the click.
                Click(form, "Assets Info");
                AssertFullyVisible(form);
            }
        }

        [Fact]
        public void FirstRunWritesTheBackup()
        {
            using (new Form1())
            {
                // No backup is written beforehand, so this checks that creating the form writes a
                // 50-line one.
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

        [Fact]
        public void ConnectSendsTheTypedPresence()
        {
            using (StandIn standIn = new StandIn(folder))
            using (Form1 form = new Form1())
            {
                form.mainLine = "123";
                form.Show();
                Click(form, "Assets Info");
                Type(form, AssetsPage);
                Click(form, "Main Page");
                Box(form, "State:").Text = "playing";
                Box(form, "Details:").Text = "in a match";
                Box(form, "MaxSize:").Text = "4";
                Box(form, "Time:").Text = "60";
                Click(form, "Connect");
                WaitFor(() => form.tbx.Text == "playing" && standIn.Activities.Count == 1);
                form.client.Dispose();

                Assert.Equal("playing", form.tbx.Text);
                JObject activity = JObject.Parse(standIn.Activities.Single());
                Assert.Equal("playing", (string)activity["state"]);
                Assert.Equal("in a match", (string)activity["details"]);
                // The party size is current then maximum: 1 and the MaxSize of 4.
                Assert.Equal(new[] { 1, 4 }, activity["party"]["size"].ToObject<int[]>());
                JToken timestamps = activity["timestamps"];
                // A Time of 60 gives end minus start of 60 × 1000 = 60000 ms.
                Assert.Equal(60000, (long)timestamps["end"] - (long)timestamps["start"]);
                Assert.Equal(AssetsPage, new[] { "large_image", "large_text", "small_image", "small_text" }
                    .Select(key => (string)activity["assets"][key]));
            }
        }

        [Fact]
        public void ConnectOnTheFirstRunSendsNoPartyAndNoCountdown()
        {
            using (StandIn standIn = new StandIn(folder))
            using (Form1 form = new Form1())
            {
                form.mainLine = "123";
                form.Show();
                Box(form, "State:").Text = "playing";
                Click(form, "Connect");
                WaitFor(() => standIn.Activities.Count == 1);
                form.client.Dispose();

                JObject activity = JObject.Parse(standIn.Activities.Single());
                Assert.Equal("playing", (string)activity["state"]);
                Assert.Null(activity["party"]);
                Assert.Null(activity["timestamps"]["end"]);
            }
        }

        [Fact]
        public void JoinShowsTheSecretFromTheBackup()
        {
            WriteBackup(l => { l[2] = "playing"; l[4] = "2"; l[5] = "30"; l[17] = "secret-17"; });

            using (StandIn standIn = new StandIn(folder))
            using (Form1 form = new Form1())
            {
                form.mainLine = "123";
                form.Show();
                Click(form, "Connect");
                WaitFor(() => form.tbx.Text == "playing");
                standIn.Join();
                WaitFor(() => form.tbx.Text == "secret-17");
                form.client.Dispose();

                Assert.Equal("secret-17", form.tbx.Text);
            }
        }

        [Fact]
        public void ConnectWithNonNumericMaxSizeThrowsAndSendsNoActivity()
        {
            using (StandIn standIn = new StandIn(folder))
            using (Form1 form = new Form1())
            {
                form.mainLine = "123";
                form.Show();
                Box(form, "MaxSize:").Text = "abc";
                Box(form, "Time:").Text = "60";

                Assert.Throws<FormatException>(() => Click(form, "Connect"));
                // A presence would follow soon after the stand-in's READY.
                WaitFor(() => form.client.CurrentUser != null);
                // Only a short wait, for an activity that must not arrive; after one second with
                // none, the empty list counts as proof.
                WaitFor(() => standIn.Activities.Count > 0, 1);
                form.client.Dispose();

                // Shows the client did connect, so the empty activity list comes from the failed
                // Connect and not from a missing connection.
                Assert.NotNull(form.client.CurrentUser);
                Assert.Empty(standIn.Activities);
            }
        }
    }
}
