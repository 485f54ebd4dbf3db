/*
 * Implements IMatchModel with plain settable auto-properties. The best values, Benefice,
 * SureBetBenefice and the two filtered cote sequences are not computed from Cotes. Each holds
 * whatever a caller last assigned, or its default.
 */
namespace BetCompareModel.Model
{
	using System.Collections.Generic;

	public class MatchModel : IMatchModel
	{
		public void AddCote(double coteDomicile, double coteNul, double coteExterieur, string nomSitePari)
		{
		}

		public string Benefice { get; set; }

		public double BestCoteDomicileValue { get; set; }

		public double BestCoteExterieurValue { get; set; }

		public double BestCoteNulValue { get; set; }

		public List<ICoteModel> Cotes { get; set; }

		public IEnumerable<ICoteModel> CotesWithNul { get; set; }

		public IEnumerable<ICoteModel> CotesWithoutNul { get; set; }

		public string Date { get; set; }

		public IEquipeModel EquipeDomicile { get; set; }

		public IEquipeModel EquipeExterieure { get; set; }

		public bool IsMatch12 { get; set; }

		public bool IsMatch1X2 { get; set; }

		public string Name { get; set; }

		public double SureBetBenefice { get; set; }
	}
}
