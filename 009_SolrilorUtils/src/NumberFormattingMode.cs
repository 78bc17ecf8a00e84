namespace Solrilor.Utils
{
    /// <summary>
    /// How StringUtils.NumberToString writes a number. The first members are the formats it
    /// knows; the names after them are other spellings used across the product and have the value
    /// of the format they name.
    /// </summary>
    public enum NumberFormattingMode
    {
        /// <summary>The number as it is, without rounding.</summary>
        None,
        /// <summary>nDigits decimals, e.g. 4700 with 2 gives "4700.00".</summary>
        FixedPoint,
        /// <summary>Mantissa with nDigits decimals and an exponent that is a multiple of 3, e.g. "4.70E+03".</summary>
        Engineering,
        /// <summary>Mantissa with nDigits decimals and an exponent, e.g. "4.70E+003".</summary>
        Scientific,
        /// <summary>Mantissa with nDigits decimals and an SI prefix, e.g. "4.70 k".</summary>
        SI,
        /// <summary>nDigits significant digits, without trailing zeros, e.g. 4712 with 2 gives "4700".</summary>
        General,
        /// <summary>Fixed point for 0.001 up to 1e6, scientific outside, nDigits decimals.</summary>
        Auto,
        /// <summary>Fixed point with a sign in front also of positive numbers, e.g. "+4.70".</summary>
        LeadingSign,

        NoFormatting = None,
        Standard = FixedPoint,
        standard = FixedPoint,
        StandardFormat = FixedPoint,
        StandardSixDecimals = FixedPoint,
        Normal = FixedPoint,
        Ordinary = FixedPoint,
        Number = FixedPoint,
        RegularFixedPoint = FixedPoint,
        FixedDecimalPoint = FixedPoint,
        fmFixedPoints = FixedPoint,
        Format6 = FixedPoint,
        NoScaling = FixedPoint,
        DefaultUnits = FixedPoint,
        engineering = Engineering,
        Exponential = Scientific,
        ScientificExponent = Scientific,
        Scientific4 = Scientific,
        FormatE = Scientific,
        SiPrefix = SI,
        StandardWithPrefix = SI,
        SIShortNumber = SI,
        TransPC = SI,
        SignificantDigits = General,
        NDigitsFloat = General,
        Dynamic = General,
        Flexible = General,
        Full = General,
        TrailingzeroTruncation = General,
        allFormats = Auto,
    }
}
