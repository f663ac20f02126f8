using System;
using System.Windows.Forms;
using System.ComponentModel;

namespace ArcGIS3DxWare
{
    partial class SpaceDeviceSettingsForm : Form
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.NumericUpDown nUpDownTranslation;
        private System.Windows.Forms.NumericUpDown nUpDownRotation;
        private System.Windows.Forms.Label lblTranslation;
        private System.Windows.Forms.Label lblRotation;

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
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.nUpDownTranslation = new System.Windows.Forms.NumericUpDown();
            this.nUpDownRotation = new System.Windows.Forms.NumericUpDown();
            this.lblTranslation = new System.Windows.Forms.Label();
            this.lblRotation = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nUpDownTranslation)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nUpDownRotation)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.nUpDownTranslation);
            this.groupBox1.Controls.Add(this.nUpDownRotation);
            this.groupBox1.Controls.Add(this.lblTranslation);
            this.groupBox1.Controls.Add(this.lblRotation);
            this.groupBox1.Location = new System.Drawing.Point(12, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(173, 84);
            this.groupBox1.TabIndex = 7;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Sensitivity";
            // 
            // nUpDownTranslation
            // 
            this.nUpDownTranslation.DecimalPlaces = 5;
            this.nUpDownTranslation.Increment = new decimal(new int[] {
            1,
            0,
            0,
            262144});
            this.nUpDownTranslation.Location = new System.Drawing.Point(92, 45);
            this.nUpDownTranslation.Maximum = new decimal(new int[] {
            100000,
            0,
            0,
            0});
            this.nUpDownTranslation.Minimum = new decimal(new int[] {
            100000,
            0,
            0,
            -2147483648});
            this.nUpDownTranslation.Name = "nUpDownTranslation";
            this.nUpDownTranslation.Size = new System.Drawing.Size(75, 20);
            this.nUpDownTranslation.TabIndex = 6;
            this.nUpDownTranslation.ValueChanged += new System.EventHandler(this.nUpDownTranslation_ValueChanged);
            // 
            // nUpDownRotation
            // 
            this.nUpDownRotation.DecimalPlaces = 5;
            this.nUpDownRotation.Increment = new decimal(new int[] {
            1,
            0,
            0,
            262144});
            this.nUpDownRotation.Location = new System.Drawing.Point(92, 19);
            this.nUpDownRotation.Maximum = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.nUpDownRotation.Minimum = new decimal(new int[] {
            10,
            0,
            0,
            -2147483648});
            this.nUpDownRotation.Name = "nUpDownRotation";
            this.nUpDownRotation.Size = new System.Drawing.Size(75, 20);
            this.nUpDownRotation.TabIndex = 6;
            this.nUpDownRotation.ValueChanged += new System.EventHandler(this.nUpDownRotation_ValueChanged);
            // 
            // lblTranslation
            // 
            this.lblTranslation.AutoSize = true;
            this.lblTranslation.Location = new System.Drawing.Point(6, 47);
            this.lblTranslation.Name = "lblTranslation";
            this.lblTranslation.Size = new System.Drawing.Size(62, 13);
            this.lblTranslation.TabIndex = 3;
            this.lblTranslation.Text = "Translation:";
            // 
            // lblRotation
            // 
            this.lblRotation.AutoSize = true;
            this.lblRotation.Location = new System.Drawing.Point(6, 21);
            this.lblRotation.Name = "lblRotation";
            this.lblRotation.Size = new System.Drawing.Size(50, 13);
            this.lblRotation.TabIndex = 3;
            this.lblRotation.Text = "Rotation:";
            // 
            // SpaceDeviceSettingsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(197, 108);
            this.ControlBox = false;
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "SpaceDeviceSettingsForm";
            this.ShowInTaskbar = false;
            this.Text = "Space Device Settings";
            this.TopMost = true;
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.SpaceDeviceSettingsForm_Paint);
            this.VisibleChanged += new System.EventHandler(this.SpaceDeviceSettingsForm_VisibleChanged);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nUpDownTranslation)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nUpDownRotation)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    } 
}
