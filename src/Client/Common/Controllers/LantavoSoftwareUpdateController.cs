/*
 * Receives software update and shutdown requests from the backend over a callback channel and
 * carries them out on this machine. ServiceCallbackVerifyUpdate hands a zip package to
 * VerifyUpdate on a worker task. VerifyUpdate reads the package description, extracts the
 * installer, checks its SHA-256 hash and version, and stores an accepted package in
 * _availableUpdates under the update id. InformServerUpdateVerified then reports the result to the
 * server. ServiceCallbackTriggerUpdate later looks up that same id, so a successful verify must
 * come first; it stops the server service, runs the package's maintenance steps and the installer,
 * then reboots, while RestartRequired links the update path to the log-on handler.
 */
using De.Lantavo.Common;
using De.Lantavo.Common.SystemTool;
using De.Lantavo.Installer;
using Ninject;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.ServiceProcess;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;

namespace De.Lantavo.Client.Common.Controllers
{
    /// <summary>
    /// Implements ILantavoSoftwareUpdateController.
    /// </summary>
    public class LantavoSoftwareUpdateController : LantavoController, ILantavoSoftwareUpdateController
    {
        /// <summary>
        /// Maps an update id to the full path of the extracted installer (Item1) and the parsed
        /// package description (Item2). Entries are added only by VerifyUpdate after a package
        /// passes every check, and are read by ServiceCallbackTriggerUpdate. Adding an id that is
        /// already present throws, so verifying the same id a second time ends with a not-valid
        /// report.
        /// </summary>
        private Dictionary<Guid, Tuple<string, LantavoPackage>> _availableUpdates;

        /// <summary>
        /// Name of the Windows service that is stopped before an update is installed and before a
        /// shutdown.
        /// </summary>
        private const string _serverServiceName = "LantavoServerService";
        private const string _touchClientProcessName = "De.Lantavo.Client.TouchClient";
        private const string _touchClientPath = "F:\\PrintManagementServiceCore\\De.Lantavo.Client.TouchClient.exe";
        /// <summary>
        /// Name of the zip entry holding the XML package description; VerifyUpdate looks it up by
        /// this exact full entry name, so it must sit at the archive root.
        /// </summary>
        private const string _packageInformationFile = "PackageInfo.xml";
        /// <summary>
        /// Time to wait for the server service to report Stopped: 90 * 1000 = 90000 ms, or 90
        /// seconds. WaitForStatus throws when it runs out, and every caller catches and traces
        /// that.
        /// </summary>
        private const int _serviceControlTimeout = 90 * 1000;
        /// <summary>
        /// Signalled by FileProcess_Exited when a maintenance program ends.
        /// ServiceCallbackTriggerUpdate waits on it for one program at a time and resets it
        /// afterwards, so each wait starts unsignalled.
        /// </summary>
        private ManualResetEvent _resetEvent;
        /// <summary>
        /// Exit code copied by FileProcess_Exited before it signals _resetEvent, so it only holds
        /// the current program's code after a wait that returned true.
        /// </summary>
        private int _processExitCode;
        private bool _restartRequired;
        private string _localFileStorageDirectory;

        /// <summary>
        /// Initialize a new instance of <see cref="LantavoSoftwareUpdateController"/>.
        /// </summary>
        /// <param name="communicationContext">The communication context.</param>
        /// <param name="changesManager">The changes manager.</param>
        /// <param name="connectionController">The connection controller.</param>
        [Inject]
        public LantavoSoftwareUpdateController(ILantavoCommunicationContext communicationContext,
            ILantavoChangesManager changesManager, ILantavoConnectionController connectionController)
            : base(communicationContext, changesManager, connectionController)
        {
            // Checked here because the subscription below goes through the inherited
            // ConnectionController property and would otherwise fail with a less clear exception.
            if (connectionController == null)
            {
                throw new ArgumentNullException(nameof(connectionController));
            }

            _availableUpdates = new Dictionary<Guid, Tuple<string, LantavoPackage>>();
            _resetEvent = new ManualResetEvent(false);

            // Lets a pending restart be handled as soon as a log-on succeeds; Stop removes this
            // subscription again.
            ConnectionController.LogOnSuccessful += ConnectionController_LogOnSuccessful;

            FinalizeConstructor();
        }

