/*
 * Tests configuration, user storage, the software check and message numbering by calling UarmCfg,
 * UarmStg, uarmUsr, SoftwareCheck and UarmSeq directly, often changing their files on disk between
 * calls and checking how the next start reacts. User tests open storage with UarmStg.Create then
 * InitInternalStg and close it with UarmStg.Done; SeedUsers returns with storage still open, so
 * each caller closes it.
 */
using System;
using System.IO;
using System.Text;
using obveza.Tools;
using uarm.Cfg;
using uarm.Common.Tools;
using uarm.Stg;
using uarm.Usr;
using Xunit;

namespace galvafen.Tests
{
    /// <summary>
    /// Configuration, users, software check and message numbers, each on a root of its own.
    /// </summary>
    public class CoreTests : TestRoot
    {
        /// <summary>
        /// Read on each use, so it follows the directories UarmCfg currently holds rather than a
        /// value captured once.
        /// </summary>
        private static string Cfg => UarmCfg.Directories.Common.Cfg;

        [Fact]
        public void ConfigurationWrittenAtInstallKeepsItsValuesAtTheNextStart() => Run(() =>
        {
            Directory.CreateDirectory(Cfg);
            Assert.True(UarmCfg.Init(Cfg, out string msg), msg);
            Assert.True(File.Exists(Path.Combine(Cfg, "arm.cfg")));
            var gate = (UarmCfg.GatePrm)Assert.Single(UarmCfg.GatePrmList);
            Assert.Equal("file://" + Path.Combine(UarmCfg.Directories.Root, "Exg", "cli"), gate.pointInterface.CliDir);

            UarmCfg.ClientInfo.Uis = "4525000000";
            UarmCfg.OIDPrm.KeyOID = "1.3.6.1.4.1.3670.5.10.15";
            gate.pointInterface.CliDir = "file:///tmp/Клиент";
            gate.pointInterface.interfaceClient = InterfaceType.Amqp;
            // The gate is saved, then the whole configuration, and Done is called before Init, so
            // the asserts below read values reloaded from disk.
            gate.Save();
            UarmCfg.SaveConfiguration();
            UarmCfg.Done();

            UarmCfg.Init();
            Assert.Equal("4525000000", UarmCfg.ClientInfo.Uis);
            Assert.Equal("1.3.6.1.4.1.3670.5.10.15", UarmCfg.OIDPrm.KeyOID);
            gate = (UarmCfg.GatePrm)Assert.Single(UarmCfg.GatePrmList);
            Assert.Equal("file:///tmp/Клиент", gate.pointInterface.CliDir);
            Assert.Equal(InterfaceType.Amqp, gate.pointInterface.interfaceClient);
            // Changed must be false after reload, so the saved and loaded values compare equal.
            Assert.False(gate.Changed());
        });

        [Fact]
        public void ConfigurationHashCheckFailsAfterOneChangedByte() => Run(() =>
        {
            Directory.CreateDirectory(Cfg);
            UarmCfg.Init(Cfg, out _);
            UarmCfg.ClientInfo.Uis = "4525000000";
            UarmCfg.SaveConfiguration();
            // Must not throw here: this is the check that passes on the file as just saved.
            UarmCfg.CheckHashCfg();

            string file = Path.Combine(Cfg, "arm.cfg");
            byte[] data = File.ReadAllBytes(file);
            // Overwrites the tenth character of the stored UIS, so 4525000000 becomes 4525000001
            // on disk while the stored hash stays as it was.
            data[Encoding.UTF8.GetString(data).IndexOf("4525000000") + 9] = (byte)'1';
            File.WriteAllBytes(file, data);
            Assert.ThrowsAny<ApplicationException>(() => UarmCfg.CheckHashCfg());
        });

        /// <summary>
        /// First start seeds the OS user as administrator; at the next start the administrator adds
        /// an operator the way UserCfgPage does; then both are found.
        /// </summary>
        private static void SeedUsers()
        {
            string bin = UarmCfg.Directories.Common.Bin;
            UarmStg.Create(bin);
            UarmStg.InitInternalStg();
            // AddUser returns 1 when the user is added.
            Assert.Equal(1, uarmUsr.AddUser(new UserInfo { UserName = uarmUsr.UserName, FullName = "Администратор", Role = UserRole.Administrator }));
            UarmStg.Done(null);

            UarmStg.Create(bin);
            UarmStg.InitInternalStg();
            // Init(false) returns the names of records that fail their check, so an empty result
            // means the table is intact.
            Assert.Empty(uarmUsr.Init(false));
            Assert.Equal(1, uarmUsr.AddUser(new UserInfo { UserName = "oper", FullName = "Оператор", Role = UserRole.uarmOPER }, true));
            uarmUsr.Done();
            UarmStg.Done(null);

            UarmStg.Create(bin);
            UarmStg.InitInternalStg();
        }

        [Fact]
        public void UsersAddedByAdministratorAreFoundWithTheirRoles() => Run(() =>
        {
            SeedUsers();
            Assert.Empty(uarmUsr.Init(false));
            Assert.Equal(UserRole.Administrator, uarmUsr.Role);
            // The user added as "oper" with role uarmOPER is expected back under "OPER" with role
            // Operator.
            Assert.Equal(UserRole.Operator, uarmUsr.GetUser("OPER").Role);
            Assert.Equal(2, uarmUsr.GetUsers().Length);
            UarmStg.Done(null);
        });

