/*
 * Tests the list of remote targets and its dialogs. The manager keeps targets and a default one,
 * saves and loads them as XML, and persists additions in the per-user application data folder,
 * which InNewProfile points at an empty temporary folder through XDG_CONFIG_HOME. Dialog tests
 * reach private controls and handlers by reflection. They use forms timers to close or accept the
 * modal forms a handler opens, so the handler call can return.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using RCHostManaged;
using Xunit;

namespace Editor.Tests.RCHostManagedTests
{
    /// <summary>
    /// xUnit runs the classes of one collection one after another, so the environment change made
    /// in one test cannot affect another test running at the same time.
    /// </summary>
    [Collection("Application data")] // InNewProfile changes the folder for the whole process
    public class TargetListTests
    {
        /// <summary>
        /// Returns a unique temporary path and writes the file only when text is given, so
        /// TempFile() alone names a file that does not exist.
        /// </summary>
        static string TempFile(string text = null)
        {
            string path = Path.Combine(Path.GetTempPath(), "targets-" + Guid.NewGuid() + ".xml");
            if (text != null)
                File.WriteAllText(path, text);
            return path;
        }

        // Runs with the application data folder in a new, empty profile.
        public static void InNewProfile(Action action)
        {
            // The previous value, possibly null, is kept and set back in finally. Setting null
            // removes the variable again.
            string config = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "profile-" + Guid.NewGuid())).FullName);
            try
            {
                action();
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
            }
        }

        /// <summary>
        /// A new manager starts from whatever saved list it finds, so clearing it first makes its
        /// targets exactly the given ones.
        /// </summary>
        static TargetManager ManagerWith(params Target[] targets)
        {
            var manager = new TargetManager();
            manager.Targets.Clear();
            manager.Targets.AddRange(targets);
            return manager;
        }

        [Fact]
        public void SavedListLoadsBackWithItsDefault()
        {
            var second = new Target("second", "10.0.0.2", 5000);
            var manager = ManagerWith(new Target("first", "host-one", 4223), second);
            manager.DefaultTarget = second;
            string path = TempFile();
            Assert.True(manager.SaveTargetList(path));

            var loaded = ManagerWith();
            Assert.True(loaded.LoadTargetList(path));
            // ToString gives host:port followed by the description in parentheses. Both the order
            // and the default survive the file.
            Assert.Equal(new[] { "host-one:4223 (first)", "10.0.0.2:5000 (second)" }, loaded.Targets.Select(t => t.ToString()));
            Assert.Equal("second", loaded.DefaultTarget.Description);

            // a new profile has no folder for the list yet; the target is still there at the next start
            InNewProfile(() =>
            {
                // Add stores the list at once and creates the missing folder, which is why a
                // second, fresh manager finds the target and makes it the default.
                new TargetManager().Add(new Target("dev", "127.0.0.1", 4223));
                Assert.Equal("127.0.0.1:4223 (dev)", new TargetManager().DefaultTarget?.ToString());
            });
        }

        [Fact]
        public void MalformedFilesLoadWhatTheyCan()
        {
            var manager = ManagerWith(new Target("kept", "x", 1));
            // Truncated XML fails and keeps the current list. A well-formed file with the wrong
            // root also fails but clears the list, and a missing file just returns false.
            Assert.False(manager.LoadTargetList(TempFile("<targets><target")));
            Assert.Single(manager.Targets);
            Assert.False(manager.LoadTargetList(TempFile("<other/>")));
            Assert.Empty(manager.Targets);
            Assert.False(manager.LoadTargetList(TempFile() + ".missing"));

            // The entry with port 70000, which does not fit a 16-bit port, is skipped while the
            // rest loads. With no entry marked as default, the first remaining one, b, becomes the
            // default.
            Assert.True(manager.LoadTargetList(TempFile("<targets><target hostname=\"a\" port=\"70000\" description=\"\" default=\"False\"/><target hostname=\"b\" description=\"\" port=\"1\" default=\"False\"/></targets>")));
            Assert.Equal("b", manager.Targets.Single().Hostname);
            Assert.Equal("b", manager.DefaultTarget.Hostname);
        }

        [Fact]
        public void RemovingTheDefaultFallsBackToTheFirst()
        {
            var a = new Target("a", "a", 1);
            var b = new Target("b", "b", 1);
            var manager = ManagerWith(a, b);
            manager.DefaultTarget = b;
            // Removing the default target makes the first remaining target the new default.
            manager.Remove(b);
            Assert.Same(a, manager.DefaultTarget);
        }
    }

    [Collection("Application data")] // InNewProfile changes the folder for the whole process
    public class DialogTests
    {
        /// <summary>
        /// Reads a private instance field by name; here it fetches the dialogs' controls.
        /// </summary>
        static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }

        [Fact]
        public void ManagerDialogListsTargetsWithTheDefaultInBoldAndItsToolbarImages()
        {
            var manager = new TargetManager();
            manager.Targets.Clear();
            var a = new Target("one", "host-a", 4223);
            var b = new Target("two", "host-b", 4224);
            manager.Targets.AddRange(new[] { a, b });
            manager.DefaultTarget = b;
            using (var dialog = new TargetManagerDialog(manager))
            {
                Assert.NotNull(dialog.Icon);
                // Every toolbar button must carry an image.
                Assert.All(Field<ToolStrip>(dialog, "toolStripMain").Items.OfType<ToolStripButton>(), button => Assert.NotNull(button.Image));
                ListView list = Field<ListView>(dialog, "listViewTargets");
                // The second column shows the host name, and only the default target b is drawn in
                // bold.
                Assert.Equal(new[] { "host-a", "host-b" }, list.Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text));
                Assert.False(list.Items[0].Font.Bold);
                Assert.True(list.Items[1].Font.Bold);
                // Nothing is selected at first, so the remove button starts out disabled.
                Assert.Null(dialog.SelectedTarget);
                Assert.False(Field<ToolStripButton>(dialog, "toolStripButtonRemoveTarget").Enabled);
            }
        }

        [Fact]
        public void ImportedListIsKeptForTheNextStart()
        {
            string list = Path.Combine(Path.GetTempPath(), "import-" + Guid.NewGuid() + ".xml");
            File.WriteAllText(list, "<targets><target hostname=\"host-a\" port=\"4223\" description=\"one\" default=\"True\"/></targets>");
            TargetListTests.InNewProfile(() =>
            {
                using (var dialog = new TargetManagerDialog(new TargetManager()))
                {
                    // Presets the file dialog's file name to the list written above.
                    Field<OpenFileDialog>(dialog, "openFileDialog").FileName = list;
                    // A forms timer ticks on the UI thread while the import's modal loop runs.
                    // Each tick accepts every other open form that has an accept button, so the
                    // import can finish.
                    var opener = new Timer { Interval = 100 };
                    opener.Tick += (s, e) =>
                    {
                        foreach (Form open in Application.OpenForms.Cast<Form>().Where(f => f != dialog && f.AcceptButton != null).ToList())
                            open.AcceptButton.PerformClick();
                    };
                    opener.Start();
                    typeof(TargetManagerDialog).GetMethod("ImportTargetList", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(dialog, null);
                    opener.Stop();
                }
                // A fresh manager in the same profile sees the imported target as the default,
                // which shows the import was saved and not only displayed.
                Assert.Equal("host-a:4223 (one)", new TargetManager().DefaultTarget?.ToString());
            });
        }

        [Fact]
        public void CreateDialogAcceptsAHostAndPortAndRefusesTheRest()
        {
            using (var dialog = new TargetCreateDialog())
            {
                Assert.NotNull(dialog.Icon);
                // The port starts at 4223.
                Assert.Equal(4223, dialog.Port);
                MethodInfo create = typeof(TargetCreateDialog).GetMethod("buttonCreateTarget_Click", BindingFlags.Instance | BindingFlags.NonPublic);
                // Each refused input opens another form that would block the click handler. The
                // timer closes and counts it, so refused ends at 2: one for the empty host name
                // and one for port 0.
                var closer = new Timer { Interval = 100 };
                int refused = 0;
                closer.Tick += (s, e) =>
                {
                    foreach (Form open in Application.OpenForms.Cast<Form>().Where(f => f != dialog).ToList())
                    {
                        refused++;
                        open.Close();
                    }
                };
                closer.Start();

                create.Invoke(dialog, new object[] { null, EventArgs.Empty });
                Assert.Equal(DialogResult.None, dialog.DialogResult);
                Field<TextBox>(dialog, "textBoxHostname").Text = "host";
                Field<TextBox>(dialog, "textBoxPort").Text = "0";
                create.Invoke(dialog, new object[] { null, EventArgs.Empty });
                Assert.Equal(DialogResult.None, dialog.DialogResult);
                Assert.Equal(2, refused);

                Field<TextBox>(dialog, "textBoxPort").Text = "5000";
                create.Invoke(dialog, new object[] { null, EventArgs.Empty });
                closer.Stop();
                // A host with port 5000 is accepted: the dialog result becomes OK and Port reads
                // 5000.
                Assert.Equal(DialogResult.OK, dialog.DialogResult);
                Assert.Equal(5000, dialog.Port);
            }
        }
    }
}
