/*
 * Works out the license type and user count from a key, read from the appSettings entry
 * License_Key unless one is passed in. SetTypeNumber runs ValidateKey and then decodes the user
 * count from three key characters. Both first pass the key through MaskKey, a reversed character
 * substitution, and then test characters at fixed positions. IsValid combines the type with the
 * number of entries in Global.Users and, for trial keys, a day count taken from an assembly file's
 * creation time. When Global.Enterprise is true the key is ignored and the license becomes Server
 * with no user limit.
 */
using System;
using System.IO;
using System.Configuration;
using System.Web.Configuration;
using System.Web;

namespace Velvario.Web
{
	#region External Classes
	/// <summary>
	/// Helper class that manages product license.
	/// </summary>
	public class LicenseManagement
	{
		#region Members
		/// <summary>
		/// These arrays list the characters accepted at positions 2, 6 and 10 of the masked key.
		/// For the first three arrays, each position may hold any one of the array's entries. The
		/// trial, subscription and server arrays must match all three positions exactly.
		/// </summary>
		private static  char[]       mOne  = new char []{'4','9','7'};
		private static  char[]       mTwo  = new char []{'Z','C','U'};
		private static  char[]       mThree = new char []{'G','S','R'};
		private static  char[]       mTry  = new char []{'T','R','Y'};
		private static  char[]       mSub  = new char []{'S','U','B'};
        private static  char[]       mSer  = new char[] { 'S', 'S', 'L' };
        /// <summary>
        /// Trial length in days. TrialDaysLeft counts down from this value.
        /// </summary>
        public  int              TrialTotalDays = 30;

        public enum LicenseTypes { NotValid, Trial, Complete, Subscription, Server }
        public LicenseTypes       Type;
		/// <summary>
		/// Licensed user count. It is int.MaxValue for server licenses and int.MinValue after a
		/// failed decode; in the failed case UsersExcedeed and UsersEqual still return false
		/// because Type is NotValid.
		/// </summary>
		public int                Number;
		
        private string            Key;	
        #endregion

        #region Constructors
        /// <summary>
        /// Reads the stored key, so this constructor needs a web context that can open the site
        /// configuration.
        /// </summary>
        public LicenseManagement()
        {
            Key = this.LoadKey();
            this.SetTypeNumber();
        }

        public LicenseManagement(string mKey)
        {
            Key = mKey;
            this.SetTypeNumber();
        }
        #endregion

		#region Properties
        /// <summary>
        /// True only when users strictly exceed the licensed count. For example, with Number 5, six
        /// users give true and five give false, while UsersEqual gives true for both.
        /// </summary>
        public bool UsersExcedeed
        {
            get
            {
                return ( (Type != LicenseTypes.NotValid) && (Global.Users.Count > Number) );
            }
        }
        
        public bool UsersEqual
        {
            get
            {
                return ( (Type != LicenseTypes.NotValid) && (Global.Users.Count >= Number) );
            }
        }

        public bool TrialPassed
        {
            get
            {
                return ( (Type == LicenseTypes.Trial) && (TrialDaysLeft() == 0 ) );
            }
        }

