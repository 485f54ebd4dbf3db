/*
 * Contract for a match between two teams with a list of odds entries. AddCote takes one site's
 * three values and its name. The best values, Benefice, SureBetBenefice, the filtered cote
 * sequences and the IsMatch flags are read-only to callers.
 */
namespace BetCompareModel.Model
{
	using System.Collections.Generic;

	public interface IMatchModel
	{
		#region Public Methods and Operators

		void AddCote(double coteDomicile, double coteNul, double coteExterieur, string nomSitePari);

		#endregion

		#region Public Properties

		string Benefice { get; }

		double BestCoteDomicileValue { get; }

		double BestCoteExterieurValue { get; }

		double BestCoteNulValue { get; }

		List<ICoteModel> Cotes { get; set; }

		IEnumerable<ICoteModel> CotesWithNul { get; }

		IEnumerable<ICoteModel> CotesWithoutNul { get; }

		string Date { get; set; }

		IEquipeModel EquipeDomicile { get; set; }

		IEquipeModel EquipeExterieure { get; set; }

		bool IsMatch12 { get; }

		bool IsMatch1X2 { get; }

		string Name { get; set; }

		double SureBetBenefice { get; }
		#endregion
	}
}
