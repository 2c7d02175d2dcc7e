using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using De.Lantavo.Common;
using De.Lantavo.Common.Localization;
using De.Lantavo.Common.Model;

namespace De.Lantavo.Client.Common
{
	/// <summary>
	/// Extension class for LANTAVO client services.
	/// </summary>
	public static class LantavoClientCommonExtensions
	{
		/// <summary>
		/// Gets the printer icon and state status.
		/// </summary>
		/// <param name="printerErrors">The printer errors.</param>
		/// <param name="printerActivities">The printer activities.</param>
		/// <returns>Icon status with status of printer</returns>
		public static IconStatus GetPrinterStateIconStatus(LantavoPrinterErrors printerErrors, LantavoPrinterActivities printerActivities)
		{
			// Any printer error makes the icon Offline, whatever activities are set, so errors
			// always take precedence over the warming-up and sleep states below.
			if (printerErrors != LantavoPrinterErrors.None)
			{
				return IconStatus.Offline;
			}
			// The busy states are checked before the sleep states. If a sleep flag and, say,
			// WarmingUp are both set, the icon shows WarmingUp.
			if (printerActivities.HasFlag(LantavoPrinterActivities.Sync) || printerActivities.HasFlag(LantavoPrinterActivities.WarmingUp) || printerActivities.HasFlag(LantavoPrinterActivities.LongWait) || printerActivities.HasFlag(LantavoPrinterActivities.OnlineStarting) || printerActivities.HasFlag(LantavoPrinterActivities.OfflineStarting))
			{
				return IconStatus.WarmingUp;
			}
			if (printerActivities.HasFlag(LantavoPrinterActivities.Sleep20Min) || printerActivities.HasFlag(LantavoPrinterActivities.Sleep90Min))
			{
				return IconStatus.SleepMode;
			}
			// Ready is the fallback when no error is set and none of the listed activities are
			// present. Other activity flags such as Printing or Job do not change the icon.
			return IconStatus.Ready;
		}

		/// <summary>
		/// Gets the printer icon and state status.
		/// </summary>
		/// <param name="printerErrors">The printer errors.</param>
		/// <param name="printerWarnings">The printer warnings.</param>
		/// <param name="printerActivities">The printer activities.</param>
		/// <param name="folderErrors">The finisher errors.</param>
		/// <param name="folderActivities">The finisher activities.</param>
		/// <returns>Icon status with status of printer</returns>
		[Obsolete("Use printer state with more exact information")]
		public static IconStatus GetPrinterStateIconStatus(LantavoPrinterErrors printerErrors, LantavoPrinterWarnings printerWarnings, LantavoPrinterActivities printerActivities, LantavoFinishingDeviceErrors folderErrors, LantavoFinishingDeviceActivity folderActivities)
		{
			// The warnings and finisher arguments are accepted only for call compatibility and
			// play no part in the result.
			return GetPrinterStateIconStatus(printerErrors, printerActivities);
		}

