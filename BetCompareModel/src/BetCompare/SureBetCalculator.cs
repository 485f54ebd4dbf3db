/*
 * Computes a sure-bet return percentage from two or three decimal odds, using stateless static
 * overloads.
 */
namespace BetCompare
{
	public class SureBetCalculator
	{
		public static double SureBetBenefice(double cote1, double cote2)
		{
			// The result is the inverse of the summed implied probabilities, minus one. For
			// example, odds 2.1 and 2.1 give 1/0.952 − 1 = 0.05, which is returned as 5.
			var value = (1 / (1 / cote1 + 1 / cote2)) -1;
			return value * 100;
		}

		public static double SureBetBenefice(double cote1, double cote2, double cote3)
		{
			// Odds 3, 3 and 3 sum to exactly 1 and give 0. A sum above 1 gives a negative
			// percentage.
			var value = (1 / (1/cote1 + 1/cote2 + 1/cote3))-1;
			return value * 100;
		}

	
	}
}
