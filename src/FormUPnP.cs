/*
 * A dialog that finds the local network adapters that have a gateway, checks the chosen gateway
 * for UPnP and then lists, adds or deletes its port mappings. Load fills the adapter list and
 * disables every command button. Picking an adapter fills its gateway addresses and own IPv4
 * address and enables only the router check. A successful check calls Setup on the single shared
 * m_UPnP, copies the device's request format back into the controls and enables the other
 * commands. The format, newline, POST and timeout controls write into m_UPnP whenever they change,
 * and the global logging flag is restored when the form closes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Net;
using System.Net.NetworkInformation;
using System.IO;

namespace PribeTix
{
    /// <summary>
    /// UPNP Checker - Form
    /// </summary>
    public class FormUPnP : Form
    {
        #region Windows Form Designer generated code
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label label1;
        private DoubleClickPreventionButton btnRuterCheck;
        private DoubleClickPreventionButton btnService;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label lblFunction;
        private System.Windows.Forms.Label lblStatus;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.Label label5;
        private DoubleClickPreventionButton btnShowLog;
        private System.Windows.Forms.ListBox listGateway;
        private System.Windows.Forms.Label label2;
        private DoubleClickPreventionButton btnListNAT;
        private DoubleClickPreventionButton btnSetNAT;
        /// <summary>
        /// Each item is one mapping whose fields are joined by single spaces; btnDelNAT_Click
        /// splits the selected item again and reads fields 1 and 2, so the field order used in
        /// btnListNAT_Click must stay the same.
        /// </summary>
        private System.Windows.Forms.ListBox listNAT;
        private System.Windows.Forms.Label label7;
        /// <summary>
        /// Besides being shown, this label's text is sent as the internal client address when a
        /// port mapping is added.
        /// </summary>
        private System.Windows.Forms.Label lblMyIP;
        private System.Windows.Forms.Label label6;
        /// <summary>
        /// Holds gateway addresses as strings; the selected entry is the address passed to
        /// m_UPnP.Setup.
        /// </summary>
        private System.Windows.Forms.ListBox listGatewayIP;
        private System.Windows.Forms.ComboBox cmbProtocol;
        private System.Windows.Forms.NumericUpDown numExPort;
        private System.Windows.Forms.NumericUpDown numInPort;
        private System.Windows.Forms.Label label20;
        private System.Windows.Forms.Label label21;
        private System.Windows.Forms.Label label19;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label label9;
        /// <summary>
        /// Its value is copied into m_UPnP.ReciveTime; the Maximum of 10000 keeps the int cast in
        /// range.
        /// </summary>
        private System.Windows.Forms.NumericUpDown numRecvTime;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label label11;
        /// <summary>
        /// Index 0, 1 and 2 map to a DeviceHeader of "", a space and a tab, in both directions.
        /// </summary>
        private System.Windows.Forms.ComboBox cmbFormat;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.TextBox txtNAT;
        private System.Windows.Forms.CheckBox chkLogging;
        private DoubleClickPreventionButton btnInfo;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox txtPost;
        private System.Windows.Forms.Label lblResult;
        private DoubleClickPreventionButton btnClearLog;
        private DoubleClickPreventionButton btnDelNAT;
        /// <summary>
        /// Index 0 maps to CR LF and index 1 to LF, matching the values in
        /// cmbNewLine_SelectedIndexChanged and btnRuterCheck_Click.
        /// </summary>
        private System.Windows.Forms.ComboBox cmbNewLine;
        private System.Windows.Forms.Label label4;

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースを破棄する場合は true</param>
        protected override void Dispose(bool disposing)
        {
            // components is disposed only when disposing is true, so not on the finalizer path;
            // base.Dispose always runs so the child controls are released too.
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
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.chkLogging = new System.Windows.Forms.CheckBox();
            this.lblFunction = new System.Windows.Forms.Label();
            this.lblResult = new System.Windows.Forms.Label();
            this.lblStatus = new System.Windows.Forms.Label();
            this.label16 = new System.Windows.Forms.Label();
            this.label14 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.listGateway = new System.Windows.Forms.ListBox();
            this.label2 = new System.Windows.Forms.Label();
            this.listNAT = new System.Windows.Forms.ListBox();
            this.label7 = new System.Windows.Forms.Label();
            this.lblMyIP = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.listGatewayIP = new System.Windows.Forms.ListBox();
            this.cmbProtocol = new System.Windows.Forms.ComboBox();
            this.numExPort = new System.Windows.Forms.NumericUpDown();
            this.numInPort = new System.Windows.Forms.NumericUpDown();
            this.label20 = new System.Windows.Forms.Label();
            this.label21 = new System.Windows.Forms.Label();
            this.label19 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.numRecvTime = new System.Windows.Forms.NumericUpDown();
            this.label10 = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.cmbFormat = new System.Windows.Forms.ComboBox();
            this.label12 = new System.Windows.Forms.Label();
            this.txtNAT = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.txtPost = new System.Windows.Forms.TextBox();
            this.cmbNewLine = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.btnClearLog = new DoubleClickPreventionButton();
            this.btnShowLog = new DoubleClickPreventionButton();
            this.btnDelNAT = new DoubleClickPreventionButton();
            this.btnSetNAT = new DoubleClickPreventionButton();
            this.btnListNAT = new DoubleClickPreventionButton();
            this.btnService = new DoubleClickPreventionButton();
            this.btnInfo = new DoubleClickPreventionButton();
            this.btnRuterCheck = new DoubleClickPreventionButton();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numExPort)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numInPort)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numRecvTime)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(13, 10);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(108, 12);
            this.label1.TabIndex = 0;
            this.label1.Text = "Gateway接続アダプタ";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.chkLogging);
            this.groupBox1.Controls.Add(this.lblFunction);
            this.groupBox1.Controls.Add(this.lblResult);
            this.groupBox1.Controls.Add(this.lblStatus);
            this.groupBox1.Controls.Add(this.label16);
            this.groupBox1.Controls.Add(this.label14);
            this.groupBox1.Controls.Add(this.label5);
            this.groupBox1.Controls.Add(this.btnClearLog);
            this.groupBox1.Controls.Add(this.btnShowLog);
            this.groupBox1.Location = new System.Drawing.Point(9, 420);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(436, 121);
            this.groupBox1.TabIndex = 32;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "リクエストステータス";
            // 
            // chkLogging
            // 
            this.chkLogging.AutoSize = true;
            this.chkLogging.Checked = true;
            this.chkLogging.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkLogging.Location = new System.Drawing.Point(103, 87);
            this.chkLogging.Name = "chkLogging";
            this.chkLogging.Size = new System.Drawing.Size(66, 16);
            this.chkLogging.TabIndex = 6;
            this.chkLogging.Text = "ログ収集";
            this.chkLogging.UseVisualStyleBackColor = true;
            this.chkLogging.CheckedChanged += new System.EventHandler(this.chkLogging_CheckedChanged);
            // 
            // lblFunction
            // 
            this.lblFunction.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblFunction.Location = new System.Drawing.Point(100, 18);
            this.lblFunction.Name = "lblFunction";
            this.lblFunction.Size = new System.Drawing.Size(322, 18);
            this.lblFunction.TabIndex = 1;
            this.lblFunction.Text = "OK";
            this.lblFunction.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblResult
            // 
            this.lblResult.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblResult.Location = new System.Drawing.Point(100, 38);
            this.lblResult.Name = "lblResult";
            this.lblResult.Size = new System.Drawing.Size(322, 18);
            this.lblResult.TabIndex = 3;
            this.lblResult.Text = "OK";
            this.lblResult.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblStatus
            // 
            this.lblStatus.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblStatus.Location = new System.Drawing.Point(100, 58);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(322, 18);
            this.lblStatus.TabIndex = 5;
            this.lblStatus.Text = "OK";
            this.lblStatus.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label16
            // 
            this.label16.AutoSize = true;
            this.label16.Location = new System.Drawing.Point(11, 21);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(29, 12);
            this.label16.TabIndex = 0;
            this.label16.Text = "処理";
            this.label16.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Location = new System.Drawing.Point(11, 62);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(74, 12);
            this.label14.TabIndex = 4;
            this.label14.Text = "処理メッセージ";
            this.label14.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(11, 41);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(53, 12);
            this.label5.TabIndex = 2;
            this.label5.Text = "処理結果";
            this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // listGateway
            // 
            this.listGateway.FormattingEnabled = true;
            this.listGateway.ItemHeight = 12;
            this.listGateway.Location = new System.Drawing.Point(138, 10);
            this.listGateway.Name = "listGateway";
            this.listGateway.Size = new System.Drawing.Size(306, 40);
            this.listGateway.TabIndex = 1;
            this.listGateway.SelectedIndexChanged += new System.EventHandler(this.listGateway_SelectedIndexChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(13, 52);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(109, 12);
            this.label2.TabIndex = 2;
            this.label2.Text = "Gateway IP Address";
            // 
            // listNAT
            // 
            this.listNAT.FormattingEnabled = true;
            this.listNAT.ItemHeight = 12;
            this.listNAT.Location = new System.Drawing.Point(139, 324);
            this.listNAT.Name = "listNAT";
            this.listNAT.Size = new System.Drawing.Size(306, 52);
            this.listNAT.TabIndex = 28;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(13, 94);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(80, 12);
            this.label7.TabIndex = 4;
            this.label7.Text = "My IP Address";
            // 
            // lblMyIP
            // 
            this.lblMyIP.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblMyIP.Location = new System.Drawing.Point(138, 94);
            this.lblMyIP.Name = "lblMyIP";
            this.lblMyIP.Size = new System.Drawing.Size(306, 20);
            this.lblMyIP.TabIndex = 5;
            this.lblMyIP.Text = "OK";
            this.lblMyIP.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(13, 324);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(76, 12);
            this.label6.TabIndex = 27;
            this.label6.Text = "NAT設定一覧";
            // 
            // listGatewayIP
            // 
            this.listGatewayIP.FormattingEnabled = true;
            this.listGatewayIP.ItemHeight = 12;
            this.listGatewayIP.Location = new System.Drawing.Point(138, 52);
            this.listGatewayIP.Name = "listGatewayIP";
            this.listGatewayIP.Size = new System.Drawing.Size(306, 40);
            this.listGatewayIP.TabIndex = 3;
            this.listGatewayIP.SelectedIndexChanged += new System.EventHandler(this.listGatewayIP_SelectedIndexChanged);
            // 
            // cmbProtocol
            // 
            this.cmbProtocol.FormattingEnabled = true;
            this.cmbProtocol.Items.AddRange(new object[] {
            "UDP",
            "TCP"});
            this.cmbProtocol.Location = new System.Drawing.Point(241, 300);
            this.cmbProtocol.Name = "cmbProtocol";
            this.cmbProtocol.Size = new System.Drawing.Size(57, 20);
            this.cmbProtocol.TabIndex = 22;
            // 
            // numExPort
            // 
            this.numExPort.Location = new System.Drawing.Point(377, 300);
            this.numExPort.Maximum = new decimal(new int[] {
            65535,
            0,
            0,
            0});
            this.numExPort.Name = "numExPort";
            this.numExPort.Size = new System.Drawing.Size(67, 19);
            this.numExPort.TabIndex = 26;
            // 
            // numInPort
            // 
            this.numInPort.Location = new System.Drawing.Point(304, 300);
            this.numInPort.Maximum = new decimal(new int[] {
            65535,
            0,
            0,
            0});
            this.numInPort.Name = "numInPort";
            this.numInPort.Size = new System.Drawing.Size(67, 19);
            this.numInPort.TabIndex = 24;
            // 
            // label20
            // 
            this.label20.AutoSize = true;
            this.label20.Location = new System.Drawing.Point(241, 286);
            this.label20.Name = "label20";
            this.label20.Size = new System.Drawing.Size(47, 12);
            this.label20.TabIndex = 21;
            this.label20.Text = "Protocol";
            // 
            // label21
            // 
            this.label21.AutoSize = true;
            this.label21.Location = new System.Drawing.Point(377, 286);
            this.label21.Name = "label21";
            this.label21.Size = new System.Drawing.Size(46, 12);
            this.label21.TabIndex = 25;
            this.label21.Text = "EX-Port";
            // 
            // label19
            // 
            this.label19.AutoSize = true;
            this.label19.Location = new System.Drawing.Point(304, 286);
            this.label19.Name = "label19";
            this.label19.Size = new System.Drawing.Size(43, 12);
            this.label19.TabIndex = 23;
            this.label19.Text = "IN-Port";
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(13, 286);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(52, 12);
            this.label8.TabIndex = 18;
            this.label8.Text = "NAT設定";
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(13, 264);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(82, 12);
            this.label9.TabIndex = 15;
            this.label9.Text = "受信タイムアウト";
            // 
            // numRecvTime
            // 
            this.numRecvTime.Location = new System.Drawing.Point(139, 261);
            this.numRecvTime.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.numRecvTime.Name = "numRecvTime";
            this.numRecvTime.Size = new System.Drawing.Size(68, 19);
            this.numRecvTime.TabIndex = 16;
            this.numRecvTime.Value = new decimal(new int[] {
            5000,
            0,
            0,
            0});
            this.numRecvTime.ValueChanged += new System.EventHandler(this.numRecvTime_ValueChanged);
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(211, 264);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(100, 12);
            this.label10.TabIndex = 17;
            this.label10.Text = "msec (1 ～ 10000)";
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(13, 197);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(90, 12);
            this.label11.TabIndex = 9;
            this.label11.Text = "コマンドフォーマット";
            // 
            // cmbFormat
            // 
            this.cmbFormat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbFormat.FormattingEnabled = true;
            this.cmbFormat.Items.AddRange(new object[] {
            "Type1 : 規定のフォーマット",
            "Type2 : 先頭に空白１文字",
            "Type3 : 先頭にタブ１文字"});
            this.cmbFormat.Location = new System.Drawing.Point(138, 190);
            this.cmbFormat.Name = "cmbFormat";
            this.cmbFormat.Size = new System.Drawing.Size(306, 20);
            this.cmbFormat.TabIndex = 10;
            this.cmbFormat.SelectedIndexChanged += new System.EventHandler(this.cmbFormat_SelectedIndexChanged);
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(139, 286);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(34, 12);
            this.label12.TabIndex = 19;
            this.label12.Text = "Name";
            // 
            // txtNAT
            // 
            this.txtNAT.Location = new System.Drawing.Point(139, 300);
            this.txtNAT.Name = "txtNAT";
            this.txtNAT.Size = new System.Drawing.Size(96, 19);
            this.txtNAT.TabIndex = 20;
            this.txtNAT.Text = "Test";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(13, 242);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(69, 12);
            this.label3.TabIndex = 13;
            this.label3.Text = "POSTコマンド";
            // 
            // txtPost
            // 
            this.txtPost.Location = new System.Drawing.Point(138, 238);
            this.txtPost.Name = "txtPost";
            this.txtPost.Size = new System.Drawing.Size(69, 19);
            this.txtPost.TabIndex = 14;
            this.txtPost.TextChanged += new System.EventHandler(this.txtPost_TextChanged);
            // 
            // cmbNewLine
            // 
            this.cmbNewLine.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbNewLine.FormattingEnabled = true;
            this.cmbNewLine.Items.AddRange(new object[] {
            "CR LF",
            "LF"});
            this.cmbNewLine.Location = new System.Drawing.Point(138, 214);
            this.cmbNewLine.Name = "cmbNewLine";
            this.cmbNewLine.Size = new System.Drawing.Size(306, 20);
            this.cmbNewLine.TabIndex = 12;
            this.cmbNewLine.SelectedIndexChanged += new System.EventHandler(this.cmbNewLine_SelectedIndexChanged);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(13, 218);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(56, 12);
            this.label4.TabIndex = 11;
            this.label4.Text = "改行コード";
            // 
            // btnClearLog
            // 
            this.btnClearLog.Location = new System.Drawing.Point(322, 82);
            this.btnClearLog.Name = "btnClearLog";
            this.btnClearLog.Size = new System.Drawing.Size(100, 30);
            this.btnClearLog.TabIndex = 8;
            this.btnClearLog.Text = "ログクリア";
            this.btnClearLog.UseVisualStyleBackColor = true;
            this.btnClearLog.Click += new System.EventHandler(this.btnClearLog_Click);
            // 
            // btnShowLog
            // 
            this.btnShowLog.Location = new System.Drawing.Point(216, 82);
            this.btnShowLog.Name = "btnShowLog";
            this.btnShowLog.Size = new System.Drawing.Size(100, 30);
            this.btnShowLog.TabIndex = 7;
            this.btnShowLog.Text = "ログ表示";
            this.btnShowLog.UseVisualStyleBackColor = true;
            this.btnShowLog.Click += new System.EventHandler(this.btnShowLog_Click);
            // 
            // btnDelNAT
            // 
            this.btnDelNAT.Location = new System.Drawing.Point(301, 383);
            this.btnDelNAT.Name = "btnDelNAT";
            this.btnDelNAT.Size = new System.Drawing.Size(143, 30);
            this.btnDelNAT.TabIndex = 31;
            this.btnDelNAT.Text = "NAT削除";
            this.btnDelNAT.UseVisualStyleBackColor = true;
            this.btnDelNAT.Click += new System.EventHandler(this.btnDelNAT_Click);
            // 
            // btnSetNAT
            // 
            this.btnSetNAT.Location = new System.Drawing.Point(155, 383);
            this.btnSetNAT.Name = "btnSetNAT";
            this.btnSetNAT.Size = new System.Drawing.Size(143, 30);
            this.btnSetNAT.TabIndex = 30;
            this.btnSetNAT.Text = "NAT設定";
            this.btnSetNAT.UseVisualStyleBackColor = true;
            this.btnSetNAT.Click += new System.EventHandler(this.btnSetNAT_Click);
            // 
            // btnListNAT
            // 
            this.btnListNAT.Location = new System.Drawing.Point(9, 383);
            this.btnListNAT.Name = "btnListNAT";
            this.btnListNAT.Size = new System.Drawing.Size(143, 30);
            this.btnListNAT.TabIndex = 29;
            this.btnListNAT.Text = "NAT一覧取得";
            this.btnListNAT.UseVisualStyleBackColor = true;
            this.btnListNAT.Click += new System.EventHandler(this.btnListNAT_Click);
            // 
            // btnService
            // 
            this.btnService.Location = new System.Drawing.Point(228, 154);
            this.btnService.Name = "btnService";
            this.btnService.Size = new System.Drawing.Size(216, 30);
            this.btnService.TabIndex = 8;
            this.btnService.Text = "UPnPサービスデータ";
            this.btnService.UseVisualStyleBackColor = true;
            this.btnService.Click += new System.EventHandler(this.btnService_Click);
            // 
            // btnInfo
            // 
            this.btnInfo.Location = new System.Drawing.Point(9, 154);
            this.btnInfo.Name = "btnInfo";
            this.btnInfo.Size = new System.Drawing.Size(216, 30);
            this.btnInfo.TabIndex = 7;
            this.btnInfo.Text = "UPnPルーター情報";
            this.btnInfo.UseVisualStyleBackColor = true;
            this.btnInfo.Click += new System.EventHandler(this.btnInfo_Click);
            // 
            // btnRuterCheck
            // 
            this.btnRuterCheck.Location = new System.Drawing.Point(9, 120);
            this.btnRuterCheck.Name = "btnRuterCheck";
            this.btnRuterCheck.Size = new System.Drawing.Size(435, 30);
            this.btnRuterCheck.TabIndex = 6;
            this.btnRuterCheck.Text = "UPnPルーターチェック";
            this.btnRuterCheck.UseVisualStyleBackColor = true;
            this.btnRuterCheck.Click += new System.EventHandler(this.btnRuterCheck_Click);
            // 
            // FormUPnP
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(456, 550);
            this.Controls.Add(this.txtPost);
            this.Controls.Add(this.txtNAT);
            this.Controls.Add(this.cmbNewLine);
            this.Controls.Add(this.cmbFormat);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label11);
            this.Controls.Add(this.cmbProtocol);
            this.Controls.Add(this.numExPort);
            this.Controls.Add(this.numRecvTime);
            this.Controls.Add(this.numInPort);
            this.Controls.Add(this.label20);
            this.Controls.Add(this.label12);
            this.Controls.Add(this.label21);
            this.Controls.Add(this.label19);
            this.Controls.Add(this.label10);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.listNAT);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.listGatewayIP);
            this.Controls.Add(this.listGateway);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.btnDelNAT);
            this.Controls.Add(this.btnSetNAT);
            this.Controls.Add(this.btnListNAT);
            this.Controls.Add(this.btnService);
            this.Controls.Add(this.btnInfo);
            this.Controls.Add(this.btnRuterCheck);
            this.Controls.Add(this.lblMyIP);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormUPnP";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "PribeTix - UPnP";
            this.Load += new System.EventHandler(this.FormUPnP_Load);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FormUPnP_FormClosed);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numExPort)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numInPort)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numRecvTime)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public FormUPnP()
        {
            //
            // Windowsフォーム デザイナ サポートに必要です。
            //

            InitializeComponent();
        }
        #endregion

        #region Field
        /// <summary>UPnPインスタンス</summary>
        private UPnP m_UPnP = new UPnP();

        /// <summary>開始時のログ収集有無</summary>
        private bool m_OldLogging;
        #endregion

        #region フォームイベント
        /// <summary>
        /// 【event】フォーム Load
        /// </summary>
        /// <param name="sender">元オブジェクト型</param>
        /// <param name="e">イベントパラメタ</param>
        private void FormUPnP_Load(object sender, System.EventArgs e)
        {
            //開始時のログ収集有無を保存
            m_OldLogging = Logging.EnableLogging;

            //ゲートウェイ選択
            listGateway.Items.Clear();
            // Gateway addresses and the own address stay empty until an adapter is selected in
            // listGateway.
            listGatewayIP.Items.Clear();
            listNAT.Items.Clear();
            lblMyIP.Text = "";

            //フォーマット
            cmbFormat.SelectedIndex = -1;

            //POST
            txtPost.Text = "";

            //受信タイムアウト値
            numRecvTime.Value = 3000;

            //NAT設定
            txtNAT.Text = "";

            //プロトコル設定
            cmbProtocol.SelectedIndex = 0;

            //設定ポート
            numInPort.Value = 30000;
            // Both ports start at 30000, above the 1023 limit, so btnSetNAT_Click does not ask for
            // confirmation with these defaults.
            numExPort.Value = 30000;

            //リクエストステータス
            lblFunction.Text = "";
            lblResult.Text = "";
            lblStatus.Text = "";
            // The designer leaves the box checked. If the saved flag is false, this raises
            // CheckedChanged, which writes false back to Logging and disables btnShowLog. If the
            // flag is true, nothing changes and no event fires.
            chkLogging.Checked = Logging.EnableLogging;



            //全ネットワークアダプタ取得
            NetworkInterface[] nff = NetworkInterface.GetAllNetworkInterfaces();
            // An adapter is listed only if it has an IPv4 unicast address and at least one gateway
            // other than 0.0.0.0. Its Description is the only key kept, and
            // listGateway_SelectedIndexChanged uses it to find the adapter again. For example, an
            // adapter with only IPv6 addresses is skipped.
            foreach (NetworkInterface nfAdapter in nff)
            {
                //IPインターフェイスプロパティ取得
                IPInterfaceProperties ipInf4 = nfAdapter.GetIPProperties();

                //接続チェック用ヌルアドレス
                IPAddress nullip = new IPAddress(0);
                
                //自IP取得
                string myip = "";
                // Only the first IPv4 address matters here; the loop stops as soon as one is
                // found.
                foreach (UnicastIPAddressInformation uniip in ipInf4.UnicastAddresses)
                {
                    //IP4且つ有効
                    if (uniip.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork &&
                        uniip.Address != null)
                    {
                        // An IPv4 address always formats as a non-empty dotted string, so the
                        // first IPv4 match ends the search.
                        myip = uniip.Address.ToString();
                        if (myip != "")
                        {
                            break;
                        }
                    }
                }
                // Without an IPv4 address the adapter is not offered, even when it has a gateway.
                if (myip == "")
                {
                    continue;
                }

                //IPアドレス情報
                foreach (GatewayIPAddressInformation gwip in ipInf4.GatewayAddresses)
                {
                    //接続状態である？
                    if (gwip.Address.Equals(nullip) == false)
                    {
                        listGateway.Items.Add(nfAdapter.Description);
                        // The loop stops after the first usable gateway, so each adapter's
                        // description is added once.
                        break;
                    }
                }
            }

            //ルーターチェックフォームを初期化
            btnRuterCheck.Enabled = false;
            // Nothing can be sent until an adapter and gateway are chosen; selecting an adapter
            // re-enables only the router check.
            btnInfo.Enabled = false;
            btnService.Enabled = false;
            btnListNAT.Enabled = false;
            btnSetNAT.Enabled = false;
            btnDelNAT.Enabled = false;
        }

        /// <summary>
        /// 【event】フォーム Closed
        /// </summary>
        /// <param name="sender">元オブジェクト型</param>
        /// <param name="e">イベントパラメタ</param>
        private void FormUPnP_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Puts back the global logging flag captured in FormUPnP_Load, so a change made with
            // chkLogging lasts only while this dialog is open.
            Logging.EnableLogging = m_OldLogging;
        }
        #endregion

        #region ネットワークイベント
        /// <summary>
        /// 【event】Gateway接続アダプタ 選択時イベント
        /// </summary>
        /// <param name="sender">元オブジェクト型</param>
        /// <param name="e">イベントパラメタ</param>
        private void listGateway_SelectedIndexChanged(object sender, EventArgs e)
        {
            // SelectedIndex is -1 when nothing is selected; returning early leaves the gateway
            // list and own address as they are.
            if (listGateway.SelectedIndex == -1)
            {
                return;
            }

            //全ネットワークアダプタ取得
            NetworkInterface[] nfs = NetworkInterface.GetAllNetworkInterfaces();
            // The adapters are listed again and matched by Description text. If two adapters share
            // a description, the first match is used because of the break at the end of the loop.
            foreach (NetworkInterface nfAdapter in nfs)
            {
                //当該ネットワークアダプタか？
                if (nfAdapter.Description != listGateway.SelectedItem.ToString())
                {
                    // Adapters whose description differs from the selected text are skipped.
                    continue;
                }

                //IPインターフェイスプロパティ取得
                IPInterfaceProperties ipInf4 = nfAdapter.GetIPProperties();

                //自IPアドレス設定
                foreach (UnicastIPAddressInformation uniip in ipInf4.UnicastAddresses)
                {
                    //IP4アドレスのデータである？ 
                    if (uniip.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                    {
                        //自IPアドレス設定
                        lblMyIP.Text = uniip.Address.ToString();
                        // The first IPv4 address is shown. If the adapter has none now, lblMyIP
                        // keeps its previous text.
                        break;
                    }
                }

                //IPアドレス情報
                listGatewayIP.Items.Clear();
                foreach (GatewayIPAddressInformation gwip in ipInf4.GatewayAddresses)
                {
                    listGatewayIP.Items.Add(gwip.Address.ToString());
                }
                // The router check is enabled only when there is at least one gateway address to
                // select.
                if (listGatewayIP.Items.Count>0)
                {
                    // Selecting the first address can raise listGatewayIP_SelectedIndexChanged,
                    // which disables the same command buttons that are disabled below.
                    listGatewayIP.SelectedIndex = 0;
                    btnRuterCheck.Enabled = true;
                }
                else
                {
                    // With no gateway address, a router check would have no target address.
                    btnRuterCheck.Enabled = false;
                }

                //ルーターチェックフォームを初期化
                btnInfo.Enabled = false;
                // A different adapter means any earlier router check no longer applies, so every
                // command except the router check needs a new check first.
                btnService.Enabled = false;
                btnListNAT.Enabled = false;
                btnSetNAT.Enabled = false;
                btnDelNAT.Enabled = false;
                // Only the first adapter with a matching description is handled.
                break;
            }
        }

        /// <summary>
        /// 【event】Gateway IPアドレス 選択時イベント
        /// </summary>
        /// <param name="sender">元オブジェクト型</param>
        /// <param name="e">イベントパラメタ</param>
        private void listGatewayIP_SelectedIndexChanged(object sender, EventArgs e)
        {
            //ルーターチェックフォームを初期化
            btnInfo.Enabled = false;
            // A newly selected gateway address also needs a fresh router check. btnRuterCheck
            // itself stays enabled.
            btnService.Enabled = false;
            btnListNAT.Enabled = false;
            btnSetNAT.Enabled = false;
            btnDelNAT.Enabled = false;
        }
        #endregion

        #region UPnPパラメタ設定イベント
        /// <summary>
        /// 【event】フォーマット Index選択変更時
        /// </summary>
        /// <param name="sender">元オブジェクト型</param>
        /// <param name="e">イベントパラメタ</param>
        private void cmbFormat_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Index -1, which Load sets, matches no branch and leaves DeviceHeader unchanged. For
            // example, picking the Type3 entry sets DeviceHeader to a tab.
            if (cmbFormat.SelectedIndex == 0)
            {
                m_UPnP.DeviceHeader = "";
            }
            else if (cmbFormat.SelectedIndex == 1)
            {
                m_UPnP.DeviceHeader = " ";
            }
            else if (cmbFormat.SelectedIndex == 2)
            {
                m_UPnP.DeviceHeader = "\t";
            }
        }

        /// <summary>
        /// 【event】改行コード Index選択変更時
        /// </summary>
        /// <param name="sender">元オブジェクト型</param>
        /// <param name="e">イベントパラメタ</param>
        private void cmbNewLine_SelectedIndexChanged(object sender, EventArgs e)
        {
            // As with the format box, index -1 leaves DeviceNewLine unchanged.
            if (cmbNewLine.SelectedIndex == 0)
            {
                m_UPnP.DeviceNewLine = "\r\n";
            }
            else if (cmbNewLine.SelectedIndex == 1)
            {
                m_UPnP.DeviceNewLine = "\n";
            }
        }

        /// <summary>
        /// 【event】POSTコマンド Text選択変更時
        /// </summary>
        /// <param name="sender">元オブジェクト型</param>
        /// <param name="e">イベントパラメタ</param>
        private void txtPost_TextChanged(object sender, EventArgs e)
        {
            // Runs on every keystroke, so DevicePost always holds the current text. It also runs
            // when btnRuterCheck_Click fills the box.
            m_UPnP.DevicePost = txtPost.Text;
        }
        
        /// <summary>
        /// 【event】受信タイムアウト値 Value変更時
        /// </summary>
        /// <param name="sender">元オブジェクト型</param>
        /// <param name="e">イベントパラメタ</param>
        private void numRecvTime_ValueChanged(object sender, EventArgs e)
        {
            // Also fires during Load, when the designer value of 5000 is changed to 3000, so
            // ReciveTime becomes 3000 before any router check.
            m_UPnP.ReciveTime = (int)numRecvTime.Value;
        }
        #endregion

        #region ログ
        /// <summary>
        /// 【event】ログ収集有無 選択時イベント
        /// </summary>
        /// <param name="sender">元オブジェクト型</param>
        /// <param name="e">イベントパラメタ</param>
        private void chkLogging_CheckedChanged(object sender, EventArgs e)
        {
            //ログ表示可否を設定
            btnShowLog.Enabled = chkLogging.Checked;
            // The checkbox sets the global Logging flag at once, and the log can be opened only
            // while logging is on.
            Logging.EnableLogging = chkLogging.Checked;
        }

        /// <summary>
        /// 【event】ログ表示 Click時イベント
        /// </summary>
        /// <param name="sender">元オブジェクト型</param>
        /// <param name="e">イベントパラメタ</param>
        private void btnShowLog_Click(object sender, EventArgs e)
        {
            //待機カーソル
            Cursor.Current = Cursors.WaitCursor;

            //ログを表示
            System.Diagnostics.Process.Start("Notepad.exe", Logging.LogFileName);

            //元カーソル
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// 【event】ログクリア Click時イベント
        /// </summary>
        /// <param name="sender">元オブジェクト型</param>
        /// <param name="e">イベントパラメタ</param>
        private void btnClearLog_Click(object sender, EventArgs e)
        {
            // The log file is deleted only if it exists, so clearing a missing log does nothing.
            string strLogFile = Logging.LogFileName;
            if (File.Exists(strLogFile))
            {
                File.Delete(strLogFile);
            }
        }
        #endregion

        #region UPnPコマンドイベント
        /// <summary>
        /// 【event】UPnPルーターチェック Click時イベント
        /// </summary>
        /// <param name="sender">元オブジェクト型</param>
        /// <param name="e">イベントパラメタ</param>
        private void btnRuterCheck_Click(object sender, EventArgs e)
        {
            //事前チェック
            if (_CommonCheck() != true)
            {
                // _CommonCheck has already shown a warning and moved focus to the missing
                // selection.
                return;
            }

            //待機カーソル
            Cursor.Current = Cursors.WaitCursor;

            //リクエスト状態更新          
            _CommandStart("UPnP ﾙｰﾀｰﾁｪｯｸ");

            //ルータースキャン
            m_UPnP.Setup(listGatewayIP.SelectedItem.ToString(),UPnP.UPnP_MULTICAST_PORT);
            //ルーター情報表示可否
            if (m_UPnP.Enabled == true)
            {
                // After a successful Setup, the header detected for the device is reflected in
                // cmbFormat. Setting SelectedIndex raises cmbFormat_SelectedIndexChanged, which
                // writes the same value back. A header other than these three leaves the combo as
                // it was.
                if (m_UPnP.DeviceHeader == "")
                {
                    cmbFormat.SelectedIndex = 0;
                }
                else if (m_UPnP.DeviceHeader == " ")
                {
                    cmbFormat.SelectedIndex = 1;
                }
                else if (m_UPnP.DeviceHeader == "\t")
                {
                    cmbFormat.SelectedIndex = 2;
                }

                // Same round trip for the newline code through cmbNewLine_SelectedIndexChanged.
                if (m_UPnP.DeviceNewLine == "\r\n")
                {
                    cmbNewLine.SelectedIndex = 0;
                }
                else if (m_UPnP.DeviceNewLine == "\n")
                {
                    cmbNewLine.SelectedIndex = 1;
                }

                // These assignments also raise their change handlers, which store the same values
                // in m_UPnP again. ReciveTime must lie within numRecvTime's 0 to 10000 range, or
                // the Value setter throws ArgumentOutOfRangeException.
                txtPost.Text = m_UPnP.DevicePost;
                numRecvTime.Value = m_UPnP.ReciveTime;
                // The other command buttons are enabled only here, after Setup reports the device
                // as Enabled.
                btnInfo.Enabled = true;
                btnService.Enabled = true;
                btnListNAT.Enabled = true;
                btnSetNAT.Enabled = true;
                btnDelNAT.Enabled = true;
            }

            //ステータスバー更新
            _ShowResults(m_UPnP.LastResultMsg);
            
            //元カーソル
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// 【event】UPnPルーター情報 Click時イベント
        /// </summary>
        /// <param name="sender">元オブジェクト型</param>
        /// <param name="e">イベントパラメタ</param>
        private void btnInfo_Click(object sender, EventArgs e)
        {
            // No _CommonCheck is run here. The button is enabled only after a successful router
            // check, and the dialog receives that same m_UPnP instance.
            FormUPnP_Info f = new FormUPnP_Info();
            f.UPnP_Obj = this.m_UPnP;
            // The dialog is modal, so this form waits until it closes.
            f.ShowDialog();
        }

        /// <summary>
        /// 【event】UPnPサービスデータ Click時イベント
        /// </summary>
        /// <param name="sender">元オブジェクト型</param>
        /// <param name="e">イベントパラメタ</param>
        private void btnService_Click(object sender, EventArgs e)
        {
            //事前チェック
            if (_CommonCheck() != true)
            {
                // Same pre-check as every other network command.
                return;
            }

            //待機カーソル
            Cursor.Current = Cursors.WaitCursor;

            //リクエスト状態更新          
            _CommandStart("UPnP ｻｰﾋﾞｽﾘｸｴｽﾄ");

            //サービスリクエストを取得
            string xmlResult;
            // The outcome reaches the user only through LastResult and LastResultMsg in the status
            // labels.
            m_UPnP.GetRouterInformation(out xmlResult);

            //ステータスバー更新
            _ShowResults(m_UPnP.LastResultMsg);

            //元カーソル
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// 【event】NAT一覧取得 Click時イベント
        /// </summary>
        /// <param name="sender">元オブジェクト型</param>
        /// <param name="e">イベントパラメタ</param>
        private void btnListNAT_Click(object sender, EventArgs e)
        {
            //事前チェック
            if (_CommonCheck() != true)
            {
                return;
            }

            //待機カーソル
            Cursor.Current = Cursors.WaitCursor;

            //リクエスト状態更新          
            _CommandStart("UPnP NAT一覧取得");

            //ルーター一覧を取得
            listNAT.Items.Clear();
            // The list was cleared just before, so a failed request leaves it empty.
            UPnP.UPnP_PortMapping[] ports;
            if (m_UPnP.GetGenericPortMappingEntrys(out ports) == UPnP.UPNP_SUCCESS)
            {
                for (int i=0;i<ports.Length;i++)
                {
                    string temp = ports[i].RemoteHost + " " +
                                  ports[i].ExternalPort.ToString() + " " +
                                  ports[i].Protocol + " " +
                                  ports[i].ClientPort.ToString() + " " +
                                  ports[i].ClientIP + " " +
                                  ports[i].Enabled.ToString() + " " +
                                  ports[i].Description + " " +
                                  ports[i].Duration.ToString();
                    // The items are display strings only; no mapping objects are kept.
                    listNAT.Items.Add(temp);
                }
            }

            //ステータスバー更新
            _ShowResults(m_UPnP.LastResultMsg);

            //元カーソル
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// 【event】NAT設定 Click時イベント
        /// </summary>
        /// <param name="sender">元オブジェクト型</param>
        /// <param name="e">イベントパラメタ</param>
        private void btnSetNAT_Click(object sender, EventArgs e)
        {
            //事前チェック
            if (_CommonCheck() != true)
            {
                return;
            }

            //選択チェック（プロトコル）
            if (cmbProtocol.SelectedIndex == -1)
            {
                // cmbProtocol is editable rather than a DropDownList, so typed text that matches
                // no item leaves SelectedIndex at -1.
                MessageBox.Show("NAT設定:Protocolを選択してください。", "PribeTix - ﾜｰﾆﾝｸﾞ", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                cmbProtocol.Focus();
                return;
            }

            //選択チェック（ポート番号）
            if (numExPort.Value <= 1023)
            {
                // Port numbers of 1023 or below need confirmation, and the default button is No.
                // For example, 80 shows this prompt and only Yes continues; 1024 passes without
                // one.
                DialogResult ret = MessageBox.Show("External PortにRFC規定の標準ﾎﾟｰﾄが設定されています。" +
                                                   Environment.NewLine + Environment.NewLine +
                                                   "ﾎﾟｰﾄ番号に間違いがありませんか？",
                                                   "PribeTix - 確認",
                                                   MessageBoxButtons.YesNo,
                                                   MessageBoxIcon.Question,
                                                   MessageBoxDefaultButton.Button2);
                if (ret == DialogResult.No)
                {
                    numExPort.Focus();
                    return;
                }
            }
            // The internal port goes through the same check as the external port.
            if (numInPort.Value <= 1023)
            {
                DialogResult ret = MessageBox.Show("Internal PortにRFC規定の標準ﾎﾟｰﾄが設定されています。" +
                                                   Environment.NewLine + Environment.NewLine +
                                                   "ﾎﾟｰﾄ番号に間違いがありませんか？",
                                                   "PribeTix - 確認",
                                                   MessageBoxButtons.YesNo,
                                                   MessageBoxIcon.Question,
                                                   MessageBoxDefaultButton.Button2);
                if (ret == DialogResult.No)
                {
                    numInPort.Focus();
                    return;
                }
            }

            //設定チェック
            if (txtNAT.Text == "")
            {
                // The mapping needs a description name; empty text stops the request here.
                MessageBox.Show("NATに設定する名称を設定してください。", "PribeTix - ﾜｰﾆﾝｸﾞ", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                txtNAT.Focus();
                return;
            }

            //待機カーソル
            Cursor.Current = Cursors.WaitCursor;

            //リクエスト状態更新          
            _CommandStart("UPnP NAT設定");

            //処理
            // The internal client is whatever lblMyIP shows, taken from the adapter selected
            // earlier.
            m_UPnP.AddPortMapping(txtNAT.Text,
                                  cmbProtocol.SelectedItem.ToString(),
                                  (int)numExPort.Value, 
                                  lblMyIP.Text, 
                                  (int)numInPort.Value);

            //ステータスバー更新
            _ShowResults(m_UPnP.LastResultMsg);

            //元カーソル
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// 【event】NAT削除 Click時イベント
        /// </summary>
        /// <param name="sender">元オブジェクト型</param>
        /// <param name="e">イベントパラメタ</param>
        private void btnDelNAT_Click(object sender, EventArgs e)
        {
            //事前チェック
            if (_CommonCheck() != true)
            {
                // Deletion works only from entries already fetched with btnListNAT_Click.
                return;
            }

            //NAT設定が一件も無い？
            if (listNAT.Items.Count == 0)
            {
                // An empty list means NAT一覧取得 has not been run, or it returned no mappings.
                MessageBox.Show("NATが１件も登録されていません。", "PribeTix - ﾜｰﾆﾝｸﾞ", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                listNAT.Focus();
                return;
            }

            //削除対象者が存在する？
            if (listNAT.SelectedIndex == -1)
            {
                // A selection is required because the external port and protocol are taken from
                // the selected item.
                MessageBox.Show("NAT設定一覧から削除する設定を選択してください。", "PribeTix - ﾜｰﾆﾝｸﾞ", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                listNAT.Focus();
                return;
            }

            //待機カーソル
            Cursor.Current = Cursors.WaitCursor;

            //リクエスト状態更新          
            _CommandStart("UPnP NAT設定削除");

            //リモートホストを除いた値を切出す
            string[] port = listNAT.SelectedItem.ToString().Split(' ');
            // Field 1 is the external port and field 2 the protocol. For " 30000 TCP ..." this
            // gives 30000 and "TCP". ushort.Parse accepts only 0 to 65535 and throws
            // FormatException on text that is not a number.
            int extPort = ushort.Parse(port[1]);
            // Together with the external port, the protocol is all DeletePortMapping receives.
            string protocol = port[2];

            //処理
            m_UPnP.DeletePortMapping(protocol, extPort);

            //ステータスバー更新
            _ShowResults(m_UPnP.LastResultMsg);

            //元カーソル
            Cursor.Current = Cursors.Default;
        }
        #endregion

        #region 内部処理
        /// <summary>
        /// 共通事前処理
        /// </summary>
        /// <returns>true:継続, false:中断</returns>
        private bool _CommonCheck()
        {
            //ゲートウェイチェック
            if (listGateway.SelectedIndex == -1)
            {
                // The adapter is checked before the gateway address, so the first missing
                // selection is the one reported and focused.
                MessageBox.Show("Gateway接続ｱﾀﾞﾌﾟﾀを選択してください。", "PribeTix - ﾜｰﾆﾝｸﾞ", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                listGateway.Focus();
                return false;
            }

            //IPアドレスチェック
            if (listGatewayIP.SelectedIndex == -1)
            {
                // A gateway address must be selected because the router check passes it to Setup.
                MessageBox.Show("Gateway IP addressを選択してください。", "PribeTix - ﾜｰﾆﾝｸﾞ", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                listGatewayIP.Focus();
                return false;
            }

            // All selections are present, so the caller goes on with its request.
            return true;
        }

        /// <summary>
        /// コマンド開始ステータス表示
        /// </summary>
        /// <param name="Command">コマンド名</param>
        private void _CommandStart(string Command)
        {
            //リクエスト状態更新          
            lblFunction.Text = Command;
            // Clears the previous command's outcome so an old result is not shown while the new
            // request runs.
            lblResult.Text = "";
            lblStatus.Text = "";
        }

        /// <summary>
        /// コマンド終了ステータス表示
        /// </summary>
        /// <param name="sResult">UPnP結果メッセージ</param>
        private void _ShowResults(string sResult)
        {
            //ステータスバー更新
            lblResult.Text = m_UPnP.LastResult.ToString();
            // lblResult shows LastResult as text, while lblStatus shows the message passed in;
            // every caller passes m_UPnP.LastResultMsg.
            lblStatus.Text = sResult;
        }
        #endregion
    }
}