		/// <summary>
		/// Gets the printer state string.
		/// </summary>
		/// <param name="culture">The culture.</param>
		/// <param name="printerErrors">The printer errors.</param>
		/// <param name="printerWarnings">The printer warnings.</param>
		/// <param name="printerActivities">The printer activities.</param>
		/// <param name="folderErrors">The finisher errors.</param>
		/// <param name="folderActivities">The finisher activities.</param>
		/// <param name="stackerErrors">The stacker errors.</param>
		/// <param name="codeError">Depending on printer implementation is set to the open api reporting error message of current printer state</param>
		/// <param name="codeDoorOpen">Depending on printer implementation is set to the open api reporting door open warning message of current printer state</param>
		/// <param name="codePaperJam">Depending on printer implementation is set to the open api reporting paper jam warning message of current printer state</param>
		/// <param name="scannerStateInfo">The scannerStateInfo</param>
		/// <param name="breakLines">If true lines are break otherwise a comma is used</param>
		/// <returns>Printer errors and warnings at once</returns>
		public static string GetPrinterStateString(CultureInfo culture, LantavoPrinterErrors printerErrors, LantavoPrinterWarnings printerWarnings, LantavoPrinterActivities printerActivities, LantavoFinishingDeviceErrors folderErrors, LantavoFinishingDeviceActivity folderActivities, LantavoFinishingDeviceErrors stackerErrors, long codeError, long codeDoorOpen, long codePaperJam, LantavoScannerStateInfo scannerStateInfo, bool breakLines)
		{
			// A null culture yields null rather than an empty string or the Ready text.
			if (culture == null)
				return null;
			// The order of the calls below sets the order of the texts shown: scanner first, then
			// printer errors, open api codes, finisher or stacker, warnings, printer activities
			// and finisher activities.
			var retVals = new List<string>();

			if (scannerStateInfo != null)
			{
				AddIfPresent(culture, retVals, scannerStateInfo.Errors, LantavoScannerError.ScanDocumentJam);
				AddIfPresent(culture, retVals, scannerStateInfo.Errors, LantavoScannerError.ScanDocumentDoorOpened);
				AddIfPresent(culture, retVals, scannerStateInfo.Errors, LantavoScannerError.ScanOutOfDocuments);
				AddIfPresent(culture, retVals, scannerStateInfo.Errors, LantavoScannerError.ScanDocumentMultiFeeded);

				AddIfPresent(culture, retVals, scannerStateInfo.Activities, LantavoScannerActivity.Scanning);
				AddIfPresent(culture, retVals, scannerStateInfo.Activities, LantavoScannerActivity.Copying);
			}

			AddIfPresent(culture, retVals, printerErrors, LantavoPrinterErrors.FinishingDeviceFinishingError);
			// Each open api code is passed with its own type letter. For door open and paper jam,
			// the printer status key is passed as well.
			culture.AddLocalizedOpenApiCodeMessage(retVals, codeError, 'E');
			culture.AddLocalizedOpenApiCodeMessage(retVals, codeDoorOpen, 'U', true, "_EditorString_PrinterStatus");
			culture.AddLocalizedOpenApiCodeMessage(retVals, codePaperJam, 'J', true, "_EditorString_PrinterStatus");

			AddIfPresent(culture, retVals, printerErrors, LantavoPrinterErrors.FinishingDeviceCommunicationError);
			AddIfPresent(culture, retVals, printerErrors, LantavoPrinterErrors.FinishingDeviceTrayEmpty);
			AddIfPresent(culture, retVals, printerErrors, LantavoPrinterErrors.FinishingDeviceTrayFull);
			AddIfPresent(culture, retVals, printerErrors, LantavoPrinterErrors.FinishingDeviceTrayHalfFull);

			AddIfPresent(culture, retVals, printerErrors, LantavoPrinterErrors.MarginError);

			// IntegratedFinishingError is listed only when no open api error code is set. When
			// codeError is non-zero, the open api message from above is shown instead.
			if (codeError == 0)
			{
				AddIfPresent(culture, retVals, printerErrors, LantavoPrinterErrors.IntegratedFinishingError);
			}

			AddIfPresent(culture, retVals, printerErrors, LantavoPrinterErrors.OutOfPaperInAllTrays);
			AddIfPresent(culture, retVals, printerErrors, LantavoPrinterErrors.PrintUnitError);
			AddIfPresent(culture, retVals, printerErrors, LantavoPrinterErrors.MarkingOrFuserError);

			AddIfPresent(culture, retVals, printerErrors, LantavoPrinterErrors.PreFeedManual);
			AddIfPresent(culture, retVals, printerErrors, LantavoPrinterErrors.PostFeedButDoorWasntOpen);

			AddIfPresent(culture, retVals, printerErrors, LantavoPrinterErrors.OutOfPaper);

			// Finisher or stacker details appear only under the
			// FinishingDeviceOutputNotCorrectlyConnected group flag. Without that flag,
			// stackerErrors and folderErrors are ignored entirely.
			if (printerErrors.HasFlag(LantavoPrinterErrors.FinishingDeviceOutputNotCorrectlyConnected))
			{
				// Stacker errors take precedence. When they are non-None, folderErrors is not
				// examined, even if it also holds errors.
				if (stackerErrors != LantavoFinishingDeviceErrors.None)
				{
					// Here the flag is tested on the finishing-device enum, but the text comes
					// from the stacker-specific enum value, so stacker wording is shown.
					AddIfPresent(culture, retVals, stackerErrors, LantavoFinishingDeviceErrors.StackerSensingError, LantavoStackerDeviceErrors.StackerSensingError); 
					AddIfPresent(culture, retVals, stackerErrors, LantavoFinishingDeviceErrors.StackerFull, LantavoStackerDeviceErrors.StackerFullWarning); 
					AddIfPresent(culture, retVals, stackerErrors, LantavoFinishingDeviceErrors.StackerEscapeError, LantavoStackerDeviceErrors.StackerEscapeError); 
					AddIfPresent(culture, retVals, stackerErrors, LantavoFinishingDeviceErrors.StackerIsNotConnected, LantavoStackerDeviceErrors.StackerIsNotConnected); 
					AddIfPresent(culture, retVals, stackerErrors, LantavoFinishingDeviceErrors.DocumentRemaining, LantavoStackerDeviceErrors.RemainingDocumentsInStacker); 
					// StackerIsClosed is shown with the text of the group flag, not with a text of
					// its own.
					AddIfPresent(culture, retVals, stackerErrors, LantavoFinishingDeviceErrors.StackerIsClosed, LantavoPrinterErrors.FinishingDeviceOutputNotCorrectlyConnected); // Use group name
				}
				else if (folderErrors == LantavoFinishingDeviceErrors.None)
				{
					// With neither stacker nor folder details, the group flag is present, so this
					// always adds the stacker sensing text as a generic description.
					AddIfPresent(culture, retVals, printerErrors, LantavoPrinterErrors.FinishingDeviceOutputNotCorrectlyConnected, LantavoFinishingDeviceErrors.StackerSensingError);
				}
				else
				{
					AddIfPresent(culture, retVals, folderErrors, LantavoFinishingDeviceErrors.StackerSensingError);
					AddIfPresent(culture, retVals, folderErrors, LantavoFinishingDeviceErrors.StackerFull);
					AddIfPresent(culture, retVals, folderErrors, LantavoFinishingDeviceErrors.StackerEscapeError);
					AddIfPresent(culture, retVals, folderErrors, LantavoFinishingDeviceErrors.StackerConnectError);
					AddIfPresent(culture, retVals, folderErrors, LantavoFinishingDeviceErrors.StackerIsNotConnected);
					AddIfPresent(culture, retVals, folderErrors, LantavoFinishingDeviceErrors.DocumentRemaining);
					AddIfPresent(culture, retVals, folderErrors, LantavoFinishingDeviceErrors.FolderIsOpen);
					AddIfPresent(culture, retVals, folderErrors, LantavoFinishingDeviceErrors.FolderIsFull);
					AddIfPresent(culture, retVals, folderErrors, LantavoFinishingDeviceErrors.RemainingDocumentsInFolder);
					AddIfPresent(culture, retVals, folderErrors, LantavoFinishingDeviceErrors.FolderFringeSensingError);
					AddIfPresent(culture, retVals, folderErrors, LantavoFinishingDeviceErrors.FolderSideStapleUnfixedError);
					AddIfPresent(culture, retVals, folderErrors, LantavoFinishingDeviceErrors.FolderEdgeStapleUnfixedError);
					// As in the stacker branch, StackerIsClosed uses the group flag's text.
					AddIfPresent(culture, retVals, folderErrors, LantavoFinishingDeviceErrors.StackerIsClosed, LantavoPrinterErrors.FinishingDeviceOutputNotCorrectlyConnected);
				}
			}

			AddIfPresent(culture, retVals, printerWarnings, LantavoPrinterWarnings.OriginalFeederDocumentsNotCorrectlyLoaded);
			AddIfPresent(culture, retVals, printerWarnings, LantavoPrinterWarnings.MPTrayIsOpen);
			AddIfPresent(culture, retVals, printerWarnings, LantavoPrinterWarnings.PaperJamInDuplex);
			AddIfPresent(culture, retVals, printerWarnings, LantavoPrinterWarnings.TrayOpen);
			AddIfPresent(culture, retVals, printerWarnings, LantavoPrinterWarnings.FuserUnitIsClose);
			AddIfPresent(culture, retVals, printerWarnings, LantavoPrinterWarnings.InnerTrayIsOpen);

			AddIfPresent(culture, retVals, printerWarnings, LantavoPrinterWarnings.CoverOpen);
			AddIfPresent(culture, retVals, printerWarnings, LantavoPrinterWarnings.PaperJamInRoute);
			AddIfPresent(culture, retVals, printerWarnings, LantavoPrinterWarnings.PaperJamInInput);
			AddIfPresent(culture, retVals, printerWarnings, LantavoPrinterWarnings.PrintCompletionWarning);

			AddIfPresent(culture, retVals, printerWarnings, LantavoPrinterWarnings.IntegratedFinisherTrayIsClose);
			AddIfPresent(culture, retVals, printerWarnings, LantavoPrinterWarnings.LimitedFunctionOfSearchablePdf);
			AddIfPresent(culture, retVals, printerWarnings, LantavoPrinterWarnings.OutputTrayFull);
			AddIfPresent(culture, retVals, printerWarnings, LantavoPrinterWarnings.FinishingDeviceTrayMiddleFull);
			AddIfPresent(culture, retVals, printerWarnings, LantavoPrinterWarnings.FinishingDeviceTrayMiddleFull2);

			AddIfPresent(culture, retVals, printerActivities, LantavoPrinterActivities.UploadingSechpString);
			AddIfPresent(culture, retVals, printerActivities, LantavoPrinterActivities.WarmingUp);

			AddIfPresent(culture, retVals, printerActivities, LantavoPrinterActivities.Job);

			AddIfPresent(culture, retVals, printerActivities, LantavoPrinterActivities.Batch);
			AddIfPresent(culture, retVals, printerActivities, LantavoPrinterActivities.LongWait);
			AddIfPresent(culture, retVals, printerActivities, LantavoPrinterActivities.Test);
			AddIfPresent(culture, retVals, printerActivities, LantavoPrinterActivities.Service);

			AddIfPresent(culture, retVals, printerActivities, LantavoPrinterActivities.UserOperation);
			AddIfPresent(culture, retVals, printerActivities, LantavoPrinterActivities.Reset);

			AddIfPresent(culture, retVals, printerActivities, LantavoPrinterActivities.Busy);
			AddIfPresent(culture, retVals, printerActivities, LantavoPrinterActivities.Off);
			AddIfPresent(culture, retVals, printerActivities, LantavoPrinterActivities.JobPause);
			AddIfPresent(culture, retVals, printerActivities, LantavoPrinterActivities.Cold);
			AddIfPresent(culture, retVals, printerActivities, LantavoPrinterActivities.ReadyPcBusy);
			AddIfPresent(culture, retVals, printerActivities, LantavoPrinterActivities.Processing);
			AddIfPresent(culture, retVals, printerActivities, LantavoPrinterActivities.Printing);
			AddIfPresent(culture, retVals, printerActivities, LantavoPrinterActivities.Finishing);
			AddIfPresent(culture, retVals, printerActivities, LantavoPrinterActivities.FinishingPcBusy);
			AddIfPresent(culture, retVals, printerActivities, LantavoPrinterActivities.FinishingProcessing);
			AddIfPresent(culture, retVals, printerActivities, LantavoPrinterActivities.UploadingJob);
			AddIfPresent(culture, retVals, printerActivities, LantavoPrinterActivities.OnlineStarting);
			AddIfPresent(culture, retVals, printerActivities, LantavoPrinterActivities.Sleep20Min);
			AddIfPresent(culture, retVals, printerActivities, LantavoPrinterActivities.Sleep90Min);

			AddIfPresent(culture, retVals, printerActivities, LantavoPrinterActivities.Staple);
			AddIfPresent(culture, retVals, printerActivities, LantavoPrinterActivities.Punch);
			AddIfPresent(culture, retVals, printerActivities, LantavoPrinterActivities.Fold);
			AddIfPresent(culture, retVals, printerActivities, LantavoPrinterActivities.OfflineStarting);
			AddIfPresent(culture, retVals, printerActivities, LantavoPrinterActivities.ColorBalance);
			AddIfPresent(culture, retVals, printerActivities, LantavoPrinterActivities.Sync);
			AddIfPresent(culture, retVals, printerActivities, LantavoPrinterActivities.LineColorDisplay);
			AddIfPresent(culture, retVals, printerActivities, LantavoPrinterActivities.DeliveryPcBusy);

			AddIfPresent(culture, retVals, folderActivities, LantavoFinishingDeviceActivity.StapleOperation);
			AddIfPresent(culture, retVals, folderActivities, LantavoFinishingDeviceActivity.PunchOperation);
			AddIfPresent(culture, retVals, folderActivities, LantavoFinishingDeviceActivity.FoldOperation);
			AddIfPresent(culture, retVals, folderActivities, LantavoFinishingDeviceActivity.TrimmingOperation);
			AddIfPresent(culture, retVals, folderActivities, LantavoFinishingDeviceActivity.BookletOperation);

			// Entries are joined with "," followed by a newline or a space, giving either "A, B"
			// or one entry per line. An empty list means nothing was flagged, and the localized
			// Ready text is returned instead.
			return retVals.Any() ? string.Join("," + (breakLines ? Environment.NewLine : " "), retVals) : culture.GetLocalizedStringForKey("_EditorString_Ready");
		}

