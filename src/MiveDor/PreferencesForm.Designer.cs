namespace MiveDor
{
    partial class PreferencesForm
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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PreferencesForm));
            this.btn_Imperial = new System.Windows.Forms.RadioButton();
            this.btn_Metric = new System.Windows.Forms.RadioButton();
            this.label2 = new System.Windows.Forms.Label();
            this.comboDate = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.comboLanguage = new System.Windows.Forms.ComboBox();
            this.btn_OK = new System.Windows.Forms.Button();
            this.btn_Cancel = new System.Windows.Forms.Button();
            this.btn_AddReg = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // btn_Imperial
            // 
            resources.ApplyResources(this.btn_Imperial, "btn_Imperial");
            this.btn_Imperial.Name = "btn_Imperial";
            this.btn_Imperial.UseVisualStyleBackColor = true;
            // 
            // btn_Metric
            // 
            resources.ApplyResources(this.btn_Metric, "btn_Metric");
            this.btn_Metric.Name = "btn_Metric";
            this.btn_Metric.UseVisualStyleBackColor = true;
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // comboDate
            // 
            this.comboDate.FormattingEnabled = true;
            resources.ApplyResources(this.comboDate, "comboDate");
            this.comboDate.Name = "comboDate";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // comboLanguage
            // 
            this.comboLanguage.FormattingEnabled = true;
            resources.ApplyResources(this.comboLanguage, "comboLanguage");
            this.comboLanguage.Name = "comboLanguage";
            this.comboLanguage.SelectedIndexChanged += new System.EventHandler(this.comboLanguage_SelectedIndexChanged);
            // 
            // btn_OK
            // 
            resources.ApplyResources(this.btn_OK, "btn_OK");
            this.btn_OK.Name = "btn_OK";
            this.btn_OK.UseVisualStyleBackColor = true;
            this.btn_OK.Click += new System.EventHandler(this.btn_OK_Click);
            // 
            // btn_Cancel
            // 
            resources.ApplyResources(this.btn_Cancel, "btn_Cancel");
            this.btn_Cancel.Name = "btn_Cancel";
            this.btn_Cancel.UseVisualStyleBackColor = true;
            this.btn_Cancel.Click += new System.EventHandler(this.btn_Cancel_Click);
            // 
            // btn_AddReg
            // 
            resources.ApplyResources(this.btn_AddReg, "btn_AddReg");
            this.btn_AddReg.Name = "btn_AddReg";
            this.btn_AddReg.UseVisualStyleBackColor = true;
            this.btn_AddReg.Click += new System.EventHandler(this.btn_AddReg_Click);
            // 
            // PreferencesForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.btn_AddReg);
            this.Controls.Add(this.btn_Cancel);
            this.Controls.Add(this.btn_OK);
            this.Controls.Add(this.comboLanguage);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.comboDate);
            this.Controls.Add(this.btn_Metric);
            this.Controls.Add(this.btn_Imperial);
            this.Name = "PreferencesForm";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.RadioButton btn_Imperial;
        private System.Windows.Forms.RadioButton btn_Metric;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox comboDate;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ComboBox comboLanguage;
        private System.Windows.Forms.Button btn_OK;
        private System.Windows.Forms.Button btn_Cancel;
        private System.Windows.Forms.Button btn_AddReg;
    }
}
