using System;
using System.Data.SQLite;
using System.Globalization;
using System.Threading;

using MiveDor.XML;
using MiveDor.Base;
using Persistency.Model;

namespace MiveDor.Tools
{
	public static class BLShared
	{
		public static string _DataDumpFolder = GetAllUsersPublicFolder() + @"\Documents\GARRALIA\MiveDor";

		public static string GetAllUsersPublicFolder()
		{
			string path;
			if (Environment.OSVersion.Version.Major > 5)
				path = Environment.ExpandEnvironmentVariables(@"%PUBLIC%");
			else
				path = Environment.ExpandEnvironmentVariables(@"%ALLUSERSPROFILE%");

			return path;
		}

		#region Culture

		private static CultureInfo pcUICulture = null;
		private static CultureInfo pcCulture = null;

		public static CultureInfo CurrentUICulture
		{
			get { return pcUICulture; }
			set { pcUICulture = value; }
		}

		public static CultureInfo CurrentCulture
		{
			get
			{
				// Derives the short time pattern from the long pattern by dropping seconds, e.g.
				// "HH:mm:ss" becomes "HH:mm", unless it is the one SetUICulture configured.
				// pcCulture must be set before this getter is read.
				if (pcCulture.DateTimeFormat.ShortTimePattern != ShortTimePattern)
				{
					ShortTimePattern = pcCulture.DateTimeFormat.LongTimePattern.Replace(":ss", "");
					pcCulture.DateTimeFormat.ShortTimePattern = ShortTimePattern;
				}
				return pcCulture;
			}
			set { pcCulture = value; }
		}

		public static void SetUICulture()
		{
			#region Language
			string newLocale = ApplicationConfiguration.p_language;
			
			CultureInfo newCulture = null;
			switch (newLocale)
			{
				case "English":
					newCulture = new CultureInfo("en-US");
					break;

				case "French":
					newCulture = new CultureInfo("fr-FR");
					break;

				case "Dutch":
					newCulture = new CultureInfo("nl-BE");
					break;

				default:
					// For an unknown language a copy of the thread's UI culture is used, since
					// the thread's own object may be read-only.
					newCulture = (CultureInfo)System.Threading.Thread.CurrentThread.CurrentUICulture.Clone();
					break;
			}
			#endregion

			#region Date/Time Config.
			//Custom format for Windows Form.
			newCulture.DateTimeFormat.ShortDatePattern = ApplicationConfiguration.p_dateFormat;
			newCulture.DateTimeFormat.ShortTimePattern = ApplicationConfiguration.p_timeFormat;
			ShortTimePattern = ApplicationConfiguration.p_timeFormat;
			#endregion

			//Affectation
			CurrentUICulture = newCulture;
			// The UI culture and the data culture are the same object, so any later change to one
			// shows in the other.
			CurrentCulture = newCulture;

			//Mise a jour des CurrentCulture des mesures
			USBasicMeas.p_xmlCulture = BLShared.CurrentCulture;
			RpmMeas.p_xmlCulture = BLShared.CurrentCulture;
			TemperatureMeas.p_xmlCulture = BLShared.CurrentCulture;
			USExtendedMeas.p_xmlCulture = BLShared.CurrentCulture;
			MFLMeas.p_xmlCulture = BLShared.CurrentCulture;
		}
		#endregion


		#region Application configuration

		static private AppConfig apc = null;
		static private AppConfig ApplicationConfiguration
		{
			get
			{
				// The settings are read lazily, only once, on first use.
				if (apc == null)
					ReadApplicationSettings();

				return apc;
			}
		}

		static private void ReadApplicationSettings()
		{
			apc = new AppConfig();
			XMLAppConfig apcxml = new XMLAppConfig();

			try
			{
				apcxml.LoadApplicationParameters(ref apc);
			}
			catch (Exception)
			{
				apc.p_language = "English";
				apc.p_timeFormat = "HH:mm";
				apc.p_dateFormat = "dd/MM/yyyy";
				apc.p_unit = "Metric";
				apcxml.StoreApplicationParameters(apc);
			}
		}
		/// <summary>
		/// The configured short time pattern; it starts empty, so before SetUICulture the first
		/// CurrentCulture read rewrites the short time pattern.
		/// </summary>
		static string ShortTimePattern = string.Empty;
		#endregion
	}
}
