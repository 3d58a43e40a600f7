/*
 * Drives the administrator's configuration pages and dialogs the way the UI does: load the page,
 * set its controls, then call ExitPage or the OK handler. Most tests then call Restart, which
 * tears the configuration down and initialises it again, so the asserts read values as a fresh
 * Init sees them rather than the objects the page edited. NewConfiguration must run before any
 * page is built, because pages read the shared UarmCfg state when they load. The source dialog
 * test needs no configuration and runs outside Run. The integrity test writes its own hash file
 * instead.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;
using obveza.Logs;
using obveza.Sign;
using obveza.Tools;
using obveza.Transport;
using uarm.Admin;
using uarm.Cfg;
using uarm.Stg;
using uarm.Usr;
using Xunit;
using HashMap = uarm.Cfg.HashMap;

namespace galvafen.Tests
{
    /// <summary>
    /// The save paths behind the administrator's pages, driven as the pages are: LoadPage, the
    /// boxes, ExitPage, each on a root of its own.
    /// </summary>
    public class AdminTests : TestRoot
    {
        /// <summary>A configuration as install leaves it: defaults with the gate "obveza".</summary>
        private static void NewConfiguration()
        {
            // Passing the reason string as the assertion message makes a failed Init report why it
            // failed.
            Assert.True(UarmCfg.Init(Directory.CreateDirectory(UarmCfg.Directories.Common.Cfg).FullName, out string reason), reason);
        }

        /// <summary>
        /// Used between saving and asserting, so a value that only lived in memory would fail the
        /// check.
        /// </summary>
        private static void Restart()
        {
            UarmCfg.Done();
            UarmCfg.Init();
        }

        [Fact]
        public void MainPageSettingsAndAGateDeletionAreInTheFileAfterARestart() => Run(() =>
        {
            NewConfiguration();
            var page = new MainCfgPage();
            page.LoadPage();
            // A page that was just loaded reports no changes, so the true result after the edits
            // comes only from those edits.
            Assert.False(page.HasChanges());
            Assert.Equal("obveza", page.lvGates.Items[0].Text);
            page.tbUis.Text = "4525000000";
            page.tbKeyOID.Text = "1.2.643.2.2.34.6";
            page.nudCertCheckPeriod.Value = 10;
            page.nudParallelism.Value = 4;
            Assert.True(page.HasChanges());
            // ExitPage returns true only when the page accepts its values; the values set above
            // reach the restarted configuration only through this call.
            Assert.True(page.ExitPage());
            // DeleteGate is static and runs after ExitPage; the empty gate list after the restart
            // shows that the deletion was stored.
            MainCfgPage.DeleteGate("obveza");

            Restart();
            Assert.Equal("4525000000", UarmCfg.ClientInfo.Uis);
            Assert.Equal("1.2.643.2.2.34.6", UarmCfg.OIDPrm.KeyOID);
            Assert.Equal(10, UarmCfg.OIDPrm.CertCheckPeriod);
            // MaxDegreeOfParallelism is a string, so the numeric control's value 4 comes back as
            // "4".
            Assert.Equal("4", UarmCfg.MaxDegreeOfParallelism);
            Assert.Empty(UarmCfg.GatePrmList);
        });

        [Fact]
        public void ExitPageListsAnUnsetUisAsAFinding() => Run(() =>
        {
            NewConfiguration();
            var page = new ExitCfgPage();
            page.LoadPage();
            // Single throws unless the exit page holds exactly one ListView, so a second list on
            // the page would fail this test.
            ListView findings = page.Controls.OfType<ListView>().Single();
            // A fresh configuration leaves Uis empty, so a finding whose text names the client's
            // УИС is expected.
            Assert.Contains(findings.Items.Cast<ListViewItem>(), i => i.Text.Contains("УИС клиента"));
        });

        [Fact]
        public void SvkPageSavesTheGateLinkAndRefusesAnIncompleteOneForAnSvkGate() => Run(() =>
        {
            NewConfiguration();
            // The cast reaches the gate's SvkParameters, envelope and pointInterface, which the
            // pages edit in place.
            var gate = (UarmCfg.GatePrm)UarmCfg.GatePrmList[0];
            var page = new SvkCfgPage { CfgSection = gate };
            page.LoadPage();
            // Relies on the protocol combo's items following the order of the Protocol enum.
            page.cbProtocol.SelectedIndex = (int)Protocol.MQ;
            page.tbServer.Text = "127.0.0.1";
            page.tbPort.Text = "1414";
            page.tbChannel.Text = "SVK.CHANNEL";
            page.tbManager.Text = "QM1";
            page.tbQueueTo.Text = "OUT";
            page.cbUseAppAuth.Checked = true;
            page.tbAppUser.Text = "user";
            page.tbAppPsw.Text = "пароль";
            page.cbNetAuth.Checked = true;
            page.tbNetServer.Text = "auth.local";
            Assert.True(page.HasChanges());

            // The receive queue is missing: an SVK gate is not saved, a folder gate is.
            gate.pointInterface.interfaceCOI = InterfaceType.SVK_MQ;
            // Once ExitPage refuses, the gate's SvkParameters keep their earlier server, so
            // nothing from the page has been applied.
            Assert.False(page.ExitPage());
            Assert.NotEqual("127.0.0.1", gate.SvkParameters.Server);
            gate.pointInterface.interfaceCOI = InterfaceType.File;
            // The same page content is accepted once the gate's bank interface is a folder.
            Assert.True(page.ExitPage());

            // On the service envelope page, the fixed priority alone is a change to save.
            gate.envelope.From = "uic:4525000000";
            var envelopePage = new SECfgPage { CfgSection = gate };
            envelopePage.LoadPage();
            // Setting envelope.From before LoadPage keeps the freshly loaded page free of changes.
            Assert.False(envelopePage.HasChanges());
            ((CheckBox)envelopePage.Controls.Find("cbPriority", true).Single()).Checked ^= true;
            Assert.True(envelopePage.HasChanges());
            // The gate is saved first and the whole configuration after it, before the restart
            // re-reads them.
            gate.Save();
            UarmCfg.SaveConfiguration();

            Restart();
            SvkConfig svk = ((UarmCfg.GatePrm)UarmCfg.GatePrmList[0]).SvkParameters;
            Assert.Equal(Protocol.MQ, svk.Protocol);
            // The address is composed from the fields saved through the page: server and port,
            // then channel, manager and send queue, then empty trailing segments.
            Assert.Equal("svk-mq://127.0.0.1:1414/SVK.CHANNEL/QM1/OUT//", svk.mqAdrTo());
            // The password typed in Cyrillic comes back intact through DecodedAppPsw after the
            // restart.
            Assert.Equal("пароль", svk.DecodedAppPsw);
            Assert.True(svk.NetworkAuthenticationParameters.NetAuth);
            Assert.Equal("auth.local", svk.NetworkAuthenticationParameters.NetServer);
        });

        [Fact]
        public void SourceDialogBuildsFolderQueueAndAmqpAddresses()
        {
            var dlg = new SourceEditDialog();
            dlg.SetSourceInterfaceType(InterfaceType.File);
            // A null address starts the dialog with empty fields for the chosen interface.
            dlg.ParseUriToUi(null);
            dlg.tbFolder.Text = "/tmp/Клиент";
            Assert.True(dlg.BuildUri());
            // The folder path becomes a file URI, and OriginalString keeps the Cyrillic name
            // unescaped.
            Assert.Equal("file:///tmp/Клиент", dlg.GetUriOrDefault().OriginalString);

            dlg.SetSourceInterfaceType(InterfaceType.MQ);
            // The wmq address is split into host mq1, port 1415, channel CH, manager QM and queue
            // IN. Changing only the queue rebuilds the same address ending in OUT.
            dlg.ParseUriToUi(new Uri("wmq://mq1:1415/CH/QM/IN"));
            Assert.Equal("QM", dlg.tbMqManager.Text);
            dlg.tbMqQueue.Text = "OUT";
            Assert.True(dlg.BuildUri());
            Assert.Equal("wmq://mq1:1415/CH/QM/OUT", dlg.GetUriOrDefault().OriginalString);
            dlg.tbMqChannel.Text = "";
            // With the channel empty, BuildUri refuses to build an MQ address.
            Assert.False(dlg.BuildUri());

            // With the second argument true, entering only host and queue yields an amqps address
            // on port 5671.
            dlg.SetSourceInterfaceType(InterfaceType.Amqp, true);
            dlg.ParseUriToUi(null);
            dlg.tbAmqpHost.Text = "broker";
            dlg.tbAmqpQueue.Text = "q";
            Assert.True(dlg.BuildUri());
            Assert.Equal("amqps://broker:5671/q", dlg.GetUriOrDefault().OriginalString);
            dlg.tbAmqpHost.Text = dlg.tbAmqpQueue.Text = "";
            // Clearing both AMQP fields is accepted, and the dialog then yields no address at all.
            Assert.True(dlg.BuildUri());
            Assert.Null(dlg.GetUriOrDefault());
        }

        [Fact]
        public void LogParametersPageSendsTheLogToTheSyslogServer() => Run(() =>
        {
            NewConfiguration();
            // Opened as install opens it (recovery state: no log.hash yet).
            LogHash.IsAIBRecoveryState = true;
            Assert.Null(ObvezaLog.Init(new HashedMainLogsDirectory(Directory.CreateDirectory(UarmCfg.Directories.Common.Log).FullName), "galvafen", "galvafen tests"));
            // Binding to port 0 lets the system choose a free loopback port, which is then entered
            // on the page.
            using (var udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                // Without the timeout, Receive in the loop below would block forever if no
                // datagram arrived. With it, Receive throws after 15 s.
                udp.Client.ReceiveTimeout = 15000;
                var page = new LogPrmCfgPage();
                page.LoadPage();
                page.cbSysLog.Checked = true;
                page.tbSysLogHost.Text = "127.0.0.1";
                page.nudSysLogPort.Value = ((IPEndPoint)udp.Client.LocalEndPoint).Port;
                Assert.True(page.ExitPage());

                // The log thread may write the "host:" record before the syslog thread is up, so a record printed after is awaited.
                ObvezaLog.Print(LogMsgTypes.Info, "тест", "после настройки");
                var from = new IPEndPoint(IPAddress.Any, 0);
                // Every datagram that lacks the marker text is discarded; the loop ends at the
                // first record printed after the settings were saved.
                while (!Encoding.UTF8.GetString(udp.Receive(ref from)).Contains("после настройки")) { }
            }
            // The log is shut down before the restart so the configuration can be re-read cleanly.
            ObvezaLog.Done();
            Restart();
            Assert.True(UarmCfg.LogParams.useSysLog);
            // Only the checkbox, host and port were set, so "udp" is the protocol the page saved
            // on its own.
            Assert.Equal("udp", UarmCfg.LogParams.sysLogProtocol);
        });

        [Fact]
        public void UserDialogAddsAnAibAndChangesAFullName() => Run(() =>
        {
            // The first start registers the OS user as administrator; the next one signs them in.
            NewConfiguration();
            UarmStg.Create(UarmCfg.Directories.Common.Bin);
            UarmStg.InitInternalStg();
            // The OS user is added as administrator; AddUser returns 1 here.
            Assert.Equal(1, uarmUsr.AddUser(new UserInfo { UserName = uarmUsr.UserName, FullName = "Администратор", Role = UserRole.Administrator }));
            UarmStg.Done(null);
            UarmStg.Create(UarmCfg.Directories.Common.Bin);
            UarmStg.InitInternalStg();
            // After the storage is reopened, Init(false) returns an empty result for the
            // registered administrator.
            Assert.Empty(uarmUsr.Init(false));

            var add = new UserDialog(false, "Добавление");
            add.UI = new UserInfo { Role = UserRole.AIB };
            add.tbUserName.Text = "aib";
            add.tbFullName.Text = "Безопасник";
            // The test expects index 1 of the role combo to give the AIB role, as the later check
            // of aib.Role confirms.
            add.cbRole.SelectedIndex = 1;
            // The OK handler is called directly with a null sender; it copies the boxes into
            // add.UI, which AddUser then stores.
            add.bOK_Click(null, EventArgs.Empty);
            Assert.Equal(1, uarmUsr.AddUser(add.UI, true));

            var edit = new UserDialog(true, "Редактирование");
            // The user typed as "aib" is fetched as "AIB", and the dialog's UI object is replaced
            // before any OK.
            edit.UI = uarmUsr.GetUser("AIB", false);
            // In edit mode the role box is disabled, so setting SelectedIndex below does not
            // change the role.
            Assert.False(edit.cbRole.Enabled);
            edit.tbUserName.Text = edit.UI.UserName;
            edit.tbFullName.Text = "Петров";
            edit.cbRole.SelectedIndex = 1;
            edit.bOK_Click(null, EventArgs.Empty);
            Assert.True(uarmUsr.UpdUser(edit.UI));
            // OldFullName keeps the full name the user had before the OK, while UI now carries the
            // new one.
            Assert.Equal("Безопасник", edit.OldFullName);

            UserInfo aib = uarmUsr.GetUser("AIB");
            Assert.Equal(UserRole.AIB, aib.Role);
            Assert.Equal("Петров", aib.FullName);
            // The storage is closed before Run ends.
            UarmStg.Done(null);
        });

        [Fact]
        public void IntegrityPageListsEachFileAndFlagsAChangedOne() => Run(() =>
        {
            string xsd = Directory.CreateDirectory(UarmCfg.Directories.Common.Xsd).FullName;
            File.WriteAllText(Path.Combine(xsd, "a.xsd"), "<schema/>");
            // Deleting any existing hash file leaves exactly the two entries added below.
            File.Delete(Path.Combine(UarmCfg.Directories.Common.Bin, "uarm.hash"));
            var hm = new HashMap(Path.Combine(UarmCfg.Directories.Common.Bin, "uarm.hash"));
            // Keys are relative paths built from HashMap's folder names; each is hashed at its
            // place under the installation root.
            foreach (string f in new[] { Path.Combine(HashMap.Bin, "uarmAdmin.dll"), Path.Combine(HashMap.Xsd, "a.xsd") })
                hm[f] = HashProxy.HashFile(Path.Combine(UarmCfg.Directories.Root, f));
            hm.Save();

            var page = new IntegrityCfgPage();
            page.LoadPage();
            // Both listed files match their stored hashes, in the order they were added.
            Assert.Equal(new[] { "OK", "OK" }, page.lvFiles.Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text));

            // Appending a single space changes the file's content and so its hash.
            File.AppendAllText(Path.Combine(xsd, "a.xsd"), " ");
            // CheckSoftware re-runs the check on the page already loaded; only the changed schema
            // loses its OK.
            page.CheckSoftware();
            Assert.Equal("OK", page.lvFiles.Items[0].SubItems[1].Text);
            Assert.Equal("a.xsd", page.lvFiles.Items[1].Text);
            Assert.NotEqual("OK", page.lvFiles.Items[1].SubItems[1].Text);
        });
    }
}