        /// <summary>
        /// NotValid is always invalid. A trial also fails once its days run out, and any other type
        /// fails only when users exceed Number.
        /// </summary>
        public bool IsValid
        {
            get
            {
                if ( Type == LicenseTypes.NotValid )
                    return false;
                else if ( Type == LicenseTypes.Trial )
                    return ( !TrialPassed && !UsersExcedeed);
                else return !UsersExcedeed;
            }
        }
		#endregion
		#region Methods
		/// <summary>
		/// Validates a key and sets license properties.
		/// </summary>
		/// <param name="mKey">The key to validate.</param>
		/// <returns>A value of the enumeration indicating the type of the license.</returns>
		public LicenseTypes ValidateKey ( string mKey )
		{
			// The result stays NotValid unless one of the four pattern checks matches. The outer
			// empty catch also yields NotValid for any exception.
			LicenseTypes   result = LicenseTypes.NotValid;
			mKey      = MaskKey(mKey);
			try
			{
				// MaskKey pads its result with '\0' to at least 16 characters, so any non-empty
				// key passes this test. The trim that follows removes that padding before the real
				// length is used.
				if(mKey.Length >= 12)
				{
					string residual = "";
					mKey = mKey.Trim('\0');
					if(mKey.Length -12 > 0)
					{
						// Characters past the twelfth are kept as residual. Only subscription keys
						// use it, and they require it to parse as a long, so an empty residual
						// makes a subscription key NotValid.
						residual = mKey.Substring(12,mKey.Length - 12);
					}
					mKey = mKey.Substring(0, 12);
					char temp = ExtractDigitFromChar(mKey[0]);
					// Characters 0, 5 and 11 are each shifted down by ExtractDigitFromChar. The
					// three results must parse as an int for complete, trial and subscription
					// keys, and SetTypeNumber turns the same three characters into Number.
					String auxStr = new String(temp, 1) + ExtractDigitFromChar(mKey[5]) + ExtractDigitFromChar(mKey[11]);
					if(mKey[2] == mOne [0] || mKey[2] == mOne [1] || mKey[2] == mOne [2])
						if(mKey[6] == mTwo [0] || mKey[6] == mTwo [1]|| mKey[6] == mTwo [2])
							if(mKey[10] == mThree [0] || mKey[10] == mThree [1] || mKey[10] == mThree [2])
							{
								try
								{
									int.Parse(auxStr);
									result = LicenseTypes.Complete;
								}
								catch
								{
									result = LicenseTypes.NotValid;
								}
							}
					if(mKey[2] == mTry [0] && mKey[6] == mTry [1] && mKey[10] == mTry [2] )
					{
						try
						{
							int.Parse(auxStr);
							result = LicenseTypes.Trial;
						}
						catch
						{
							result = LicenseTypes.NotValid;
						}
					}
					if((mKey[2] == mSub [0]) && (mKey[6] == mSub [1]) && (mKey[10] == mSub [2]) )
					{
						try
						{
							int.Parse(auxStr);
							long.Parse(residual);
							result = LicenseTypes.Subscription;
						}
						catch
						{
							result = LicenseTypes.NotValid;
						}
					}
                    // The server pattern does not require the digit characters or the residual to
                    // parse. SetTypeNumber then skips decoding them and sets Number to
                    // int.MaxValue.
                    if ((mKey[2] == mSer[0]) && (mKey[6] == mSer[1]) && (mKey[10] == mSer[2]))
                    {
                        try
                        {
                            result = LicenseTypes.Server;
                        }
                        catch
                        {
                            result = LicenseTypes.NotValid;
                        }
                    }
				}
			}
			catch{}
			return result;
		}
		/// <summary>
		/// Extracts the digit from a given character if possible. 
		/// </summary>
		private static char ExtractDigitFromChar ( char mChar )
		{
			// Subtracts 20 from the character code, so codes 68 to 77 ('D' to 'M') become '0' to
			// '9'.
			char result = (char)(mChar.ToString()[0] - 20);
			return result;
		}
		/// <summary>
		/// Packs the digit into a character.
		/// </summary>
		private static char PackDigitToChar ( char mDigit )
		{
			// Reverses ExtractDigitFromChar by adding 20 and upper-casing, so '0' to '9' become
			// 'D' to 'M'.
			char result = ( (char)(mDigit + 20) ).ToString().ToUpper()[0];
			return result;
		}
		/// <summary>
		/// Replace a character into the string.
		/// </summary>
		private static void ReplaceChar ( ref string mSrc, int mIndex, char mChar  )
		{
			// Out-of-range indexes, including any index on an empty string, leave mSrc unchanged.
			// Otherwise the string is rebuilt with mChar at mIndex.
			if(mIndex < 0)return;
			if(mIndex > mSrc.Length-1)return;

			if(mIndex == 0)
			{
				mSrc = new string (mChar,1) + mSrc.Substring(1);
				return;
			}

			if(mIndex == (mSrc.Length-1))
			{
				mSrc = mSrc.Substring(0,mSrc.Length-1) + new string (mChar,1);
				return;
			}
			mSrc =  mSrc.Substring(0,mIndex) + new string (mChar,1) + mSrc.Substring(mIndex+1);
		}
		/// <summary>
		/// Loads the key from the storage.
		/// Currently loads the key from the web.config.
		/// </summary>
		public string LoadKey ()
		{
            // Returns an empty string when the section, the entry or its value is missing. MaskKey
            // returns that unchanged and ValidateKey reports it as NotValid.
            string result = "";
            string key = "License_Key";
            Configuration config = WebConfigurationManager.OpenWebConfiguration("~");
            AppSettingsSection appSettings = (AppSettingsSection)config.GetSection("appSettings");
            if ((appSettings != null) && (appSettings.Settings[key] != null) && (appSettings.Settings[key].Value != string.Empty))
            {
                result = appSettings.Settings[key].Value;
            }
            return result;
		}
		/// <summary>
		/// Save the key to the storage.
		/// Currently saved the key into the web.config.
		/// </summary>
		public void SaveKey ( string strValue)
		{
            string key = "License_Key";
            Configuration config = WebConfigurationManager.OpenWebConfiguration("~");
            AppSettingsSection appSettings = (AppSettingsSection)config.GetSection("appSettings");
            if (appSettings != null)
            {
                // This assigns through the entry the indexer returns, so a License_Key entry has
                // to exist in appSettings beforehand. The site configuration file is then saved.
                appSettings.Settings[key].Value = strValue;
                config.Save();
            }
		}
		/// <summary>
		/// Calculates the number of trial days that remain.
		/// </summary>
		public int TrialDaysLeft () 
		{
			// The result is clamped at zero. With 30 total days, 12 days passed gives 18, while 30
			// or more gives 0, which TrialPassed treats as expired.
			int result = 0;
			int daysPassed = DaysPassed();
			if(daysPassed < TrialTotalDays)
				result = TrialTotalDays - daysPassed;
			return result;
		}
		/// <summary>
		/// Calculates the number of days passed since start the trial.
		/// </summary>
		public int DaysPassed()
		{
			// int.MaxValue remains when the file's creation time is not in the past, and a trial
			// then counts as expired.
			int result = int.MaxValue;
            // MapPath resolves these paths against the current request, trying bin first and then
            // one folder up, so an active HttpContext is required.
            FileInfo fi = new FileInfo(HttpContext.Current.Server.MapPath("bin\\Velvario.HPV7.dll"));

            if (!fi.Exists)
            {
                fi = new FileInfo(HttpContext.Current.Server.MapPath("..\\bin\\Velvario.HPV7.dll"));
            }

			if(fi.CreationTime < DateTime.Now  )
			{
				DateTime currTime = DateTime.Today;
				DateTime creationTime = fi.CreationTime;
				// Only calendar dates are compared, so a file created late yesterday and checked
				// early today counts as one day passed.
				TimeSpan temp = currTime.Subtract(new DateTime(creationTime.Year, fi.CreationTime.Month, fi.CreationTime.Day));
				result = (int)temp.Days;
			}
			return result;
		}
		/// <summary>
		/// Sets type and number of licenses based on a key.
		/// </summary>
		public void SetTypeNumber() 
		{
			try
			{
                // An enterprise setup bypasses the key entirely.
                if (Global.Enterprise)
                {
                    Type = LicenseTypes.Server;
                    Number = int.MaxValue;
                }
                else
                {
                    Type = ValidateKey(Key);
                    if (Type == LicenseTypes.Server)
                    {
                        Number = int.MaxValue;
                    }
                    else
                    {
                        // Decodes the user count from masked characters 0, 5 and 11. If the key is
                        // empty or these characters do not parse, the catch marks the license
                        // NotValid with Number set to int.MinValue.
                        string temp = MaskKey(Key);
                        string strAux = new String(ExtractDigitFromChar(temp[0]), 1)
                            + ExtractDigitFromChar(temp[5]) + ExtractDigitFromChar(temp[11]);
                        Number = int.Parse(strAux);
                    }
                }
			}
			catch
			{
				Type = LicenseTypes.NotValid;
				Number = int.MinValue;
			}	
		}
		/// <summary>
		/// Retuns the masked key.
		/// </summary>
		public string MaskKey ( string mkey )
		{
			// Empty input comes back empty, without padding. A null key reaches ToLower and
			// throws.
			if(mkey == string.Empty) return string.Empty;
    		string result;
			int newValue;
			int originalBase = 36;
			char[] mkeyArray = mkey.ToLower().ToCharArray();
			char[] result2 = new char [mkeyArray.Length];
			char[] mMasked = new char [originalBase];
			int count = 0;
			// Builds a 36-entry alphabet that starts at 'i': 'i' to 'z', then '0' to '9', then 'a'
			// to 'h'.
			for(char i = 'i';  i <= 'z';  i++, count++)
			{
				mMasked [ count ] = i;
			}
			for(char i = '0';  i <= '9'; i++, count++ )
			{	
				mMasked [ count ] = i;
			}
			for(char i = 'a';  i <= 'h'; i++, count++ )
			{	
				mMasked [ count ] = i;
			}
			count = 0;
			// Walks the key backwards, so the output is reversed. Each letter or digit gets an
			// index (a=0 to z=25, then 0=26 to 9=35), which is subtracted from 35 to pick an
			// alphabet entry; for example, 'a' gives 35 and becomes 'h'. Other characters are
			// copied unchanged.
			for(int idx = mkeyArray.Length - 1 ; idx >= 0; idx--)
			{
				if( mkeyArray [ idx ] >= 'a' && mkeyArray [ idx ] <= 'z')
				{
					newValue= originalBase-1-((int)mkeyArray[idx]-(int)'a');
				}
				else if ( mkeyArray[idx]>= '0' && mkeyArray [ idx ] <= '9')
				{
					newValue = originalBase-1-(mkeyArray[idx]-'0'+26);
				}
				else
				{
					newValue = -1;
				}
				if(newValue != -1) 
				{
					result2[ count ] =  mMasked [ newValue ];	
				}
				else
				{
					result2[ count ] = mkeyArray [ idx ];
				}
				count ++;
			}
			result = new String(result2);
			// The result is upper-cased and padded with '\0' to at least 16 characters, and
			// ValidateKey trims that padding off again.
			return result.ToUpper().PadRight(16,'\0');
		}
		#endregion
	};
	#endregion
}
