namespace PDNAnalyzer
{
    partial class ConnectionGraphicControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.srcCompLabel = new System.Windows.Forms.Label();
            this.loadGraphicLabel = new System.Windows.Forms.Label();
            this.refNetLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // srcCompLabel
            // 
            this.srcCompLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.srcCompLabel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.srcCompLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.srcCompLabel.Location = new System.Drawing.Point(79, 229);
            this.srcCompLabel.Name = "srcCompLabel";
            this.srcCompLabel.Size = new System.Drawing.Size(108, 59);
            this.srcCompLabel.TabIndex = 0;
            this.srcCompLabel.Text = "Source";
            this.srcCompLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.srcCompLabel.DoubleClick += new System.EventHandler(this.SrcCompLabel_DoubleClick);
            // 
            // loadGraphicLabel
            // 
            this.loadGraphicLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.loadGraphicLabel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.loadGraphicLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.loadGraphicLabel.Location = new System.Drawing.Point(622, 229);
            this.loadGraphicLabel.Name = "loadGraphicLabel";
            this.loadGraphicLabel.Size = new System.Drawing.Size(206, 59);
            this.loadGraphicLabel.TabIndex = 3;
            this.loadGraphicLabel.Text = "LOADS";
            this.loadGraphicLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.loadGraphicLabel.DoubleClick += new System.EventHandler(this.LoalGraphicLabel_DoubleClick);
            // 
            // refNetLabel
            // 
            this.refNetLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.refNetLabel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.refNetLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.refNetLabel.Location = new System.Drawing.Point(203, 334);
            this.refNetLabel.Name = "refNetLabel";
            this.refNetLabel.Size = new System.Drawing.Size(625, 49);
            this.refNetLabel.TabIndex = 0;
            this.refNetLabel.Text = "REF NET";
            this.refNetLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // ConnectionGraphicControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.refNetLabel);
            this.Controls.Add(this.loadGraphicLabel);
            this.Controls.Add(this.srcCompLabel);
            this.Name = "ConnectionGraphicControl";
            this.Size = new System.Drawing.Size(965, 398);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.ConnectionGraphicControl_Paint);
            this.DoubleClick += new System.EventHandler(this.ConnectionGraphicControl_DoubleClick);
            this.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.ConnectionGraphicControl_MouseDoubleClick);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label srcCompLabel;
        private System.Windows.Forms.Label loadGraphicLabel;
        private System.Windows.Forms.Label refNetLabel;
    }
}
