/*
 * Round-trip values through IniFile in a temporary file. IniWriteValue writes, IniReadValue
 * returns the raw string, and GetValueFromIni parses into an int, float or bool passed by ref and
 * reports whether it succeeded.
 */
using System.Globalization;
using System.IO;
using System.Threading;
using Xunit;

namespace TalviDex.Tests
{
    public class IniFileTests
    {
        /// <summary>
        /// A random name in the temp folder gives each test, which xUnit runs on a new instance,
        /// its own empty file.
        /// </summary>
        private readonly IniFile ini = new IniFile(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".ini"));

        [Fact]
        public void WrittenValuesReadBackAsIntFloatAndBool()
        {
            ini.IniWriteValue("Settings", "TimeToCharge", "900");
            ini.IniWriteValue("Controls", "SwingRight", "RB");
            ini.IniWriteValue("Settings", "Scale", "2.5");
            ini.IniWriteValue("Settings", "SetPedsOnFire", "True");
            // Writing the same key again replaces its value, so the read below gives 1500, not
            // 900.
            ini.IniWriteValue("Settings", "TimeToCharge", "1500");
            int time = 0;
            float scale = 0f;
            bool onFire = false;

            Assert.True(ini.GetValueFromIni(ref time, "Settings", "TimeToCharge"));
            // A dotted decimal reads the same where the locale uses a decimal comma.
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.True(ini.GetValueFromIni(ref scale, "Settings", "Scale"));
            }
            finally
            {
                // Restored in finally so that a failed assert cannot leave the thread on the
                // German culture for later tests.
                Thread.CurrentThread.CurrentCulture = culture;
            }
            Assert.True(ini.GetValueFromIni(ref onFire, "Settings", "SetPedsOnFire"));
            Assert.Equal(1500, time);
            Assert.Equal(2.5f, scale);
            Assert.True(onFire);
            Assert.Equal("RB", ini.IniReadValue("Controls", "SwingRight"));
        }

        [Fact]
        public void MissingOrBadValueReturnsFalseAndKeepsTheValue()
        {
            ini.IniWriteValue("Settings", "Bad", "yes");
            ini.IniWriteValue("Settings", "Huge", "99999999999");
            int time = 7;
            float scale = 1.5f;
            bool onFire = true;

            Assert.False(ini.GetValueFromIni(ref time, "Settings", "Missing"));
            // 99999999999 is above int.MaxValue (2147483647), so the read fails and time keeps 7.
            Assert.False(ini.GetValueFromIni(ref time, "Settings", "Huge"));
            Assert.False(ini.GetValueFromIni(ref scale, "Settings", "Bad"));
            Assert.False(ini.GetValueFromIni(ref onFire, "Settings", "Bad"));
            Assert.False(ini.GetValueFromIni(ref onFire, "Missing", "Bad"));
            Assert.Equal(7, time);
            Assert.Equal(1.5f, scale);
            Assert.True(onFire);
        }
    }
}
