/*
 * Contract for one competition: a name, its match list with a count, and an asynchronous loader.
 */
namespace BetCompareModel.Model
{
	using System.Collections.Generic;
	using System.Threading.Tasks;

	public interface IChampionnatModel
	{
		Task LoadMatchs();

		List<IMatchModel> Matchs { get; set; }

		int MatchsCount { get; set; }

		string Name { get; set; }
	}
}
