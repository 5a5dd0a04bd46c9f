/*
 * A TextBox that shows a grey placeholder while it holds no real text. InitializeComponent sets
 * the placeholder. The handlers clear it when the box gets focus and restore it on leaving. It
 * also comes back when the text becomes empty or blank while the box is unfocused. IsValid is the
 * one test for real text; Text alone may hold the placeholder.
 */
using System;
using System.Security.AccessControl;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace PDNAnalyzer.CommonControl
{
    public class FilterTextBox : TextBox
    {
        private const string DefaultText = "<Filter By Name>";

        private System.ComponentModel.IContainer components;
        public FilterTextBox()
        {
            InitializeComponent();
        }

        public FilterTextBox(System.ComponentModel.IContainer container)
        {
            ///
            /// Required for Windows.Forms Class Composition Designer support
            ///
            container.Add(this);

            InitializeComponent();
        }

        private void FilterTextBox_Enter(object sender, EventArgs e)
        {
            if (!IsValid())
            {
                this.Text = "";
                this.ForeColor =SystemColors.WindowText;
            }
        }

        private void FilterTextBox_Leave(object sender, EventArgs e)
        {
            if (!IsValid())
            {
                this.ForeColor = SystemColors.GrayText;
                this.Text = DefaultText;
            }
        }

        /// <summary>
        /// Returns false for the placeholder itself and for empty or whitespace-only text, such as
        /// "  ".
        /// </summary>
        public bool IsValid()
        {
            return this.Text != DefaultText && !string.IsNullOrWhiteSpace(this.Text);
        }

        private void UpdateStatus()
        {
            if (IsValid())
            {
                this.ForeColor = SystemColors.WindowText;
            }
            else 
            {
                // Only when unfocused, so clearing the box while the user types doesn't refill it
                // with the placeholder.
                if(!this.Focused)
                {
                    this.ForeColor = SystemColors.GrayText;
                    this.Text =  DefaultText;
                }
            }
        }

        private void FilterTextBox_TextChanged(object sender, EventArgs e)
        {
            UpdateStatus();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.ForeColor = System.Drawing.SystemColors.GrayText;
            this.Text = DefaultText;
            this.TextChanged += FilterTextBox_TextChanged;
            // GotFocus, not Enter: Mono raises Enter before the box holds the focus, and
            // UpdateStatus would put the placeholder straight back.
            this.GotFocus += FilterTextBox_Enter;
            this.Leave += FilterTextBox_Leave;
            this.ResumeLayout(false);
        }
    }
}
