/*
 * A fixed-size dialog that shows a UPnP router's endpoint, location, base and control URLs,
 * service type and external IP address in read-only labels. The caller must set UPnP_Obj before
 * showing it, because the Load handler reads every value from that instance. Load also makes one
 * GetExternalIPAddress call and shows either the address or the instance's last result message.
 * The single button closes with Cancel and is both the accept and the cancel button, so Enter and
 * Esc also close the dialog.
 */
using System;
using System.Windows.Forms;

namespace PribeTix
{
    /// <summary>
    /// UPnPルーター情報 - Form
    /// </summary>
    public class FormUPnP_Info : Form
    {
        #region Windows Form Designer generated code
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label lblEndPoint;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label lblLocation;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label lblBase;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label lblControl;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label lblService;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label lblExternalIP;
        private System.Windows.Forms.Button btnClose;

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースを破棄する場合は true</param>
        protected override void Dispose(bool disposing)
        {
            // components is only ever assigned null in this class, so the check skips it and only
            // the base disposal runs.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.lblEndPoint = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.lblLocation = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.lblBase = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.lblControl = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.lblService = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.lblExternalIP = new System.Windows.Forms.Label();
            this.btnClose = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(13, 16);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(110, 12);
            this.label1.TabIndex = 0;
            this.label1.Text = "ルーター";
            // 
            // lblEndPoint
            // 
            this.lblEndPoint.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblEndPoint.Location = new System.Drawing.Point(118, 12);
            this.lblEndPoint.Name = "lblEndPoint";
            this.lblEndPoint.Size = new System.Drawing.Size(326, 20);
            this.lblEndPoint.TabIndex = 1;
            this.lblEndPoint.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(13, 40);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(110, 12);
            this.label2.TabIndex = 2;
            this.label2.Text = "Location URL";
            // 
            // lblLocation
            // 
            this.lblLocation.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblLocation.Location = new System.Drawing.Point(118, 36);
            this.lblLocation.Name = "lblLocation";
            this.lblLocation.Size = new System.Drawing.Size(326, 20);
            this.lblLocation.TabIndex = 3;
            this.lblLocation.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(13, 64);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(110, 12);
            this.label3.TabIndex = 4;
            this.label3.Text = "Base URL";
            // 
            // lblBase
            // 
            this.lblBase.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblBase.Location = new System.Drawing.Point(118, 60);
            this.lblBase.Name = "lblBase";
            this.lblBase.Size = new System.Drawing.Size(326, 20);
            this.lblBase.TabIndex = 5;
            this.lblBase.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(13, 88);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(110, 12);
            this.label4.TabIndex = 6;
            this.label4.Text = "Control URL";
            // 
            // lblControl
            // 
            this.lblControl.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblControl.Location = new System.Drawing.Point(118, 84);
            this.lblControl.Name = "lblControl";
            this.lblControl.Size = new System.Drawing.Size(326, 20);
            this.lblControl.TabIndex = 7;
            this.lblControl.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(13, 112);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(110, 12);
            this.label5.TabIndex = 8;
            this.label5.Text = "サービスタイプ";
            // 
            // lblService
            // 
            this.lblService.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblService.Location = new System.Drawing.Point(118, 108);
            this.lblService.Name = "lblService";
            this.lblService.Size = new System.Drawing.Size(326, 20);
            this.lblService.TabIndex = 9;
            this.lblService.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(13, 136);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(110, 12);
            this.label6.TabIndex = 10;
            this.label6.Text = "外部IPアドレス";
            // 
            // lblExternalIP
            // 
            this.lblExternalIP.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblExternalIP.Location = new System.Drawing.Point(118, 132);
            this.lblExternalIP.Name = "lblExternalIP";
            this.lblExternalIP.Size = new System.Drawing.Size(326, 20);
            this.lblExternalIP.TabIndex = 11;
            this.lblExternalIP.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // btnClose
            // 
            this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnClose.Location = new System.Drawing.Point(344, 160);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(100, 30);
            this.btnClose.TabIndex = 12;
            this.btnClose.Text = "閉じる";
            this.btnClose.UseVisualStyleBackColor = true;
            // 
            // FormUPnP_Info
            // 
            this.AcceptButton = this.btnClose;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnClose;
            this.ClientSize = new System.Drawing.Size(456, 200);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.lblExternalIP);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.lblService);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.lblControl);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.lblBase);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.lblLocation);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.lblEndPoint);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormUPnP_Info";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "PribeTix - UPnPルーター情報";
            this.Load += new System.EventHandler(this.FormUPnP_Info_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public FormUPnP_Info()
        {
            // Must run before the form is shown, since it wires the Load handler and creates the
            // labels that handler fills.
            InitializeComponent();
        }
        #endregion

        #region Field
        /// <summary>UPnPインスタンス</summary>
        private UPnP m_UPnP = null;

        /// <summary>
        /// ルーターチェック済みのUPnPインスタンス
        /// </summary>
        public UPnP UPnP_Obj
        {
            get { return m_UPnP; }
            // There is no null check: a null left here makes Load throw on its first property
            // read.
            set { m_UPnP = value; }
        }
        #endregion

        #region フォームイベント
        /// <summary>
        /// 【event】フォーム Load
        /// </summary>
        /// <param name="sender">元オブジェクト型</param>
        /// <param name="e">イベントパラメタ</param>
        private void FormUPnP_Info_Load(object sender, EventArgs e)
        {
            // Load runs once on first show, so the labels show the instance as it was then and are
            // not refreshed later.
            lblEndPoint.Text = m_UPnP.RouterEndPoint;
            lblLocation.Text = m_UPnP.LocationURL;
            lblBase.Text = m_UPnP.BaseURL;
            lblControl.Text = m_UPnP.ControlURL;
            lblService.Text = m_UPnP.SerivceType;

            //外部IPアドレス取得
            string strExternalIP;
            // Only UPNP_SUCCESS counts as success; any other code puts LastResultMsg in the
            // address label, so the failure reason is shown in place of an address.
            if (m_UPnP.GetExternalIPAddress(out strExternalIP) == UPnP.UPNP_SUCCESS)
            {
                lblExternalIP.Text = strExternalIP;
            }
            else
            {
                lblExternalIP.Text = m_UPnP.LastResultMsg;
            }
        }
        #endregion
    }
}
