/*
 * Holds one competition of a sport. The constructor keeps its group name, link and owning sport in
 * private fields, while Name, Matchs and MatchsCount stay unset until a caller assigns them.
 */
namespace BetCompareModel.Model
{
	using System.Collections.Generic;
	using System.Threading.Tasks;

	public class ChampionnatModel : IChampionnatModel
	{
		private string groupName;
		private string link;
		private SportModel sportModel;

		public ChampionnatModel(string groupName, string link, SportModel sportModel)
		{
			this.groupName = groupName;
			this.link = link;
			this.sportModel = sportModel;
		}

		public Task LoadMatchs()
		{
			return null;
		}

		public List<IMatchModel> Matchs { get; set; }

		public int MatchsCount { get; set; }

		public string Name { get; set; }
	}
}
