/*
 * Checks how PanelVersionInfo and LoginResult take apart the NUL-separated replies a panel
 * returns: the result, the boot and application fields, and the trailing tagged fields. Each test
 * parses a literal reply, so the field order in these strings is the format the parsers rely on.
 */
using System;
using System.Globalization;
using ValvaVan;
using Xunit;

namespace ValvaVan.Tests
{
    public class PanelReplyTests
    {
        private static PanelVersionInfo Parse(string reply)
        {
            PanelVersionInfo info = new PanelVersionInfo();
            info.ParseFromString(reply);
            return info;
        }

        [Fact]
        public void ApplicationReply_GivesModelAndVersionWithTwoDigitMinor()
        {
            // A one-digit minor reads as hundredths, so V1.5 gives 1.05.
            PanelVersionInfo info = Parse("Login Failed\0PFC6030 V1.5");
            Assert.Equal("PFC6030", info.Model);
            Assert.Equal(1.05m, info.Version);
            Assert.False(info.InBoot);
            Assert.False(info.NoApp);
        }

        [Fact]
        public void BootReply_TakesTheApplicationFieldAndMarksNoAppForV0_0()
        {
            // The boot field comes first, then the application field. The model comes from the
            // application field, and V0.0 marks that there is no application.
            PanelVersionInfo info = Parse("Login Successful\05670070 V2.1\0PFC6500 V0.0");
            Assert.True(info.InBoot);
            Assert.True(info.NoApp);
            Assert.False(info.OldPanel);
            Assert.Equal("PFC6500", info.Model);
            Assert.Equal("PFC6500 [In Boot] [No App]", info.ModelWBootStatus);
        }

        [Fact]
        public void BootReplyAlone_UsesBootModelAndVersion_OldPanelOnlyForR32()
        {
            // With only a boot field, the model and version come from it. OldPanel is set for
            // 5670047 but not for 5670071.
            PanelVersionInfo r32 = Parse("Login Successful\05670047 V1.2");
            Assert.True(r32.OldPanel);
            Assert.Equal("5670047", r32.Model);
            Assert.Equal(1.02m, r32.Version);

            Assert.False(Parse("Login Successful\05670071 V1.2").OldPanel);
        }

        [Fact]
        public void Versions_ParseWithADot_UnderACommaCulture()
        {
            CultureInfo saved = CultureInfo.CurrentCulture;
            // This culture uses a comma as its decimal separator, yet the dot must still parse.
            // The finally block restores the culture so that later tests on this thread are not
            // affected.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.Equal(1.05m, Parse("Login Failed\0PFC6030 V1.5").Version);
                Assert.Equal(1.02m, Parse("Login Successful\05670047 V1.2").Version);

                PanelVersionInfo info = new PanelVersionInfo();
                info.ParseFromVersionString("APP V 1.05");
                Assert.Equal(1.05m, info.Version);
            }
            finally
            {
                CultureInfo.CurrentCulture = saved;
            }
        }

        [Fact]
        public void TrailingFields_SerialUnixAndVm1000()
        {
            LoginResult result = new LoginResult(
                "Login Successful\0PFC6030 V1.5\0#A1234\0UNIX: 86400\0vm1000: 127.0.0.1\0UNIX: 60");
            Assert.True(result.IsSuccess);
            Assert.Equal("A1234", result.SerialNumber);
            // 86400 seconds is one day past the Unix epoch. The UNIX field that follows the vm1000
            // field goes to the vm1000 timestamp instead.
            Assert.Equal(new DateTime(1970, 1, 2, 0, 0, 0, DateTimeKind.Utc), result.DatabaseTimeStamp);
            Assert.Equal("127.0.0.1", result.Vm1000IPString);
            Assert.Equal(60u, result.Vm1000DatabaseTimeStampUInt);

            // A serial without '#' and a key other than UNIX leave their defaults.
            LoginResult other = new LoginResult("Login Successful\0PFC6030 V1.5\0A1234\0TIME: 86400");
            Assert.Equal("", other.SerialNumber);
            Assert.Equal(0u, other.DatabaseTimeStampUInt);
        }

        [Fact]
        public void VersionString_KeepsTextFromTheLastV_AndThrowsWhenUnparsable()
        {
            PanelVersionInfo info = new PanelVersionInfo();
            // The trailing NULs do not stop the version from being read.
            info.ParseFromVersionString("APP V 1.05\0\0");
            Assert.Equal(1.05m, info.Version);

            // The base Exception type is thrown with a fixed message, so callers can only tell
            // this failure apart by its text.
            Exception ex = Assert.Throws<Exception>(() => info.ParseFromVersionString("no version here"));
            Assert.Equal("Unable to parse version info from panel", ex.Message);
        }
    }
}
