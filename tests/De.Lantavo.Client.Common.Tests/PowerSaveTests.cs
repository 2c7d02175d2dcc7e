/*
 * Checks LantavoPowerSaveController with a client of the server fixture. Activity reported through
 * PowerSaveTimerReset asks the server to wake a printer in power save. The server's power state
 * callbacks update the controller, and the server can ask for the time of the last activity. The
 * tests read the server's PowerStateRequests to count the wake requests sent, including after a
 * failed call, around log off, and for activity before log on.
 */
namespace De.Lantavo.Client.Common.Tests {
    using System;
    using System.Globalization;
    using De.Lantavo.Client.Common.Controllers;
    using De.Lantavo.Common;
    using Xunit;

    /// <summary> Power saving of the printer against the stand-in server. </summary>
    public class PowerSaveTests {
        [Fact]
        public void PowerSaveTimerReset_WakesAPowerSavingPrinterOnce_AndTheServerCallbackSetsTheState() {
            using (var server = new LantavoServerStubFixture()) {
                server.Service.PrinterPowerState = LantavoPrinterPowerState.PowerSave;
                var (client, controller) = Connect(server);
                client.LogOn();
                // The state is asserted right after LogOn, with no wait, so log-on already
                // delivers the printer's power state.
                Assert.Equal(LantavoPrinterPowerState.PowerSave, controller.PrinterPowerState);

                controller.PowerSaveTimerReset();
                // The second reset comes while the first wake request is still pending, so only
                // one request reaches the server.
                controller.PowerSaveTimerReset();

                Assert.True(LantavoServerStubFixture.WaitUntil(() => controller.PrinterPowerState == LantavoPrinterPowerState.Ready));
                Assert.Equal(new[] { LantavoPrinterPowerState.Ready }, server.Service.PowerStateRequests.ToArray());

                // The printer falls asleep again: the callback clears the pending request, so the next activity wakes it again.
                server.Service.ExecuteCommand("power PowerSave");
                // No wait is needed here, because the callback's effect is in place when
                // ExecuteCommand returns.
                Assert.Equal(LantavoPrinterPowerState.PowerSave, controller.PrinterPowerState);
                controller.PowerSaveTimerReset();
                Assert.Equal(new[] { LantavoPrinterPowerState.Ready, LantavoPrinterPowerState.Ready }, server.Service.PowerStateRequests.ToArray());
            }
        }

        [Fact]
        public void PowerSaveTimerReset_AfterAWakeRequestThatFailed_OrWasPendingAtLogOff_WakesAgain() {
            using (var server = new LantavoServerStubFixture()) {
                server.Service.PrinterPowerState = LantavoPrinterPowerState.PowerSave;
                var (client, controller) = Connect(server);
                client.LogOn();

                // The channel is gone while the client still counts as logged on: the wake request fails.
                var channel = client.CommunicationContext.Service;
                // Clearing the service makes calls fail while the connection controller still
                // counts the client as logged on.
                client.CommunicationContext.Service = null;
                controller.PowerSaveTimerReset();
                client.CommunicationContext.Service = channel;
                // The failed request leaves nothing pending, so this reset sends the single
                // request the server records.
                controller.PowerSaveTimerReset();
                Assert.Equal(new[] { LantavoPrinterPowerState.Ready }, server.Service.PowerStateRequests.ToArray());
                Assert.True(LantavoServerStubFixture.WaitUntil(() => controller.PrinterPowerState == LantavoPrinterPowerState.Ready));

                // Log off with the request pending; the printer falls asleep meanwhile; after the log on activity wakes it.
                client.ConnectionController.LogOff();
                // Set after LogOff, so the printer is in power save again after the next LogOn.
                server.Service.PrinterPowerState = LantavoPrinterPowerState.PowerSave;
                client.LogOn();
                controller.PowerSaveTimerReset();
                // The request still pending at log off doesn't block waking after log on: the
                // server sees a second request.
                Assert.Equal(new[] { LantavoPrinterPowerState.Ready, LantavoPrinterPowerState.Ready }, server.Service.PowerStateRequests.ToArray());
            }
        }

        [Fact]
        public void PowerSaveTimerReset_WhileLoggedOff_IsDoneAfterTheLogOn() {
            using (var server = new LantavoServerStubFixture()) {
                server.Service.PrinterPowerState = LantavoPrinterPowerState.PowerSave;
                var (client, controller) = Connect(server);

                // Activity while logged off sends nothing, but LogOn then sends the wake request
                // without another reset.
                controller.PowerSaveTimerReset();
                Assert.Empty(server.Service.PowerStateRequests.ToArray());
                client.LogOn();

                Assert.Equal(new[] { LantavoPrinterPowerState.Ready }, server.Service.PowerStateRequests.ToArray());
            }
        }

        [Fact]
        public void RequestLastActivity_AnswersMinValueBeforeAnyReset_ThenTheLastResetInUtc() {
            using (var server = new LantavoServerStubFixture()) {
                var (client, controller) = Connect(server);
                client.LogOn();

                // Before any reset, the answer ends with DateTime.MinValue in round-trip format.
                Assert.EndsWith(": " + DateTime.MinValue.ToString("o"), server.Service.ExecuteCommand("last-activity"));
                var before = DateTime.UtcNow;
                controller.PowerSaveTimerReset();
                var answer = server.Service.ExecuteCommand("last-activity");
                // The time follows the last colon and space in the answer; RoundtripKind keeps the
                // UTC kind that the trailing Z of the o format encodes.
                var lastActivity = DateTime.Parse(answer.Substring(answer.LastIndexOf(": ", StringComparison.Ordinal) + 2), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);

                Assert.Equal(DateTimeKind.Utc, lastActivity.Kind);
                // One second of slack on each side allows for clock resolution between the two
                // reads.
                Assert.InRange(lastActivity, before.AddSeconds(-1), DateTime.UtcNow.AddSeconds(1));
            }
        }

        /// <summary> A client of the stand-in with the power save controller as its handler, not yet logged on. </summary>
        private static (LantavoStubClient Client, LantavoPowerSaveController Controller) Connect(LantavoServerStubFixture server) {
            var client = server.CreateClient();
            // The controller is registered as the handler, but LogOn is left to each test, so a
            // test can report activity while logged off.
            var controller = new LantavoPowerSaveController(client.CommunicationContext, client.ChangesManager, client.ConnectionController);
            client.SetHandlers(powerManagementController: controller);
            return (client, controller);
        }
    }
}
