namespace WindowsFormsApp1
{
    partial class Form1
    {
        /// <summary>
        /// Обязательная переменная конструктора.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Освободить все используемые ресурсы.
        /// </summary>
        /// <param name="disposing">истинно, если управляемый ресурс должен быть удален; иначе ложно.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Код, автоматически созданный конструктором форм Windows Forms

        /// <summary>
        /// Требуемый метод для поддержки конструктора — не изменяйте
        /// содержимое этого метода с помощью редактора кода.
        /// </summary>
        private void InitializeComponent()
        {
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.buttonSettings = new System.Windows.Forms.ToolStripButton();
            this.buttonConnect = new System.Windows.Forms.ToolStripButton();
            this.buttonRead = new System.Windows.Forms.ToolStripButton();
            this.buttonWriteDevice = new System.Windows.Forms.ToolStripButton();
            this.buttonWriteFactory = new System.Windows.Forms.ToolStripButton();
            this.buttonWriteUser = new System.Windows.Forms.ToolStripButton();
            this.comboCMD = new System.Windows.Forms.ToolStripComboBox();
            this.buttonCMD = new System.Windows.Forms.ToolStripButton();
            this.gridSettings = new System.Windows.Forms.PropertyGrid();
            this.gridDevice = new System.Windows.Forms.PropertyGrid();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.buttonSettings,
            this.buttonConnect,
            this.buttonRead,
            this.buttonWriteDevice,
            this.buttonWriteFactory,
            this.buttonWriteUser,
            this.comboCMD,
            this.buttonCMD});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(1100, 25);
            this.toolStrip1.TabIndex = 0;
            // 
            // buttonSettings
            // 
            this.buttonSettings.Image = global::WindowsFormsApp1.Properties.Resources.settings;
            this.buttonSettings.Name = "buttonSettings";
            this.buttonSettings.Text = "Настройки";
            this.buttonSettings.Click += new System.EventHandler(this.buttonSettings_Click);
            // 
            // buttonConnect
            // 
            this.buttonConnect.Name = "buttonConnect";
            this.buttonConnect.Text = "Подключить";
            this.buttonConnect.Click += new System.EventHandler(this.buttonConnect_Click);
            // 
            // buttonRead
            // 
            this.buttonRead.Image = global::WindowsFormsApp1.Properties.Resources.document;
            this.buttonRead.Name = "buttonRead";
            this.buttonRead.Text = "Прочитать";
            this.buttonRead.Click += new System.EventHandler(this.buttonRead_Click);
            // 
            // buttonWriteDevice
            // 
            this.buttonWriteDevice.Name = "buttonWriteDevice";
            this.buttonWriteDevice.Text = "Записать паспорт";
            this.buttonWriteDevice.Click += new System.EventHandler(this.buttonWriteDevice_Click);
            // 
            // buttonWriteFactory
            // 
            this.buttonWriteFactory.Name = "buttonWriteFactory";
            this.buttonWriteFactory.Text = "Записать заводские";
            this.buttonWriteFactory.Click += new System.EventHandler(this.buttonWriteFactory_Click);
            // 
            // buttonWriteUser
            // 
            this.buttonWriteUser.Name = "buttonWriteUser";
            this.buttonWriteUser.Text = "Записать настройки";
            this.buttonWriteUser.Click += new System.EventHandler(this.buttonWriteUser_Click);
            // 
            // comboCMD
            // 
            this.comboCMD.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboCMD.Name = "comboCMD";
            this.comboCMD.Size = new System.Drawing.Size(180, 25);
            // 
            // buttonCMD
            // 
            this.buttonCMD.Name = "buttonCMD";
            this.buttonCMD.Text = "Отправить команду";
            this.buttonCMD.Click += new System.EventHandler(this.buttonCMD_Click);
            // 
            // gridSettings
            // 
            this.gridSettings.Dock = System.Windows.Forms.DockStyle.Left;
            this.gridSettings.Location = new System.Drawing.Point(0, 25);
            this.gridSettings.Name = "gridSettings";
            this.gridSettings.Size = new System.Drawing.Size(300, 536);
            this.gridSettings.TabIndex = 1;
            // 
            // gridDevice
            // 
            this.gridDevice.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridDevice.Location = new System.Drawing.Point(300, 25);
            this.gridDevice.Name = "gridDevice";
            this.gridDevice.Size = new System.Drawing.Size(800, 536);
            this.gridDevice.TabIndex = 2;
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = global::WindowsFormsApp1.Properties.Resources.background;
            this.ClientSize = new System.Drawing.Size(1100, 561);
            this.Controls.Add(this.gridDevice);
            this.Controls.Add(this.gridSettings);
            this.Controls.Add(this.toolStrip1);
            this.Name = "Form1";
            this.Text = "Датчик SimpleX2";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton buttonSettings;
        private System.Windows.Forms.ToolStripButton buttonConnect;
        private System.Windows.Forms.ToolStripButton buttonRead;
        private System.Windows.Forms.ToolStripButton buttonWriteDevice;
        private System.Windows.Forms.ToolStripButton buttonWriteFactory;
        private System.Windows.Forms.ToolStripButton buttonWriteUser;
        private System.Windows.Forms.ToolStripComboBox comboCMD;
        private System.Windows.Forms.ToolStripButton buttonCMD;
        private System.Windows.Forms.PropertyGrid gridSettings;
        private System.Windows.Forms.PropertyGrid gridDevice;
    }
}
