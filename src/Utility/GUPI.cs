/*
 * Computes a constant as a fixed-point number held in base-10^10 limbs, lowest limb first, with
 * the top limb holding the integer part. GetLong adds four coefficient-weighted arctangent series
 * in 1/a using repeated long division by small integers, and limbs may go out of range along the
 * way. Format then carries once at the end, and GetString prints the fractional limbs as decimal.
 */
using System;

namespace Utility
{
    public static class GUPI
    {
        [  System. Diagnostics. CodeAnalysis. SuppressMessage(
            "Microsoft.Maintainability",
            "CA1502: AvoidExcessiveComplexity")
        ]

        //LEN = 10.
        private static readonly int LEN = 10;
        //BASE = 10000000000.
        private static readonly long BASE = (long) Math.Pow(10, LEN);

        /// <summary>
        /// Carries run from the lowest limb upward, and a negative remainder borrows one from the
        /// next limb. For example, limbs {-3, 5} become {BASE-3, 4}.
        /// </summary>
        private static void Format(long[] pi)
        {
            long carry = 0;
            for (int i = 0; i < pi.Length; i++) {
                long t = pi[i] + carry;
                carry = t / BASE;
                long rbase = t % BASE;
                if (rbase < 0) {
                    rbase += BASE;
                    carry--;
                }
                pi[i] = rbase;
            }
        }

        /// <summary>
        /// Long division of limbs 0..digits by divisor, highest limb first, passing each remainder
        /// down. Each quotient limb may replace the dividend, be added to or subtracted from sum,
        /// or both. BASE*r fits in a long only while divisor stays below about 9.2e8.
        /// </summary>
        private static int Divide(
            bool updateSum,
            bool positive,
            bool updateDividend,
            int digits,
            long[] sum,
            long[] dividend,
            long divisor
        )
        {
            long r = 0;
            for (int i = digits; i >= 0; i--) {
                long t = BASE * r + dividend[i];
                r = t % divisor;
                t /= divisor;
                if (updateDividend) {
                    dividend[i] = t;
                }

                if (updateSum) {
                    if (positive) {
                        sum[i] += t;
                    }else {
                        sum[i] -= t;
                    }
                }
            }

            // Leading zero limbs are trimmed so later divisions skip them; the returned index is
            // the new top, and 0 means only the lowest limb is left.
            if (updateDividend) {
                for (; digits > 0 && dividend[digits] == 0; digits--) {
                }
            }

            return digits;
        }

        public static long[] GetLong(int digits)
        {
            //n = (digits/LEN) + 1
            digits /= LEN;

            int[] f = new int[] {
                176, 57, 28, 239, -48, 682, 96, 12943
            };

            // For example, asking for 25 digits gives 25/10 = 2, which becomes 3 after the
            // increment, so the arrays have 4 limbs and GetString prints 20 digits. Requests are
            // rounded down to a multiple of 10. Index digits is the integer limb, and index 0
            // holds extra precision that is never printed.
            long[] pi = new long[++digits + 1];
            long[] xa = new long[digits + 1];

            for (long j = 0; j < f.Length; j += 2) {
                System.Array.Clear(
                    xa,
                    0,
                    xa.Length
                );
                // Placing the coefficient c in the integer limb makes the first division yield
                // c/a, the first term of the series.
                xa[digits] = f[j];
                int aj = f[j + 1];

                int ndiv = Divide(
                               true,
                               true,
                               true,
                               digits,
                               pi,
                               xa,
                               aj
                           );

                bool positive = false;
                // Each later term divides the running power by a squared and then by the odd k,
                // with signs alternating after the first term: c/a − c/(3a^3) + c/(5a^5) and so
                // on.
                aj *= aj;
                for (long k = 3; ndiv > 0; k += 2) {
                    ndiv = Divide(
                               false,
                               true,
                               true,
                               ndiv,
                               null,
                               xa,
                               aj
                           );
                    // updateDividend is false here, so xa keeps the power c/a^k for the next
                    // squaring and only the sum changes.
                    ndiv = Divide(
                               true,
                               positive,
                               false,
                               ndiv,
                               pi,
                               xa,
                               k
                           );
                    positive = !positive;
                }
            }

            Format(pi);
            return pi;
        }

        public static string GetString(int digits)
        {
            long[] s = GetLong(digits);
            string ret = string.Empty;
            // Skips the top integer limb and limb 0; each printed limb is padded to 10 digits so
            // zeros inside the number are kept.
            for (long i = s.Length - 2; i > 0; i--) {
                ret += s[i].ToString("D" + LEN);
            }

            return ret;
        }
    }
}
