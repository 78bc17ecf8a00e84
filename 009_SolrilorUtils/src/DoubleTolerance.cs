/*
 * Wraps a double with a tolerance and compares plain doubles against it, treating them as equal
 * when their difference is below that tolerance. The one-argument constructor derives the
 * tolerance from the number's invariant-culture text as one unit in its last printed decimal
 * place, or 1 when no decimals remain. Equals with a double and all four operators go through
 * CheckForApproximity, so every comparison uses this instance's tolerance.
 */
using System;
using System.Globalization;
using System.Linq;

namespace Solrilor.Utils
{
    /// <summary>
    /// Typ przechowuje liczbę oraz operatory porównania do innych liczb spoza tego samego 
    /// rozszerzenia liczbowego
    /// </summary>
    public class DoubleTolerance
    {
        // przykład: 
        // 0,1d + 0,1d + 0,1d - 0,3d = 0   
        // 0,1d + 0,1d + 0,1d - 0,3d != 0       (0,30000000000000004)

        public DoubleTolerance(double number)
        {
            Number = number;
            // określ tolerancje dla wartości liczbowych            
            string numString = number.ToString(CultureInfo.InvariantCulture);
            int exponent = 0;
            // Scientific notation such as "1.5E-05" is split so the exponent can shift the decimal
            // count.
            int ePos = numString.IndexOf('E');
            if (ePos >= 0)
            {
                exponent = int.Parse(numString.Substring(ePos + 1), NumberStyles.Integer, CultureInfo.InvariantCulture);
                numString = numString.Substring(0, ePos);
            }
            // Decimals are the digits after the point minus the exponent: "1.5E-05" gives 1 + 5 =
            // 6, so tolerance 1e-6; "0.3" gives 0.1; "1E+20" gives -20, so tolerance 1.
            int decimals = -exponent;
            if (numString.Contains('.'))
            {
                string[] numSplit = numString.Split('.');
                decimals += numSplit[1].Length;
            }
            if (decimals > 0)
                // potęga wynosi: 10^-liczbaCyfrPoPrzecinku
                Tolerance = Math.Pow(10, -decimals);
            else
                Tolerance = 1;

        }

        public DoubleTolerance(double number, double tolerance)
        {
            Number = number;
            Tolerance = tolerance;
        }

        public double Number { get; }

        public double Tolerance { get; }

        /// <summary>
        /// Porównuje dana wartość liczbową zgodnie z tolerancją <see cref="Tolerance"/>
        /// </summary>
        /// <param name="number"></param>
        public bool CheckForApproximity(double number)
        {
            double sub = Number - number;
            // The comparison is strict, so a difference exactly equal to Tolerance counts as not
            // approximate.
            if (Math.Abs(sub) >= Tolerance)
                return false;
            else
                return true;
        }

        #region Operators
        public override bool Equals(object obj)
        {
            if (obj is double doubleObj)
            {
                return CheckForApproximity(doubleObj);
            }

            // Any non-double argument falls back to object equality instead of the tolerance
            // check.
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            // Only Number is hashed, so approximately equal values can still hash differently.
            return this.Number.GetHashCode();
        }

        public static bool operator ==(double number, DoubleTolerance numberComparer)
        {
            return numberComparer.CheckForApproximity(number);
        }

        public static bool operator ==(DoubleTolerance numberComparer, double number)
        {
            return numberComparer.CheckForApproximity(number);
        }

        public static bool operator !=(DoubleTolerance numberComparer, double number)
        {
            return !numberComparer.CheckForApproximity(number);
        }

        public static bool operator !=(double number, DoubleTolerance numberComparer)
        {
            return !numberComparer.CheckForApproximity(number);
        }
        #endregion
    }
}