		/// <summary>
		/// Adds the localized translations of the flag enum flag to the return collection.
		/// </summary>
		/// <param name="culture">The culture.</param>
		/// <param name="retVals">The return values.</param>
		/// <param name="flagsEnum">The enum with flags.</param>
		/// <param name="flagEnum">The enum with flag to check in flags enum.</param>
		private static void AddIfPresent(CultureInfo culture, ICollection<string> retVals, Enum flagsEnum, Enum flagEnum)
		{
			// When no separate localization enum is given, the flag is its own text key.
			AddIfPresent(culture, retVals, flagsEnum, flagEnum, flagEnum);
		}
		
		/// <summary>
		/// Adds the localized translations of the flag enum flag to the return collection.
		/// </summary>
		/// <param name="culture">The culture.</param>
		/// <param name="retVals">The return values.</param>
		/// <param name="flagsEnum">The enum with flags.</param>
		/// <param name="flagEnum">The enum with flag to check in flags enum.</param>
		/// <param name="localizationEnum">The localization enum to use instead of flagEnum.</param>
		private static void AddIfPresent(CultureInfo culture, ICollection<string> retVals, Enum flagsEnum, Enum flagEnum, Enum localizationEnum)
		{
			// Enum.HasFlag throws ArgumentException when flagEnum is not the same enum type as
			// flagsEnum. Only the tested pair must match; localizationEnum may be of any enum
			// type.
			if (flagsEnum.HasFlag(flagEnum))
			{
				// One localized editor string is added per flag found, so several flags produce
				// several entries.
				retVals.Add(culture.GetLocalizedStringForEnum(localizationEnum, LantavoLocalizationPurpose.EditorString));
			}
		}

