using De.Lantavo.Client.Common.Controllers;
using De.Lantavo.Common;
using De.Lantavo.Common.Model;
using Ninject;
using System;
using System.Collections.Generic;
using System.Linq;

namespace De.Lantavo.Client.Common
	{
	/// <summary>
	/// Derived Class which libes a workflow handler for <see cref="LantavoSingleFileJobHandler"/> which applies Default printer settings (<c>HostPrinter</c>)
	/// </summary>
	public class LantavoSingleFileJobHandlerForHostPrinter : LantavoSingleFileJobHandler
		{
		private readonly ILantavoTargetController _targetController;
		private readonly ILantavoMediaInfoSubsetProvider _mediaInfoSubsetProvider;

		#region Job name PBR>
		/// <summary>
		/// Gets or sets the name of the job.
		/// </summary>
		/// <value>The name of the job.</value>
		public string JobName { get; set; }
		#endregion Job name

		/// <summary>
		/// Gets or sets the media identifier.
		/// </summary>
		/// <value>The media identifier.</value>
		public long MediaId { get; set; }

		/// <summary>
		/// Gets or sets the media type parameter.
		/// </summary>
		/// <value>The media type parameter.</value>
		public string MediaTypeParameter { get; set; }

		/// <summary>
		/// Gets or sets the media sub type parameter.
		/// </summary>
		/// <value>The media sub type parameter.</value>
		public string MediaSubTypeParameter { get; set; }

		/// <summary>
		/// Gets or sets the print mode tags.
		/// </summary>
		/// <value>The print mode tags.</value>
		public List<int> PrintModeTags { get; set; }

		#region Constructor
		/// <summary>
		/// Initializes a new instance of the <see cref="LantavoSingleFileJobHandlerForHostPrinter"/> class.
		/// </summary>
		/// <param name="targetController">The target controller.</param>
		/// <param name="jobItemsController">a reference to the job items controller responsible for creating the job item to submit</param>
		/// <param name="authenticationProvider">The authentication provider.</param>
		/// <param name="mediaInfoSubsetProvider">The media info subset provider.</param>
		/// <exception cref="ArgumentNullException">if <paramref name="mediaInfoSubsetProvider" /> is null, or</exception>
		[LantavoTraceEntryExit]
		[Inject]
		public LantavoSingleFileJobHandlerForHostPrinter(ILantavoTargetController targetController, ILantavoJobItemsController jobItemsController, ILantavoAuthenticationProvider authenticationProvider, ILantavoMediaInfoSubsetProvider mediaInfoSubsetProvider)
			: base(jobItemsController, authenticationProvider)
			{
			if (targetController == null)
				{
				throw new ArgumentNullException(nameof(targetController));
				}

			if (mediaInfoSubsetProvider == null)
				{
				throw new ArgumentNullException(nameof(mediaInfoSubsetProvider));
				}

			_targetController = targetController;
			_mediaInfoSubsetProvider = mediaInfoSubsetProvider;
			DeleteFileAfterUpload = false;
			}
		#endregion Constructor
		#region DoApplySettings PBR>
		/// <summary>
		/// Applies the settings.
		/// </summary>
		/// <param name="jobFile">The job file.</param>
		/// <exception cref="ArgumentNullException">if <paramref name="jobFile" /> is null</exception>
		[LantavoTraceEntryExit]
		protected override void ApplySettings(LantavoJobFile jobFile)
			{
			if (jobFile == null)
				{
				throw new ArgumentNullException(nameof(jobFile));
				}

			// A missing host printer is only traced; processing continues with a null target.
			// The media lookup below is then skipped.
			ILantavoTarget? target = _targetController.HostPrinter;

			if (target == null)
				{
				LantavoTracer.TraceWarning("No printer installed.");
				}

			// define page attributes
			if (!jobFile.JobPages.Any())
				{
				LantavoTracer.TraceWarning(@"Size detection returned no pages for ""{0}"".", FileName);
				}

			// The target is assigned even when null, clearing any target a template may have set.
			jobFile.UnitaryTarget = target;

			// define color attributes
			LantavoPageDetail? pageDetail = jobFile.FileDetail?.PageDetails?.FirstOrDefault();
			if (pageDetail != null)
				{
				// set ColorMode
				if (pageDetail.ColorMode != LantavoColorMode.NotSpecified)
					{
					jobFile.UnitaryPrintQualitySetting.ColorMode = pageDetail.ColorMode;
					}
				else
					{
					LantavoTracer.TraceWarning(@"Unexpected color mode found for ""{0}"": {1}.", FileName, pageDetail.ColorMode);
					}

				// set ColorManagementColorSpace
				LantavoColorSpaceInfo? colorSpaceInfo = pageDetail.ColorSpaceInfos?.FirstOrDefault();
				if (colorSpaceInfo != null)
					{
					switch (colorSpaceInfo.ColorSpace)
						{
						// CMYK, YMCK and XYZ inputs are all managed as CMYK; RGB and BGR as RGB.
						case LantavoColorSpace.CMYK:
						case LantavoColorSpace.YMCK:
						case LantavoColorSpace.XYZ:
							jobFile.UnitaryPrintQualitySetting.ColorManagementColorSpace = LantavoColorManagementColorSpace.CMYK;
							break;
						case LantavoColorSpace.RGB:
						case LantavoColorSpace.BGR:
							jobFile.UnitaryPrintQualitySetting.ColorManagementColorSpace = LantavoColorManagementColorSpace.RGB;
							break;
						default:
							LantavoTracer.TraceWarning(@"Unsupported color space info found for ""{0}"": {1}.", FileName, colorSpaceInfo.ColorSpace);
							break;
						}
					}
				else
					{
					LantavoTracer.TraceWarning(@"No color space info found for ""{0}"".", FileName);
					}
				}
			else
				{
				LantavoTracer.TraceWarning(@"No page details found for ""{0}"".", FileName);
				}

			// define media attributes
			LantavoMediaInfoSubset? mediaInfoSubset = (target != null ? _mediaInfoSubsetProvider?.GetMediaInfoSubsetsForTarget(target.Id) : null)?.FirstOrDefault(x => x.Identifier.MediaId == this.MediaId || (x.MediaType.MediaTypeParameter == MediaTypeParameter && x.MediaType.MediaSubTypeParameter == MediaSubTypeParameter));
			if (mediaInfoSubset != null)
				{
				jobFile.UnitaryMediaInfoSubset = mediaInfoSubset;
				// define printmode attributes
				LantavoPrintModeSubset? printModeSubset = null;
				// PrintModeTags is read in order, so earlier tags take priority; the first tag
				// with a real print-mode match wins.
				foreach (int tagId in PrintModeTags)
					{
					printModeSubset = mediaInfoSubset.PrintModeSubsets.FirstOrDefault(x => x.Identifier.TagId == tagId && x.Identifier.TagType != LantavoPrintModeTagType.HasNoPrintModeTag);
					if (printModeSubset != null)
						break;
					}

				if (printModeSubset != null)
					{
					jobFile.UnitaryPrintModeSubset = printModeSubset;
					}
				else
					{
					LantavoTracer.TraceWarning("Printmode not found.");
					}
				}
			else
				{
				LantavoTracer.TraceWarning("Medium not found.");
				}
			}

		/// <summary>
		/// Applies the settings.
		/// </summary>
		/// <param name="jobItem">The job item.</param>
		/// <exception cref="ArgumentNullException">if <paramref name="jobItem" /> is null</exception>
		[LantavoTraceEntryExit]
		protected override void ApplySettings(LantavoJobItem jobItem)
			{
			if (jobItem == null)
				{
				throw new ArgumentNullException(nameof(jobItem));
				}

			jobItem.JobTitle = this.JobName;
			// This overrides whatever SubmissionMode the caller set, always forcing SubmitOnly for
			// host-printer jobs.
			SubmissionMode = LantavoSubmissionMode.SubmitOnly;
			jobItem.SecurePrintingMode = LantavoSecurePrintingMode.NormalPrint;
			}
		#endregion DoApplySettings
		}
	}
