/*
 * Drives a LantavoPrintServicePrinterController through a client logged on to
 * LantavoServerStubFixture. Text commands run on the server side must come out as the controller's
 * printer events, in the order sent. A state pushed through the controller must then be recorded
 * by the server under the same printer id.
 */
namespace De.Lantavo.Client.Common.Tests {
    using System.Collections.Generic;
    using De.Lantavo.Client.Common.Controllers;
    using De.Lantavo.Common.Model;
    using Xunit;

    /// <summary> Printer changes from the stand-in server and printer states to it. </summary>
    public class PrintServicePrinterTests {
        [Fact]
        public void ServerCallbacks_RaiseThePrinterEvents_AndStateChangesReachTheServer() {
            using (var server = new LantavoServerStubFixture()) {
                var client = server.CreateClient();
                var controller = new LantavoPrintServicePrinterController(client.CommunicationContext);
                client.SetHandlers(printServicePrinterController: controller);
                client.LogOn();
                // All event subscriptions are made before the first command runs, so every
                // callback is expected to land in seen.
                var seen = new List<string>();
                controller.PrinterAdded += (sender, e) => seen.Add("added " + e.PrinterId + " " + e.PrinterName);
                controller.PrinterUpdated += (sender, e) => seen.Add("updated " + e.PrinterId + " " + e.PrinterName);
                controller.PrinterDeleted += (sender, e) => seen.Add("deleted " + e.PrinterId);
                controller.ExecuteHostPrinterFunctionRequested += (sender, e) => seen.Add("function " + e.PrinterId + " " + e.Function);
                controller.ExecuteHostPrinterResetCounterRequested += (sender, e) => seen.Add("reset " + e.PrinterId + " " + e.Counter);

                // Each command must answer with text ending in ': done'. Together the five
                // commands cover every subscribed event, and all of them carry printer id 7.
                foreach (var command in new[] { "printer-added 7 Plotter", "printer-updated 7 Plotter2", "host-function 7 Calibrate", "reset-counter 7 Meters", "printer-deleted 7" }) {
                    Assert.EndsWith(": done", server.Service.ExecuteCommand(command));
                }

                var state = new LantavoPrinterStateInfo { Activities = LantavoPrinterActivities.WarmingUp, Errors = LantavoPrinterErrors.FinishingDeviceTrayFull, Warnings = LantavoPrinterWarnings.PaperJamInDuplex };
                // This call goes the other way, from the controller to the server, which keeps the
                // state in PrinterStates keyed by printer id.
                controller.PrinterStateInfoChanged(7, state);

                // The comparison is ordered, so the events must arrive exactly in the order the
                // commands were sent.
                Assert.Equal(new[] { "added 7 Plotter", "updated 7 Plotter2", "function 7 Calibrate", "reset 7 Meters", "deleted 7" }, seen);
                var sent = server.Service.PrinterStates[7];
                Assert.Equal((LantavoPrinterActivities.WarmingUp, LantavoPrinterErrors.FinishingDeviceTrayFull, LantavoPrinterWarnings.PaperJamInDuplex), (sent.Activities, sent.Errors, sent.Warnings));
            }
        }
    }
}
