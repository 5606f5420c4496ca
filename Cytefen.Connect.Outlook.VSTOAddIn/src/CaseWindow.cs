/*
 * Shows a fixed-border Windows Forms dialog that hosts the WPF CreateCaseModal through an
 * ElementHost, sizes itself to that content, and closes when the modal raises CloseEvent.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Cytefen.Connect.Outlook.VSTOAddIn
{
    public class CaseWindow : Form
    {
        private IContainer components;

        private System.Windows.Forms.Integration.ElementHost elementHost1;
        private CreateCaseModal createCaseModal;

        public CaseWindow(string language)
        {
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(language);
            InitializeComponent();
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            // Subscribing must follow InitializeComponent, since createCaseModal is null until it
            // runs.
            createCaseModal.CloseEvent += CreateCase_CloseEvent;
        }

        private void CreateCase_CloseEvent(object sender, EventArgs e)
        {
            Close();
            Hide();
        }

        protected override void Dispose(
            bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Attaches the modal as the host's child and titles the window from the CreateCase
        /// resource.
        /// </summary>
        private void InitializeComponent()
        {
            System.Globalization.CultureInfo cultureInfo = new System.Globalization.CultureInfo(System.Globalization.CultureInfo.CurrentUICulture.Name);
            System.Threading.Thread.CurrentThread.CurrentCulture = cultureInfo;
            System.Threading.Thread.CurrentThread.CurrentUICulture = cultureInfo;

            elementHost1 = new System.Windows.Forms.Integration.ElementHost();
            createCaseModal = new Cytefen.Connect.Outlook.VSTOAddIn.CreateCaseModal();

            SuspendLayout();

            elementHost1.Location = new Point(0, 0);
            elementHost1.Margin = new Padding(0);
            elementHost1.Name = "elementHost1";
            elementHost1.AutoSize = true;
            elementHost1.BackColor = System.Drawing.Color.FromArgb(255, 255, 255);
            elementHost1.TabIndex = 0;
            elementHost1.Text = "elementHost1";
            elementHost1.Child = createCaseModal;

            AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            AutoScaleMode = AutoScaleMode.None;
            Controls.Add(elementHost1);
            FormBorderStyle = FormBorderStyle.Fixed3D;
            BackColor = System.Drawing.Color.FromArgb(255, 255, 255);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "CaseWindow";
            ShowIcon = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = Cytefen.Connect.Resources.Resources.CytefenResource.CreateCase;
            ResumeLayout(false);
        }
    }
}
