/*
 * Holds one shared set of login preferences in memory and keeps the last user's details under the
 * current user's LastUser registry key. The auto-login and remember-password setters raise
 * StatusChanged with both flags. SaveLogin, ClearAutoLogin and the Read methods work on the key
 * directly, and user and password pass through Kryptto.Instance on save and on read. The Read
 * methods never throw; they fall back to false or an empty string.
 */
using Microsoft.Win32;
using System;
using Vellanex.Vendor.DaltaTro;
namespace Vellanex.EvleLin.LoginState
{
	internal class LoginState2
	{
		public event Vellanex.EvleLin.StatusChanged StatusChanged;

		private string _userName;

		public bool autoLogin;

		public bool rememberPassword;

		private static LoginState2 _instance;

		public string GetUserName()
		{
			return this._userName;
		}

		public void SetUserName(string value)
		{
			this._userName = value;
		}

		public bool GetAutoLogin()
		{
			return this.autoLogin;
		}

		public void SetAutoLogin(bool value)
		{
			this.autoLogin = value;
			// Fires on every set, even when the value is unchanged, and always reports both flags.
			if (this.StatusChanged != null)
			{
				this.StatusChanged(this.autoLogin, this.rememberPassword);
			}
		}

		public bool GetRememberPassword()
		{
			return this.rememberPassword;
		}

		public void SetRememberPassword(bool value)
		{
			this.rememberPassword = value;
			if (this.StatusChanged != null)
			{
				this.StatusChanged(this.autoLogin, this.rememberPassword);
			}
		}

		public void SaveLogin(string user, string password)
		{
			// CreateSubKey opens the key, or makes it if it is absent. SetValue writes the bool as
			// text, which Convert.ToBoolean reads back.
			RegistryKey registryKey = Registry.CurrentUser.CreateSubKey("Software\\VellaNex\\EvleLin\\LastUser");
			registryKey.SetValue("AutoLogin", true);
			registryKey.SetValue("Psswd", Kryptto.Instance.EncryptString(password));
			registryKey.SetValue("User", Kryptto.Instance.EncryptString(user));
			registryKey.Close();
		}

		public void ClearAutoLogin()
		{
			RegistryKey registryKey = Registry.CurrentUser.CreateSubKey("Software\\VellaNex\\EvleLin\\LastUser");
			registryKey.SetValue("AutoLogin", false);
			registryKey.Close();
		}

		public bool ReadAutoLogin()
		{
			bool result;
			try
			{
				// OpenSubKey gives null when the key is missing; the exception that follows is
				// caught and reported as false.
				RegistryKey registryKey = Registry.CurrentUser.OpenSubKey("Software\\VellaNex\\EvleLin\\LastUser");
				result = Convert.ToBoolean(registryKey.GetValue("AutoLogin"));
				registryKey.Close();
			}
			catch (Exception)
			{
				result = false;
			}
			return result;
		}

		public string ReadUser()
		{
			string result;
			try
			{
				RegistryKey registryKey = Registry.CurrentUser.OpenSubKey("Software\\VellaNex\\EvleLin\\LastUser");
				result = Kryptto.Instance.DecryptString((string)registryKey.GetValue("User"));
				registryKey.Close();
			}
			catch (Exception)
			{
				result = "";
			}
			return result;
		}

		public string ReadPassword()
		{
			string result;
			try
			{
				// Unlike ReadUser, this creates the key if it is missing, and an absent Psswd
				// value defaults to an empty string before DecryptString.
				RegistryKey registryKey = Registry.CurrentUser.CreateSubKey("Software\\VellaNex\\EvleLin\\LastUser");
				result = Kryptto.Instance.DecryptString((string)registryKey.GetValue("Psswd", ""));
				registryKey.Close();
			}
			catch (Exception)
			{
				result = "";
			}
			return result;
		}

		public static LoginState2 GetInstance()
		{
			if (LoginState2._instance == null)
			{
				LoginState2._instance = new LoginState2();
			}
			return LoginState2._instance;
		}

		public LoginState2()
		{
		}
	}
}
