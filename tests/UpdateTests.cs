/*
 * Tests the update check against a local test server fixture. Each case writes the version file
 * the server serves, runs Checker.UpdatePending while a form is shown, and reads the
 * pending-update dialog's message, or inspects the status log when the server can't be reached.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Vellanex.EvleLin.Apresentacao;
using Vellanex.EvleLin.Log;
using Vellanex.EvleLin.Update;
using Vellanex.Lib.Delivery.HTTP.Client;
using Xunit;

namespace EvleLin.Tests
{
    public class UpdateTests : IClassFixture<UiServer>
    {
        private readonly UiServer server;

        public UpdateTests(UiServer server)
        {
            this.server = server;
            // HTTPClient.URL is static, so setting it in the constructor restores the fixture
            // address after the unreachable-server test changes it.
            HTTPClient.URL = server.Url;
        }

        /// <summary>Runs the check with the server at the version given while a window is open; the offer's text, or null.</summary>
        private string Check(string version, bool mandatory)
        {
            // The middle field is 1 for a mandatory update and 0 for an optional one.
            File.WriteAllText(Path.Combine(server.Data, "version.txt"), version + (mandatory ? ";1;" : ";0;") + "setup.exe");
            using (Form main = new Form())
            {
                main.Show();
                string text = null;
                // The handler copies the dialog's message and clicks buttonNao to dismiss it.
                using (Ui.When<FormAtualizacaoPendente>(offer =>
                {
                    text = Ui.Get<Control>(offer, "labelMensagem1").Text;
                    Ui.Get<Button>(offer, "buttonNao").PerformClick();
                }))
                {
                    Checker.UpdatePending();
                    // Text stays null when no dialog appears before the 1500 limit.
                    Ui.Pump(() => text != null, 1500);
                }
                return text;
            }
        }

        [Theory]
        [InlineData(false, "Existe uma nova versão disponivel!")]
        [InlineData(true, "Para continuar utilizando o EvleLin")]
        public void NewerVersionIsOfferedOptionalOrMandatory(bool mandatory, string text)
        {
            Assert.StartsWith(text, Check("99.0.0.0", mandatory));
        }

        [Fact]
        public void SameVersionShowsNothing()
        {
            // Serving the assembly's own version means nothing newer is offered, even when marked
            // mandatory.
            Assert.Null(Check(typeof(Checker).Assembly.GetName().Version.ToString(), true));
        }

        [Fact]
        public void UnreachableServerAddsStatusLineOnly()
        {
            HTTPClient.URL = "http://127.0.0.1:1";
            // Counting first restricts the assertion to lines added by this check.
            int before = StatusManager.Instance.Lines.Count;
            Checker.UpdatePending();
            Assert.Contains(StatusManager.Instance.Lines.Skip(before), l => l.Modulo == Modulo.Update);
        }
    }
}
