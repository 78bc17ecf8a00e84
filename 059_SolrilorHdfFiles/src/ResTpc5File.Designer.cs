namespace Solrilor.HdfFiles
{
    /// <summary>
    /// Strings of ResTpc5File.resx (messages of the file classes).
    /// </summary>
    internal static class ResTpc5File
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("Solrilor.HdfFiles.ResTpc5File", typeof(ResTpc5File).Assembly);
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        internal static string BdfFilesAreReadOnly
        {
            get { return ResourceManager.GetString("BdfFilesAreReadOnly", Culture); }
        }

        internal static string BinToVoltConstantCanOnlyBeSetIfTheChannelsHasRawData
        {
            get { return ResourceManager.GetString("BinToVoltConstantCanOnlyBeSetIfTheChannelsHasRawData", Culture); }
        }

        internal static string BinToVoltFactorCanOnlyBeSetIfTheChannelsHasRawData
        {
            get { return ResourceManager.GetString("BinToVoltFactorCanOnlyBeSetIfTheChannelsHasRawData", Culture); }
        }

        internal static string BitsInTheMaskAreNotConsecutive
        {
            get { return ResourceManager.GetString("BitsInTheMaskAreNotConsecutive", Culture); }
        }

        internal static string CanNotCopyDataWithinABlock
        {
            get { return ResourceManager.GetString("CanNotCopyDataWithinABlock", Culture); }
        }

        internal static string CanNotProcessMoreThan2147483647ItemsAtATime
        {
            get { return ResourceManager.GetString("CanNotProcessMoreThan2147483647ItemsAtATime", Culture); }
        }

        internal static string CanNotReadRawDataFromANoneRawBlock
        {
            get { return ResourceManager.GetString("CanNotReadRawDataFromANoneRawBlock", Culture); }
        }

        internal static string CanNotWriteDoubleDataToARawBlock
        {
            get { return ResourceManager.GetString("CanNotWriteDoubleDataToARawBlock", Culture); }
        }

        internal static string CanNotWriteRawDataToANoneRawBlock
        {
            get { return ResourceManager.GetString("CanNotWriteRawDataToANoneRawBlock", Culture); }
        }

        internal static string CanNotWriteToExistingBlockCanOnlyWriteToCreatedBlocks
        {
            get { return ResourceManager.GetString("CanNotWriteToExistingBlockCanOnlyWriteToCreatedBlocks", Culture); }
        }

        internal static string ConvertFile
        {
            get { return ResourceManager.GetString("ConvertFile", Culture); }
        }

        internal static string CouldNotOpenFile
        {
            get { return ResourceManager.GetString("CouldNotOpenFile", Culture); }
        }

        internal static string DivisorMustBePositive
        {
            get { return ResourceManager.GetString("DivisorMustBePositive", Culture); }
        }

        internal static string FileAlreadyOpenedForWriting
        {
            get { return ResourceManager.GetString("FileAlreadyOpenedForWriting", Culture); }
        }

        internal static string FileDoesNotExist
        {
            get { return ResourceManager.GetString("FileDoesNotExist", Culture); }
        }

        internal static string FileFormatNotRecognized
        {
            get { return ResourceManager.GetString("FileFormatNotRecognized", Culture); }
        }

        internal static string FileIncompatibility
        {
            get { return ResourceManager.GetString("FileIncompatibility", Culture); }
        }

        internal static string FileNotOpenForWrite
        {
            get { return ResourceManager.GetString("FileNotOpenForWrite", Culture); }
        }

        internal static string MinMaxCountMustNotBeNegative
        {
            get { return ResourceManager.GetString("MinMaxCountMustNotBeNegative", Culture); }
        }

        internal static string OffsetInBlockMustNotBeNegative
        {
            get { return ResourceManager.GetString("OffsetInBlockMustNotBeNegative", Culture); }
        }

        internal static string OffsetInDataParamMinMaxCountExceedsRangeOfDataParameter
        {
            get { return ResourceManager.GetString("OffsetInDataParamMinMaxCountExceedsRangeOfDataParameter", Culture); }
        }

        internal static string OffsetInDataParamMinMaxCountExceedsRangeOfStoredData
        {
            get { return ResourceManager.GetString("OffsetInDataParamMinMaxCountExceedsRangeOfStoredData", Culture); }
        }

        internal static string SizeOfSecondDimensionOfDataMustAtLeastBe2
        {
            get { return ResourceManager.GetString("SizeOfSecondDimensionOfDataMustAtLeastBe2", Culture); }
        }

        internal static string TheAnalogAndMarkerMaskOverlap
        {
            get { return ResourceManager.GetString("TheAnalogAndMarkerMaskOverlap", Culture); }
        }

        internal static string TheFileIsNotA0File
        {
            get { return ResourceManager.GetString("TheFileIsNotA0File", Culture); }
        }

        internal static string TheFileIsNotCompatibleToThisCode
        {
            get { return ResourceManager.GetString("TheFileIsNotCompatibleToThisCode", Culture); }
        }

        internal static string TheLengthOfABlockMustBePositive
        {
            get { return ResourceManager.GetString("TheLengthOfABlockMustBePositive", Culture); }
        }

        internal static string TheReductionFactorCanOnlyBeSetOnNewlyCreatedBlocksBeforeAddingAnyData
        {
            get { return ResourceManager.GetString("TheReductionFactorCanOnlyBeSetOnNewlyCreatedBlocksBeforeAddingAnyData", Culture); }
        }
    }
}
