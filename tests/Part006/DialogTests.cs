/*
 * These tests drive the conductivity, guess-option and remote-source dialogs through their private
 * controls, then check what each dialog stored. The constructor installs a test-mode client whose
 * data folder is a fresh temporary path. Open shows each dialog non-modally and records it so that
 * Dispose can free it. Get reaches the designer fields by reflection, Stored reads settings back
 * through the options reader, and WriteReference seeds the tab-separated file that the
 * remote-source dialog loads. Dispose frees every opened form before deleting the folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DXP;
using PDNAnalyzer.CommonControl;
using PDNAnalyzer.Menu;
using Xunit;

namespace Tests.Part006
{
    /// <summary>
    /// Part 006's dialogs opened as the host opens them (a client with its data folder), shown
    /// non-modally and driven through their controls; no path here reaches a message box.
    /// </summary>
    public class DialogTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own folder and starts
        /// with no stored settings and no reference file.
        /// </summary>
        private readonly string dataFolder = Path.Combine(Path.GetTempPath(), "pdn-dialogs-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Every form passed through Open is added here so that Dispose can release it even when an
        /// assertion fails part-way through a test.
        /// </summary>
        private readonly List<Form> forms = new List<Form>();

        public DialogTests()
        {
            // The client is static host state, so it is replaced for each test to point the
            // dialogs at this test's folder, and this must happen before any dialog is built.
            GlobalVars.Client = new Client { TestMode = true, DataFolder = dataFolder };
        }

        public void Dispose()
        {
            // The forms are disposed before the folder is deleted.
            forms.ForEach(f => f.Dispose());
            if (Directory.Exists(dataFolder))
            {
                // The delete is recursive because settings and the reference file sit in
                // subfolders; the folder exists only if something was written.
                Directory.Delete(dataFolder, true);
            }
        }

        /// <summary>
        /// Show returns at once, unlike ShowDialog, so the test keeps control. DoEvents then pumps
        /// the queued messages so load-time handlers fill the controls before the test reads them.
        /// </summary>
        private T Open<T>(T form) where T : Form
        {
            forms.Add(form);
            form.Show();
            Application.DoEvents();
            return form;
        }

        private static T Get<T>(Form form, string name)
        {
            // GetField returns null for an unknown name, so renaming a designer field makes this
            // throw a NullReferenceException rather than fail an assertion.
            return (T)form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        private static string Stored(string name)
        {
            // The null default lets tests tell a key that was never written apart from one written
            // as "0".
            return Utils.ServerOptionsReader("PDNAnalyzer").ReadString("Settings", name, null);
        }

        /// <summary>
        /// This is the table that FrmRemoteSource reads and saves, as the tests below show.
        /// </summary>
        private string ReferenceFile => Path.Combine(dataFolder, "PDNAnalyzer", "PDNRemoteSourceReference.txt");

        private void WriteReference(params string[] lines)
        {
            // WriteAllLines does not create missing directories, so the folder is created first.
            Directory.CreateDirectory(Path.GetDirectoryName(ReferenceFile));
            File.WriteAllLines(ReferenceFile, lines);
        }

        /// <summary>
        /// Copper mode locks the conductivity box and fills it from the chosen material, while
        /// custom mode unlocks it. Bad working-temperature text is replaced by "0".
        /// </summary>
        [Fact]
        public void ConductivityTakesCopperFromTheListOrCustomValuesAndReplacesBadNumbers()
        {
            var form = Open(new FrmConductivitySel());
            var combo = Get<ComboBox>(form, "cmbCopperSelect");
            var conductivity = Get<TextBox>(form, "txtbConduc");
            var work = Get<TextBox>(form, "txtWorkT");
            // By default the dialog offers three materials with copper selected, the conductivity
            // box read-only, and a working temperature of 20.
            Assert.Equal(new[] { "Annealed copper", "Hard-drawn copper", "Pure copper" }, combo.Items.Cast<string>());
            Assert.True(Get<RadioButton>(form, "optCopper").Checked);
            Assert.False(conductivity.Enabled);
            Assert.Equal("20", work.Text);

            // Index 2 is "Pure copper", which fills in 5.96e7 and a coefficient of 0.00404.
            combo.SelectedIndex = 2;
            Assert.Equal(5.96e7, double.Parse(conductivity.Text));
            Assert.Equal("0.00404", Get<TextBox>(form, "txtCoefficient").Text);

            // The two radio buttons exclude each other. Switching to custom shows 5.8e7 rather
            // than the pure-copper value selected just before.
            Get<RadioButton>(form, "optCustom").Checked = true;
            Assert.False(Get<RadioButton>(form, "optCopper").Checked);
            Assert.True(conductivity.Enabled);
            Assert.Equal(5.8e7, double.Parse(conductivity.Text));
            // Text that is not a number becomes "0", and the caret is placed after it at position
            // 1.
            work.Text = "warm";
            Assert.Equal("0", work.Text);
            Assert.Equal(1, work.SelectionStart);
            // A custom value in exponent form is kept exactly as typed.
            conductivity.Text = "4.1e7";
            Assert.Equal("4.1e7", conductivity.Text);

            // OK sets DialogResult and exposes the chosen mode through State.
            Get<Button>(form, "btnOK").PerformClick();
            Assert.Equal(DialogResult.OK, form.DialogResult);
            Assert.Equal(FrmConductivitySel.ConductorState.Custom, form.State);
        }

        /// <summary>
        /// Going back to copper after custom re-applies the material still selected in the combo
        /// box.
        /// </summary>
        [Fact]
        public void ConductivityBackToCopperLocksTheFieldsWithTheSelectedMaterial()
        {
            var form = Open(new FrmConductivitySel());
            // Index 1 is "Hard-drawn copper", whose values 5.65e7 and 0.00382 appear in the box,
            // the coefficient and the base label.
            Get<ComboBox>(form, "cmbCopperSelect").SelectedIndex = 1;
            Get<RadioButton>(form, "optCustom").Checked = true;
            Get<RadioButton>(form, "optCopper").Checked = true;
            Assert.False(Get<TextBox>(form, "txtbConduc").Enabled);
            Assert.Equal(5.65e7, double.Parse(Get<TextBox>(form, "txtbConduc").Text));
            Assert.Equal("0.00382", Get<TextBox>(form, "txtCoefficient").Text);
            Assert.Equal(5.65e7, double.Parse(Get<Label>(form, "lbBaseConduc").Text));

            Get<Button>(form, "btnOK").PerformClick();
            Assert.Equal(FrmConductivitySel.ConductorState.Copper, form.State);
        }

        /// <summary>
        /// Values are stored per group (load or source), and only a group with an edited field is
        /// written.
        /// </summary>
        [Fact]
        public void GuessOptionShowsTheDefaultsAndSavesOnlyTheChangedGroups()
        {
            // With nothing stored, the fields show 0 and the checkbox is clear.
            var first = Open(new TD_GuessOption());
            Assert.Equal("0", Get<TextBox>(first, "txtMinV").Text);
            Assert.False(Get<CheckBox>(first, "chkRefCompSame").Checked);
            // Only load-group fields are edited here, so the source group must stay unwritten.
            Get<TextBox>(first, "txtMinV").Text = "1.5";
            Get<TextBox>(first, "txtMinR").Text = "0.2";
            Get<CheckBox>(first, "chkRefCompSame").Checked = true;
            Get<Button>(first, "buttonOK").PerformClick();
            // The load value is saved and the source key stays absent, while the checkbox is
            // stored as "True".
            Assert.Equal("1.5", Stored("DefaultLoadV"));
            Assert.Null(Stored("DefaultSourceV"));
            Assert.Equal("True", Stored("GuessValueEffectAll"));

            // A second dialog reads back what the first saved. The resistance minimum appears in
            // lbMinR, not in a text box.
            var second = Open(new TD_GuessOption());
            Assert.Equal("1.5", Get<TextBox>(second, "txtMinV").Text);
            Assert.Equal("0.2", Get<Label>(second, "lbMinR").Text);
            Assert.Equal("0", Get<TextBox>(second, "txtMaxR").Text);
            Assert.True(Get<CheckBox>(second, "chkRefCompSame").Checked);
            // One changed source field writes the whole source group, with untouched fields
            // written as "0".
            Get<TextBox>(second, "txtMaxI").Text = "3";
            Get<Button>(second, "buttonOK").PerformClick();
            Assert.Equal(new[] { "0", "3", "0" }, new[] { "V", "I", "R" }.Select(n => Stored("DefaultSource" + n)));
            // The load group and the checkbox keep what the first dialog saved.
            Assert.Equal("1.5", Stored("DefaultLoadV"));
            Assert.Equal("True", Stored("GuessValueEffectAll"));
        }

        /// <summary>
        /// Unparsable text counts as 0. With nothing stored the default is already 0, so no change
        /// is seen and the key stays absent; with "2" stored, 0 differs and "0" is saved. Cancel
        /// never saves.
        /// </summary>
        [Theory]
        [InlineData("", null)]
        [InlineData("2", "0")]
        public void GuessOptionTextThatDoesNotParseIsAChangeToZeroUnlessTheDefaultWasZero(string stored, string saved)
        {
            if (stored != "")
            {
                Utils.ServerOptionsWriter("PDNAnalyzer").WriteString("Settings", "DefaultSourceR", stored);
            }

            var form = Open(new TD_GuessOption());
            Get<TextBox>(form, "txtMaxR").Text = "many";
            Get<Button>(form, "buttonCancel").PerformClick();
            Assert.Equal(stored == "" ? null : stored, Stored("DefaultSourceR"));

            form = Open(new TD_GuessOption());
            Get<TextBox>(form, "txtMaxR").Text = "many";
            Get<Button>(form, "buttonOK").PerformClick();
            Assert.Equal(saved, Stored("DefaultSourceR"));
        }

        /// <summary>
        /// A reference line holds designator, voltage, an unshown third field, then seven more
        /// columns. The grid keeps nine columns and drops the third field ("x").
        /// </summary>
        [Fact]
        public void RemoteSourceLoadsShowsSavesAndRaisesItsChangeOnClose()
        {
            // The first line has ten fields and the second only nine, so U2's last grid cell falls
            // back to 0.
            WriteReference("U1\t3.3\tx\t0.01\tVCC3V3\tTrue\t4\tTI\tTPS54331\t3", "U2\t1.8\t\t0.02\tVCC1V8\tFalse\t2\tADI\tLT8610");
            var form = Open(new FrmRemoteSource());
            var raised = new List<int>();
            // Each raise records the row count it carries.
            form.OnRemoteSourceChanged += (s, data) => raised.Add(data.Count);
            var grid = Get<DataGridView>(form, "component");
            Assert.Equal("Source Settings", form.Text);
            Assert.Equal(new[] { "U1", "U2" }, grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[0].Value));
            // Cell 8 is filled from the tenth field as a double.
            Assert.Equal(3.0, grid.Rows[0].Cells[8].Value);

            // The edit is made in the grid before saving so the test can check that it reaches the
            // file.
            grid.Rows[1].Cells[1].Value = 2.5;
            Get<Button>(form, "btnSave").PerformClick();
            // A single Save raises the change event twice, each time with both rows, then hides
            // the form without disposing it.
            Assert.Equal(new[] { 2, 2 }, raised);
            Assert.False(form.Visible);
            Assert.False(form.IsDisposed);

            // A new dialog reloads the saved file, which shows that U2's voltage of 2.5 was
            // written and the dropped field did not come back.
            var again = Open(new FrmRemoteSource());
            var rows = Get<DataGridView>(again, "component").Rows.Cast<DataGridViewRow>()
                .Select(r => string.Join("|", r.Cells.Cast<DataGridViewCell>().Select(c => c.Value))).ToArray();
            Assert.Equal(new[] { "U1|3.3|0.01|VCC3V3|True|4|TI|TPS54331|3", "U2|2.5|0.02|VCC1V8|False|2|ADI|LT8610|0" }, rows);

            // Close also only hides the dialog.
            Get<Button>(again, "btnClose").PerformClick();
            Assert.False(again.Visible);
        }

        [Fact]
        public void RemoteSourceReadsEmptyFieldsAsDefaultsAndSkipsShortLines()
        {
            // The second line has just four fields and is skipped. For P1, empty fields read as 0
            // and the empty boolean reads as True. For P2, "false" reads as False and its empty
            // trailing fields stay empty.
            WriteReference("P1\t\t\t\t\t\t\tX\tY", "short\t1\t2\t3", "P2\t5\t\t1\tGND\tfalse\t1\t\t\t");
            var form = Open(new FrmRemoteSource());
            var rows = Get<DataGridView>(form, "component").Rows.Cast<DataGridViewRow>()
                .Select(r => string.Join("|", r.Cells.Cast<DataGridViewCell>().Select(c => c.Value))).ToArray();
            Assert.Equal(new[] { "P1|0|0|0|True|0|X|Y|0", "P2|5|1|GND|False|1|||0" }, rows);
        }

        /// <summary>
        /// With no reference file there are no rows, and Save neither raises the event nor creates
        /// the file.
        /// </summary>
        [Fact]
        public void RemoteSourceWithoutItsFileShowsNothingAndRaisesNothing()
        {
            var form = Open(new FrmRemoteSource());
            var raised = 0;
            form.OnRemoteSourceChanged += (s, data) => raised++;
            Assert.Equal(0, Get<DataGridView>(form, "component").Rows.Count);
            Get<Button>(form, "btnSave").PerformClick();
            Assert.Equal(0, raised);
            Assert.False(File.Exists(ReferenceFile));
        }

        /// <summary>
        /// The placeholder shows only while the box is empty and unfocused, and IsValid reports it
        /// as no filter. Matching ignores case and surrounding blanks.
        /// </summary>
        [Fact]
        public void FilterBoxShowsItsPlaceholderWhileEmptyAndUnfocusedAndNeverFiltersByIt()
        {
            WriteReference("U1\t3.3\t\t0.01\tA\tTrue\t4\tTI\tT1", "U2\t1.8\t\t0.02\tB\tTrue\t2\tADI\tL1", "PU3\t1\t\t1\tC\tTrue\t1\tM\tN");
            var form = Open(new FrmRemoteSource());
            var filter = Get<FilterTextBox>(form, "txtFilter");
            var grid = Get<DataGridView>(form, "component");
            // At first the box shows the placeholder, yet all three rows are listed.
            Assert.Equal("<Filter By Name>", filter.Text);
            Assert.False(filter.IsValid());
            Assert.Equal(3, grid.Rows.Count);

            // Focus clears the placeholder so that typing starts from an empty box.
            filter.Focus();
            Application.DoEvents();
            Assert.Equal("", filter.Text);
            // "u" matches U1, U2 and PU3, which shows that matching ignores case and finds the
            // text anywhere in the name.
            filter.Text = "u";
            Assert.True(filter.IsValid());
            Assert.Equal(3, grid.Rows.Count);
            // The trailing blank is trimmed before matching, so only U2 remains.
            filter.Text = "U2 ";
            Assert.Equal("U2", grid.Rows.Cast<DataGridViewRow>().Single().Cells[0].Value);

            // Text made only of blanks counts as no filter and shows every row, but the text
            // itself is kept as typed.
            filter.Text = "  ";
            Assert.False(filter.IsValid());
            Assert.Equal("  ", filter.Text);
            Assert.Equal(3, grid.Rows.Count);

            // Leaving the box while it holds only blanks brings the placeholder back.
            grid.Focus();
            Application.DoEvents();
            Assert.Equal("<Filter By Name>", filter.Text);
            Assert.False(filter.IsValid());
            Assert.Equal(3, grid.Rows.Count);
        }
    }
}
