/*
 * Reads and writes string entries, addressed by section and key, in an INI file on disk through
 * the kernel32 private-profile functions. IniReadValue is the one read path, and the
 * GetValueFromIni overloads build on it to parse a float, int or bool into a ref argument. On a
 * bad value they print the key to the game console and return false.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using GTA;

namespace TalviDex
{
    public class IniFile
    {
        /// <summary>
        /// Every read and write uses the current value of this public field, so changing it
        /// redirects all later calls.
        /// </summary>
        public string path;
        [DllImport( "kernel32" )]
        static extern long WritePrivateProfileString(string section, string key, string val, string filePath);
        [DllImport( "kernel32" )]
        static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal,
            int size, string filePath);

        public IniFile( string INIPath )
        {
            path = INIPath;
        }
        public void IniWriteValue( string Section, string Key, string Value )
        {
            WritePrivateProfileString( Section, Key, Value, path );
        }
        public string IniReadValue( string Section, string Key )
        {
            StringBuilder temp = new StringBuilder( 255 );
            // A missing section or key gives the empty default. Longer values are cut to fit the
            // 255-character buffer.
            GetPrivateProfileString( Section, Key, "", temp, 255, path );

            return temp.ToString();
        }
        public bool GetValueFromIni(ref float value, string section, string key)
        {
            try
            {
                // A missing key reads as "", so float.Parse throws FormatException, and the method
                // logs and returns false. The ref value is only assigned when parsing succeeds.
                // The decimal point is always a dot, whatever the locale.
                value = float.Parse( IniReadValue( section, key ), CultureInfo.InvariantCulture );
            }
            catch(ArgumentNullException)
            {
                Game.Console.Print(key+" value in ini file is invalid.");
                return false;
            }
            catch(FormatException)
            {
                Game.Console.Print(key+" value in ini file is invalid.");
                return false;
            }
            catch(OverflowException)
            {
                Game.Console.Print(key+" value in ini file is invalid.");
                return false;
            }
            return true;
        }
        /// <summary>
        /// A failed parse leaves the caller's value untouched, so it can be preset to a fallback
        /// before the call.
        /// </summary>
        public bool GetValueFromIni(ref int value, string section, string key)
        {
            try
            {
                // Unlike the float overload, this parses with the current culture, and an empty or
                // missing value throws FormatException.
                value = int.Parse( IniReadValue( section, key ) );
            }
            catch(ArgumentNullException)
            {
                Game.Console.Print(key+" value in ini file is invalid.");
                return false;
            }
            catch(FormatException)
            {
                Game.Console.Print(key+" value in ini file is invalid.");
                return false;
            }
            catch(OverflowException)
            {
                Game.Console.Print(key+" value in ini file is invalid.");
                return false;
            }
            return true;
        }
        public bool GetValueFromIni(ref bool value, string section, string key)
        {
            try
            {
                // bool.Parse takes only "true" or "false", in any case and with surrounding
                // whitespace. Values such as "1" or "yes" throw FormatException and return false.
                value = bool.Parse( IniReadValue( section, key ) );
            }
            catch(ArgumentNullException)
            {
                Game.Console.Print(key + " value in ini file is invalid.");
                return false;
            }
            catch(FormatException)
            {
                Game.Console.Print(key + " value in ini file is invalid.");
                return false;
            }
            return true;
        }
    }
}
