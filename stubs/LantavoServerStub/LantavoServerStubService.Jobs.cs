namespace De.Lantavo.ServerStub {
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Linq;
    using System.ServiceModel;
    using System.Threading.Tasks;
    using De.Lantavo.Common.FileSystem;
    using De.Lantavo.Common.Model;
    using De.Lantavo.Common;
    using De.Lantavo.ServiceInterface;

    public partial class LantavoServerStubService
    {
        private readonly ConcurrentDictionary<Guid, MemoryStream> _uploads = new ConcurrentDictionary<Guid, MemoryStream>();

        /// <summary>Gets the targets: one host printer and one other printer.</summary>
        public List<LantavoTarget> Targets { get; } = new List<LantavoTarget>
        {
            new LantavoTarget { Id = 1, DisplayName = "Host printer", IsHostPrinter = true },
            new LantavoTarget { Id = 2, DisplayName = "Archive printer" }
        };

        /// <summary>Gets the media of each target with their print modes.</summary>
        public Dictionary<long, List<LantavoMediaInfoSubset>> MediaInfoSubsets { get; } = new Dictionary<long, List<LantavoMediaInfoSubset>>
        {
            {
                1, new List<LantavoMediaInfoSubset>
                {
                    CreateMedium(10, "Plain paper", "Paper", "Plain"),
                    CreateMedium(11, "Photo paper", "Paper", "Photo")
                }
            }
        };

        /// <summary>Gets the job templates.</summary>
        public List<LantavoJobTemplateSubset> JobTemplateSubsets { get; } = new List<LantavoJobTemplateSubset>
        {
            new LantavoJobTemplateSubset
            {
                Id = new Guid("0f6a3c52-7d1e-4b8a-9c21-5e4f3a2b1c0d"),
                DisplayName = "Half size",
                JobType = LantavoJobTypes.SendJob | LantavoJobTypes.TemplateOfSingleJobPartBase,
                SecurePrintingMode = LantavoSecurePrintingMode.NormalPrint,
                ScalingSetting = new LantavoScalingSetting { ScaleBy = LantavoScaleBy.ScaleByPercent, Factor = 0.5 }
            }
        };

        /// <summary>Gets the files received for jobs, by fingerprint.</summary>
        public ConcurrentDictionary<string, LantavoServerStubFile> Files { get; } = new ConcurrentDictionary<string, LantavoServerStubFile>();

        /// <summary>Gets the submitted jobs, in order.</summary>
        public ConcurrentQueue<(LantavoJobItem JobItem, LantavoSubmissionMode SubmissionMode, Guid AuthenticationToken)> SubmittedJobs { get; } =
            new ConcurrentQueue<(LantavoJobItem, LantavoSubmissionMode, Guid)>();

        public IEnumerable<LantavoTarget> ServiceGetTargets()
        {
            return this.Targets;
        }

        public IEnumerable<LantavoMediaInfoSubset> ServiceGetMediaInfoSubsets(long targetId)
        {
            return this.MediaInfoSubsets.TryGetValue(targetId, out var subsets) ? subsets : new List<LantavoMediaInfoSubset>();
        }

        public IEnumerable<LantavoJobTemplateSubset> ServiceGetJobTemplateSubsets()
        {
            return this.JobTemplateSubsets;
        }

        public void ServiceUploadJobFileData(Guid fileKey, byte[] data)
        {
            var stream = this._uploads.GetOrAdd(fileKey, key => new MemoryStream());
            lock (stream)
            {
                stream.Write(data, 0, data.Length);
            }
        }

        public void ServicePrepareJobFile(Guid jobKey, Guid fileKey, string fileName)
        {
            var callback = OperationContext.Current.GetCallbackChannel<ILantavoServiceCallback>();
            var content = this._uploads.TryRemove(fileKey, out var stream) ? stream.ToArray() : new byte[0];

            // The detail is called back after this call has returned, as the real server does once its detection ends.
            Task.Run(() =>
            {
                var detail = AnalyseFile(fileName, content);
                this.Files[detail.HashCode] = new LantavoServerStubFile(fileName, content);
                this.Log("prepared {0}: {1}, {2} page(s), {3} bytes, fingerprint {4}", fileName, detail.FileType, detail.PageDetails.Count, content.Length, detail.HashCode);
                try
                {
                    callback.OnServiceJobFilePrepared(jobKey, fileKey, detail);
                }
                catch (Exception ex)
                {
                    this.Log("calling back the detail of {0} failed: {1}", fileName, ex.Message);
                }
            });
        }

        public bool ServiceSubmitJobItem(LantavoJobItem jobItem, LantavoSubmissionMode submissionMode, Guid authenticationToken)
        {
            var files = jobItem.JobFiles.OrderBy(x => x.FileIndex).ToList();
            var unknown = files.FirstOrDefault(x => x.FileDetail?.HashCode == null || !this.Files.ContainsKey(x.FileDetail.HashCode));
            if (files.Count == 0 || unknown != null)
            {
                this.Log("job \"{0}\" rejected: {1}", jobItem.JobTitle, unknown == null ? "no files" : "file not prepared: " + unknown.OriginalFileName);
                return false;
            }

            this.SubmittedJobs.Enqueue((jobItem, submissionMode, authenticationToken));
            this.Log("job \"{0}\" {1} for {2}, template {3}, {4} file(s):", jobItem.JobTitle, submissionMode, jobItem.JobOwner ?? "nobody", jobItem.TemplateId, files.Count);
            foreach (var file in files)
            {
                this.Log("  {0}: target {1}, medium {2}, print mode {3}, {4}/{5}, scale {6}", Path.GetFileName(file.OriginalFileName), file.UnitaryTarget?.DisplayName,
                    file.UnitaryMediaInfoSubset?.DisplayName, file.UnitaryPrintModeSubset?.DisplayName, file.UnitaryPrintQualitySetting?.ColorMode,
                    file.UnitaryPrintQualitySetting?.ColorManagementColorSpace, file.UnitaryScalingSetting?.Factor);
            }

            return true;
        }

        [LantavoServerStubCommand("jobs", "lists the submitted jobs")]
        public string ListJobs(string[] args)
        {
            return this.SubmittedJobs.Count + " job(s)" + string.Concat(this.SubmittedJobs.Select(x => Environment.NewLine + "\"" + x.JobItem.JobTitle + "\" " + x.SubmissionMode + ": "
                + string.Join(", ", x.JobItem.JobFiles.Select(f => Path.GetFileName(f.OriginalFileName)))));
        }

        private static LantavoMediaInfoSubset CreateMedium(long mediaId, string displayName, string mediaType, string mediaSubType)
        {
            return new LantavoMediaInfoSubset
            {
                Identifier = new LantavoMediaInfoIdentifier { MediaId = mediaId },
                MediaType = new LantavoMediaType { MediaTypeParameter = mediaType, MediaSubTypeParameter = mediaSubType },
                DisplayName = displayName,
                PrintModeSubsets = new List<LantavoPrintModeSubset>
                {
                    new LantavoPrintModeSubset { Identifier = new LantavoPrintModeIdentifier { TagId = 1, TagType = LantavoTagType.New }, DisplayName = "Draft" },
                    new LantavoPrintModeSubset { Identifier = new LantavoPrintModeIdentifier { TagId = 2, TagType = LantavoTagType.New }, DisplayName = "Quality" },
                    new LantavoPrintModeSubset { Identifier = new LantavoPrintModeIdentifier { TagId = 3, TagType = LantavoPrintModeTagType.HasNoPrintModeTag }, DisplayName = "Untagged" }
                }
            };
        }

        /// <summary>
        /// Detects the type from the first bytes, then the pages of a PNG or JPEG with colour mode and colour space;
        /// a file it cannot decode has no pages.
        /// </summary>
        private LantavoFileDetail AnalyseFile(string fileName, byte[] content)
        {
            var detail = new LantavoFileDetail
            {
                HashCode = LantavoFileInfo.CreateFingerprint(content),
                OriginalFileName = fileName,
                FileType = content.Take(8).SequenceEqual(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }) ? LantavoFileType.Png
                    : content.Take(3).SequenceEqual(new byte[] { 0xFF, 0xD8, 0xFF }) ? LantavoFileType.Jpeg : LantavoFileType.Unknown,
                PageDetails = new List<LantavoPageDetail>()
            };

            if (detail.FileType == LantavoFileType.Unknown)
            {
                return detail;
            }

            try
            {
                using (var stream = new MemoryStream(content))
                using (var image = new Bitmap(stream))
                {
                    var pageCount = image.GetFrameCount(FrameDimension.Page);
                    for (int i = 0; i < pageCount; i++)
                    {
                        image.SelectActiveFrame(FrameDimension.Page, i);
                        detail.PageDetails.Add(AnalysePage(image));
                    }
                }
            }
            catch (Exception ex)
            {
                this.Log("{0} has no valid page: {1}", fileName, ex.Message);
                detail.PageDetails.Clear();
            }

            return detail;
        }

        private static LantavoPageDetail AnalysePage(Bitmap image)
        {
            var flags = (ImageFlags)image.Flags;
            var grey = flags.HasFlag(ImageFlags.ColorSpaceGray) || IsGrey(image);
            var colorSpace = flags.HasFlag(ImageFlags.ColorSpaceCmyk) || flags.HasFlag(ImageFlags.ColorSpaceYcck) ? LantavoColorSpace.CMYK
                : grey ? LantavoColorSpace.Monochrome2
                : (image.PixelFormat & PixelFormat.Indexed) != 0 ? LantavoColorSpace.RgbPrimaryIndexedColour : LantavoColorSpace.RGB;

            return new LantavoPageDetail
            {
                ColorMode = grey ? LantavoColorMode.Monochrome : LantavoColorMode.Color,
                ColorSpaceInfos = new List<LantavoColorSpaceInfo> { new LantavoColorSpaceInfo { ColorSpace = colorSpace } }
            };
        }

        /// <summary>
        /// Tells whether every sampled pixel (about 10000 over the page) is grey.
        /// </summary>
        private static bool IsGrey(Bitmap image)
        {
            var step = Math.Max(1, (int)Math.Sqrt((double)image.Width * image.Height / 10000));
            for (int y = 0; y < image.Height; y += step)
            {
                for (int x = 0; x < image.Width; x += step)
                {
                    var color = image.GetPixel(x, y);
                    if (color.R != color.G || color.G != color.B)
                    {
                        return false;
                    }
                }
            }

            return true;
        }
    }
}
