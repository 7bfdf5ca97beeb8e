/*
 * Checks a licence by loading its parameters through XMLLicenseInfo, comparing the stored hardware
 * code with one generated by LicenseEncrypt for this machine, and only on a match verifying the
 * update licence number. The result, serial and update number live in static fields, so every
 * instance shares the outcome of the most recent check and the static properties report it.
 * Constructors run the check right away unless false is passed. LoadUserInfo and
 * LoadUserLicenceString only read user name and company from the default licence file.
 */
using System;
using System.Windows.Forms;

namespace MiveDor.License
{
	/// <summary>
	/// Zusammenfassung für LicenseLogic.
	/// </summary>
	public class LicenseLogic 
	{
		/// <summary>
		/// Runs the check against the default licence file, since m_fullFileName is still empty.
		/// </summary>
		public LicenseLogic()
		{
			CheckForValidLicence();
		}

		/// <summary>
		/// Zusammenfassung für LicenseLogic.
		/// </summary>
		public LicenseLogic(bool checkLicence) 
		{
			// Passing false skips the check, so the static state left by any earlier check stays
			// as it was.
			if (checkLicence)
			{
				CheckForValidLicence();
			}
		}

		/// <summary>
		/// The path must be stored before the check runs, because CheckForValidLicence reads
		/// m_fullFileName to choose between the given file and the default one.
		/// </summary>
		public LicenseLogic(string fullFileName)
		{
			this.m_fullFileName = fullFileName;
			CheckForValidLicence();
		}

		/// <summary>
		/// returns the result of the license check
		/// </summary>
		public bool CheckActiveLicence()
		{
			// Performs no new check: it returns the last result of any instance, or false if no
			// check has run yet.
			return LicenseLogic.m_updateLicence;
		}

		public bool CheckForValidLicence()
		{
			// Reset first so that every early return, exception or failed step leaves the shared
			// result false.
			m_updateLicence = false;

			try
			{
				// contains the hardware-serial 
				int i_serial = 0;
				// contains the hardwarecode
				int i_hardware = 0;
				// contains the XML-Field UpdateLicense
				int i_updatelicence;
				int hwCode;

				// contains the hardwarecheck-code
				LicenseEncrypt encrypt = new LicenseEncrypt();

				// contains the Informations of License.xml
				LicenseInfo licenseInfo = new LicenseInfo();

				XML.XMLLicenseInfo ilicenseInfo;

				if (this.m_fullFileName != String.Empty)
					ilicenseInfo = new XML.XMLLicenseInfo(this.m_fullFileName);
				else
					ilicenseInfo = new XML.XMLLicenseInfo();
								
				//Load the License.xml and fill the fields with the values
				ilicenseInfo.OpenDocument();
				ilicenseInfo.LoadLicenceParameters(ref licenseInfo);
				
				// Only codes shorter than six characters return false here; for example, a
				// hardware code of "12345" ends the check with false and nothing is logged.
				if (licenseInfo.p_HardwareCode.Length < 6 && licenseInfo.p_HardwareCode.Length <= 9)
					return false;

				if (licenseInfo.p_SerialNr.Length < 6 && licenseInfo.p_SerialNr.Length <= 9)
					return false;

				//Convert the serialnr. and the hardwarecode to int	
				i_serial = Convert.ToInt32(licenseInfo.p_SerialNr);
                // The serial is stored before the hardware comparison, so p_Serial and
                // p_SerialNumber are filled even when the check fails later. A non-numeric serial
                // throws in the conversion above and is handled by the outer catch.
                m_serial = i_serial;
                m_serialNumber = i_serial.ToString();


				i_hardware = Convert.ToInt32(licenseInfo.p_HardwareCode);


				// HW-Check: check for correct hardware code
				LicenseEncrypt encryptHW = new LicenseEncrypt();
				// A code that differs from the stored one skips the update check, leaving the
				// result false.
				encryptHW.GenerateHardwareCode(out hwCode);

				if (hwCode == i_hardware)
				{

					// Errors while loading or verifying the update licence are swallowed here, so
					// they leave the result false without the "Unknown license" message.
					try
					{
						//Load the License-Update
						ilicenseInfo.LoadUpdateLicenceParameters(ref licenseInfo);

						//Convert the license-keystring to int
						i_updatelicence = Convert.ToInt32(licenseInfo.p_UpdateLicenseNr);

						//Check the license
						LicenseLogic.m_updateLicence = encrypt.VerifyUpdateLicenceCode(i_serial, i_hardware, i_updatelicence);

						// The number is written only on success; a failed check keeps whatever an
						// earlier check stored.
						if (LicenseLogic.m_updateLicence)
							LicenseLogic.m_updateLicenceNumber = i_updatelicence.ToString();
					}
					catch
					{}
				}
			}
			catch(Exception e)
			{
				// log this information
				SingletonLogger.Logger.Log.Instance.LogMsg("Error during license check: " + e.Message, SingletonLogger.Logger.Log.Level.Error);
				SingletonLogger.Logger.Log.Instance.LogMsg("Unknown license", SingletonLogger.Logger.Log.Level.SplashMessage);
			}	

			if (LicenseLogic.m_updateLicence)
				SingletonLogger.Logger.Log.Instance.LogMsg("Valid update license", SingletonLogger.Logger.Log.Level.SplashMessage);
			
			return LicenseLogic.m_updateLicence;
		}


