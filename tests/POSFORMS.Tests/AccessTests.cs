/*
 * Drives the numeric access popup by pressing its digit buttons and checks which codes it accepts
 * at each required level. EnterCode opens the popup, records whatever user the callback hands back
 * and waits briefly, so the popup can act on the code before the assertions read the result.
 */
using System.Threading.Tasks;
using POS_FORMS;
using POS_FORMS.Popups;
using Rg.Plugins.Popup.Services;
using Xunit;

namespace POSFORMS.Tests
{
    public class AccessTests
    {
        static async Task<(AccessPage page, Users user)> EnterCode(UserAccess level, string code)
        {
            Users user = null;
            var page = new AccessPage("Acceso", level);
            // The callback fires only for an accepted code, so user stays null when the code is
            // refused.
            page.CallBack += (s, e) => user = e;
            await PopupNavigation.Instance.PushAsync(page, true);
            foreach (var digit in code)
                TestApp.Press(page, digit.ToString());
            await Task.Delay(300);
            return (page, user);
        }

        [Fact]
        public async Task AdminCodeOpensAnAdministradorPopup()
        {
            await TestApp.Start();

            var (page, user) = await EnterCode(UserAccess.Administrador, "0000");

            Assert.Equal("0000", user.Code);
            Assert.Equal((int)UserAccess.Administrador, user.Access);
            Assert.DoesNotContain(page, PopupNavigation.Instance.PopupStack);
            Assert.Null(AccessPage.window);
        }

        [Fact]
        public async Task UserCodeIsRefusedAtAdministradorLevelAndPassesAtUsuarioLevel()
        {
            await TestApp.Start();

            var (page, user) = await EnterCode(UserAccess.Administrador, "0001");
            Assert.Null(user);
            Assert.Contains(page, PopupNavigation.Instance.PopupStack);
            // A refused code clears the typed digits and leaves the popup open, so it is popped by
            // hand before the next attempt.
            Assert.Equal(string.Empty, page.Numbers);
            await PopupNavigation.Instance.PopAsync();

            (page, user) = await EnterCode(UserAccess.Usuario, "0001");
            Assert.Equal("Empleado", user.Name);
            Assert.DoesNotContain(page, PopupNavigation.Instance.PopupStack);
        }
    }
}