        /// <summary>
        /// Runs on each successful log-on. If RestartRequired is still set from an earlier update,
        /// it clears the flag and calls ServiceCallbackTriggerShutdown, which stops the server
        /// service and reboots on a worker task. Any exception is traced and not passed back to
        /// whoever raised the event.
        /// </summary>
        private void ConnectionController_LogOnSuccessful(object sender, LantavoLogOnSuccessfulEventArgs e)
        {
            try
            {
                // If a restart was requested by the server and execution of commands was terminated check if reboot is required.
                if (RestartRequired)
                {
                    LantavoTracer.TraceWarning("The monitor detected a pending restart. System will restart now.");

                    // We deal with the restart now, so we do not want the restart in a few seconds.
                    RestartRequired = false;

                    // Trigger a system shutdown due to a pending restart - this means we wanted to restart the system anyway.
                    ServiceCallbackTriggerShutdown();
                }
                else
                {
                    LantavoTracer.TraceInfo("No pending restart detected.");
                }
            }
            catch (Exception ex)
            {
                LantavoTracer.TraceException(ex);
            }
        }

        /// <summary>
        /// Exited handler attached to one maintenance program at a time. It detaches itself, stores
        /// the exit code and only then signals _resetEvent, so the waiting thread never reads the
        /// code before it is stored. A sender that is not a Process is ignored and leaves the event
        /// unsignalled.
        /// </summary>
        private void FileProcess_Exited(object sender, EventArgs e)
        {
            Process process = sender as Process;

            if (process != null)
            {
                process.Exited -= FileProcess_Exited;
                _processExitCode = process.ExitCode;
                _resetEvent.Set();
            }
        }

        #region Public Properties

        /// <summary>
        /// Member name taken from the expression, so OnPropertyChanged receives exactly the
        /// RestartRequired property's name.
        /// </summary>
        public static readonly string RestartRequiredPropertyName = LantavoNewToolsPortable.GetMemberName<LantavoSoftwareUpdateController, bool>(x => x.RestartRequired);

        /// <summary>
        /// Indicates if a system restart is required to complete some actions. This does not reflect restart notifications to the user!
        /// </summary>
        public bool RestartRequired
        {
            get
            {
                return _restartRequired;
            }

            set
            {
                // The notification is raised only on a real change; setting the same value twice
                // raises it once.
                if (_restartRequired != value)
                {
                    _restartRequired = value;
                    OnPropertyChanged(RestartRequiredPropertyName);
                }
            }
        }

        /// <summary>
        /// Member name of LocalFileStorageDirectory taken from the expression, used for its change
        /// notification.
        /// </summary>
        public static readonly string LocalFileStorageDirectoryPropertyName = LantavoNewToolsPortable.GetMemberName<LantavoSoftwareUpdateController, string>(x => x.LocalFileStorageDirectory);