		/// <summary>
		/// Gets the printer state string.
		/// </summary>
		/// <param name="culture">The culture.</param>
		/// <param name="cartridgeErrors">The printer errors.</param>
		/// <param name="level">The printer warnings.</param>
		/// <param name="localizationKey">The cartridge activities.</param>
		/// <param name="breakLines">If true lines are break otherwise a comma is used</param>
		/// <returns>Printer errors and warnings at once</returns>
		public static string GetTonerStateString(CultureInfo culture, LantavoCartridgeErrors cartridgeErrors, double level, string localizationKey, bool breakLines)
		{
			// As with the printer text, a null culture yields null.
			if (culture == null)
				return null;
			var retVals = new List<string>();

			// The listed cartridge errors replace the level display. The level is formatted only
			// when none of them is set.
			AddIfPresent(culture, retVals, cartridgeErrors, LantavoCartridgeErrors.LowLevelError);
			AddIfPresent(culture, retVals, cartridgeErrors, LantavoCartridgeErrors.InvalidCartridgeExpired);
			AddIfPresent(culture, retVals, cartridgeErrors, LantavoCartridgeErrors.NoCartridge);
			AddIfPresent(culture, retVals, cartridgeErrors, LantavoCartridgeErrors.UnableToRead);
			AddIfPresent(culture, retVals, cartridgeErrors, LantavoCartridgeErrors.NotInitialized);

			// The level is treated as a fraction between 0 and 1. For example, 0.456 becomes
			// "46%".
			return retVals.Any() ? string.Join("," + (breakLines ? Environment.NewLine : " "), retVals) : GetLocalizedFraction(level, 0, 1, localizationKey);
		}

