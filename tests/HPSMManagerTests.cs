/*
 * xUnit tests that run HPSMManager against the server ServerFixture provides. All tests share one
 * fixture and the process-wide HPSMManager and ApplicationDataManager instances. The constructor
 * runs before every test: it points the saved server address at the fixture and re-initializes the
 * manager from HPSMInfo.HPSM_URL. A test that changes the address therefore does not leak its base
 * address into the next test. Most tests sign in first, because the server refuses every other
 * call that lacks a valid token.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using IXVEVO.Hpsm.Web.SystemMgmt;
using IXVEVO.SCCM.HPSMInterface;
using Xunit;

namespace IXVEVO.SCCM.Tests
{
    /// <summary>
    /// HPSMManager against the stand-in server, joined as the settings window joins it: the saved
    /// address goes through HPSMInfo into Initialize.
    /// </summary>
    public class HPSMManagerTests : IClassFixture<ServerFixture>
    {
        /// <summary>
        /// The shared singleton: its token carries over between tests, which is why each test signs
        /// in for itself.
        /// </summary>
        private readonly HPSMManager manager = HPSMManager.Instance;

        public HPSMManagerTests(ServerFixture fixture)
        {
            ApplicationDataManager.Instance.HPSM_Server_URL = fixture.HostAndPort;
            manager.Initialize(HPSMInfo.Instance.HPSM_URL);
        }

        private Task SignIn()
        {
            return manager.SignIn(ServerFixture.User, ServerFixture.Password);
        }

        [Fact]
        public async Task SignIn_KeepsTheSession_AndSignOutEndsIt()
        {
            await SignIn();
            Assert.Equal(ServerFixture.User, ApplicationDataManager.Instance.HPSM_Username);
            // isAuthenticated takes the URL separately, so it is given the same address that
            // Initialize got.
            Assert.True(await manager.isAuthenticated(HPSMInfo.Instance.HPSM_URL));

            await manager.SignOut();

            Assert.Null(ApplicationDataManager.Instance.HPSM_Token);
            // SignOut cleared the token, so this false comes from the early token check, before
            // any request.
            Assert.False(await manager.isAuthenticated(HPSMInfo.Instance.HPSM_URL));
        }

        [Fact]
        public async Task SmtpSettings_ChangedAndSaved_LoadAgain()
        {
            await SignIn();
            // The server's list holds one entry, whose id is then used for the update.
            SmtpSettings settings = (await manager.GetSMTPSettings())[0];
            settings.server = "mail.example.test";
            settings.port = 587;
            settings.recipients = new List<string> { "a@example.test", "b@example.test" };
            settings.enableSsl = true;

            await manager.UpdateSMTPSettings(settings.id, settings);

            List<SmtpSettings> loaded = await manager.GetSMTPSettings();
            Assert.Single(loaded);
            Assert.Equal("mail.example.test", loaded[0].server);
            Assert.Equal(587, loaded[0].port);
            // Assert.Equal compares the lists' contents and order, so recipients must come back
            // from the JSON round trip unchanged.
            Assert.Equal(settings.recipients, loaded[0].recipients);
            Assert.True(loaded[0].enableSsl);
        }

        [Fact]
        public async Task VerifySmtp_AgainstAClosedPort_AnswersFailureWithAMessage()
        {
            await SignIn();
            var settings = new SmtpSettings
            {
                server = "127.0.0.1", port = ServerFixture.FreePort(), recipients = new List<string> { "a@example.test" },
                fromAddress = "from@example.test", subject = "Test", useDefaultCredentials = true
            };

            // Relies on nothing listening on the port FreePort returns. The SMTP failure comes
            // back as a Failure result, not as an exception.
            SmtpVerificationResult result = await manager.VerifySMTPBeforeConfiguration(settings);

            Assert.Equal("Failure", result.status);
            Assert.False(string.IsNullOrEmpty(result.errorMessage));
        }

        [Fact]
        public async Task GlobalCredentials_Saved_LoadWithNoSecretSentBack()
        {
            await SignIn();
            // PJL, file-system and SNMPv1 fields keep their defaults, so pjlEnabled is expected to
            // be false on reload.
            await manager.SetGlobalCredentials(new GlobalCredentials
            {
                snmpV3Enabled = true, snmpV3UserName = "snmp-user", snmpV3AuthPassphrase = "auth-secret",
                snmpV3PrivacyPassphrase = "privacy-secret", snmpV3AuthProtocol = "SHA", snmpV3PrivacyProtocol = "AES",
                ewsEnabled = true, ewsAdminPassword = "ews-secret"
            });

            GlobalCredentials loaded = await manager.GetGlobalCredentials();

            Assert.True(loaded.snmpV3Enabled);
            Assert.True(loaded.ewsEnabled);
            Assert.False(loaded.pjlEnabled);
            Assert.Equal("snmp-user", loaded.snmpV3UserName);
            Assert.Equal("SHA", loaded.snmpV3AuthProtocol);
            // Secrets come back empty right after being stored, which is why CredentialBase
            // accepts an empty secret on a credential already enabled on the server.
            Assert.Equal("", loaded.snmpV3AuthPassphrase);
            Assert.Equal("", loaded.snmpV3PrivacyPassphrase);
            Assert.Equal("", loaded.ewsAdminPassword);
        }

        [Fact]
        public async Task SignIn_WithAWrongPassword_ThrowsTheServersMessage()
        {
            // The server refuses with a JSON errorMessage, and Send puts that text into the
            // exception.
            var e = await Assert.ThrowsAsync<HPSMException>(() => manager.SignIn(ServerFixture.User, "wrong"));
            Assert.Contains("incorrect", e.ToString());
            Assert.Null(e.InnerException);
        }

        [Fact]
        public async Task ACall_WithNoToken_IsRefused()
        {
            await SignIn();
            await manager.SignOut();

            // After sign-out, the request carries "Bearer " with no token, which the server
            // refuses.
            await Assert.ThrowsAsync<HPSMException>(() => manager.GetSMTPSettings());
        }

        [Fact]
        public async Task UpdateSmtp_WithAnUnknownId_IsRefused()
        {
            await SignIn();
            SmtpSettings settings = (await manager.GetSMTPSettings())[0];

            var e = await Assert.ThrowsAsync<HPSMException>(() => manager.UpdateSMTPSettings("no-such-id", settings));
            // The server's message names the id, and it reaches Message because Send builds the
            // HPSMException from errorMessage.
            Assert.Contains("no-such-id", e.Message);
        }

        [Fact]
        public void Initialize_WithAMalformedAddress_Throws()
        {
            // A non-numeric port fails Uri parsing; ThrowsAny also accepts UriFormatException,
            // which derives from FormatException.
            Assert.ThrowsAny<FormatException>(() => manager.Initialize("https://host:port"));
        }

        [Fact]
        public async Task IsAuthenticated_WhenNoServerListens_AnswersFalse()
        {
            await SignIn();

            // A token is present after signing in, so this false comes from the failed connection,
            // not from the token check.
            Assert.False(await manager.isAuthenticated("https://127.0.0.1:" + ServerFixture.FreePort()));
        }

        /// <summary>
        /// In these cases the scheme is https: an empty saved address gives localhost with port
        /// 7637, a bare host gets :7637 appended, and a host with its own port keeps it.
        /// </summary>
        [Theory]
        [InlineData("", "https://localhost:7637")]
        [InlineData("hpsm.example.test", "https://hpsm.example.test:7637")]
        [InlineData("hpsm.example.test:8443", "https://hpsm.example.test:8443")]
        public void HPSM_URL_ComesFromTheSavedAddress(string saved, string expected)
        {
            ApplicationDataManager.Instance.HPSM_Server_URL = saved;

            Assert.Equal(expected, HPSMInfo.Instance.HPSM_URL);
        }
    }
}
