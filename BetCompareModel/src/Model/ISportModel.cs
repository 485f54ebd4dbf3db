/*
 * Contract for one sport: its name, its lists of links and championnat names, the championnats,
 * and read-only Index and ImagePath.
 */
namespace BetCompareModel.Model
{
	using System.Collections.Generic;

	public interface ISportModel
	{
		#region Public Properties

		IAllSportsModel AllSports { get; set; }

		List<IChampionnatModel> Championnats { get; }

		int ChampionnatsCount { get; set; }

		string FilePath { get; set; }

		string ImagePath { get; }

		int Index { get; }

		List<string> Links { get; set; }

		string Name { get; set; }

		List<string> NamesOfChampionnats { get; set; }
		#endregion
	}
}
