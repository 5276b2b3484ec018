using System.ComponentModel;
using System.Windows.Forms;

namespace StockPlugins.Generic
{
	partial class AssetsReplaceForm
	{
		private IContainer components = null;

		private ListView listAssets;
		private ColumnHeader columnAsset;
		private ColumnHeader columnReplacement;
		private Label labelReplacement;
		private ComboBox comboReplacement;
		private Button buttonReplace;
		private Button buttonCancel;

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

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.listAssets = new System.Windows.Forms.ListView();
			this.columnAsset = new System.Windows.Forms.ColumnHeader();
			this.columnReplacement = new System.Windows.Forms.ColumnHeader();
			this.labelReplacement = new System.Windows.Forms.Label();
			this.comboReplacement = new System.Windows.Forms.ComboBox();
			this.buttonReplace = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// listAssets
			// 
			this.listAssets.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
			| System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
			this.listAssets.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
			this.columnAsset,
			this.columnReplacement});
			this.listAssets.FullRowSelect = true;
			this.listAssets.HideSelection = false;
			this.listAssets.Location = new System.Drawing.Point(12, 12);
			this.listAssets.MultiSelect = false;
			this.listAssets.Name = "listAssets";
			this.listAssets.Size = new System.Drawing.Size(660, 300);
			this.listAssets.TabIndex = 0;
			this.listAssets.UseCompatibleStateImageBehavior = false;
			this.listAssets.View = System.Windows.Forms.View.Details;
			// 
			// columnAsset
			// 
			this.columnAsset.Text = "Asset";
			this.columnAsset.Width = 320;
			// 
			// columnReplacement
			// 
			this.columnReplacement.Text = "Replace with";
			this.columnReplacement.Width = 320;
			// 
			// labelReplacement
			// 
			this.labelReplacement.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.labelReplacement.AutoSize = true;
			this.labelReplacement.Location = new System.Drawing.Point(12, 324);
			this.labelReplacement.Name = "labelReplacement";
			this.labelReplacement.Size = new System.Drawing.Size(80, 13);
			this.labelReplacement.TabIndex = 1;
			this.labelReplacement.Text = "Replace with:";
			// 
			// comboReplacement
			// 
			this.comboReplacement.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
			this.comboReplacement.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboReplacement.Enabled = false;
			this.comboReplacement.Location = new System.Drawing.Point(100, 320);
			this.comboReplacement.Name = "comboReplacement";
			this.comboReplacement.Size = new System.Drawing.Size(572, 21);
			this.comboReplacement.TabIndex = 2;
			// 
			// buttonReplace
			// 
			this.buttonReplace.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonReplace.Location = new System.Drawing.Point(466, 352);
			this.buttonReplace.Name = "buttonReplace";
			this.buttonReplace.Size = new System.Drawing.Size(100, 30);
			this.buttonReplace.TabIndex = 3;
			this.buttonReplace.Text = "Replace";
			this.buttonReplace.UseVisualStyleBackColor = true;
			// 
			// buttonCancel
			// 
			this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(572, 352);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(100, 30);
			this.buttonCancel.TabIndex = 4;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			// 
			// AssetsReplaceForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(684, 394);
			this.Controls.Add(this.listAssets);
			this.Controls.Add(this.labelReplacement);
			this.Controls.Add(this.comboReplacement);
			this.Controls.Add(this.buttonReplace);
			this.Controls.Add(this.buttonCancel);
			this.MinimizeBox = false;
			this.Name = "AssetsReplaceForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion
	}
}
