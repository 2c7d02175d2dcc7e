/*
 * Exercises LantavoPrintSetController over a client logged on to LantavoServerStubFixture. Print
 * sets and print-set tests sent by server commands are answered through the controller's events.
 * Job object progress, cost data, idle notices and statuses are sent back to the server. The
 * status tests check batching: StartCollect and FinishCollect calls come in matched pairs, and
 * statuses held in a collection or caught by a timeout reach the server together in one later
 * call. Downloads go to a registered ILantavoDownloadAcceptor only for print jobs.
 */
namespace De.Lantavo.Client.Common.Tests {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using De.Lantavo.Client.Common.Controllers;
    using De.Lantavo.Client.Service;
    using De.Lantavo.Common;
    using De.Lantavo.Common.FileSystem;
    using De.Lantavo.Common.Model;
    using De.Lantavo.ServiceInterface;
    using Xunit;

    /// <summary> Print sets from the stand-in server, job object reports to it, print-job downloads. </summary>
    public class PrintSetTests {
        [Fact]
        public void PrintSets_AreAnswered_AndJobObjectReportsReachTheServer() {
            using (var server = new LantavoServerStubFixture()) {
                var client = server.CreateClient();
                var controller = new LantavoPrintSetController(client.CommunicationContext);
                client.SetHandlers(printSetController: controller);
                client.LogOn();

                // No handler is subscribed yet, so the print-set command is expected to report ':
                // null', meaning no answer was given.
                Assert.EndsWith(": null", server.Service.ExecuteCommand("printset 3 First"));
                var received = new List<string>();
                controller.PrintSetReceived += (sender, e) => {
                    received.Add(e.PrintSet.PrintSetId + " " + e.PrintSet.Name);
                    // The value set on Accepted is what the server command reports back, here as
                    // ': True'.
                    e.Accepted = true;
                };
                // Printer 5 gets an explicit false. Any other printer gets null, which leaves the
                // answer open.
                controller.PrintSetReceiveTest += (sender, e) => e.Accepted = e.PrinterId == 5 ? false : (bool?)null;
                LantavoPrintSetInterruptRequestEventArgs interrupted = null;
                controller.PrintSetInterrupted += (sender, e) => interrupted = e;

                Assert.EndsWith(": True", server.Service.ExecuteCommand("printset 4 Second"));
                Assert.EndsWith(": False", server.Service.ExecuteCommand("printset-test 5"));
                Assert.EndsWith(": done", server.Service.ExecuteCommand("interrupt 9 Abort"));
                // Only the print set sent after subscribing is recorded; '3 First' reached no
                // handler.
                Assert.Equal(new[] { "4 Second" }, received);
                // The interrupt command's arguments arrive as job id 9 (a long) and the Abort
                // cancel type.
                Assert.Equal((9L, LantavoPrintJobCancelType.Abort), (interrupted.PrintJobId, interrupted.CancelType));

                controller.UpdateJobObjectProgress(11, 42.5);
                controller.UpdateJobObjectCostTrackingData(11, new LantavoCostTrackingData { PageCount = 3, PrintedArea = 1.5 });
                controller.NotifyPrinterIdle(5);

                Assert.Equal(42.5, server.Service.JobObjectProgress[11]);
                Assert.Equal((3, 1.5), (server.Service.JobObjectCostTrackingData[11].PageCount, server.Service.JobObjectCostTrackingData[11].PrintedArea));
                // Idle notices are kept as a list of printer ids, so the single notice yields
                // exactly one entry.
                Assert.Equal(new[] { 5L }, server.Service.IdlePrinters);
            }
        }

        [Fact]
        public void UpdateJobObjectStatus_IsSentAtOnce_OrCollectedWithTheLastStatusPerObject() {
            using (var server = new LantavoServerStubFixture()) {
                var client = server.CreateClient();
                var controller = new LantavoPrintSetController(client.CommunicationContext);
                client.LogOn();
                var finished = new DateTime(2026, 1, 2, 3, 4, 5, DateTimeKind.Utc);

                // Outside collection mode this status goes to the server at once, as a one-item
                // list.
                controller.UpdateJobObjectStatus(1, LantavoProcessingStatuses.Processing, null);
                // Two starts are matched by two finishes below, and the statuses collected in
                // between arrive as one batch.
                controller.StartCollectUpdateJobObjectStatus();
                controller.UpdateJobObjectStatus(1, LantavoProcessingStatuses.Done, finished);
                controller.StartCollectUpdateJobObjectStatus();
                controller.UpdateJobObjectStatus(2, LantavoProcessingStatuses.Processing, null);
                // Object 2 gets two statuses inside the collection, and only the last one,
                // Aborted, is kept for it.
                controller.UpdateJobObjectStatus(2, LantavoProcessingStatuses.Aborted, finished);
                // At this point only the Processing status sent before collection has reached the
                // server.
                Assert.Single(server.Service.JobObjectStatusUpdates);
                controller.FinishCollectUpdateJobObjectStatus();
                controller.FinishCollectUpdateJobObjectStatus();

                // Each batch becomes text of id, status and the UTC hour of the finish time. A
                // null time leaves the hour empty, which explains the trailing space in '1
                // Processing '.
                var updates = server.Service.JobObjectStatusUpdates.Select(list => string.Join(", ", list.Select(x => x.Item1 + " " + x.Item2.Item1 + " " + x.Item2.Item2?.ToUniversalTime().Hour))).ToArray();
                // Worked: the batch holds object 1 as Done at hour 3 and object 2 as Aborted at
                // hour 3. Object 1's first status, Processing, was already sent on its own.
                Assert.Equal(new[] { "1 Processing ", "1 Done 3, 2 Aborted 3" }, updates);
            }
        }

