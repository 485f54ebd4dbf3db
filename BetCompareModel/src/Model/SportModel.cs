/*
 * Builds one sport's championnats at construction. The constructor stores the lists and the owning
 * loader, then LoadChampionnats pairs names with links. The sport name goes only to a private
 * field, so Name, AllSports, Index and the paths stay unset until a caller assigns them.
 */
namespace BetCompareModel.Model
{
	using System;
	using System.Collections.Generic;

	using BetCompareModel.Model.FranceLoader;

	public class SportModel : ISportModel
	{
		#region Fields

		private string sport;

		#endregion

		#region Constructors and Destructors
		public SportModel(FranceAllSportsModel franceAllSportsLoader, string sport, List<string> links, List<string> namesOfChampionnats)
		{	
			this.Championnats = new List<IChampionnatModel>();
			this.NamesOfChampionnats = namesOfChampionnats;
			this.Links = new List<string>();
			this.FranceAllSportsLoader = franceAllSportsLoader;
			this.sport = sport;
			this.Links = links;
			this.LoadChampionnats(links, namesOfChampionnats);
		}

		public FranceAllSportsModel FranceAllSportsLoader { get; set; }

		#endregion

		#region Public Properties

		public IAllSportsModel AllSports { get; set; }

		public int ChampionnatsCount { get; set; }

		public string FilePath { get; set; }

		public string ImagePath { get; set; }

		public int Index { get; set; }

		public List<string> Links { get; set; }

		public string Name { get; set; }

		public List<string> NamesOfChampionnats { get; set; }

		public List<IChampionnatModel> Championnats { get; set; }

		/// <summary>
		/// Pairs by position: names [A, B] with links [L1, L2] give championnats (A, L1) and (B,
		/// L2). A names list longer than the links throws ArgumentOutOfRangeException, and extra
		/// links are ignored. ChampionnatsCount takes the names count.
		/// </summary>
		private void LoadChampionnats(List<string> links, List<string> namesOfChampionnats)
		{
			this.Championnats = new List<IChampionnatModel>();
			this.Links = links;
			int i = 0;
			this.NamesOfChampionnats = namesOfChampionnats;
			this.ChampionnatsCount = this.NamesOfChampionnats.Count;
			foreach (var pair in this.NamesOfChampionnats)
			{
				this.Championnats.Add(new ChampionnatModel(pair, this.Links[i], this));
				i++;
			}
		}

		#endregion
	}
}
