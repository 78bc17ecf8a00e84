namespace EvroTo.NumericalLibrary
{
    public static class IntegerFunctions
    {
        /// <summary>Smallest power of 2 that is not less than x (1 for x &lt;= 1).</summary>
        public static long NextPowerOf2(long x)
        {
            long p = 1;
            while (p < x)
                p <<= 1;
            return p;
        }
    }
}
