/*
 * Loads the login screen's language code and its two prompt texts once from an INI file through
 * the Windows profile-string API, and hands them out from one shared instance. The constructor
 * first reads the language code from the GLOBAL section. It then uses that code as the section
 * name for both prompts, so the prompt lookups depend on that first read.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Configuration;

namespace AlmeRel.AppLogin
{
    internal class Language
    {
        // Application settings
        private readonly string LANGUAGE_FILE = ConfigurationManager.AppSettings["LanguageFile"] ?? "LoginLNG.ini";
        /// <summary>
        /// Joined straight onto the file name with no separator added, so a configured path must
        /// end in a slash.
        /// </summary>
        private readonly string PATH_INIFILE = ConfigurationManager.AppSettings["PathIniFile"] ?? @"./";
        // sizes
        private readonly int LANG_MAX_SIZE = 5;
        // global keys
        private readonly string GLOBAL_KEY = "GLOBAL";
        private readonly string LANGUAGE_KEY = "LANG";
        private readonly string LANGUAGE_DEFAULT = "ENG";
        // language keys
        private readonly int KEY_MAX_SIZE = 50;
        private readonly string INSERT_UID_KEY = "INSERT_UID";
        private readonly string INSERT_UID_DEFAULT =  "INSERT USER ID";
        private readonly string INSERT_PIN_KEY = "INSERT_PIN";
        private readonly string INSERT_PIN_DEFAULT =  "INSERT USER PIN";

        private string language;
        private string Insert_UID;
        private string Insert_PIN;
        
        //Import de kernel32.dll 
        [DllImport("kernel32", EntryPoint = "GetPrivateProfileString", CharSet = CharSet.Unicode)]
        private static extern int GetPrivateProfileString(string Section, string Key, string DefaultKey, StringBuilder BufferToWrite, int SizeOfBuffer, string FilePath);
        [DllImport("kernel32", EntryPoint = "GetPrivateProfileInt", CharSet = CharSet.Unicode)]
        private static extern int GetPrivateProfileInt(string Section, string Key, int DefaultKey, string FilePath);

        #region Singleton Patten
        /// <summary>
        /// Created when the type is initialized, so the INI file is read only once and later edits
        /// to it are not seen.
        /// </summary>
        static Language instance = new Language();
        private Language()
        {
            StringBuilder builder = new StringBuilder( LANG_MAX_SIZE );
            // The API writes at most buffer size minus one characters plus a terminator, so a
            // language code longer than four characters is cut. A missing key or file yields ENG.
            GetPrivateProfileString(GLOBAL_KEY, LANGUAGE_KEY, LANGUAGE_DEFAULT, builder, LANG_MAX_SIZE, PATH_INIFILE + LANGUAGE_FILE);
            this.language = builder.ToString();
            // Language for Login aplication
            builder = new StringBuilder(KEY_MAX_SIZE);
            // The language code read above names the section. A missing section or key gives the
            // English default, and texts longer than 49 characters are truncated.
            GetPrivateProfileString(this.language, INSERT_UID_KEY, INSERT_UID_DEFAULT, builder, KEY_MAX_SIZE, PATH_INIFILE + LANGUAGE_FILE);
            this.Insert_UID = builder.ToString();
            builder = new StringBuilder(KEY_MAX_SIZE);
            GetPrivateProfileString(this.language, INSERT_PIN_KEY, INSERT_PIN_DEFAULT, builder, KEY_MAX_SIZE, PATH_INIFILE + LANGUAGE_FILE);
            this.Insert_PIN = builder.ToString();
        }
        public static Language getInstance() 
        {
            return instance;
        }
        public String GetLanguage() 
        {
            return language;
        }
        public String GetInsertUID() 
        {
            return Insert_UID;
        }
        public String GetInsertPIN() 
        {
            return Insert_PIN;
        }
        #endregion
    }
}
