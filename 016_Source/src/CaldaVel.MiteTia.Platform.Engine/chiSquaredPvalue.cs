using System;

namespace CaldaVel.MiteTia.Platform.Engine
{
    /// <summary>
    /// Probability of the chi-squared distribution, used to turn the document's chi-squared score into a p-value.
    /// </summary>
    internal static class chiSquaredPvalue
    {
        private const int MaxIterations = 500;
        private const double Epsilon = 1e-14;

        /// <summary>
        /// Probability that a chi-squared variable with <paramref name="df"/> degrees of freedom is at least
        /// <paramref name="x"/> (the upper tail, Q(df/2, x/2) of the regularized incomplete gamma function).
        /// </summary>
        /// <param name="x">The chi-squared value.</param>
        /// <param name="df">The degrees of freedom (at least 1).</param>
        /// <returns>The p-value, from 0 to 1.</returns>
        public static double pochisq(double x, int df)
        {
            if (df < 1)
            {
                throw new ArgumentOutOfRangeException("df", "At least one degree of freedom is needed");
            }
            // Example: df 2 and x 2 give e^-1, about 0.368. Zero, negative or NaN x gives 1.
            if (x <= 0.0 || double.IsNaN(x))
            {
                return 1.0;
            }
            double a = df / 2.0;
            double z = x / 2.0;
            // The prefix z^a e^-z / Gamma(a) is kept in logs so that large df or x do not
            // overflow.
            double logPrefix = a * Math.Log(z) - z - LogGamma(a);
            // The series converges quickly below a + 1, and the continued fraction converges
            // quickly above it.
            if (z < a + 1.0)
            {
                // Series of the lower tail P(a, z).
                double term = 1.0 / a;
                double sum = term;
                // The loop stops when a term falls below Epsilon relative to the sum, or after
                // MaxIterations, without any error.
                for (int n = 1; n < MaxIterations && Math.Abs(term) > Math.Abs(sum) * Epsilon; n++)
                {
                    term *= z / (a + n);
                    sum += term;
                }
                // Rounding can push 1 - P slightly below 0.
                return Math.Max(0.0, 1.0 - sum * Math.Exp(logPrefix));
            }
            // Continued fraction of the upper tail Q(a, z) (modified Lentz).
            double tiny = 1e-300;
            double b = z + 1.0 - a;
            double c = 1.0 / tiny;
            double d = 1.0 / b;
            double h = d;
            for (int i = 1; i < MaxIterations; i++)
            {
                double an = -i * (i - a);
                b += 2.0;
                d = an * d + b;
                // tiny stands in for zero so that the Lentz steps never divide by zero.
                d = Math.Abs(d) < tiny ? tiny : d;
                c = b + an / c;
                c = Math.Abs(c) < tiny ? tiny : c;
                d = 1.0 / d;
                double delta = d * c;
                h *= delta;
                if (Math.Abs(delta - 1.0) < Epsilon)
                {
                    break;
                }
            }
            return Math.Min(1.0, Math.Exp(logPrefix) * h);
        }

        /// <summary>
        /// Natural logarithm of the gamma function (Lanczos approximation).
        /// </summary>
        private static double LogGamma(double x)
        {
            double[] coefficients =
            {
                676.5203681218851, -1259.1392167224028, 771.32342877765313, -176.61502916214059,
                12.507343278686905, -0.13857109526572012, 9.9843695780195716e-6, 1.5056327351493116e-7
            };
            // The reflection is never reached from pochisq, since a = df/2 is at least 0.5.
            if (x < 0.5)
            {
                return Math.Log(Math.PI / Math.Abs(Math.Sin(Math.PI * x))) - LogGamma(1.0 - x);
            }
            x -= 1.0;
            double sum = 0.99999999999980993;
            for (int i = 0; i < coefficients.Length; i++)
            {
                sum += coefficients[i] / (x + i + 1);
            }
            double t = x + coefficients.Length - 0.5;
            return 0.5 * Math.Log(2 * Math.PI) + (x + 0.5) * Math.Log(t) - t + Math.Log(sum);
        }
    }
}
