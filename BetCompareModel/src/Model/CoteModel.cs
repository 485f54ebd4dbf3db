/*
 * Settable data holder for one betting site's odds on a match. It carries CoteDomicile, CoteNul
 * and CoteExterieur, the best-odds flags and a back reference to the match. Nothing is derived;
 * each value is exactly what a caller assigns.
 */
namespace BetCompareModel.Model
{
	public class CoteModel : ICoteModel
	{
		public System.Collections.Generic.List<ICoteModel> AllCotes { get; set; }

		public double CoteDomicile { get; set; }

		public double CoteExterieur { get; set; }

		public double CoteNul { get; set; }

		public string CoteNulAsString { get; set; }

		public bool HasCoteNul { get; set; }

		public bool IsBestCoteDomicile { get; set; }

		public bool IsBestCoteExterieur { get; set; }

		public bool IsBestCoteNul { get; set; }

		public string LogoPath { get; set; }

		public IMatchModel Match { get; set; }

		public string NomSitePari { get; set; }
	}
}
