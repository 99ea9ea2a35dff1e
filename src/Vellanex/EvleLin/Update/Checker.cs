using System;
using System.Diagnostics;
using System.Net;
using System.Windows.Forms;
using Vellanex.EvleLin.Apresentacao;
using Vellanex.EvleLin.Log;
using Vellanex.Lib.Delivery.HTTP.Client;

namespace Vellanex.EvleLin.Update
{
    /// <summary>
    /// Offers the server's version when it is newer than this one; on Sim downloads and starts its setup and ends the program.
    /// </summary>
    public static class Checker
    {
        /// <summary>Called on a pool thread; the dialog is shown on the thread of the first open window.</summary>
        public static void UpdatePending()
        {
            HTTPClient.VersionInfo version;
            try
            {
                version = HTTPClient.GetVersion();
            }
            catch (WebException ex)
            {
                StatusManager.Instance.RegisterLine(Grupo.Warning, Modulo.Update, "Não foi possível verificar atualizações: " + ex.Message);
                return;
            }
            if (new Version(version.Number) <= new Version(Application.ProductVersion) || Application.OpenForms.Count == 0)
                return;
            Application.OpenForms[0].BeginInvoke((MethodInvoker)(() => Offer(version.Mandatory ? 1 : 0)));
        }

        private static void Offer(int type)
        {
            if (FormAtualizacaoPendente.Show(type) != DialogResult.Yes)
                return;
            FormAtualizandoVersao.ShowForm();
            string setup = HTTPClient.DownloadSetup(Configuracoes.CacheDir());
            // Exit first, so the program ends even when the setup cannot be started.
            Application.Exit();
            Process.Start(setup);
        }
    }
}
