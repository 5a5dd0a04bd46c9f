/*
 * Options page for three export flags, moved between check boxes and the imported settings
 * service. SetStateControlsImpl fills the boxes from the service, and GetStateControlsImpl writes
 * the boxes back. The three stored fields hold the baseline that GetModifiedImpl compares the
 * boxes against. The settings service field is filled by composition after construction, so the
 * state methods can only work once imports are satisfied.
 */
using Melnotro.Designer.Mechatronic.Platform;
using System;
using System.ComponentModel.Composition;
using System.Windows.Forms;

namespace Melnotro.Designer.Mechatronic.Solidworks.AD
{
    public class AdOptionsForm : DXP.OptionsForm
    {
        /// <summary>
        /// Null until the caller satisfies imports on the form, as the module's CreateOptionsPage
        /// does before returning the page.
        /// </summary>
        [Import] IPlatformSettingsService _settingsService;
        private bool _exportComponentParametersStored;
        private bool _exportCopperStored;
        private bool _exportTopAndBottomCopperOnlyStored;
        /// <summary>
        /// Both copper boxes are created hidden, so only the component-parameters box is shown, yet
        /// all three values are still loaded, compared and written back.
        /// </summary>
        private CheckBox ExportCopperCheckBox;
        private CheckBox ExportTopAndBottomCopperOnlyCheckBox;
        private CheckBox ExportComponentParametersCheckBox;

        public AdOptionsForm()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            ExportComponentParametersCheckBox = new CheckBox();
            ExportCopperCheckBox = new CheckBox();
            ExportTopAndBottomCopperOnlyCheckBox = new CheckBox();
            SuspendLayout();
            // 
            // ExportComponentParametersCheckBox
            // 
            ExportComponentParametersCheckBox.AutoSize = true;
            ExportComponentParametersCheckBox.Location = new System.Drawing.Point(12, 35);
            ExportComponentParametersCheckBox.Name = "ExportComponentParametersCheckBox";
            ExportComponentParametersCheckBox.Size = new System.Drawing.Size(169, 17);
            ExportComponentParametersCheckBox.TabIndex = 3;
            ExportComponentParametersCheckBox.Text = "Export Component Parameters";
            ExportComponentParametersCheckBox.UseVisualStyleBackColor = true;
            // 
            // ExportCopperCheckBox
            // 
            ExportCopperCheckBox.AutoSize = true;
            ExportCopperCheckBox.Location = new System.Drawing.Point(12, 75);
            ExportCopperCheckBox.Name = "ExportCopperCheckBox";
            ExportCopperCheckBox.Size = new System.Drawing.Size(93, 17);
            ExportCopperCheckBox.TabIndex = 4;
            ExportCopperCheckBox.Text = "Export Copper";
            ExportCopperCheckBox.Visible = false;
            ExportCopperCheckBox.UseVisualStyleBackColor = true;
            ExportCopperCheckBox.CheckedChanged += ExportCopperCheckBox_CheckedChanged;
            // 
            // ExportTopAndBottomCopperOnlyCheckBox
            // 
            ExportTopAndBottomCopperOnlyCheckBox.AutoSize = true;
            ExportTopAndBottomCopperOnlyCheckBox.Location = new System.Drawing.Point(32, 98);
            ExportTopAndBottomCopperOnlyCheckBox.Name = "ExportTopAndBottomCopperOnlyCheckBox";
            ExportTopAndBottomCopperOnlyCheckBox.Size = new System.Drawing.Size(161, 17);
            ExportTopAndBottomCopperOnlyCheckBox.TabIndex = 4;
            ExportTopAndBottomCopperOnlyCheckBox.Text = "Top And Bottom Layers Only";
            ExportTopAndBottomCopperOnlyCheckBox.Visible = false;
            ExportTopAndBottomCopperOnlyCheckBox.UseVisualStyleBackColor = true;
            // 
            // AdOptionsForm
            // 
            ClientSize = new System.Drawing.Size(277, 327);
            Controls.Add(ExportTopAndBottomCopperOnlyCheckBox);
            Controls.Add(ExportCopperCheckBox);
            Controls.Add(ExportComponentParametersCheckBox);
            Name = "AdOptionsForm";
            ResumeLayout(false);
            PerformLayout();

        }

        /// <summary>
        /// A change only updates the page; the settings service takes the values when the host
        /// collects the page, so a cancelled dialog leaves them as they were.
        /// </summary>
        private void ExportCopperCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            UpdateControls();
        }

        private void UpdateControls()
        {
            // The sub-option is disabled, not cleared, while copper export is off, so its old
            // checked value is still written to the service.
            ExportTopAndBottomCopperOnlyCheckBox.Enabled = ExportCopperCheckBox.Checked;
        }

        protected override void GetStateControlsImpl()
        {
            _settingsService.ExportComponentParameters = ExportComponentParametersCheckBox.Checked;
            _settingsService.ExportCopper = ExportCopperCheckBox.Checked;
            _settingsService.ExportTopAndBottomCopperOnly = ExportTopAndBottomCopperOnlyCheckBox.Checked;
        }

        protected override void ClearModified()
        {
            _exportComponentParametersStored = ExportComponentParametersCheckBox.Checked;
            _exportCopperStored = ExportCopperCheckBox.Checked;
            _exportTopAndBottomCopperOnlyStored = ExportTopAndBottomCopperOnlyCheckBox.Checked;
        }

        /// <summary>
        /// The baseline is taken last so a freshly loaded page reports no changes.
        /// </summary>
        protected override void SetStateControlsImpl()
        {

            ExportComponentParametersCheckBox.Checked = _settingsService.ExportComponentParameters;
            ExportCopperCheckBox.Checked = _settingsService.ExportCopper;
            ExportTopAndBottomCopperOnlyCheckBox.Checked = _settingsService.ExportTopAndBottomCopperOnly;

            UpdateControls();
            ClearModified();
        }

        protected override void SetDefaultStateImpl()
        {
            ExportComponentParametersCheckBox.Checked = false;
            ExportCopperCheckBox.Checked = false;
            // UpdateControls and ClearModified are not called here; the copper handler re-enables
            // or disables the sub-option only if the copper value actually changes, and the page
            // then reads as modified against the baseline.
            ExportTopAndBottomCopperOnlyCheckBox.Checked = false;
        }

        protected override bool GetModifiedImpl()
        {
            // True when any box differs from the baseline taken by ClearModified; toggling a box
            // and back again counts as unmodified.
            return _exportComponentParametersStored != ExportComponentParametersCheckBox.Checked ||
                   _exportCopperStored != ExportCopperCheckBox.Checked ||
                   _exportTopAndBottomCopperOnlyStored != ExportTopAndBottomCopperOnlyCheckBox.Checked;
        }

        protected override int GetNotificationCodeImpl()
        {
            return -1;
        }
    }

}