		/// <summary>
		/// Always reads the default file, whatever path this instance was given, and lets any
		/// exception reach the caller.
		/// </summary>
		public void LoadUserInfo(ref String username, ref String company)
		{
			XML.XMLLicenseInfo ilicenseInfo = new XML.XMLLicenseInfo();
			LicenseInfo licenseInfo = new LicenseInfo();

			ilicenseInfo.OpenDocument();
			ilicenseInfo.LoadLicenceParameters(ref licenseInfo);
			username = licenseInfo.p_Username;
			company = licenseInfo.p_Company;
		}

		public string LoadUserLicenceString()
		{
			string userLicenceInfo = String.Empty;
			try 
			{
				XML.XMLLicenseInfo ilicenseInfo = new XML.XMLLicenseInfo();
				LicenseInfo licenseInfo = new LicenseInfo();

				ilicenseInfo.OpenDocument();
				ilicenseInfo.LoadLicenceParameters(ref licenseInfo);

				// Company wins over user name; if both are empty or loading fails (logged as a
				// warning), String.Empty is returned.
				if (licenseInfo.p_Company.Length > 0)
					return licenseInfo.p_Company;
				else if (licenseInfo.p_Username.Length > 0)
					return licenseInfo.p_Username;
			}
			catch(Exception e)
			{
                SingletonLogger.Logger.Log.Instance.LogMsg("Could not load user licence information: " + e.Message, SingletonLogger.Logger.Log.Level.Warning);
			}
			return userLicenceInfo;
		}

		/// <summary>
		/// flag if the update licence is valid
		/// </summary>
		public static bool p_UpdateLicence
		{
			get { return LicenseLogic.m_updateLicence; }
			// The setter changes the shared result for all instances without running a check.
			set { LicenseLogic.m_updateLicence = value; }
		}
		
		public static int p_Serial
		{
			get
			{
				return m_serial;
			}
		}

		#region p_[license serial number]

		public static string p_SerialNumber
		{
			get
			{
				return m_serialNumber;
			}
		}
		#endregion

		#region p_UpdateLicenceNumber

	public static string p_UpdateLicenceNumber
		{
			get
			{
				{
					return m_updateLicenceNumber;
				}
			}
		}
		#endregion

		#region members

		/// <summary>
		/// Static, so the result is shared across all LicenseLogic instances.
		/// </summary>
		private static	bool	 m_updateLicence	  = false;
        private static int m_serial;
        private static string m_serialNumber;
        private static string m_updateLicenceNumber;

		/// <summary>
		/// Empty means the default licence file is used.
		/// </summary>
		private string	 m_fullFileName = String.Empty;

		#endregion
	}
}