        [Fact]
        public void ChangedUserRecordIsReportedByName() => Run(() =>
        {
            SeedUsers();
            // SeedUsers leaves storage open; it is closed before the record file is edited
            // underneath it.
            UarmStg.Done(null);
            string file = Path.Combine(UarmCfg.Directories.Common.UsrStg, "usr", "usr.rec");
            Encoding cp1251 = Encoding.GetEncoding(1251);
            // usr.rec is read and written as code page 1251; only the operator's full name
            // changes.
            File.WriteAllText(file, File.ReadAllText(file, cp1251).Replace("Оператор", "Операторы"), cp1251);

            UarmStg.Create(UarmCfg.Directories.Common.Bin);
            UarmStg.InitInternalStg();
            Assert.Equal(new[] { "OPER" }, uarmUsr.Init(false));
            Assert.False(uarmUsr.checkUserFileIntegrity());
            UarmStg.Done(null);
        });

        [Fact]
        public void DamagedUserTableStopsTheStartAndIsNotOverwritten() => Run(() =>
        {
            SeedUsers();
            UarmStg.Done(null);
            string file = Path.Combine(UarmCfg.Directories.Common.UsrStg, "usr", "usr.rec");
            byte[] damaged = File.ReadAllBytes(file);
            // Cuts or zero-pads the file to exactly 200 bytes.
            Array.Resize(ref damaged, 200);
            File.WriteAllBytes(file, damaged);

            UarmStg.Create(UarmCfg.Directories.Common.Bin);
            Assert.ThrowsAny<Exception>(() => UarmStg.InitInternalStg());
            // With the table unreadable, adding a user must fail as well, and the last assert
            // checks that nothing was written over the damaged bytes.
            Assert.ThrowsAny<Exception>(() => uarmUsr.AddUser(new UserInfo { UserName = "other", FullName = "Другой", Role = UserRole.Administrator }));
            UarmStg.Done(null);
            Assert.Equal(damaged, File.ReadAllBytes(file));
        });

        [Fact]
        public void IndexFollowsAUserWhoseFullNameIsChanged() => Run(() =>
        {
            SeedUsers();
            Assert.Empty(uarmUsr.Init(false));
            // CreateIndex returns a handle that indexfind takes.
            int byName = UarmStg.Users.CreateIndex("FULLNAME");
            UserInfo oper = uarmUsr.GetUser("OPER");
            oper.FullName = "Старший оператор";
            Assert.True(uarmUsr.UpdUser(oper));

            Assert.Equal(new[] { oper.RecordID.ToString() }, UarmStg.Users.indexfind(byName, new StorageAttributes { ["FULLNAME"] = "Старший оператор" }));
            // indexfind gives null when nothing matches, so the old full name must no longer be
            // found after UpdUser.
            Assert.Null(UarmStg.Users.indexfind(byName, new StorageAttributes { ["FULLNAME"] = "Оператор" }));
            UarmStg.Done(null);
        });

        [Fact]
        public void SoftwareCheckPassesAgainstTheBuiltListAndNamesAChangedFile() => Run(() =>
        {
            SoftwareCheck.Check(false);

            // One added space is enough for the check to fail and name storage.desc.
            File.AppendAllText(Path.Combine(UarmCfg.Directories.Common.Bin, "storage.desc"), " ");
            var e = Assert.Throws<GalvafenException>(() => SoftwareCheck.Check(true));
            Assert.Contains("storage.desc", e.Message);
        });

        [Fact]
        public void MessageNumbersCountUpWithinADayAndStartAgainOnANewDay() => Run(() =>
        {
            Assert.Equal(1, UarmSeq.GetNextNo("4525000000"));
            Assert.Equal(2, UarmSeq.GetNextNo("4525000000"));
            // Each UIS has its own counter, so another UIS starts at 1.
            Assert.Equal(1, UarmSeq.GetNextNo("4525000001"));

            string today = Path.Combine(Cfg, DateTime.Now.ToString("yyMMdd") + "_4525000000.seqMsg");
            // Renaming today's counter file to yesterday's date makes the next call see a new day,
            // which starts again at 1.
            File.Move(today, Path.Combine(Cfg, DateTime.Now.AddDays(-1).ToString("yyMMdd") + "_4525000000.seqMsg"));
            Assert.Equal(1, UarmSeq.GetNextNo("4525000000"));
        });

        [Fact]
        public void MessageNumberPastTheLimitStartsAgainAtOneOnce() => Run(() =>
        {
            Directory.CreateDirectory(Cfg);
            // The counter file holds maxSq() + 1; the next number is 1 and the one after it 2, so
            // the wrap happens once and does not repeat.
            File.WriteAllBytes(Path.Combine(Cfg, DateTime.Now.ToString("yyMMdd") + "_4525000000.seqMsg"), BitConverter.GetBytes(UarmCfg.maxSq() + 1));
            Assert.Equal(1, UarmSeq.GetNextNo("4525000000"));
            Assert.Equal(2, UarmSeq.GetNextNo("4525000000"));
        });
    }
}
