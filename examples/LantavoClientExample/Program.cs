// The library's example: connects to the print-management server (here the stand-in, see README), logs on, submits
// the file named on the command line to the host printer and prints the outcome and the printer state text.
// Usage: mono LantavoClientExample.exe <file> [<media id> [<print mode tag>]]

namespace De.Lantavo.ClientExample {
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Globalization;
    using System.IO;
    using System.Threading;
    using De.Lantavo.Client.Common;
    using De.Lantavo.Client.Common.Controllers;
    using De.Lantavo.Common.FileSystem;
    using De.Lantavo.Common.Localization;
    using De.Lantavo.Common.Model;

    /// <summary>
    /// Submits one file to the host printer.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("Usage: LantavoClientExample.exe <file> [<media id> [<print mode tag>]]");
                return 2;
            }

            // The client setting from App.config.
            var staticData = new LantavoClientSettingStaticData(Environment.SpecialFolder.LocalApplicationData, "LantavoClientExample", "ClientSetting.xml", false,
                new LantavoClientConnectionSetting { DisplayName = "Stand-in", ClientId = Guid.NewGuid() }, null);
            var setting = LantavoClientSetting.CreateFromDefault<LantavoClientSetting>(staticData, LantavoClientSetting.DetermineBasicData(new AppSettingsReader(), staticData));

            // The classes the module binds, joined as it joins them.
            var serviceCallback = new LantavoStandardServiceCallback();
            var communicationContext = new LantavoStandardCommunicationContext();
            var connectionController = new LantavoConnectionController<LantavoClientSetting>(setting,
                new LantavoStandardChannelBuilder(new LantavoBindingFactory(), serviceCallback), communicationContext);
            var jobItemsController = new LantavoJobItemsController(communicationContext, true);
            var printSetController = new LantavoPrintSetController(communicationContext);
            var printerController = new LantavoPrintServicePrinterController(communicationContext);
            var providers = new LantavoProviders();
            var fileTransferController = new LantavoFileTransferController(communicationContext, printSetController, null,
                new LantavoJobTransferManager(new LantavoFileSystemFactory(), providers));
            serviceCallback.InitializeServiceCallbackHandlers(jobItemsController, fileTransferController, printSetController, printerController,
                new LantavoChangesManager(), connectionController, jobItemsController, new LantavoSettingController(), null, null, null, providers);

            using (var loggedOn = new ManualResetEventSlim())
            {
                connectionController.LogOnSuccessful += (sender, e) => loggedOn.Set();
                connectionController.LogOnFailed += (sender, e) => Console.WriteLine("Log-on failed, retrying ...");
                connectionController.StartReconnectTimer();
                if (!loggedOn.Wait(TimeSpan.FromSeconds(30)))
                {
                    Console.Error.WriteLine("No log-on to {0}:{1}.", setting.ActiveConnectionSetting?.ServerHost, setting.ActiveConnectionSetting?.ServerPort);
                    return 1;
                }
            }

            Console.WriteLine("Logged on to {0}:{1}.", setting.ActiveConnectionSetting.ServerHost, setting.ActiveConnectionSetting.ServerPort);

            var handler = new LantavoSingleFileJobHandlerForHostPrinter(new LantavoTargetController(communicationContext), jobItemsController,
                new LantavoUserAccountingController(), new LantavoMediaInfoController(communicationContext))
            {
                FileName = args[0],
                JobName = Path.GetFileName(args[0]),
                MediaId = args.Length > 1 ? long.Parse(args[1], CultureInfo.InvariantCulture) : 10,
                PrintModeTags = new List<int> { args.Length > 2 ? int.Parse(args[2], CultureInfo.InvariantCulture) : 1 }
            };
            string outcome = null;
            using (var finished = new ManualResetEventSlim())
            {
                handler.JobSubmitFinished += (sender, e) => { outcome = "JobSubmitFinished"; finished.Set(); };
                handler.JobNotAuthenticated += (sender, e) => { outcome = "JobNotAuthenticated"; finished.Set(); };
                if (!handler.StartFileUpload())
                {
                    outcome = "StartFileUpload refused the file";
                }
                else if (!finished.Wait(TimeSpan.FromSeconds(60)))
                {
                    outcome = "no answer";
                }
            }

            Console.WriteLine("{0}: {1}", handler.FileName, outcome);

            // The host printer is printing the job now: its state as the display shows it, also sent to the server.
            var state = new LantavoPrinterStateInfo { Activities = LantavoPrinterActivities.Printing };
            printerController.PrinterStateInfoChanged(1, state);
            Console.WriteLine("Printer state: {0}", LantavoClientCommonExtensions.GetPrinterStateString(LantavoLocalization.CurrentCulture.Culture,
                state.Errors, state.Warnings, state.Activities, LantavoFinishingDeviceErrors.None, default(LantavoFinishingDeviceActivity),
                LantavoFinishingDeviceErrors.None, 0, 0, 0, null, false));

            connectionController.Dispose();
            return outcome == "JobSubmitFinished" ? 0 : 1;
        }
    }
}
