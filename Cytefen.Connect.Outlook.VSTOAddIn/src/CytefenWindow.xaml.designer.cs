namespace Cytefen.Connect.Outlook.VSTOAddIn {
    /// <summary>
    /// CytefenWindow
    /// </summary>
    public partial class CytefenWindow : System.Windows.Forms.Form {
        
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            System.Globalization.CultureInfo cultureInfo = new System.Globalization.CultureInfo(System.Globalization.CultureInfo.CurrentUICulture.Name);
            System.Threading.Thread.CurrentThread.CurrentCulture = cultureInfo;
            System.Threading.Thread.CurrentThread.CurrentUICulture = cultureInfo;
            this.elementHost1 = new System.Windows.Forms.Integration.ElementHost();
            this.cytefenModal1 = new Cytefen.Connect.Outlook.VSTOAddIn.CytefenModal();
            this.SuspendLayout();
            // 
            // elementHost1
            // 
            this.elementHost1.Location = new System.Drawing.Point(0, 0);
            this.elementHost1.Margin = new System.Windows.Forms.Padding(0);
            this.elementHost1.Name = "elementHost1";
            this.elementHost1.TabIndex = 0;
            this.elementHost1.Text = "elementHost1";
            this.elementHost1.Child = this.cytefenModal1;
            this.elementHost1.AutoSize = true;
            // 
            // CytefenWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.elementHost1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CytefenWindow";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "CYTEFEN";
            this.AutoSize = true;
            this.ResumeLayout(false);
        }

        #region Windows Form Designer generated code

        private System.Windows.Forms.Integration.ElementHost elementHost1;
        
        private Cytefen.Connect.Outlook.VSTOAddIn.CytefenModal cytefenModal1;
        #endregion
    }
}