        [Fact]
        public void StatusesThatTimedOut_AreSentWithTheNextFinishOrStatus() {
            using (var server = new LantavoServerStubFixture()) {
                var client = server.CreateClient();
                // The controller talks through TimingOutContext, so single calls can be made to
                // fail with a timeout.
                var context = new TimingOutContext(client.CommunicationContext);
                var controller = new LantavoPrintSetController(context);
                client.LogOn();
                // A status sent at once that times out goes into the next collection.
                context.TimeOutNextCall = true;
                // This immediate send throws a timeout inside the controller. The test expects no
                // exception to escape and the status for object 3 to be kept.
                controller.UpdateJobObjectStatus(3, LantavoProcessingStatuses.Done, null);
                controller.StartCollectUpdateJobObjectStatus();
                controller.UpdateJobObjectStatus(1, LantavoProcessingStatuses.Done, null);

                context.TimeOutNextCall = true;
                // The finish itself times out, so nothing reaches the server yet.
                controller.FinishCollectUpdateJobObjectStatus();
                Assert.Empty(server.Service.JobObjectStatusUpdates);
                // Whether it is carried by this status or by the following finish, exactly one
                // call must deliver objects 3, 1 and 2 together.
                controller.UpdateJobObjectStatus(2, LantavoProcessingStatuses.Done, null);
                controller.FinishCollectUpdateJobObjectStatus();

                // The timed-out statuses keep their order: 3 from the failed immediate send, then
                // 1 and 2.
                Assert.Equal(new[] { 3L, 1L, 2L }, server.Service.JobObjectStatusUpdates.Single().Select(x => x.Item1));

                // Outside collection mode it goes along with the next status.
                context.TimeOutNextCall = true;
                // Outside collection mode the timed-out status for object 4 travels in front of
                // object 5 in the next send.
                controller.UpdateJobObjectStatus(4, LantavoProcessingStatuses.Aborted, null);
                controller.UpdateJobObjectStatus(5, LantavoProcessingStatuses.Done, null);
                Assert.Equal(new[] { 4L, 5L }, server.Service.JobObjectStatusUpdates.Last().Select(x => x.Item1));
            }
        }

        [Theory]
        [InlineData(LantavoInteractionCategory.PrintJob, true, "manager")]
        [InlineData(LantavoInteractionCategory.PrintJob, false, null)]
        [InlineData(LantavoInteractionCategory.Preview, true, null)]
        public void Downloads_OfPrintJobsGoToTheRegisteredManager_OthersAreUnhandled(LantavoInteractionCategory category, bool register, string expectedPath) {
            // No server is involved here; the download calls are answered by the registered
            // acceptor or by no one.
            var controller = new LantavoPrintSetController(new LantavoStandardCommunicationContext());
            var manager = new RecordingAcceptor();
            // Passing null registers no manager, which is the case the second data row tests.
            controller.RegisterDownloadManager(register ? manager : null);

            // Only PrintJob downloads go to the manager. A Preview download is unhandled even with
            // a manager registered, giving a null path and false.
            var path = controller.GetDownloadPath(Guid.NewGuid(), null, category, null);
            var finished = controller.InformDownloadFinished(Guid.NewGuid(), null, category, false, "final");

            Assert.Equal(expectedPath, path?.Item1);
            Assert.Equal(expectedPath != null, finished);
            // The manager sees a path call and then a finished call only when it handled the
            // download; otherwise it is never called.
            Assert.Equal(expectedPath != null ? new[] { "path", "finished final" } : new string[0], manager.Calls);
        }

        /// <summary>
        /// Records each call by name and always claims the download, returning the path 'manager'.
        /// </summary>
        private sealed class RecordingAcceptor : ILantavoDownloadAcceptor {
            public List<string> Calls { get; } = new List<string>();

            public Tuple<string, bool> GetDownloadPath(Guid interactionId, Guid? customId, LantavoInteractionCategory interactionCategory, ILantavoFileInfoBasic fileInfoBasic) {
                this.Calls.Add("path");
                return Tuple.Create("manager", true);
            }

            public bool InformDownloadFinished(Guid interactionId, Guid? customId, LantavoInteractionCategory interactionCategory, bool canceled, string finalFilePath) {
                this.Calls.Add("finished " + finalFilePath);
                return true;
            }
        }

        /// <summary> The real context, whose next call can be made to time out as a slow server would. </summary>
        private sealed class TimingOutContext : ILantavoCommunicationContext {
            private readonly ILantavoCommunicationContext _inner;

            public TimingOutContext(ILantavoCommunicationContext inner) {
                this._inner = inner;
            }

            public bool TimeOutNextCall { get; set; }

            public ILantavoService Service {
                get => this._inner.Service;
                set => this._inner.Service = value;
            }

            /// <summary>
            /// The action overload routes through the generic Execute, so both kinds of call share
            /// the one timeout switch.
            /// </summary>
            public void Execute(Action<ILantavoService> action, string callText, string callerName = null) {
                this.Execute<object>(s => { action(s); return null; }, callText, callerName);
            }

            public TResult Execute<TResult>(Func<ILantavoService, TResult> func, string callText, string callerName = null) {
                // The flag is cleared before throwing, so exactly one call fails and the next one
                // reaches the inner context.
                if (this.TimeOutNextCall) {
                    this.TimeOutNextCall = false;
                    throw new TimeoutException(callText);
                }

                return this._inner.Execute(func, callText, callerName);
            }

            /// <summary>
            /// Asynchronous calls never time out here; they go straight to the inner context.
            /// </summary>
            public System.Threading.Tasks.Task<TResult> ExecuteAsync<TResult>(Func<ILantavoService, TResult> func, string callText, string callerName = null) {
                return this._inner.ExecuteAsync(func, callText, callerName);
            }
        }
    }
}
