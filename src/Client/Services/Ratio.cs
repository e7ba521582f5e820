using System.Numerics;

namespace Client.Services

{
    /// <summary>
    /// Stores A and B exactly as passed, without reducing them: GetRatio(2, 4) prints "2/4".
    /// </summary>
    public readonly struct Ratio
    {
        public static Ratio GetRatio(decimal a, decimal b)
        {
            return new Ratio(a, b);
        }

        private static decimal Gcd(decimal a, decimal b)
        {
            // Euclid's algorithm on decimals: Gcd(12, 18) goes to (18, 12), then (12, 6), then (6,
            // 0), giving 6.
            return b == 0 ? Math.Abs(a) : Gcd(b, a % b);
        }

        /// <summary>
        /// Refers to quantity of A (!),
        /// which will be compared to quantity of B
        /// </summary>
        public decimal A { get; }

        /// <summary>
        /// Refers to quantity of B (!),
        /// which will be compared to quantity of A
        /// </summary>
        public decimal B { get; }

        public Ratio(decimal a, decimal b)
        {
            A = a;
            B = b;
        }

        public override string ToString()
        {
            return $"{A}/{B}";
        }
    }
}
