using System;

namespace PrimeNumberCheck
{
    public class PrimeNumberDetails
    {
        public int Number;

        /// <summary>
        /// Whether or not the number is prime.
        /// </summary>
        public bool IsPrime;
        /// <summary>
        /// Smallest prime strictly greater than Number, or 2 when Number is below 2.
        /// </summary>
        public int NextPrime;

    }
    public class StandardClasses
    {
        /// <summary>
        /// Check To See Whether a Number is Prime or Not
        /// </summary>
        /// <param name="i">The Number</param>
        /// <returns>The Details Showing Whether or Not the Number Is A Prime, And The Next Prime After It</returns>
        public static PrimeNumberDetails CheckPrime(int i)
        {
            PrimeNumberDetails details = new PrimeNumberDetails();
            details.Number = i;
            // Numbers below 2 start as not prime, and the loop below never sets this back to true.
            bool isPrime = i > 1;
            bool FoundNext = false;

            #region First Check If The Number is Pirme

            // Divisors up to the square root suffice; for 49, maxI is 7, which finds 7 × 7.
            int maxI = (int)Math.Sqrt(i);
            for (int j = 2; j <= maxI; j++)
            {
                if (i % j == 0)
                {
                    isPrime = false;
                    break;
                }
            }

            if (isPrime)
            {
                details.IsPrime = true;
            }
            else
            {
                details.IsPrime = false;
            }
            #endregion First Check If The Number is Pirme
            // The search starts above the input, so CheckPrime(7) tries 8, 9 and 10, then returns
            // 11.
            i = i < 2 ? 2 : i + 1;
            // Reset, because the first check may have left this false.
            isPrime = true;

            #region Then get the next prime number
            while (!FoundNext)
            {
                maxI = (int)Math.Sqrt(i);
                for (int j = 2; j <= maxI; j++)
                {
                    if (i % j == 0)
                    {
                        isPrime = false;
                        break;
                    }
                }

                if (isPrime)
                {
                    FoundNext = true;
                }
                else
                {
                    i++;
                    isPrime = true;
                }
            }
            if (FoundNext == true)
            {
                details.NextPrime = i;
            }
            #endregion Then get the next prime number

            return details;
        }

    }
}
