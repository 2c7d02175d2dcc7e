namespace De.Lantavo.Client.Common.Tests {
    using System;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using De.Lantavo.Client.Common.Controllers;
    using De.Lantavo.Common;
    using Xunit;

    /// <summary> Connecting to the stand-in server and logging on and off. </summary>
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
                Assert.Equal(client.Setting.ActiveConnectionSetting.ClientId, server.Service.Clients.Keys.Single());
                Assert.Contains("log on: client " + client.Setting.ActiveConnectionSetting.ClientId, server.Output.ToString());
            }
        }

        [Fact]
        public void StartReconnectTimer_WithoutServer_FailsThenLogsOnOnceTheServerIsUp() {
            using (var server = new LantavoServerStubFixture(start: false)) {
                var client = server.CreateClient();
                var failures = 0;
                client.ConnectionController.LogOnFailed += (sender, e) => Interlocked.Increment(ref failures);
                client.ConnectionController.StartReconnectTimer();

                Assert.True(LantavoServerStubFixture.WaitUntil(() => failures >= 2));
                Assert.False(client.ConnectionController.IsLoggedOn);

                server.Start();

                Assert.True(LantavoServerStubFixture.WaitUntil(() => client.ConnectionController.IsLoggedOn));
                Assert.Single(server.Service.Clients);
            }
        }
    
        [Fact]
        public void ReportedChangesAndLogOns_TriggerTheMappedExecutor() {
            using (var server = new LantavoServerStubFixture()) {
                var client = server.CreateClient();
                var controller = new ChangeCountingController(client);
                client.SetHandlers();
                client.LogOn();
                Assert.True(LantavoServerStubFixture.WaitUntil(() => controller.Runs == 1));

                Assert.EndsWith(": done", server.Service.ExecuteCommand("changes Mailboxes"));
                Assert.True(LantavoServerStubFixture.WaitUntil(() => controller.Runs == 2));
                client.ConnectionController.LogOff();
                Assert.True(LantavoServerStubFixture.WaitUntil(() => controller.Runs == 3));
            }
        }

        private sealed class ChangeCountingController : LantavoController {
            private int _runs;

            public ChangeCountingController(LantavoStubClient client)
                : base(client.CommunicationContext, client.ChangesManager, client.ConnectionController) {
                var executor = new LantavoTaskExecutionHelper("count").SetWorker(() => {
                    Interlocked.Increment(ref this._runs);
                    return Task.FromResult(0);
                });
                this.FinalizeConstructor(null, new ChangeDictionary { { LantavoChanges.Mailboxes, executor } });
            }

            public int Runs => this._runs;
        }
    }
}
