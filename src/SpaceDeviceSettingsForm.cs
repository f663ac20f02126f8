/*
 * A small settings window that mirrors the shared RotationFactor and TranslationFactor of
 * SpaceDeviceEnvClass in two spin boxes. Each time it becomes visible, it moves to the mouse
 * cursor and reloads both values. Every repaint reloads them again, and editing a box writes the
 * new value straight back.
 */
using System;
using System.Windows.Forms;

namespace ArcGIS3DxWare
{
    public partial class SpaceDeviceSettingsForm : Form
    {
        public SpaceDeviceSettingsForm()
        {
            InitializeComponent();
        }

        private void SpaceDeviceSettingsForm_VisibleChanged(object sender, EventArgs e)
        {
            if (Visible)
            {
                SetDesktopLocation(Cursor.Position.X, Cursor.Position.Y);
                nUpDownRotation.Value = Convert.ToDecimal(SpaceDeviceEnvClass.RotationFactor);
                nUpDownTranslation.Value = Convert.ToDecimal(SpaceDeviceEnvClass.TranslationFactor);
            }
        }

        /// <summary>
        /// Setting Value raises ValueChanged when the value differs, which writes the same value
        /// back. A stored factor outside a box's range (±10 for rotation) makes the setter throw.
        /// </summary>
        private void SpaceDeviceSettingsForm_Paint(object sender, PaintEventArgs e)
        {
            nUpDownRotation.Value = Convert.ToDecimal(SpaceDeviceEnvClass.RotationFactor);
            nUpDownTranslation.Value = Convert.ToDecimal(SpaceDeviceEnvClass.TranslationFactor);
        }        

        private void nUpDownRotation_ValueChanged(object sender, EventArgs e)
        {
            SpaceDeviceEnvClass.RotationFactor = Convert.ToDouble(nUpDownRotation.Value);
        }

        private void nUpDownTranslation_ValueChanged(object sender, EventArgs e)
        {
            SpaceDeviceEnvClass.TranslationFactor = Convert.ToDouble(nUpDownTranslation.Value);
        }
    }
}
