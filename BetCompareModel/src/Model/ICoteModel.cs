/*
 * Contract for one site's odds on a match. AllCotes, the flags, LogoPath and CoteNulAsString are
 * read-only here, while the odds, Match and NomSitePari may be set.
 */
namespace BetCompareModel.Model
{
	using System.Collections.Generic;

	public interface ICoteModel
	{
		List<ICoteModel> AllCotes { get; }

		double CoteDomicile { get; set; }

		double CoteExterieur { get; set; }

		double CoteNul { get; set; }

		string CoteNulAsString { get; }

		bool HasCoteNul { get; }

		bool IsBestCoteDomicile { get; }

		bool IsBestCoteExterieur { get; }

		bool IsBestCoteNul { get; }

		string LogoPath { get; }

		IMatchModel Match { get; set; }

		string NomSitePari { get; set; }
	}
}
