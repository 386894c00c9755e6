/*
 * Checks that a first start on a new database writes no exception to the console and leaves the
 * default business, users and public client, with the settings loaded into Globals.
 */
using System.Linq;
using System.Threading.Tasks;
using POS_FORMS;
using Xunit;

namespace POSFORMS.Tests
{
    public class StartTests
    {
        [Fact]
        public async Task FirstStartCreatesTheDatabaseWithItsDefaultRowsAndLoadsTheSettings()
        {
            // Console output is captured for the start alone and put back in finally, so a failing
            // start does not leave it redirected.
            var console = System.Console.Out;
            var output = new System.IO.StringWriter();
            System.Console.SetOut(output);
            try { await TestApp.Start(freshDatabase: true); }
            finally { System.Console.SetOut(console); }

            Assert.DoesNotContain("Exception", output.ToString());

            Assert.Equal("TeltelinPOS", ManagerDB.GetBusinessConfig().Name);
            var users = ManagerDB.GetUsers();
            // The default users have codes "0000" for Administrador and "0001" for Usuario.
            Assert.Contains(users, u => u.Code == "0000" && u.Access == (int)UserAccess.Administrador);
            Assert.Contains(users, u => u.Code == "0001" && u.Access == (int)UserAccess.Usuario);
            Assert.Equal("Publico en General", ManagerDB.GetClientByID(1).Name);
            Assert.Equal(ManagerDB.ConfigRead().Id, Globals.Config.Id);
            // A new database starts with a tax of 8, and every report flag set on.
            Assert.Equal(8, Globals.Config.Impuesto);
            Assert.True(Globals.Reports.All(r => r));
        }
    }
}
