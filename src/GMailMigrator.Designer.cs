using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using BrightIdeasSoftware;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using BrabeVio;
using Aspose.Email.Storage.Pst;
using vsoftware_comman_api;
using Aspose.Email.Clients.Imap;

namespace BrabeVio
{
    #region Designer
    partial class GMailMigrator
    {
        /// <summary>
        /// Designer variable used to keep track of non-visual components.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        
        
        public List<string> MailBoxList { get; set; }
        
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Label toolStripStatusL1;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.Button buttonImport;
        private System.Windows.Forms.GroupBox groupBox1;
        private FastObjectListView objectListView1;
        private OLVColumn FilePath;
        private OLVColumn From1;
        private OLVColumn olvColumnStatus;
        private Label labelFol;

        /// <summary>
        /// Disposes resources used by the form.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing) {
                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        
        /// <summary>
        /// This method is required for Windows Forms designer support.
        /// Do not change the method contents inside the source code editor. The Forms designer might
        /// not be able to load this method if it was changed manually.
        /// </summary>
        private void InitializeComponent()
        {
                System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GMailMigrator));
                this.groupBox4 = new System.Windows.Forms.GroupBox();
                this.labelFol = new System.Windows.Forms.Label();
                this.toolStripStatusL1 = new System.Windows.Forms.Label();
                this.progressBar1 = new System.Windows.Forms.ProgressBar();
                this.buttonCancel = new System.Windows.Forms.Button();
                this.groupBox1 = new System.Windows.Forms.GroupBox();
                this.objectListView1 = new BrightIdeasSoftware.FastObjectListView();
                this.FilePath = new BrightIdeasSoftware.OLVColumn();
                this.From1 = new BrightIdeasSoftware.OLVColumn();
                this.olvColumnStatus = new BrightIdeasSoftware.OLVColumn();
                this.buttonImport = new System.Windows.Forms.Button();
                this.groupBox4.SuspendLayout();
                this.groupBox1.SuspendLayout();
                ((System.ComponentModel.ISupportInitialize)(this.objectListView1)).BeginInit();
                this.SuspendLayout();
                // 
                // groupBox4
                // 
                this.groupBox4.Controls.Add(this.labelFol);
                this.groupBox4.Controls.Add(this.toolStripStatusL1);
                this.groupBox4.Controls.Add(this.progressBar1);
                this.groupBox4.Font = new Font("Microsoft Sans Serif", 12.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
                this.groupBox4.ForeColor = Color.Black;
                this.groupBox4.Location = new Point(9, 278);
                this.groupBox4.Name = "groupBox4";
                this.groupBox4.Size = new Size(604, 139);
                this.groupBox4.TabIndex = 12;
                this.groupBox4.TabStop = false;
                this.groupBox4.Text = "Start Import Items Processing";
                // 
                // labelFol
                // 
                this.labelFol.AutoSize = true;
                this.labelFol.Font = new Font("Microsoft Sans Serif", 9.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
                this.labelFol.ForeColor = Color.DarkOrange;
                this.labelFol.Location = new Point(6, 30);
                this.labelFol.Name = "labelFol";
                this.labelFol.Size = new Size(67, 16);
                this.labelFol.TabIndex = 4;
                this.labelFol.Text = "---------------";
                // 
                // toolStripStatusL1
                // 
                this.toolStripStatusL1.AutoSize = true;
                this.toolStripStatusL1.Font = new Font("Microsoft Sans Serif", 12.25F, FontStyle.Regular, GraphicsUnit.Pixel, ((byte)(0)));
                this.toolStripStatusL1.Location = new Point(6, 61);
                this.toolStripStatusL1.Name = "toolStripStatusL1";
                this.toolStripStatusL1.Size = new Size(409, 16);
                this.toolStripStatusL1.TabIndex = 1;
                this.toolStripStatusL1.Text = "---------------Click on Import Now Button Start Migration Process-----------";
                // 
                // progressBar1
                // 
                this.progressBar1.Location = new Point(6, 108);
                this.progressBar1.Name = "progressBar1";
                this.progressBar1.Size = new Size(586, 10);
                this.progressBar1.TabIndex = 0;
                // 
                // buttonCancel
                // 
                this.buttonCancel.BackColor = Color.Black;
                this.buttonCancel.FlatStyle = FlatStyle.Flat;
                this.buttonCancel.Font = new Font("Microsoft Sans Serif", 12.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
                this.buttonCancel.ForeColor = Color.White;
                this.buttonCancel.Location = new Point(314, 426);
                this.buttonCancel.Name = "buttonCancel";
                this.buttonCancel.Size = new Size(110, 39);
                this.buttonCancel.TabIndex = 2;
                this.buttonCancel.Text = "Exit";
                this.buttonCancel.UseVisualStyleBackColor = false;
                this.buttonCancel.Click += new EventHandler(this.Button5Click);
                // 
                // groupBox1
                // 
                this.groupBox1.Controls.Add(this.objectListView1);
                this.groupBox1.Font = new Font("Microsoft Sans Serif", 10.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
                this.groupBox1.ForeColor = Color.Black;
                this.groupBox1.Location = new Point(9, 12);
                this.groupBox1.Name = "groupBox1";
                this.groupBox1.Size = new Size(604, 260);
                this.groupBox1.TabIndex = 38;
                this.groupBox1.TabStop = false;
                this.groupBox1.Text = "   Mapping File to Office 365 Mailbox  ";
                // 
                // objectListView1
                // 
                this.objectListView1.AllColumns.Add(this.FilePath);
                this.objectListView1.AllColumns.Add(this.From1);
                this.objectListView1.AllColumns.Add(this.olvColumnStatus);
                this.objectListView1.BorderStyle = BorderStyle.FixedSingle;
                this.objectListView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
                this.FilePath,
                this.From1,
                this.olvColumnStatus});
                this.objectListView1.Cursor = Cursors.Default;
                this.objectListView1.FullRowSelect = true;
                this.objectListView1.GridLines = true;
                this.objectListView1.HideSelection = false;
                this.objectListView1.Location = new Point(9, 37);
                this.objectListView1.Name = "objectListView1";
                this.objectListView1.ShowGroups = false;
                this.objectListView1.Size = new Size(583, 208);
                this.objectListView1.TabIndex = 11;
                this.objectListView1.UseCompatibleStateImageBehavior = false;
                this.objectListView1.View = View.Details;
                this.objectListView1.VirtualMode = true;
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
                // buttonImport
                // 
                this.buttonImport.BackColor = Color.FromArgb(0, 122, 185);
                this.buttonImport.FlatStyle = FlatStyle.Flat;
                this.buttonImport.Font = new Font("Microsoft Sans Serif", 12.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
                this.buttonImport.ForeColor = Color.White;
                this.buttonImport.Location = new Point(138, 426);
                this.buttonImport.Name = "buttonImport";
                this.buttonImport.Size = new Size(170, 39);
                this.buttonImport.TabIndex = 3;
                this.buttonImport.Text = "Import Now";
                this.buttonImport.UseVisualStyleBackColor = false;
                this.buttonImport.Click += new EventHandler(this.buttonImport_Click);
                // 
                // GMailMigrator
                // 
                this.AutoScaleDimensions = new SizeF(6F, 13F);
                this.AutoScaleMode = AutoScaleMode.Font;
                this.BackColor = Color.White;
                this.ClientSize = new Size(618, 477);
                this.Controls.Add(this.buttonImport);
                this.Controls.Add(this.groupBox1);
                this.Controls.Add(this.buttonCancel);
                this.Controls.Add(this.groupBox4);
                this.FormBorderStyle = FormBorderStyle.FixedDialog;
                this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
                this.MaximizeBox = false;
                this.Name = "GMailMigrator";
                this.Text = "Export To Gmail or IMAP Supported Email Account";
                this.Load += new EventHandler(this.GMailMigrator_Load);
                this.groupBox4.ResumeLayout(false);
                this.groupBox4.PerformLayout();
                this.groupBox1.ResumeLayout(false);
                ((System.ComponentModel.ISupportInitialize)(this.objectListView1)).EndInit();
                this.ResumeLayout(false);

        }
    }
    #endregion

    public class IconReader
    {
        public enum IconSize
        {
            Large, Small
        }
        public enum FolderType
        {
            Open,
            Closed
        }

        /// <summary>
        /// Gets the shared icon for a file with a given name. If the extension is not registered with
        /// any executable on the client system, then null will be returned.
        /// </summary>
        /// <param name="name">The file name to be associated with an icon.</param>
        /// <param name="size">Large or Small</param>
        /// <param name="linkOverlay">Whether to include the link icon</param>
        /// <returns>System.Drawing.Icon or null</returns>
        public static Icon GetFileIcon(string name, IconSize size, bool linkOverlay)
        {
            Shell32.SHFILEINFO shfi = new Shell32.SHFILEINFO();
            uint flags = Shell32.SHGFI_ICON | Shell32.SHGFI_USEFILEATTRIBUTES;

            if (true == linkOverlay) flags += Shell32.SHGFI_LINKOVERLAY;

            /* Check the size specified for return. */
            if (IconSize.Small == size)
            {
                flags += Shell32.SHGFI_SMALLICON;
            }
            else
            {
                flags += Shell32.SHGFI_LARGEICON;
            }

            Shell32.SHGetFileInfo(
                name,
                Shell32.FILE_ATTRIBUTE_NORMAL,
                ref shfi,
                (uint)Marshal.SizeOf(shfi),
                flags);

            // Copy (clone) the returned icon to a new object, thus allowing us to clean-up properly
            Icon icon = (Icon)Icon.FromHandle(shfi.hIcon).Clone();
            User32.DestroyIcon(shfi.hIcon);        // Cleanup
            return icon;
        }

        /// <summary>
        /// Used to access system folder icons.
        /// </summary>
        /// <param name="size">Specify large or small icons.</param>
        /// <param name="folderType">Specify open or closed FolderType.</param>
        /// <returns>System.Drawing.Icon</returns>
        public static Icon GetFolderIcon(IconSize size, FolderType folderType)
        {
            uint flags = Shell32.SHGFI_ICON | Shell32.SHGFI_USEFILEATTRIBUTES;

            if (FolderType.Open == folderType)
            {
                flags += Shell32.SHGFI_OPENICON;
            }

            if (IconSize.Small == size)
            {
                flags += Shell32.SHGFI_SMALLICON;
            }
            else
            {
                flags += Shell32.SHGFI_LARGEICON;
            }

            // Get the folder icon
            Shell32.SHFILEINFO shfi = new Shell32.SHFILEINFO();
            Shell32.SHGetFileInfo(
                null,
                Shell32.FILE_ATTRIBUTE_DIRECTORY,
                ref shfi,
                (uint)Marshal.SizeOf(shfi),
                flags);
            Icon.FromHandle(shfi.hIcon);
            // Now clone the icon, so that it can be successfully stored in an ImageList
            Icon icon = (Icon)Icon.FromHandle(shfi.hIcon).Clone();
            User32.DestroyIcon(shfi.hIcon);        // Cleanup
            return icon;
        }
    }
}