		private static string GetLocalizedFraction(double fraction, double minimum, double maximum, string localizationKey)
		{
			// Values below minimum or above maximum are not formatted as a percentage. With the 0
			// and 1 bounds used above, 1.2 or -0.1 falls into this branch.
			if (fraction < minimum || fraction > maximum)
			{
				// An out-of-range value shows the text for localizationKey in the current
				// localization culture, or null when no key is given. It does not use the culture
				// passed to GetTonerStateString.
				return localizationKey == null ? null : LantavoLocalization.CurrentCulture.Culture.GetLocalizedStringForKey(localizationKey);
			}
			// The "%" specifier multiplies by 100 and rounds to whole percent, so 1 gives "100%"
			// and 0 gives "0%". The second section after ";" would apply only to negative values,
			// which the range check above keeps out.
			return LantavoLocalization.Format("{0:0%; }", fraction);
		}

		#region item authentication

		/// <summary>
		/// Returns 'true' when either the item isn't marked as 'is private' or the item is private and owned by the user in authentication parameter
		/// </summary>
		public static bool AllowedByAuthentication(this ILantavoListEntry item, LantavoAuthenticationContainer authentication)
		{
			// A null item is rejected, while a null authentication is allowed and handled below.
			if (item == null)
				throw new ArgumentNullException("item");

			// User id 0 stands for "no authenticated user", used when authentication or its User
			// is null.
			var currentUserId = 0;
			if (authentication != null && authentication.User != null)
				currentUserId = authentication.User.Id;

			// Non-private items always pass. Private items pass only when their UserId equals the
			// current user id, which is 0 when there is no user.
			return !item.IsPrivate || item.UserId == currentUserId;
		}

		/// <summary>
		/// Returns all items which are not marked as 'is private' and all items owned by the user in authentication parameter
		/// </summary>
		public static IEnumerable<ILantavoListEntry> AllowedByAuthentication(this IEnumerable<ILantavoListEntry> items, LantavoAuthenticationContainer authentication)
		{
			// The null check runs immediately, but the filter below is deferred, so entries are
			// evaluated only when the result is enumerated.
			if (items == null)
				throw new ArgumentNullException("items");

			// The current user id is captured once here, so later changes to authentication.User
			// do not affect a result that is already built but not yet enumerated.
			var currentUserId = 0;
			if (authentication != null && authentication.User != null)
				currentUserId = authentication.User.Id;

			// This uses the same rule as the single-item overload. A null entry inside items would
			// throw when enumerated, because x.IsPrivate is read on it.
			return items.Where(x => !x.IsPrivate || x.UserId == currentUserId);
		}
		#endregion
	}
}
