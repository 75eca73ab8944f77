namespace RMP_8
{
    public partial class Form1
    {
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.ListBox lstSendFetch;
        private System.Windows.Forms.TableLayoutPanel tlp_Channels;
        private System.Windows.Forms.TextBox txtMyIP;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox txtMacID;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TableLayoutPanel tlpUnits;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button bFPLock;
        private System.Windows.Forms.ComboBox cboRemoteIP;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Button btnIdentify;
        private System.Windows.Forms.Button bRecall;
        private System.Windows.Forms.Button btnConnect;
        private System.Windows.Forms.Button btnDiscover;
        private System.Windows.Forms.PictureBox pictureBox1;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.lstSendFetch = new System.Windows.Forms.ListBox();
            this.tlp_Channels = new System.Windows.Forms.TableLayoutPanel();
            this.txtMacID = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.txtMyIP = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.tlpUnits = new System.Windows.Forms.TableLayoutPanel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.bFPLock = new System.Windows.Forms.Button();
            this.cboRemoteIP = new System.Windows.Forms.ComboBox();
            this.label5 = new System.Windows.Forms.Label();
            this.btnIdentify = new System.Windows.Forms.Button();
            this.bRecall = new System.Windows.Forms.Button();
            this.btnConnect = new System.Windows.Forms.Button();
            this.btnDiscover = new System.Windows.Forms.Button();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // lstSendFetch
            // 
            this.lstSendFetch.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lstSendFetch.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(38)))), ((int)(((byte)(38)))), ((int)(((byte)(34)))));
            this.lstSendFetch.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.lstSendFetch.ForeColor = System.Drawing.SystemColors.Info;
            this.lstSendFetch.FormattingEnabled = true;
            this.lstSendFetch.HorizontalScrollbar = true;
            this.lstSendFetch.ItemHeight = 16;
            this.lstSendFetch.Location = new System.Drawing.Point(236, 486);
            this.lstSendFetch.Name = "lstSendFetch";
            this.lstSendFetch.Size = new System.Drawing.Size(745, 48);
            this.lstSendFetch.TabIndex = 0;
            // 
            // tlp_Channels
            // 
            this.tlp_Channels.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tlp_Channels.AutoScroll = true;
            this.tlp_Channels.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tlp_Channels.ColumnCount = 8;
            this.tlp_Channels.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 12.5F));
            this.tlp_Channels.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 12.5F));
            this.tlp_Channels.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 12.5F));
            this.tlp_Channels.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 12.5F));
            this.tlp_Channels.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 12.5F));
            this.tlp_Channels.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 12.5F));
            this.tlp_Channels.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 12.5F));
            this.tlp_Channels.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 12.5F));
            this.tlp_Channels.Location = new System.Drawing.Point(12, 93);
            this.tlp_Channels.Name = "tlp_Channels";
            this.tlp_Channels.RowCount = 1;
            this.tlp_Channels.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlp_Channels.Size = new System.Drawing.Size(969, 383);
            this.tlp_Channels.TabIndex = 1;
            // 
            // txtMacID
            // 
            this.txtMacID.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.txtMacID.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(38)))), ((int)(((byte)(38)))), ((int)(((byte)(34)))));
            this.txtMacID.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtMacID.ForeColor = System.Drawing.SystemColors.Info;
            this.txtMacID.Location = new System.Drawing.Point(61, 516);
            this.txtMacID.Name = "txtMacID";
            this.txtMacID.Size = new System.Drawing.Size(156, 15);
            this.txtMacID.TabIndex = 4;
            this.txtMacID.Text = "0123456789ab";
            this.txtMacID.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.txtMacID.Leave += new System.EventHandler(this.txtMacID_Leave);
            // 
            // label2
            // 
            this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label2.AutoSize = true;
            this.label2.ForeColor = System.Drawing.SystemColors.Info;
            this.label2.Location = new System.Drawing.Point(8, 514);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(47, 17);
            this.label2.TabIndex = 3;
            this.label2.Text = "MacID";
            // 
            // txtMyIP
            // 
            this.txtMyIP.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.txtMyIP.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(38)))), ((int)(((byte)(38)))), ((int)(((byte)(34)))));
            this.txtMyIP.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtMyIP.ForeColor = System.Drawing.SystemColors.Info;
            this.txtMyIP.Location = new System.Drawing.Point(61, 489);
            this.txtMyIP.Name = "txtMyIP";
            this.txtMyIP.Size = new System.Drawing.Size(156, 15);
            this.txtMyIP.TabIndex = 2;
            this.txtMyIP.Text = "0.0.0.0";
            this.txtMyIP.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label1.AutoSize = true;
            this.label1.ForeColor = System.Drawing.SystemColors.Info;
            this.label1.Location = new System.Drawing.Point(17, 488);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(38, 17);
            this.label1.TabIndex = 1;
            this.label1.Text = "MyIP";
            // 
            // tlpUnits
            // 
            this.tlpUnits.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tlpUnits.ColumnCount = 8;
            this.tlpUnits.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 12.5F));
            this.tlpUnits.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 12.5F));
            this.tlpUnits.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 12.5F));
            this.tlpUnits.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 12.5F));
            this.tlpUnits.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 12.5F));
            this.tlpUnits.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 12.5F));
            this.tlpUnits.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 12.5F));
            this.tlpUnits.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 12.5F));
            this.tlpUnits.Location = new System.Drawing.Point(12, 12);
            this.tlpUnits.Name = "tlpUnits";
            this.tlpUnits.RowCount = 1;
            this.tlpUnits.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpUnits.Size = new System.Drawing.Size(969, 30);
            this.tlpUnits.TabIndex = 5;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.bFPLock);
            this.panel1.Controls.Add(this.cboRemoteIP);
            this.panel1.Controls.Add(this.label5);
            this.panel1.Controls.Add(this.btnIdentify);
            this.panel1.Controls.Add(this.bRecall);
            this.panel1.Controls.Add(this.btnConnect);
            this.panel1.Controls.Add(this.btnDiscover);
            this.panel1.Location = new System.Drawing.Point(12, 49);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(969, 40);
            this.panel1.TabIndex = 6;
            // 
            // bFPLock
            // 
            this.bFPLock.BackColor = System.Drawing.Color.Gray;
            this.bFPLock.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.bFPLock.ForeColor = System.Drawing.SystemColors.Info;
            this.bFPLock.Location = new System.Drawing.Point(826, 4);
            this.bFPLock.Name = "bFPLock";
            this.bFPLock.Size = new System.Drawing.Size(130, 31);
            this.bFPLock.TabIndex = 25;
            this.bFPLock.Text = "Panel Lock";
            this.bFPLock.UseVisualStyleBackColor = false;
            this.bFPLock.Click += new System.EventHandler(this.bFPLock_Click);
            // 
            // cboRemoteIP
            // 
            this.cboRemoteIP.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(38)))), ((int)(((byte)(38)))), ((int)(((byte)(34)))));
            this.cboRemoteIP.ForeColor = System.Drawing.SystemColors.Info;
            this.cboRemoteIP.FormattingEnabled = true;
            this.cboRemoteIP.Location = new System.Drawing.Point(63, 8);
            this.cboRemoteIP.Name = "cboRemoteIP";
            this.cboRemoteIP.Size = new System.Drawing.Size(156, 24);
            this.cboRemoteIP.TabIndex = 24;
            this.cboRemoteIP.Visible = false;
            // 
            // label5
            // 
            this.label5.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label5.AutoSize = true;
            this.label5.ForeColor = System.Drawing.SystemColors.Info;
            this.label5.Location = new System.Drawing.Point(-1, 11);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(62, 17);
            this.label5.TabIndex = 23;
            this.label5.Text = "ServerIP";
            this.label5.Visible = false;
            // 
            // btnIdentify
            // 
            this.btnIdentify.BackColor = System.Drawing.Color.Gray;
            this.btnIdentify.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.btnIdentify.ForeColor = System.Drawing.SystemColors.Info;
            this.btnIdentify.Location = new System.Drawing.Point(678, 4);
            this.btnIdentify.Name = "btnIdentify";
            this.btnIdentify.Size = new System.Drawing.Size(130, 31);
            this.btnIdentify.TabIndex = 22;
            this.btnIdentify.Text = "Identify";
            this.btnIdentify.UseVisualStyleBackColor = false;
            this.btnIdentify.Click += new System.EventHandler(this.btnIdentify_Click);
            // 
            // bRecall
            // 
            this.bRecall.BackColor = System.Drawing.Color.Gray;
            this.bRecall.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.bRecall.ForeColor = System.Drawing.SystemColors.Info;
            this.bRecall.Location = new System.Drawing.Point(530, 4);
            this.bRecall.Name = "bRecall";
            this.bRecall.Size = new System.Drawing.Size(130, 31);
            this.bRecall.TabIndex = 21;
            this.bRecall.Text = "Recall";
            this.bRecall.UseVisualStyleBackColor = false;
            this.bRecall.Click += new System.EventHandler(this.bRecall_Click);
            // 
            // btnConnect
            // 
            this.btnConnect.BackColor = System.Drawing.Color.Gray;
            this.btnConnect.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.btnConnect.ForeColor = System.Drawing.SystemColors.Info;
            this.btnConnect.Location = new System.Drawing.Point(382, 3);
            this.btnConnect.Name = "btnConnect";
            this.btnConnect.Size = new System.Drawing.Size(130, 31);
            this.btnConnect.TabIndex = 20;
            this.btnConnect.Text = "Connect";
            this.btnConnect.UseVisualStyleBackColor = false;
            this.btnConnect.Click += new System.EventHandler(this.btnConnect_Click);
            // 
            // btnDiscover
            // 
            this.btnDiscover.BackColor = System.Drawing.Color.Gray;
            this.btnDiscover.FlatAppearance.BorderSize = 0;
            this.btnDiscover.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.btnDiscover.ForeColor = System.Drawing.SystemColors.Info;
            this.btnDiscover.Location = new System.Drawing.Point(234, 4);
            this.btnDiscover.Name = "btnDiscover";
            this.btnDiscover.Size = new System.Drawing.Size(130, 31);
            this.btnDiscover.TabIndex = 19;
            this.btnDiscover.Text = "Discover";
            this.btnDiscover.UseVisualStyleBackColor = false;
            this.btnDiscover.Click += new System.EventHandler(this.btnDiscover_Click);
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = global::RMP_8.Properties.Resources.RMP_D8_GUI_RND;
            this.pictureBox1.Location = new System.Drawing.Point(11, 49);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(229, 35);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pictureBox1.TabIndex = 7;
            this.pictureBox1.TabStop = false;
            // 
            // Form1
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(50)))), ((int)(((byte)(47)))));
            this.ClientSize = new System.Drawing.Size(1000, 542);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.tlpUnits);
            this.Controls.Add(this.lstSendFetch);
            this.Controls.Add(this.tlp_Channels);
            this.Controls.Add(this.txtMyIP);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.txtMacID);
            this.Name = "Form1";
            this.Text = "RMP-8 (YSDP + SCP) v0.012f";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
