namespace BrabeVio
{
    partial class ExportToOffice365
    {
        private System.ComponentModel.IContainer components = null;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExportToOffice365));
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.labelFol = new System.Windows.Forms.Label();
            this.toolStripStatusL1 = new System.Windows.Forms.Label();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.button5 = new System.Windows.Forms.Button();
            this.buttonImport = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.objectListView1 = new BrightIdeasSoftware.FastObjectListView();
            this.FilePath = new BrightIdeasSoftware.OLVColumn();
            this.From1 = new BrightIdeasSoftware.OLVColumn();
            this.olvColumnStatus = new BrightIdeasSoftware.OLVColumn();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.button2 = new System.Windows.Forms.Button();
            this.label8 = new System.Windows.Forms.Label();
            this.labelTokan = new System.Windows.Forms.Label();
            this.groupBox4.SuspendLayout();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.objectListView1)).BeginInit();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.labelFol);
            this.groupBox4.Controls.Add(this.toolStripStatusL1);
            this.groupBox4.Controls.Add(this.progressBar1);
            this.groupBox4.Enabled = false;
            this.groupBox4.Font = new System.Drawing.Font("Microsoft Sans Serif", 12.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.groupBox4.ForeColor = System.Drawing.Color.Black;
            this.groupBox4.Location = new System.Drawing.Point(5, 292);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(620, 108);
            this.groupBox4.TabIndex = 12;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "Start Import Items Processing";
            // 
            // labelFol
            // 
            this.labelFol.AutoSize = true;
            this.labelFol.ForeColor = System.Drawing.Color.Blue;
            this.labelFol.Location = new System.Drawing.Point(7, 28);
            this.labelFol.Name = "labelFol";
            this.labelFol.Size = new System.Drawing.Size(99, 20);
            this.labelFol.TabIndex = 5;
            this.labelFol.Text = "---------------";
            // 
            // toolStripStatusL1
            // 
            this.toolStripStatusL1.AutoSize = true;
            this.toolStripStatusL1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.toolStripStatusL1.ForeColor = System.Drawing.Color.DarkOliveGreen;
            this.toolStripStatusL1.Location = new System.Drawing.Point(8, 57);
            this.toolStripStatusL1.Name = "toolStripStatusL1";
            this.toolStripStatusL1.Size = new System.Drawing.Size(99, 20);
            this.toolStripStatusL1.TabIndex = 1;
            this.toolStripStatusL1.Text = "---------------";
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new System.Drawing.Point(5, 82);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(601, 13);
            this.progressBar1.TabIndex = 0;
            // 
            // button5
            // 
            this.button5.BackColor = System.Drawing.Color.Black;
            this.button5.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.button5.Font = new System.Drawing.Font("Microsoft Sans Serif", 12.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.button5.ForeColor = System.Drawing.Color.White;
            this.button5.Location = new System.Drawing.Point(334, 413);
            this.button5.Name = "button5";
            this.button5.Size = new System.Drawing.Size(149, 40);
            this.button5.TabIndex = 2;
            this.button5.Text = "Cancel";
            this.button5.UseVisualStyleBackColor = false;
            this.button5.Click += new System.EventHandler(this.button5_Click);
            // 
            // buttonImport
            // 
            this.buttonImport.BackColor = System.Drawing.Color.FromArgb(0, 122, 185);
            this.buttonImport.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonImport.Font = new System.Drawing.Font("Microsoft Sans Serif", 12.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonImport.ForeColor = System.Drawing.Color.White;
            this.buttonImport.Location = new System.Drawing.Point(165, 413);
            this.buttonImport.Name = "buttonImport";
            this.buttonImport.Size = new System.Drawing.Size(163, 39);
            this.buttonImport.TabIndex = 0;
            this.buttonImport.Text = "Import Now";
            this.buttonImport.UseVisualStyleBackColor = false;
            this.buttonImport.Click += new System.EventHandler(this.buttonImport_click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.objectListView1);
            this.groupBox1.Font = new System.Drawing.Font("Microsoft Sans Serif", 10.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.groupBox1.ForeColor = System.Drawing.Color.Black;
            this.groupBox1.Location = new System.Drawing.Point(5, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(622, 200);
            this.groupBox1.TabIndex = 9;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "   Mapping File to Office 365 Mailbox  ";
            // 
            // objectListView1
            // 
            this.objectListView1.AllColumns.Add(this.FilePath);
            this.objectListView1.AllColumns.Add(this.From1);
            this.objectListView1.AllColumns.Add(this.olvColumnStatus);
            this.objectListView1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.objectListView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.FilePath,
            this.From1,
            this.olvColumnStatus});
            this.objectListView1.Cursor = System.Windows.Forms.Cursors.Default;
            this.objectListView1.FullRowSelect = true;
            this.objectListView1.GridLines = true;
            this.objectListView1.HideSelection = false;
            this.objectListView1.Location = new System.Drawing.Point(9, 37);
            this.objectListView1.Name = "objectListView1";
            this.objectListView1.ShowGroups = false;
            this.objectListView1.Size = new System.Drawing.Size(607, 157);
            this.objectListView1.TabIndex = 11;
            this.objectListView1.UseCompatibleStateImageBehavior = false;
            this.objectListView1.View = System.Windows.Forms.View.Details;
            this.objectListView1.VirtualMode = true;
            this.objectListView1.SelectedIndexChanged += new System.EventHandler(this.objectListView1_SelectedIndexChanged);
            this.objectListView1.Click += new System.EventHandler(this.objectListView1_Click);
            this.objectListView1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.objectListView1_KeyPress);
            // 
            // FilePath
            // 
            this.FilePath.AspectName = "FilePath";
            this.FilePath.CellPadding = null;
            this.FilePath.FillsFreeSpace = true;
            this.FilePath.MinimumWidth = 260;
            this.FilePath.Text = "File Path";
            this.FilePath.Width = 290;
            // 
            // From1
            // 
            this.From1.AspectName = "Mailbox";
            this.From1.CellPadding = null;
            this.From1.Text = "Office 365 Mailbox";
            this.From1.Width = 200;
            // 
            // olvColumnStatus
            // 
            this.olvColumnStatus.AspectName = "Status";
            this.olvColumnStatus.CellPadding = null;
            this.olvColumnStatus.Text = "Status";
            this.olvColumnStatus.Width = 90;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.button2);
            this.groupBox2.Controls.Add(this.label8);
            this.groupBox2.Controls.Add(this.labelTokan);
            this.groupBox2.Location = new System.Drawing.Point(5, 218);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(622, 70);
            this.groupBox2.TabIndex = 89;
            this.groupBox2.TabStop = false;
            // 
            // button2
            // 
            this.button2.BackColor = System.Drawing.Color.FromArgb(0, 122, 185);
            this.button2.FlatAppearance.BorderColor = System.Drawing.Color.Gray;
            this.button2.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.button2.ForeColor = System.Drawing.Color.White;
            this.button2.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.button2.Location = new System.Drawing.Point(540, 24);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(74, 24);
            this.button2.TabIndex = 84;
            this.button2.Text = "Click Here";
            this.button2.UseVisualStyleBackColor = false;
            this.button2.Click += new System.EventHandler(this.button2_Click_1);
            // 
            // label8
            // 
            this.label8.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label8.AutoSize = true;
            this.label8.BackColor = System.Drawing.Color.Transparent;
            this.label8.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.25F);
            this.label8.ForeColor = System.Drawing.Color.IndianRed;
            this.label8.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.label8.Location = new System.Drawing.Point(6, 24);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(528, 16);
            this.label8.TabIndex = 83;
            this.label8.Text = "If Error Message Found : The server cannot service this request right now. Try again later";
            // 
            // labelTokan
            // 
            this.labelTokan.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labelTokan.AutoSize = true;
            this.labelTokan.BackColor = System.Drawing.Color.Transparent;
            this.labelTokan.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.25F);
            this.labelTokan.ForeColor = System.Drawing.Color.FromArgb(0, 0, 192);
            this.labelTokan.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.labelTokan.Location = new System.Drawing.Point(8, 49);
            this.labelTokan.Name = "labelTokan";
            this.labelTokan.Size = new System.Drawing.Size(111, 16);
            this.labelTokan.TabIndex = 82;
            this.labelTokan.Text = "--------------------------";
            // 
            // ExportToOffice365
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(632, 465);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.button5);
            this.Controls.Add(this.buttonImport);
            this.Controls.Add(this.groupBox4);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "ExportToOffice365";
            this.Text = "Export To Office 365";
            this.Load += new System.EventHandler(this.ExportToOffice365_Load);
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.objectListView1)).EndInit();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.Button button5;
        private System.Windows.Forms.Label toolStripStatusL1;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button buttonImport;
        private BrightIdeasSoftware.FastObjectListView objectListView1;
        private BrightIdeasSoftware.OLVColumn FilePath;
        private BrightIdeasSoftware.OLVColumn From1;
        private BrightIdeasSoftware.OLVColumn olvColumnStatus;
        private System.Windows.Forms.Label labelFol;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label labelTokan;
    }
}
