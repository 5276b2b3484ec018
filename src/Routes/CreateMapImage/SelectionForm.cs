/*
 * Shows a modal dialog where the user picks which of tracks, roads and lofts to render, a color
 * for each, and a map scale. The constructor wires the handlers, seeds the check boxes from the
 * allow flags and fills the scale list. Results are copied into the public properties only when OK
 * is clicked; after Cancel the colors stay default and ScaleFactor stays 0.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

#pragma warning disable 1591

namespace StockPlugins.Routes.CreateMapImage
{
    internal partial class SelectionForm : Form
    {
        public SelectionForm(bool allowTracks, bool allowRoads, bool allowLofts)
        {
            InitializeComponent();

            buttonColorTracks.Click += OnColorButtonClick;
            buttonColorRoads.Click += OnColorButtonClick;
            buttonColorLofts.Click += OnColorButtonClick;

            // Attached before the assignments below, so any box they change also updates the OK
            // button.
            checkTracks.CheckStateChanged += OnCheckBoxStateChanged;
            checkRoads.CheckStateChanged += OnCheckBoxStateChanged;
            checkLofts.CheckStateChanged += OnCheckBoxStateChanged;

            // A component that is not allowed starts unchecked and disabled, so the user cannot
            // turn it on.
            checkTracks.Checked = checkTracks.Enabled = UseTracks = allowTracks;
            checkRoads.Checked = checkRoads.Enabled = UseRoads = allowRoads;
            checkLofts.Checked = checkLofts.Enabled = UseLofts = allowLofts;

            buttonOK.Click += (sender, e) =>
            {
                this.UseTracks = checkTracks.Checked;
                this.UseRoads = checkRoads.Checked;
                this.UseLofts = checkLofts.Checked;
                ColorTracks = buttonColorTracks.BackColor;
                ColorRoads = buttonColorRoads.BackColor;
                ColorLofts = buttonColorLofts.BackColor;
                // The drop-down list always has a selection, so this is never null; the first
                // entry gives 10000.
                ScaleFactor = (comboScale.SelectedItem as ScaleEntry).Scale;

                this.DialogResult = DialogResult.OK;
                this.Close();
            };

            foreach (var scale in scales)
                comboScale.Items.Add(scale);
            comboScale.SelectedIndex = 0; // get highest zoom out factor by default
        }

        private void OnCheckBoxStateChanged(object sender, EventArgs e)
        {
            // OK stays usable only while at least one component is checked.
            buttonOK.Enabled = checkTracks.Checked || checkRoads.Checked || checkLofts.Checked;
        }

        private void OnColorButtonClick(object sender, EventArgs e)
        {
            // Each color button's BackColor holds its color, which the OK handler reads back.
            colorSelection.Color = (sender as Control).BackColor;
            if (colorSelection.ShowDialog(this) == DialogResult.OK)
                (sender as Control).BackColor = colorSelection.Color;
        }

        protected override void OnLoad(EventArgs e)
        {
            Activate();
            base.OnLoad(e);
        }

        public bool UseTracks { get; set; }
        public bool UseRoads { get; set; }
        public bool UseLofts { get; set; }

        public Color ColorTracks { get; set; }
        public Color ColorRoads { get; set; }
        public Color ColorLofts { get; set; }

        public float ScaleFactor { get; set; }
    }
}
