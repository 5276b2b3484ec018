using System.Drawing;

using System.ComponentModel;
using System.Windows.Forms;

namespace StockPlugins.Routes.CreateMapImage
{
    partial class SelectionForm
    {
        private class ScaleEntry
        {
            public ScaleEntry(float scale, string text)
            {
                this.Text = text;
                this.Scale = scale;
            }

            public float Scale;
            public string Text;

            public override string ToString()
            {
                return Text;
            }
        }

        private IContainer components = null;

        private CheckBox checkTracks;
        private CheckBox checkRoads;
        private CheckBox checkLofts;
        private Button buttonOK;
        private Button buttonCancel;
        private GroupBox groupComponents;
        private Button buttonColorTracks;
        private Button buttonColorLofts;
        private Button buttonColorRoads;
        private ColorDialog colorSelection;
        private Label label1;
        private ComboBox comboScale;

        private ScaleEntry[] scales = new ScaleEntry[]
        {
            new ScaleEntry(10000,  "1000000:1 (10 km in 1 cm)"),
            new ScaleEntry(5000,   "500000:1 (5 km in 1 cm)"),
            new ScaleEntry(2000,   "200000:1 (2 km in 1 cm)"),
            new ScaleEntry(1000,   "100000:1 (1 km in 1 cm)"),
            new ScaleEntry(500,    "50000:1 (500 m in 1 cm)"),
            new ScaleEntry(100,    "10000:1 (100 m in 1 cm)"),
        };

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
            this.checkTracks = new System.Windows.Forms.CheckBox();
            this.checkRoads = new System.Windows.Forms.CheckBox();
            this.checkLofts = new System.Windows.Forms.CheckBox();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.groupComponents = new System.Windows.Forms.GroupBox();
            this.buttonColorLofts = new System.Windows.Forms.Button();
            this.buttonColorRoads = new System.Windows.Forms.Button();
            this.buttonColorTracks = new System.Windows.Forms.Button();
            this.colorSelection = new System.Windows.Forms.ColorDialog();
            this.label1 = new System.Windows.Forms.Label();
            this.comboScale = new System.Windows.Forms.ComboBox();
            this.groupComponents.SuspendLayout();
            this.SuspendLayout();
            // 
            // checkTracks
            // 
            this.checkTracks.AutoSize = true;
            this.checkTracks.Location = new System.Drawing.Point(6, 20);
            this.checkTracks.Name = "checkTracks";
            this.checkTracks.Size = new System.Drawing.Size(64, 17);
            this.checkTracks.TabIndex = 0;
            this.checkTracks.Text = "Tracks";
            this.checkTracks.UseVisualStyleBackColor = true;
            // 
            // checkRoads
            // 
            this.checkRoads.AutoSize = true;
            this.checkRoads.Location = new System.Drawing.Point(6, 43);
            this.checkRoads.Name = "checkRoads";
            this.checkRoads.Size = new System.Drawing.Size(61, 17);
            this.checkRoads.TabIndex = 2;
            this.checkRoads.Text = "Roads";
            this.checkRoads.UseVisualStyleBackColor = true;
            // 
            // checkLofts
            // 
            this.checkLofts.AutoSize = true;
            this.checkLofts.Location = new System.Drawing.Point(6, 66);
            this.checkLofts.Name = "checkLofts";
            this.checkLofts.Size = new System.Drawing.Size(53, 17);
            this.checkLofts.TabIndex = 4;
            this.checkLofts.Text = "Lofts";
            this.checkLofts.UseVisualStyleBackColor = true;
            // 
            // buttonOK
            // 
            this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOK.Location = new System.Drawing.Point(255, 70);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(100, 30);
            this.buttonOK.TabIndex = 2;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(255, 106);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(100, 30);
            this.buttonCancel.TabIndex = 3;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // groupComponents
            // 
            this.groupComponents.Controls.Add(this.buttonColorLofts);
            this.groupComponents.Controls.Add(this.buttonColorRoads);
            this.groupComponents.Controls.Add(this.buttonColorTracks);
            this.groupComponents.Controls.Add(this.checkTracks);
            this.groupComponents.Controls.Add(this.checkRoads);
            this.groupComponents.Controls.Add(this.checkLofts);
            this.groupComponents.Location = new System.Drawing.Point(12, 12);
            this.groupComponents.Name = "groupComponents";
            this.groupComponents.Size = new System.Drawing.Size(216, 93);
            this.groupComponents.TabIndex = 0;
            this.groupComponents.TabStop = false;
            this.groupComponents.Text = "Components to render";
            // 
            // buttonColorLofts
            // 
            this.buttonColorLofts.BackColor = System.Drawing.Color.LightSkyBlue;
            this.buttonColorLofts.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonColorLofts.Location = new System.Drawing.Point(193, 66);
            this.buttonColorLofts.Name = "buttonColorLofts";
            this.buttonColorLofts.Size = new System.Drawing.Size(17, 17);
            this.buttonColorLofts.TabIndex = 5;
            this.buttonColorLofts.UseVisualStyleBackColor = false;
            // 
            // buttonColorRoads
            // 
            this.buttonColorRoads.BackColor = System.Drawing.Color.Red;
            this.buttonColorRoads.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonColorRoads.Location = new System.Drawing.Point(193, 43);
            this.buttonColorRoads.Name = "buttonColorRoads";
            this.buttonColorRoads.Size = new System.Drawing.Size(17, 17);
            this.buttonColorRoads.TabIndex = 3;
            this.buttonColorRoads.UseVisualStyleBackColor = false;
            // 
            // buttonColorTracks
            // 
            this.buttonColorTracks.BackColor = System.Drawing.Color.Black;
            this.buttonColorTracks.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonColorTracks.Location = new System.Drawing.Point(193, 20);
            this.buttonColorTracks.Name = "buttonColorTracks";
            this.buttonColorTracks.Size = new System.Drawing.Size(17, 17);
            this.buttonColorTracks.TabIndex = 1;
            this.buttonColorTracks.UseVisualStyleBackColor = false;
            // 
            // colorSelection
            // 
            this.colorSelection.AnyColor = true;
            this.colorSelection.FullOpen = true;
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 118);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(43, 13);
            this.label1.TabIndex = 4;
            this.label1.Text = "Scale:";
            // 
            // comboScale
            // 
            this.comboScale.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.comboScale.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboScale.FormattingEnabled = true;
            this.comboScale.Location = new System.Drawing.Point(61, 115);
            this.comboScale.Name = "comboScale";
            this.comboScale.Size = new System.Drawing.Size(167, 21);
            this.comboScale.TabIndex = 5;
            // 
            // SelectionForm
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(367, 148);
            this.Controls.Add(this.comboScale);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.groupComponents);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SelectionForm";
            this.Text = "Image generation parameters";
            this.groupComponents.ResumeLayout(false);
            this.groupComponents.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
