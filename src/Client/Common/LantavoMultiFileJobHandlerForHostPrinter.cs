using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using De.Lantavo.Client.Common.Controllers;
using De.Lantavo.Common;
using De.Lantavo.Common.Model;
using De.Lantavo.ServiceInterface;
using Ninject;
using Ninject.Parameters;

namespace De.Lantavo.Client.Common {
    /// <summary>
    /// Handler for multi file jobs sent to the host printer.
    /// </summary>
    public class LantavoMultiFileJobHandlerForHostPrinter : LantavoMultiFileJobHandler {
        #region Fields

        private readonly ILantavoTargetController _targetController;
        private readonly ILantavoMediaInfoSubsetProvider _mediaInfoSubsetProvider;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the job name.
        /// </summary>
        public string JobName { get; set; }

        /// <summary>
        /// Gets or sets the media id.
        /// </summary>
        public long MediaId { get; set; }

        /// <summary>
        /// Gets or sets the media type parameter.
        /// </summary>
        public string MediaTypeParameter { get; set; }

        /// <summary>
        /// Gets or sets the media sub type parameter.
        /// </summary>
        public string MediaSubTypeParameter { get; set; }

        /// <summary>
        /// Gets or sets the list of tag ids.
        /// </summary>
        public List<int> PrintModeTags { get; set; }

        #endregion

        #region LantavoMultiFileJobHandlerForHostPrinter Members

        /// <summary>
        /// Initializes a new instance of the LantavoMultiFileJobHandlerForHostPrinter class.
        /// </summary>
        /// <param name="targetController">The <see cref="ILantavoTargetController" />.</param>
        /// <param name="authenticationProvider">The <see cref="ILantavoAuthenticationProvider" />.</param>
        /// <param name="jobItemsController">The <see cref="ILantavoJobItemsController" />.</param>
        /// <param name="mediaInfoSubsetProvider">The <see cref="ILantavoMediaInfoSubsetProvider" />.</param>
        [Inject]
        [LantavoTraceEntryExit]
        public LantavoMultiFileJobHandlerForHostPrinter(ILantavoTargetController targetController,
                                                  ILantavoJobItemsController jobItemsController,
                                                  ILantavoAuthenticationProvider authenticationProvider,
                                                  ILantavoMediaInfoSubsetProvider mediaInfoSubsetProvider) :
            base(jobItemsController, authenticationProvider) {
            // The base constructor has already run by the time these checks throw.
            if (targetController == null) {
                throw new ArgumentNullException("targetController");
            }

            if (mediaInfoSubsetProvider == null) {
                throw new ArgumentNullException("mediaInfoSubsetProvider");
            }

            _targetController = targetController;
            _mediaInfoSubsetProvider = mediaInfoSubsetProvider;
            // Files sent to the host printer are kept after upload.
            DeleteFileAfterUpload = false;
        }

        #endregion

        #region LantavoMultiFileJobHandler Overrides

        /// <summary>
        /// Apply the job item settings.
        /// </summary>
        /// <param name="jobItem">The job item.</param>
        [LantavoTraceEntryExit]
        protected override void ApplySettings(LantavoJobItem jobItem) {
            if (jobItem == null) {
                throw new ArgumentNullException("jobItem");
            }

            jobItem.JobTitle = JobName;
            // ApplySettings for the job item sets the handler-wide submission mode, so every job
            // from this handler is submitted immediately.
            SubmissionMode = LantavoSubmissionMode.SubmitImmediate;
            jobItem.SecurePrintingMode = LantavoSecurePrintingMode.NotSpecified;
        }