        ///<summary>
        /// Sets the local directory that is searched for a file listing folders to delete during an update.
        ///</summary>
        public string LocalFileStorageDirectory
        {
            get { return _localFileStorageDirectory; }
            set
            {
                // String inequality here is ordinal, so a value differing only in letter case
                // counts as a change.
                if (_localFileStorageDirectory != value)
                {
                    _localFileStorageDirectory = value;
                    OnPropertyChanged(LocalFileStorageDirectoryPropertyName);
                }
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Stop this controller.
        /// </summary>
        public void Stop()
        {
            // Detaches the log-on handler so a later log-on no longer turns a pending restart into
            // a shutdown. Work already running on worker tasks is not affected.
            ConnectionController.LogOnSuccessful -= ConnectionController_LogOnSuccessful;
        }

        #endregion //Public Methods

        #region Callback Methods

        /// <summary>
        /// Request that the installation package will be checked for validity, extracted and prepared for update.
        /// </summary>
        /// <param name="updateId">The id of the update.</param>
        /// <param name="pathToUpdatePackage">Contains the path to a version update package.</param>
        public void ServiceCallbackVerifyUpdate(Guid updateId, string pathToUpdatePackage)
        {
            // Run a task in the processors task scheduler to allow the return of this method and to finish the service operation.
            // If that takes too long or the service timeout kicks in, the callback channel become faulted!
            try
            {
                // Verification runs on a thread-pool task so the callback returns at once. The
                // outer catch only covers starting the task; failures inside it are handled by the
                // inner catch.
                Task.Run(() =>
                {
                    LantavoUpdatePackageStatus verifyStatus = null;

                    try
                    {
                        verifyStatus = VerifyUpdate(updateId, pathToUpdatePackage);
                    }
                    catch (Exception ex)
                    {
                        LantavoTracer.TraceException(ex, pathToUpdatePackage);
                        verifyStatus = new LantavoUpdatePackageStatus(false, "0.0.0.0", new List<string> { ex.Message, pathToUpdatePackage }, new List<string> { ex.Message, pathToUpdatePackage });
                    }
                    finally
                    {
                        // Placed in finally so the server hears the result whether verification
                        // returned or threw. An exception from the report itself has no
                        // surrounding catch inside the task.
                        InformServerUpdateVerified(updateId, verifyStatus);

                        LantavoTracer.TraceInfo("Informed the server that update to {0} is {1}", verifyStatus.VersionNumber, verifyStatus.Verified ? "valid" : "not valid");
                    }
                });
            }
            catch (Exception ex)
            {
                LantavoTracer.TraceException(ex);
            }
        }

        /// <summary>
        /// Callback method, that allows the backend to request a software update, that has previously prepared and reported to be verified.
        /// </summary>
        /// <param name="updateId">The id of the update.</param>
        public void ServiceCallbackTriggerUpdate(Guid updateId)
        {
            // Run a task in the processors task scheduler to allow the return of this method and to finish the service operation.
            // If that takes too long or the service timeout kicks in, the callback channel become faulted!
            try
            {
                // Like the verify callback, the whole update runs on a worker task so the callback
                // can return before the service operation times out.
                Task.Run(() =>
                {
                    // Set once the server service reached Stopped; together with RestartRequired
                    // it decides whether the task ends in a reboot.
                    bool backendServiceStopped = false;

                    // Get the local file to install from the dictionary.
                    try
                    {
                        TimeSpan timeOut = TimeSpan.FromMilliseconds(_serviceControlTimeout);
                        // Looks up the package stored by VerifyUpdate. An id that was never
                        // verified makes the indexer throw KeyNotFoundException, which the outer
                        // catch traces. Installation is then skipped, and the reboot check at the
                        // end depends only on RestartRequired.
                        Tuple<string, LantavoPackage> updateFileItem = _availableUpdates[updateId];

                        if (updateFileItem != null)
                        {
                            // The service is stopped before any file is deleted or installed. If
                            // stopping fails or exceeds 90 seconds, the exception is traced and
                            // the update continues with backendServiceStopped still false.
                            using (ServiceController serviceController = new ServiceController(_serverServiceName))
                            {
                                try
                                {
                                    if (serviceController != null)
                                    {
                                        LantavoTracer.TraceInfo("Stopping service {0} due to pending update.", serviceController.ServiceName);
                                        serviceController.Stop();
                                        serviceController.WaitForStatus(ServiceControllerStatus.Stopped, timeOut);
                                        backendServiceStopped = true;
                                    }
                                    else
                                    {
                                        LantavoTracer.TraceWarning("Could not wrap instance of service {0} for update.", _serverServiceName);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    LantavoTracer.TraceException(ex);
                                }
                            }

                            // Perform the maintenance tasks.
                            DirectoryInfo di = null;
                            // retryCounter and success are shared by the folder and file loops and
                            // are reset for every path that exists.
                            int retryCounter = 0;
                            bool success = false;

                            // Item2 is the description parsed during verification. Its Maintenance
                            // section lists folders to delete, files to delete and programs to
                            // run, handled in that order before the installer starts. When it is
                            // absent, all three steps are skipped and only the _del.txt list and
                            // the installer run.
                            LantavoMaintenance maintenance = updateFileItem.Item2.Maintenance;

                            if (maintenance != null)
                            {
                                LantavoTracer.TraceInfo("Found {0} folders to delete.", maintenance.FolderToDelete.Count);

                                // Try to remove all listed folders.
                                foreach (LantavoPathEntry entry in maintenance.FolderToDelete)
                                {
                                    di = new DirectoryInfo(entry.Path);

                                    // Folders that do not exist are skipped without a trace; only
                                    // existing ones enter the retry loop.
                                    if (di.Exists)
                                    {
                                        retryCounter = 0;
                                        success = false;
                                        // Each folder gets up to 10 delete attempts. After
                                        // failures 1 to 9 the loop sleeps one second; after the
                                        // tenth it traces the IOException and moves on, so a
                                        // locked folder costs at most about 9 seconds. Exceptions
                                        // other than IOException leave the loop and reach the
                                        // outer catch, which ends the update task before
                                        // installation.
                                        do
                                        {
                                            try
                                            {
                                                di.Delete(true);
                                                di.Refresh();
                                                LantavoTracer.TraceInfo("Successfully deleted folder {0}", entry.Path);
                                                success = true;
                                            }
                                            catch (IOException ioError)
                                            {
                                                retryCounter++;

                                                if (retryCounter >= 10)
                                                {
                                                    LantavoTracer.TraceException(ioError);
                                                }
                                                else
                                                {
                                                    Thread.Sleep(1000);
                                                }
                                            }
                                        }
                                        while (retryCounter < 10 && !success);
                                    }
                                }

                                LantavoTracer.TraceInfo("Found {0} files to delete.", maintenance.FileToDelete.Count);

                                // Try to remove all listed files.
                                foreach (LantavoPathEntry entry in maintenance.FileToDelete)
                                {
                                    if (File.Exists(entry.Path))
                                    {
                                        retryCounter = 0;
                                        success = false;
                                        // Files use the same scheme as folders: up to 10 attempts
                                        // with a one-second pause after each of the first nine
                                        // failures, then the IOException is traced and the next
                                        // file is tried.
                                        do
                                        {
                                            try
                                            {
                                                File.Delete(entry.Path);
                                                LantavoTracer.TraceInfo("Successfully deleted file {0}", entry.Path);
                                                success = true;
                                            }
                                            catch (IOException ioError)
                                            {
                                                retryCounter++;

                                                if (retryCounter >= 10)
                                                {
                                                    LantavoTracer.TraceException(ioError);
                                                }
                                                else
                                                {
                                                    Thread.Sleep(1000);
                                                }
                                            }
                                        }
                                        while (retryCounter < 10 && !success);
                                    }
                                }

                                LantavoTracer.TraceInfo("Found {0} files to execute.", maintenance.FileToExecute.Count);

                                // Try to execute all listed files.
                                string fileToExecute = string.Empty;
                                foreach (LantavoExecutePathEntry entry in maintenance.FileToExecute)
                                {
                                    // Rooted paths are used as they are; relative ones are
                                    // resolved against the folder of the extracted installer,
                                    // where VerifyUpdate also placed the package's other entries.
                                    // For an installer at D:\pkg\setup.msi, the entry prep.exe
                                    // becomes D:\pkg\prep.exe.
                                    fileToExecute = Path.IsPathRooted(entry.Path) ? entry.Path : Path.Combine(Path.GetDirectoryName(updateFileItem.Item1), entry.Path);
                                    if (File.Exists(fileToExecute))
                                    {
                                        try
                                        {
                                            LantavoApplicationLoader.PROCESS_INFORMATION processInfo = new LantavoApplicationLoader.PROCESS_INFORMATION();
                                            // The optional command line is appended after one
                                            // space, giving for example D:\pkg\prep.exe /quiet;
                                            // with no command line the path alone is run.
                                            string executionCommand = string.IsNullOrEmpty(entry?.CommandLine) ? fileToExecute : fileToExecute + " " + entry.CommandLine;
                                            // The call fills processInfo with the new process id.
                                            // Its return value is only traced, not checked, before
                                            // the id is used below.
                                            var result = LantavoApplicationLoader.StartProcessAndBypassUAC(executionCommand, out processInfo);

                                            LantavoTracer.TraceInfo("Starting the process {0} returned {1}.", executionCommand, result);

                                            // GetProcessById throws when no process with that id
                                            // is running, for example because the program has
                                            // already ended; that lands in the catch below.
                                            Process process = Process.GetProcessById((int)processInfo.dwProcessId);
                                            if (process != null)
                                            {
                                                // Events must be enabled for Exited to be raised at
                                                // all; without it every wait would run to
                                                // MaxWaitTime.
                                                process.EnableRaisingEvents = true;
                                                process.Exited += FileProcess_Exited;
                                                // Blocks this worker task for at most
                                                // entry.MaxWaitTime; exited is true only if
                                                // FileProcess_Exited signalled the event within that
                                                // time.
                                                bool exited = _resetEvent.WaitOne(entry.MaxWaitTime);
                                                process.Exited -= FileProcess_Exited;
                                                // Returns the event to unsignalled so the next
                                                // program's wait does not pass at once on this
                                                // program's signal.
                                                _resetEvent.Reset();
                                                // Three outcomes are traced: a timeout as a warning,
                                                // with the program left running, exit code 0 as
                                                // info, and any other code as a warning. None of
                                                // them stops the update.
                                                if (!exited)
                                                {
                                                    LantavoTracer.TraceWarning("The execution of {0} did not finish within {1} milliseconds.", fileToExecute, entry.MaxWaitTime);
                                                }
                                                else if (_processExitCode == 0)
                                                {
                                                    LantavoTracer.TraceInfo("Executed {0}. The process returned {1}.", fileToExecute, _processExitCode);
                                                }
                                                else
                                                {
                                                    LantavoTracer.TraceWarning("Executed {0}. The process returned {1}.", fileToExecute, _processExitCode);
                                                }

                                                process.Dispose();
                                            }
                                            else
                                            {
                                                LantavoTracer.TraceError("Cannot get the process for id {0}.", processInfo.dwProcessId);
                                            }

                                        }
                                        catch (Exception ex)
                                        {
                                            // A failure to start or watch one program is traced,
                                            // and the loop goes on with the next program.
                                            LantavoTracer.TraceException(ex, "executing {0} {1}.", fileToExecute, entry.CommandLine);
                                        }
                                    }
                                    else
                                    {
                                        // Shows the path as listed in the package next to the
                                        // resolved path that was checked.
                                        LantavoTracer.TraceError("Cannot execute {0} from {1}, because the file does not exist.", entry.Path, fileToExecute);
                                    }
                                }
                            }

                            // Proceed with deletes listed in a file.
                            try
                            {
                                // A text file named _del.txt in LocalFileStorageDirectory lists
                                // one directory per line. Each listed directory is deleted
                                // recursively, blank lines are skipped, and an IOException on one
                                // line is traced without stopping the rest. This runs for every
                                // update, with or without a Maintenance section. If
                                // LocalFileStorageDirectory is null, Path.Combine throws and the
                                // catch below traces it. Other exceptions also end the whole list
                                // there.
                                string fileWithPathsToDelete = Path.Combine(LocalFileStorageDirectory, "_del.txt");
                                if (File.Exists(fileWithPathsToDelete))
                                {
                                    LantavoTracer.TraceInfo("{0} found. Processing deletes...", fileWithPathsToDelete);
                                    using (StreamReader sr = File.OpenText(fileWithPathsToDelete))
                                    {
                                        while (!sr.EndOfStream)
                                        {
                                            string pathToDelete = sr.ReadLine();
                                            if (string.IsNullOrWhiteSpace(pathToDelete))
                                            {
                                                continue;
                                            }

                                            try
                                            {
                                                Directory.Delete(pathToDelete, true);
                                                LantavoTracer.TraceInfo("{0} successfully deleted.", pathToDelete);

                                            }
                                            catch (IOException ioError)
                                            {
                                                LantavoTracer.TraceError("Cannot delete {0}, Error: {1}", pathToDelete, ioError.Message);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // When no list exists, only the directory that was searched is
                                    // traced.
                                    LantavoTracer.TraceInfo("LocalFileStorageDirectory: {0}.", LocalFileStorageDirectory);
                                }
                            }
                            catch (Exception ex)
                            {
                                LantavoTracer.TraceException(ex, "Error happened during test preparation cleanup");
                            }

                            // Perform the package installation and keep a reference of the process object to clean up processes.
                            Process installProcess = null;

                            // RestartRequired is set before the installer starts. So if the
                            // installer fails, times out or throws from this point on, the check
                            // at the end of the task still reboots the machine.
                            try
                            {
                                // Set restart required every time we update - this makes the monitor restart as well after the update is done.
                                RestartRequired = true;

                                LantavoTracer.TraceInfo("Start installing update from {0}...", updateFileItem.Item1);
                                // Item1 is the extracted installer path, passed to Process.Start
                                // as it is. A start failure, or a null result that makes the wait
                                // below throw, ends in the catch.
                                installProcess = Process.Start(updateFileItem.Item1);

                                // 600000 ms is 10 minutes; after a timeout the installer is left
                                // running and the task goes on to the reboot check.
                                int procTimeout = 600000;
                                if (installProcess.WaitForExit(procTimeout))
                                {
                                    // Ensure that exit code and other information is available!
                                    installProcess.WaitForExit();

                                    LantavoTracer.TraceInfo("Successfully executed {0}. The process returned {1}.", updateFileItem.Item1, installProcess.ExitCode);
                                }
                                else
                                {
                                    LantavoTracer.TraceWarning("The execution of {0} did not finish within {1} milliseconds.", updateFileItem.Item1, procTimeout);
                                }
                             }
                            catch (Exception ex)
                            {
                                LantavoTracer.TraceException(ex);
                            }
                            finally
                            {
                                // Disposing only releases the Process object's resources; it does
                                // not end a still-running installer.
                                installProcess?.Dispose();
                            }
                        }
                        else
                        {
                            // Reached only when a null tuple is stored for this id; installation
                            // is skipped.
                            LantavoTracer.TraceWarning("The update package for update with id {0} is null.", updateId);
                        }
                    }
                    catch (Exception ex)
                    {
                        LantavoTracer.TraceException(ex);
                    }

                    // The monitor invokes the restart of the system (if possible at this time),
                    // the processor restarts the service and expects the monitor to invoke the restart
                    if (backendServiceStopped || RestartRequired)
                    {
                        // The flag is cleared before rebooting so a later log-on does not start a
                        // second shutdown for the same update. Because RestartRequired is set
                        // before every installation attempt, this branch runs after each one, and
                        // also whenever the server service was stopped.
                        RestartRequired = false;
                        LantavoTracer.TraceWarning("System shutdown initiated to recover from incomplete update.");
                        LantavoNetworkInfo.Reboot();
                    }
                });
            }
            catch (Exception ex)
            {
                LantavoTracer.TraceException(ex);
            }
        }

        /// <summary>
        /// Callback method, that allows the backend to request a system shutdown.
        /// </summary>
        /// <remarks>This method can be invoked via WCF only, do not call locally. Use Reboot method defined on system tools.</remarks>
        public void ServiceCallbackTriggerShutdown()
        {
            // Run a task in the processors task scheduler to allow the return of this method and to finish the service operation.
            // If that takes too long or the service timeout kicks in, the callback channel become faulted!
            try
            {

                // The worker task first tries to stop the server service, waiting up to 90
                // seconds. It reboots whether or not that works, since a failed or timed-out stop
                // is only traced.
                Task.Run(() =>
                {
                    // Stop the viewhost processor service, if it has not been stopped because of a processor update.
                    using (ServiceController serviceController = new ServiceController(_serverServiceName))
                    {
                        try
                        {
                            TimeSpan timeOut = TimeSpan.FromMilliseconds(_serviceControlTimeout);
                            // Stop throws, for example when the service is already stopped; the
                            // catch turns that into a trace so the reboot below still runs.
                            serviceController.Stop();
                            serviceController.WaitForStatus(ServiceControllerStatus.Stopped, timeOut);
                        }
                        catch (Exception ex)
                        {
                            LantavoTracer.TraceException(ex);
                        }
                    }

                    LantavoTracer.TraceWarning("System shutdown initiated.");
                    LantavoNetworkInfo.Reboot();
                });
            }
            catch (Exception ex)
            {
                LantavoTracer.TraceException(ex);
            }
        }

        #endregion // Callback Methods

        #region Private Methods

        /// <summary>
        /// Inform the backend that a version update package has been received and is verified to be as expected.
        /// </summary>
        /// <param name="updateId">The id of the update.</param>
        /// <param name="verifyStatus">Indicates the result of a version update package verification.</param>
        private void InformServerUpdateVerified(Guid updateId, LantavoUpdatePackageStatus verifyStatus)
        {
            // A null status is rejected before anything is sent, so the server never gets a report
            // without a result.
            if (verifyStatus == null)
            {
                throw new ArgumentNullException(nameof(verifyStatus));
            }

            // The report goes to the server through CommunicationContext.Execute; the second
            // argument is the same call written out as text.
            CommunicationContext.Execute(service => service.ServiceUpdateVerified(updateId, verifyStatus), "service.ServiceUpdateVerified(updateId, verifyStatus)");

            if (verifyStatus.Verified)
            {
                LantavoTracer.TraceInfo("Informed the server that the update package with id {0} is valid.", updateId.ToString());
            }
            else
            {
                LantavoTracer.TraceInfo("Informed the server that the update package with id {0} is not valid.", updateId.ToString());
            }
        }

        /// <summary>
        /// Verify the update and extract the installation file from the zip package.
        /// </summary>
        /// <param name="updateId">The update Id identifying this update.</param>
        /// <param name="pathToUpdatePackage">The path and name of the update package.</param>
        /// <returns></returns>
        private LantavoUpdatePackageStatus VerifyUpdate(Guid updateId, string pathToUpdatePackage)
        {
            // updateExtracted becomes true only after the hash matches and the version is newer.
            // It serves as both the reported result and the condition for storing the package.
            bool updateExtracted = false;
            // Stays empty unless the installer entry is found and written out; when set, it holds
            // the extracted copy's path, not the zip's.
            string extractedMSIFileName = string.Empty;
            Version updatePackageVersion = null;
            LantavoPackage package = null;
            List<string> extendedVersionDescriptionCollection = new List<string>();
            List<string> extendedVersionDescriptionLocalizationKeys = new List<string>();

            try
            {
                // Any exception while opening or reading the archive, parsing the XML or writing
                // files is caught below, leaving updateExtracted false. A broken package is
                // therefore reported as not valid instead of throwing.
                using (ZipArchive archive = ZipFile.Open(pathToUpdatePackage, ZipArchiveMode.Read))
                {
                    if (archive != null)
                    {
                        ZipArchiveEntry packageInformationEntry = archive.GetEntry(_packageInformationFile);
                        if (packageInformationEntry != null)
                        {
                            using (Stream stream = packageInformationEntry.Open())
                            {
                                package = LantavoXmlManager.XmlToEntity<LantavoPackage>(stream, new XmlSerializer(typeof(LantavoPackage)));
                            }

                            // Only a package whose ProductName equals the one expected value is
                            // accepted. Any other product is traced as having no controller node
                            // and reported as not valid.
                            LantavoPackage controllerNode = package.ProductName == "KipSystemKSetup" ? package : null;
                            if (controllerNode != null)
                            {
                                // The File node names the installer entry, its expected hash and
                                // its version. new Version throws on a malformed version string,
                                // which ends verification through the outer catch.
                                LantavoPackageFile fileNode = package.File;
                                if (fileNode != null)
                                {
                                    string controllerUpdateMsiFileName = fileNode.MsiFileName;
                                    string controllerUpdateMsiHash = fileNode.MsiHash;
                                    updatePackageVersion = new Version(fileNode.Version);

                                    // extended description for update procedure:
                                    extendedVersionDescriptionCollection.AddRange(controllerNode.Maintenance.FolderToDelete.Where(x => !string.IsNullOrEmpty(x.Comment)).Select(x => x.Comment));
                                    extendedVersionDescriptionCollection.AddRange(controllerNode.Maintenance.FileToDelete.Where(x => !string.IsNullOrEmpty(x.Comment)).Select(x => x.Comment));

                                    // Comments and localization keys are gathered in list order,
                                    // folder deletions first, skipping empty values, and returned
                                    // with the status. These lines need a Maintenance section;
                                    // without one, the exception is caught below and the package
                                    // is reported as not valid.
                                    extendedVersionDescriptionLocalizationKeys.AddRange(controllerNode.Maintenance.FolderToDelete.Where(x => !string.IsNullOrEmpty(x.LocalizationKey)).Select(x => x.LocalizationKey));
                                    extendedVersionDescriptionLocalizationKeys.AddRange(controllerNode.Maintenance.FileToDelete.Where(x => !string.IsNullOrEmpty(x.LocalizationKey)).Select(x => x.LocalizationKey));

                                    // Looks up the installer by the exact entry name given in the
                                    // File node.
                                    ZipArchiveEntry controllerFileEntry = archive.GetEntry(controllerUpdateMsiFileName);
                                    string computedMsiHash = string.Empty;
                                    if (controllerFileEntry != null)
                                    {
                                        // Extract controller MSI file.
                                        using (Stream stream = controllerFileEntry.Open())
                                        {
                                            extractedMSIFileName = Path.Combine(Path.GetDirectoryName(pathToUpdatePackage), controllerFileEntry.Name);
                                            using (FileStream fileStream = File.Create(extractedMSIFileName))
                                            {
                                                stream.CopyTo(fileStream);
                                                LantavoTracer.TraceInfo("Copied the controller update MSI to {0}", extractedMSIFileName);

                                                // Rewinding is needed because CopyTo left the
                                                // position at the end, and hashing from there would
                                                // cover zero bytes. Hashing the written file checks
                                                // the bytes that will be installed from that path.
                                                fileStream.Seek(0, SeekOrigin.Begin);

                                                using (SHA256 sha256 = SHA256.Create())
                                                {
                                                    // The digest is Base64 encoded, so MsiHash in the
                                                    // description must hold the Base64 form of the
                                                    // SHA-256 digest, not hex.
                                                    computedMsiHash = Convert.ToBase64String(sha256.ComputeHash(fileStream));
                                                }
                                            }
                                        }

                                        // The ordinal comparison is exact and case-sensitive,
                                        // which matters for Base64 where upper and lower case
                                        // letters differ. A missing MsiHash makes this call throw,
                                        // and the package is reported as not valid.
                                        updateExtracted = controllerUpdateMsiHash.Equals(computedMsiHash, StringComparison.Ordinal);
                                        if (updateExtracted)
                                        {
                                            updateExtracted = updatePackageVersion.CompareTo(ConnectionController.ProgramVersion.Version) > 0;
                                            if (updateExtracted)
                                            {
                                                LantavoTracer.TraceInfo("Successfully validated the package {0} from zip file {1}.", controllerUpdateMsiFileName, pathToUpdatePackage);

                                                string extractedFileName = string.Empty;
                                                // The remaining entries are extracted flat into the
                                                // same folder by entry name. Entries with an empty
                                                // Name are folder entries and are skipped, as is any
                                                // entry whose name equals the installer's. A failure
                                                // on one entry is traced on its own and does not
                                                // change the result.
                                                foreach (ZipArchiveEntry entry in archive.Entries)
                                                {
                                                    if (!controllerFileEntry.Name.Equals(entry.Name) && !string.IsNullOrEmpty(entry.Name))
                                                    {
                                                        try
                                                        {
                                                            using (Stream stream = entry.Open())
                                                            {
                                                                extractedFileName = Path.Combine(Path.GetDirectoryName(pathToUpdatePackage), entry.Name);
                                                                using (FileStream fileStream = File.Create(extractedFileName))
                                                                {
                                                                    stream.CopyTo(fileStream);
                                                                    LantavoTracer.TraceInfo("Copied auxiliary package content to {0}", extractedFileName);
                                                                }
                                                            }
                                                        }
                                                        catch (InvalidDataException ex)
                                                        {
                                                            LantavoTracer.TraceWarning("Could not extract the entry {0} from package {1}. Error: {2}", entry.Name, controllerUpdateMsiFileName, ex.Message);
                                                        }
                                                        catch (IOException ioex)
                                                        {
                                                            LantavoTracer.TraceWarning("Could not extract the entry {0} from package {1} to {2}. Error: {3}", entry.Name, controllerUpdateMsiFileName, extractedFileName, ioex.Message);
                                                        }
                                                        catch (ObjectDisposedException)
                                                        {
                                                            LantavoTracer.TraceError("The zip archive {0} was disposed while extracting items.", controllerUpdateMsiFileName);
                                                        }
                                                    }
                                                }

                                            }
                                            else
                                            {
                                                LantavoTracer.TraceWarning("Validation of the package {0} from zip file {1} failed. The MSI version {2} cannot be used to update from {3}.", controllerUpdateMsiFileName, pathToUpdatePackage, updatePackageVersion.ToString(), ConnectionController.ProgramVersion.Version.ToString());
                                            }
                                        }
                                        else
                                        {
                                            LantavoTracer.TraceWarning("Validation of the package {0} from zip file {1} failed. The MSI hash {2} does not match the expected hash {3}.", controllerUpdateMsiFileName, pathToUpdatePackage, computedMsiHash, controllerUpdateMsiHash);
                                        }
                                    }
                                    else
                                    {
                                        LantavoTracer.TraceWarning("Could not read the package {0} from zip file {1}.", controllerUpdateMsiFileName, pathToUpdatePackage);
                                    }
                                }
                                else
                                {
                                    LantavoTracer.TraceWarning("Could not read file node from file {0}.", packageInformationEntry.FullName);
                                }
                            }
                            else
                            {
                                LantavoTracer.TraceWarning("Could not read controller node from file {0}.", packageInformationEntry.FullName);
                            }
                        }
                        else
                        {
                            LantavoTracer.TraceWarning("Could not read information file {0} from package {1}.", _packageInformationFile, pathToUpdatePackage);
                        }
                    }
                    else
                    {
                        LantavoTracer.TraceWarning("Could not read update package from {0}.", pathToUpdatePackage);
                    }
                }
            }
            catch (Exception ex)
            {
                LantavoTracer.TraceException(ex);
            }

            // The package is stored only when every check passed, which is what
            // ServiceCallbackTriggerUpdate needs for this id. Add throws for an id that is already
            // stored, and that exception leaves this method.
            if (updateExtracted)
            {
                _availableUpdates.Add(updateId, new Tuple<string, LantavoPackage>(extractedMSIFileName, package));
                LantavoTracer.TraceInfo("An update to from path {0} was added to the pending update dictionary.", extractedMSIFileName);
            }

            // The version is reported whenever it was parsed, even when a later check failed; it
            // is empty only if reading stopped before the version was parsed.
            return new LantavoUpdatePackageStatus(updateExtracted, updatePackageVersion != null ? updatePackageVersion.ToString() : string.Empty, extendedVersionDescriptionCollection, extendedVersionDescriptionLocalizationKeys);
        }

        #endregion //Private Methods
    }
}
