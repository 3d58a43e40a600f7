/*
 * Shows a configuration check report, with an exit button, as a settings page. Each LoadPage
 * clears the list, checks the general settings, then checks every gate in UarmCfg.GatePrmList.
 * checkGateConfig runs the send, receive, client-resource, signer and envelope checks in that
 * order. Those checks share two ref values: the last problem row added, and the traffic-light
 * index the gate's header row gets at the end. Directory paths go through checkResource, which
 * rates each one green (2) or red (0).
 */
using System;
using System.Collections.Generic;
using System.IO;

using obveza.Transport;
using obveza.Logs;

using uarm.Cfg;
using uarm.Usr;
using uarm.Logs.UI;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;


namespace uarm.Admin
{
    public class ExitCfgPage : ConfigPage
    {
        private ListView lvChkResult;
        private ColumnHeader chCfg;
        private ColumnHeader chResult;
        /// <summary>
        /// Holds three blank 16x16 images keyed red, yellow and green, so an image index of 0, 1 or
        /// 2 on a row picks the traffic-light colour.
        /// </summary>
        private ImageList il1;
        private System.ComponentModel.IContainer components;
        private Button bExit;
        private readonly string pageName = "Завершение работы";
        private readonly string shortPageName = "Выход";

        public ExitCfgPage()
        {
            InitializeComponent();
            // Font adaptation runs after InitializeComponent, because the controls must already
            // exist.
            AdaptFontSize();
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ExitCfgPage));
            this.bExit = new System.Windows.Forms.Button();
            this.lvChkResult = new ListView();
            this.chCfg = new ColumnHeader();
            this.chResult = new ColumnHeader();
            this.il1 = new System.Windows.Forms.ImageList(this.components);
            this.SuspendLayout();
            // 
            // bExit
            // 
            this.bExit.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
            this.bExit.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bExit.Location = new System.Drawing.Point(387, 259);
            this.bExit.Name = "bExit";
            this.bExit.Size = new System.Drawing.Size(100, 30);
            this.bExit.TabIndex = 0;
            this.bExit.Text = "Выход";
            this.bExit.UseVisualStyleBackColor = true;
            this.bExit.Click += new System.EventHandler(this.bExit_Click);
            // 
            // lvChkResult
            // 
            this.lvChkResult.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.lvChkResult.Columns.AddRange(new ColumnHeader[] {
            this.chCfg,
            this.chResult});
            this.lvChkResult.FullRowSelect = true;
            this.lvChkResult.GridLines = true;
            this.lvChkResult.Location = new System.Drawing.Point(10, 10);
            this.lvChkResult.Name = "lvChkResult";
            this.lvChkResult.Size = new System.Drawing.Size(477, 239);
            this.lvChkResult.SmallImageList = this.il1;
            this.lvChkResult.TabIndex = 1;
            this.lvChkResult.UseCompatibleStateImageBehavior = false;
            this.lvChkResult.View = System.Windows.Forms.View.Details;
            // 
            // chCfg
            // 
            this.chCfg.Text = "";
            this.chCfg.Width = 252;
            // 
            // chResult
            // 
            this.chResult.Text = "";
            this.chResult.Width = 215;
            // 
            // il1
            // 
            for (int i = 0; i < 3; i++) this.il1.Images.Add(new System.Drawing.Bitmap(16, 16)); // пустые заготовки картинок светофора
            this.il1.TransparentColor = System.Drawing.Color.Transparent;
            this.il1.Images.SetKeyName(0, "state_red.ico");
            this.il1.Images.SetKeyName(1, "state_yel.ico");
            this.il1.Images.SetKeyName(2, "state_green.ico");
            // 
            // ExitCfgPage
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.lvChkResult);
            this.Controls.Add(this.bExit);
            this.MinimumSize = new System.Drawing.Size(500, 300);
            this.Name = "ExitCfgPage";
            this.Size = new System.Drawing.Size(500, 300);
            this.ResumeLayout(false);

        }
        #endregion


        private void bExit_Click(object sender, EventArgs e)
        {
            // The log form is stopped before Application.Exit so it is shut down before the
            // message loops end.
            LogFormRev3.Stop();
            Application.Exit();
        }

        /// <summary>
        /// Fills the General section, then the exchange-points section, which has one block per
        /// gate. Each block ends with an empty row as a separator.
        /// </summary>
        private void checkConfig()
        {
            // какие-то общие настройки
            string str = "ОБЩИЕ";
            // lvi starts as the header row. Each failed check below replaces it with a red problem
            // row.
            ListViewItem lvi = lvChkResult.Items.Add(str);
            lvi.Font = new Font(lvi.Font, FontStyle.Bold);
            lvi.BackColor = SystemColors.ControlLight;

            // A null UIS counts as empty. Surrounding spaces are ignored, so " 1234567890 " passes
            // and "123" fails.
            if ((UarmCfg.ClientInfo.Uis ?? "").Trim().Length != 10)
                lvi = lvChkResult.Items.Add("  \"УИС клиента\" должно содержать 10 символов", 0);

            if (string.IsNullOrEmpty(UarmCfg.Directories.Common.Tmp))
                lvi = lvChkResult.Items.Add("  \"Каталог временных файлов\" не заполнен", 0);
            else if (!Directory.Exists(UarmCfg.Directories.Common.Tmp))
                lvi = lvChkResult.Items.Add("  Каталог временных файлов не существует: " +
                    UarmCfg.Directories.Common.Tmp, 0);

            if (string.IsNullOrEmpty(UarmCfg.OIDPrm.KeyOID))
                lvi = lvChkResult.Items.Add("  Не указан OID ключа для загрузки", 0);

            // The row is added without an image index, so an index of -1 means lvi is still the
            // header and no problem row was added. In that case the header turns green with "OK".
            // If a problem was found, the header keeps no icon.
            if (lvi.ImageIndex == -1) // ничего не добавилось
            {
                lvi.ImageIndex = 2;
                lvi.SubItems.Add("OK");
            }

            lvChkResult.Items.Add("");

            // настройки точек обмена
            str = "ТОЧКИ ОБМЕНА";
            lvi = lvChkResult.Items.Add(str);
            lvi.Font = new Font(lvi.Font, FontStyle.Bold);
            lvi.BackColor = SystemColors.ControlLight;

            foreach (UarmCfg.GatePrm gatePrm in UarmCfg.GatePrmList)
                checkGateConfig(gatePrm);
        }

        /// <summary>
        /// Adds a bold header row for the gate, starting yellow. An inactive gate stops after one
        /// note and keeps the yellow header.
        /// </summary>
        private void checkGateConfig(UarmCfg.GatePrm gate_prm)
        {
            ListViewItem lvi = lvChkResult.Items.Add(" " + gate_prm.Name + " (" + gate_prm.description + ")", 1);
            lvi.Font = new Font(lvi.Font, FontStyle.Bold);
            lvi.BackColor = SystemColors.ControlLight;

            // Stays null only if no sub-check adds a row. Every problem or warning row, including
            // an "inactive" note for the send or receive side, makes it non-null.
            ListViewItem res_lvi = null;
            if (!gate_prm.active)
            {
                lvChkResult.Items.Add("  Точка неактивна", 1);
                lvChkResult.Items.Add("");
                return;
            }
            // цвета светофора: 2=GREEN, 1=YELLOW, 0=RED
            int red = 1;

            // шлюз отправки
            if (gate_prm.pointInterface.SndActive)
            {
                // Sub-checks set red to 0 only on errors. Warnings add a row but leave red at 1.
                // Example: only the overwrite flag is set, so res_lvi is non-null, red stays 1,
                // and the header turns yellow. If CliDir is also missing, red becomes 0 and the
                // header turns red.
                checkSendGateConfig(gate_prm, ref res_lvi, ref red);
            }
            else res_lvi = lvChkResult.Items.Add("  Шлюз отправки неактивен", 1);

            // шлюз приема
            if (gate_prm.pointInterface.RcvActive)
            {
                checkReceiveGateConfig(gate_prm, ref res_lvi, ref red);
            }
            else res_lvi = lvChkResult.Items.Add("  Шлюз приема неактивен", 1);

            // ресурсы клиента
            checkClentResourcesConfig(gate_prm, ref res_lvi, ref red);

            // подписанты
            checkSignaturaConfig(gate_prm, ref res_lvi, ref red);

            // конверт
            checkEnvelopeConfig(gate_prm, ref res_lvi, ref red);

            // резолюция
            if (res_lvi == null)
            {
                // Green and "OK" only when every sub-check added nothing.
                lvi.ImageIndex = 2;
                lvi.SubItems.Add("OK");
            }
            else lvi.ImageIndex = red;

            lvChkResult.Items.Add("");
        }

        /// <summary>
        /// Checks the error and info directories, and only when the client side of the gate is
        /// file-system based. The rejected-files directory is checked whenever either direction is
        /// active. The error-messages directory is checked only if MakeErrMsg is set. The info
        /// directory is checked only when receiving.
        /// </summary>
        private void checkClentResourcesConfig(UarmCfg.GatePrm gate_prm, ref ListViewItem lvi, ref int red)
        {
            if (gate_prm.pointInterface.SndActive || gate_prm.pointInterface.RcvActive)
            {
                if (gate_prm.pointInterface.interfaceClient == InterfaceType.FS)
                {
                    string msg = null;
                    int res = checkResource(gate_prm.pointInterface.ErrDir, out msg);
                    if (res != 2)
                    {
                        // checkResource returns 0 or 2, and this branch excludes 2, so red is set
                        // to 0 here.
                        red = res;
                        lvi = lvChkResult.Items.Add("  Каталог забракованных: " + gate_prm.pointInterface.ErrDir, res);
                        lvi.SubItems.Add(msg);
                    }
                }
            }

            if (gate_prm.pointInterface.SndActive || gate_prm.pointInterface.RcvActive)
            {
                if (gate_prm.pointInterface.interfaceClient == InterfaceType.FS && gate_prm.pointInterface.MakeErrMsg)
                {
                    string msg = null;
                    int res = checkResource(gate_prm.pointInterface.MsgErrDir, out msg);
                    if (res != 2)
                    {
                        red = res;
                        lvi = lvChkResult.Items.Add("  Сообщения об ошибках: " + gate_prm.pointInterface.MsgErrDir, res);
                        lvi.SubItems.Add(msg);
                    }
                }
            }

            if (gate_prm.pointInterface.RcvActive)
            {
                if (gate_prm.pointInterface.interfaceClient == InterfaceType.FS)
                {
                    string msg = null;
                    int res = checkResource(gate_prm.pointInterface.InfoDir, out msg);
                    if (res != 2)
                    {
                        red = res;
                        lvi = lvChkResult.Items.Add("  Сообщения ИНФО: " + gate_prm.pointInterface.InfoDir, res);
                        lvi.SubItems.Add(msg);
                    }
                }
            }
        }

        /// <summary>
        /// Checks the send-side paths. CliDir is checked when the client interface is FS, OutDir
        /// when the COI interface is FS.
        /// </summary>
        private void checkSendGateConfig(UarmCfg.GatePrm gate_prm, ref ListViewItem lvi, ref int red)
        {
            if (gate_prm.pointInterface.interfaceClient == InterfaceType.FS)
            {
                string msg = null;
                int res = checkResource(gate_prm.pointInterface.CliDir, out msg);
                if (res != 2)
                {
                    red = res;
                    lvi = lvChkResult.Items.Add("  Входной ресурс: " + gate_prm.pointInterface.CliDir, res);
                    lvi.SubItems.Add(msg);
                }
            }

            if (gate_prm.pointInterface.interfaceCOI == InterfaceType.FS)
            {
                string msg;
                int res = checkResource(gate_prm.pointInterface.OutDir, out msg);
                if (res != 2)
                {
                    red = res;
                    lvi = lvChkResult.Items.Add("  Выходной ресурс: " + gate_prm.pointInterface.OutDir, res);
                    lvi.SubItems.Add(msg);
                }

                // Overwriting sent files is a yellow warning: it adds a row but leaves red
                // unchanged.
                if (gate_prm.pointInterface.OutOverwrite)
                    lvi = lvChkResult.Items.Add("  Установлен признак перезаписи отправляемых файлов", 1);
            }

            string defSndDir = gate_prm.pointInterface.getDefaultSndDir(gate_prm.Name);
            // SndDir is validated only when it is set and differs from the default that
            // getDefaultSndDir builds from the gate name. An empty value or the default path
            // passes unchecked.
            if (!string.IsNullOrEmpty(gate_prm.pointInterface.SndDir) && gate_prm.pointInterface.SndDir != defSndDir)
            {
                string msg;
                int res = checkResource(gate_prm.pointInterface.SndDir, out msg);
                if (res != 2)
                {
                    red = res;
                    lvi = lvChkResult.Items.Add("  Каталог для ЭС, подготовленных к отправке в ЦОИ: " + gate_prm.pointInterface.SndDir, res);
                    lvi.SubItems.Add(msg);
                }
            }
        }

        /// <summary>
        /// IncDir is checked when the COI side is FS. RcvDir and the overwrite warning apply only
        /// when the client side is also FS.
        /// </summary>
        private void checkReceiveGateConfig(UarmCfg.GatePrm gate_prm, ref ListViewItem lvi, ref int red)
        {
            if (gate_prm.pointInterface.interfaceCOI == InterfaceType.FS)
            {
                string msg;
                int res = checkResource(gate_prm.pointInterface.IncDir, out msg);
                if (res != 2)
                {
                    red = res;
                    lvi = lvChkResult.Items.Add("  Входной ресурс: " + gate_prm.pointInterface.IncDir, res);
                    lvi.SubItems.Add(msg);
                }

                if (gate_prm.pointInterface.interfaceClient == InterfaceType.FS)
                {
                    res = checkResource(gate_prm.pointInterface.RcvDir, out msg);
                    if (res != 2)
                    {
                        red = res;
                        lvi = lvChkResult.Items.Add("  Выходной ресурс: " + gate_prm.pointInterface.RcvDir, res);
                        lvi.SubItems.Add(msg);
                    }

                    if (gate_prm.pointInterface.RcvOverwrite)
                        lvi = lvChkResult.Items.Add("  Установлен признак перезаписи принимаемых файлов", 1);
                }
            }
        }

        /// <summary>
        /// Empty OID lists for forming or checking ZK and KA are yellow warnings. A missing
        /// recipient key OID, checked only for sending, is the one red error here.
        /// </summary>
        private void checkSignaturaConfig(UarmCfg.GatePrm gate_prm, ref ListViewItem lvi, ref int red)
        {
            if (gate_prm.pointInterface.SndActive)
            {
                if (string.IsNullOrEmpty(gate_prm.signatura.ZKSignOIDs))
                    lvi = lvChkResult.Items.Add("  Список OID для формирования ЗК пуст", 1);

                if (string.IsNullOrEmpty(gate_prm.signatura.KASignOIDs))
                    lvi = lvChkResult.Items.Add("  Список OID для формирования КА пуст", 1);

                if (string.IsNullOrEmpty(gate_prm.signatura.CryptOID))
                {
                    red = 0;
                    lvi = lvChkResult.Items.Add("  Не указан OID ключа получателя", 0);
                }
            }

            if (gate_prm.pointInterface.RcvActive)
            {
                if (string.IsNullOrEmpty(gate_prm.signatura.ZKCheckOIDs))
                    lvi = lvChkResult.Items.Add("  Список OID для проверки ЗК пуст", 1);

                if (string.IsNullOrEmpty(gate_prm.signatura.KACheckOIDs))
                    lvi = lvChkResult.Items.Add("  Список OID для проверки КА пуст", 1);
            }
        }

        /// <summary>
        /// Gathers envelope errors in a local row and writes to the shared lvi and red only if at
        /// least one error was found. The last error row added becomes lvi.
        /// </summary>
        private void checkEnvelopeConfig(UarmCfg.GatePrm gate_prm, ref ListViewItem lvi, ref int red)
        {
            ListViewItem err_lvi = null;
            if (gate_prm.pointInterface.SndActive)
            {
                if (string.IsNullOrEmpty(gate_prm.envelope.From))
                    err_lvi = lvChkResult.Items.Add("  СК: Не указан адрес отправителя (АРМ)", 0);

                if (string.IsNullOrEmpty(gate_prm.envelope.To))
                    err_lvi = lvChkResult.Items.Add("  СК: Не указан адрес получателя (ЦОИ)", 0);

                if (string.IsNullOrEmpty(gate_prm.envelope.MessageType))
                    err_lvi = lvChkResult.Items.Add("  СК: Не указан тип сообщений", 0);

                // Priority is required only when PriorityFixed is set.
                if (gate_prm.envelope.PriorityFixed && string.IsNullOrEmpty(gate_prm.envelope.Priority))
                    err_lvi = lvChkResult.Items.Add("  СК: Не указан приоритет сообщений", 0);
            }

            if (err_lvi != null)
            {
                lvi = err_lvi;
                red = 0;
            }
        }


        /// <summary>
        /// Returns 2 (green) when the path exists as a directory, otherwise 0 (red), with the
        /// reason in msg.
        /// </summary>
        private int checkResource(string path, out string msg)
        {
            msg = null;
            try
            {
                if (string.IsNullOrEmpty(path))
                    msg = "Пустое значение";
                else
                {
                    // The path is parsed as an absolute URI, and LocalPath turns it into a
                    // file-system path, so a plain "C:\data" works. A string Uri cannot parse,
                    // such as a relative path, throws, and the exception message becomes the row's
                    // text.
                    Uri uri = new Uri(path);
                    DirectoryInfo di = new DirectoryInfo(uri.LocalPath);
                    if (!di.Exists)
                        msg = "Каталог не существует";
                }
            }
            catch (Exception e)
            {
                msg = e.Message;
            }

            return (msg == null) ? 2 : 0;
        }


        /// <summary>
        /// Clearing first keeps results from an earlier load from piling up. The report is rebuilt
        /// from the current settings every time.
        /// </summary>
        public override bool LoadPage()
        {
            lvChkResult.Items.Clear();

            checkConfig();

            return true;
        }

        public override string PageName
        {
            get { return pageName; }
        }

        public override string labelText
        {
            get { return shortPageName; }
        }
    }
}