        /// <summary>
        /// Apply the job file settings.
        /// </summary>
        /// <param name="jobFile">The job file.</param>
        [LantavoTraceEntryExit]
        protected override void ApplySettings(LantavoJobFile jobFile) {
            if (jobFile == null) {
                throw new ArgumentNullException("jobFile");
            }

            // A missing host printer is only traced; the job file still gets a null target and the
            // media lookup below is skipped.
            ILantavoTarget hostPrinter = _targetController.HostPrinter;

            if (hostPrinter == null) {
                LantavoTracer.TraceWarning(@"No printer installed.");
            }

            if (!jobFile.JobPages.Any()) {
                LantavoTracer.TraceWarning(@"Size detection returned no pages.");
            }

            jobFile.UnitaryTarget = hostPrinter;
            // Only the first page's details decide color mode and color space for the whole file.
            LantavoPageDetail pageDetail = jobFile.FileDetail?.PageDetails?.FirstOrDefault();

            if (pageDetail != null) {
                // The detected color mode is copied into the quality setting; a page without one
                // is traced and leaves the existing color mode unchanged.
                if (pageDetail.ColorMode != LantavoColorMode.NotSpecified) {
                    jobFile.UnitaryPrintQualitySetting.ColorMode = pageDetail.ColorMode;
                } else {
                    LantavoTracer.TraceWarning("Unexpected color mode found: {0}.", pageDetail.ColorMode);
                }

                // take the first color space info:
                LantavoColorSpaceInfo colorSpaceInfo = pageDetail.ColorSpaceInfos?.FirstOrDefault();
                if (colorSpaceInfo != null) {
                    // Color spaces other than the listed monochrome and RGB kinds leave the color
                    // management color space unchanged.
                    switch (colorSpaceInfo.ColorSpace) {
                        case LantavoColorSpace.Monochrome1:
                        case LantavoColorSpace.Monochrome2:
                        case LantavoColorSpace.Monochrome3:
                            jobFile.UnitaryPrintQualitySetting.ColorManagementColorSpace = LantavoColorManagementColorSpace.Monochrome;
                            break;
                        case LantavoColorSpace.RgbPrimaryColour:
                        case LantavoColorSpace.RgbPrimaryIndexedColour:
                            jobFile.UnitaryPrintQualitySetting.ColorManagementColorSpace = LantavoColorManagementColorSpace.Color;
                            break;
                        default:
                            LantavoTracer.TraceWarning("Unsupported color space info found: {0}.", colorSpaceInfo.ColorSpace);
                            break;
                    }
                } else {
                    LantavoTracer.TraceWarning("No color space info found.");
                }
            } else {
                LantavoTracer.TraceWarning("No page details found.");
            }

            // Null when there is no host printer, no provider, or no subsets for the target; each
            // case ends in the "Medium not found" warning.
            ObservableCollection<LantavoMediaInfoSubset> subsetsForTarget = hostPrinter != null ? _mediaInfoSubsetProvider?.GetMediaInfoSubsetsForTarget(hostPrinter.Id) : null;
            // The first subset whose MediaId matches wins; duplicates after it are ignored.
            LantavoMediaInfoSubset mediaInfoSubset = subsetsForTarget?.FirstOrDefault(x => x.Identifier.MediaId == MediaId);
            if (mediaInfoSubset != null) {
                jobFile.UnitaryMediaInfoSubset = mediaInfoSubset;

                LantavoPrintModeSubset printModeSubset = null;
                // PrintModeTags is in priority order: the first tag with a known-type match is
                // used. A null list throws here.
                foreach (int tagId in PrintModeTags) {
                    printModeSubset = mediaInfoSubset.PrintModeSubsets.FirstOrDefault(x => x.Identifier.TagId == tagId &&
                                                                                      x.Identifier.TagType != LantavoTagType.Unknown);
                    if (printModeSubset != null) {
                        break;
                    }
                }

                if (printModeSubset != null) {
                    jobFile.UnitaryPrintModeSubset = printModeSubset;
                } else {
                    LantavoTracer.TraceWarning(@"Printmode not found.");
                }
            } else {
                LantavoTracer.TraceWarning(@"Medium not found.");
            }

            // Factor 1 with ScaleByPercent keeps the file at its own size; these placement and
            // scaling defaults are applied even when the lookups above failed.
            jobFile.UnitaryScalingSetting.ScaleBy = LantavoScaleBy.ScaleByPercent;
            jobFile.UnitaryScalingSetting.Factor = 1;
            jobFile.UnitaryPlacementSetting.PlacementMode = LantavoPlacementMode.Fid;
            jobFile.UnitaryPlacementSetting.AnchorRoll = LantavoAnchorRoll.Manually;
            jobFile.UnitaryPlacementSetting.DoCropOnPrinterMargins = false;
            jobFile.UnitaryIsInkedArea = false;
        }

        #endregion
    }
}
