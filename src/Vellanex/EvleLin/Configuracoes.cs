using System;
using System.IO;
using System.Net;
using Microsoft.Win32;

namespace Vellanex.EvleLin
{
    /// <summary>
    /// The user's settings, kept in the registry beside the remembered login.
    /// </summary>
    public static class Configuracoes
    {
        private const string Chave = "Software\\VellaNex\\EvleLin\\Config";

        private static object Load(string name, object padrao)
        {
            RegistryKey key = Registry.CurrentUser.OpenSubKey(Chave);
            object value = key == null ? null : key.GetValue(name);
            if (key != null)
                key.Close();
            return value ?? padrao;
        }

        public static void Save(string name, object value)
        {
            RegistryKey key = Registry.CurrentUser.CreateSubKey(Chave);
            key.SetValue(name, value);
            key.Close();
        }

        public static bool isDebugMode()
        {
            return Convert.ToBoolean(Load("DebugMode", false));
        }

        public static bool isSSE()
        {
            return Convert.ToBoolean(Load("SSE", false));
        }

        public static string LoadProxy()
        {
            return Convert.ToString(Load("Proxy", ""));
        }

        /// <summary>The proxy set by the user, or null when none is set.</summary>
        public static WebProxy GetWebProxy()
        {
            string proxy = LoadProxy();
            return string.IsNullOrEmpty(proxy) ? null : new WebProxy(proxy);
        }

        /// <summary>This user's cache folder, created when missing.</summary>
        public static string CacheDir()
        {
            string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "VellaNex", "EvleLin", "Cache");
            Directory.CreateDirectory(dir);
            return dir;
        }

        public static bool LoadUseAfterMarket()
        {
            return Convert.ToBoolean(Load("UseAfterMarket", false));
        }

        public static bool LoadUseAfterHours()
        {
            return Convert.ToBoolean(Load("UseAfterHours", false));
        }

        /// <summary>"QTT" (quantity) or "VFT" (financial volume) for indices.</summary>
        public static string LoadIndexVolumeType()
        {
            return Convert.ToString(Load("IndexVolumeType", "QTT"));
        }

        /// <summary>Whether the "TZMS" DDE server answers; on when never set.</summary>
        public static bool LoadDDEServer()
        {
            return Convert.ToBoolean(Load("DDEServer", true));
        }
    }
}
