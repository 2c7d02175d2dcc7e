/*
 * Checks that a client built by LantavoServerStubFixture logs on to the fixture's service, both
 * directly and through the reconnect timer once the service becomes reachable. The counters use
 * Interlocked because the logon events may be raised on threads other than the test's.
 */
namespace De.Lantavo.Client.Common.Tests {
    using System;
    using System.Linq;
    using System.Threading;
    using Xunit;

    /// <summary> Connecting to the stand-in server and logging on. </summary>
    public class ConnectionTests {
        [Fact]
        public void StartReconnectTimer_LogsOnToTheStandIn() {
            using (var server = new LantavoServerStubFixture()) {
                var client = server.CreateClient();
                var logOns = 0;
                client.ConnectionController.LogOnSuccessful += (sender, e) => Interlocked.Increment(ref logOns);

                client.LogOn();

                Assert.True(client.ConnectionController.IsLoggedOn);
                Assert.Equal(1, logOns);
                // The service keys its clients by client id, so a single key equal to the active
                // setting's id shows exactly one logon.
                Assert.Equal(client.Setting.ActiveConnectionSetting.ClientId, server.Service.Clients.Keys.Single());
                Assert.Contains("log on: client " + client.Setting.ActiveConnectionSetting.ClientId, server.Output.ToString());
            }
        }

        [Fact]
        public void StartReconnectTimer_WithoutServer_FailsThenLogsOnOnceTheServerIsUp() {
            // The fixture is created without starting, so the timer's first attempts must fail
            // before Start lets a later attempt succeed.
            using (var server = new LantavoServerStubFixture(start: false)) {
                var client = server.CreateClient();
                var failures = 0;
                client.ConnectionController.LogOnFailed += (sender, e) => Interlocked.Increment(ref failures);
                client.ConnectionController.StartReconnectTimer();

                Assert.True(LantavoServerStubFixture.WaitUntil(() => failures >= 1));
                Assert.False(client.ConnectionController.IsLoggedOn);

                server.Start();

                Assert.True(LantavoServerStubFixture.WaitUntil(() => client.ConnectionController.IsLoggedOn));
                Assert.Single(server.Service.Clients);
            }
        }
    }
}
