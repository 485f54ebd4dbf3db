/*
 * Holds the app's main screen data: observable collections of predictions, match groups, results,
 * videos and posters, plus a picture-of-the-day URL. A lazily created Singleton builds the
 * instance, starts LoadAndroidData, and its static properties expose the collections for binding.
 * Each Load method awaits a reader and then clears and refills its collection, and the collection
 * instances themselves are never replaced. LoadAndroidData awaits the posters first and then
 * starts the other loads, clearing each busy flag in a continuation. IsDataLoaded stops both load
 * entry points from running their loads again once they have completed.
 */
using System;
using System.Threading.Tasks;
using Zenbetia.MvvmFramework;
using Xamarin.Forms.Xaml;
using Xamarin.Forms;
using System.Collections.ObjectModel;
using System.Windows.Input;
using BetCompare.ViewModel;
using PortableClassMVVMFramework.Helper;

namespace BetCompareXamarin.ViewModel
{
	public class MainViewModel : ViewModelBase
	{
		/// <summary>
		/// Used only by LoadCoteurMatchsGroup; LoadCoteur creates its own separate
		/// CoteurPronosReader.
		/// </summary>
		private CoteurPronosReader _coteurPronosReader;
		private CotesDirectReader _cotesDirectsReader;

		private string _pictureOfTheDay;
		/// <summary>
		/// One instance serves LoadPictureOfTheDay and both navigation commands, so all picture
		/// requests go through the same reader.
		/// </summary>
		private PictureOfTheDayReader _pictureReader;

		/// <summary>
		/// One flag per section, all set true at the start of LoadAndroidData and each cleared when
		/// its load finishes; _isBusyCotes tracks the Coteur match groups load. LoadData never
		/// touches them.
		/// </summary>
		private bool _isBusyRMC;
		private bool _isBusyCoteur;
		private bool _isBusySOS;
		private bool _isBusyCotes;
		private bool _isBusyCotesDirect;
		private bool _isBusyVideos;
		private bool _isBusyResultats;
		private bool _isBusyAffiches;

		#region Constructors.
		public MainViewModel()
		{
			_pictureReader = new PictureOfTheDayReader();

			// Every collection is created once here. The loads only Clear and Add, so views bound
			// to these instances keep receiving change notifications.
			RmcPronos = new ObservableCollection<PronosticViewModel>();
			Affiches = new ObservableCollection<MatchViewModel>();
            KJamesPronos = new ObservableCollection<PronosticViewModel>();

            _coteurPronosReader = new CoteurPronosReader();
			_cotesDirectsReader = new CotesDirectReader();

			CoteurPronos = new ObservableCollection<PronosticViewModel>();
			SosPronos = new ObservableCollection<PronosticViewModel>();

			CoteurMatchsGroup = new ObservableCollection<GroupViewModel<IMatchViewModel>>();
			CotesDirectGroup = new ObservableCollection<GroupViewModel<IMatchViewModel>>();
			// Its Groups collection is what the static ResultatMatchs property exposes.
			ResultatMatchsGroup = new GroupCollectionViewModel<MatchViewModel>();

			BuzzVideos = new ObservableCollection<VideoViewModel>();

			// Both commands ignore their parameter and just replace PictureOfTheDay with the
			// reader's next or previous URL.
			NextPictureCommand = new RelayCommand(ExecuteNextCommand);
			PreviousPictureCommand = new RelayCommand(ExecutePreviousCommand);
		}
		#endregion
		#region public properties busy.
		/// <summary>
		/// These setters raise PropertyChanged on every assignment, even when the value is
		/// unchanged.
		/// </summary>
		public bool IsBusyAffiches
		{
			get { return _isBusyAffiches; }
			set
			{
				_isBusyAffiches = value;
				OnPropertyChanged("IsBusyAffiches");
			}
		}
		public bool IsBusyRMC
		{
			get { return _isBusyRMC; }
			set
			{
				_isBusyRMC = value;
				OnPropertyChanged("IsBusyRMC");
			}
		}
		public bool IsBusyResultats
		{
			get { return _isBusyResultats; }
			set
			{
				_isBusyResultats = value;
				OnPropertyChanged("IsBusyResultats");
			}
		}
		public bool IsBusyVideos
		{
			get { return _isBusyVideos; }
			set
			{
				_isBusyVideos = value;
				OnPropertyChanged("IsBusyVideos");
			}
		}
		public bool IsBusyCotes
		{
			get { return _isBusyCotes; }
			set
			{
				_isBusyCotes = value;
				OnPropertyChanged("IsBusyCotes");
			}
		}
		public bool IsBusyCotesDirect
		{
			get { return _isBusyCotesDirect; }
			set
			{
				_isBusyCotesDirect = value;
				OnPropertyChanged("IsBusyCotesDirect");
			}
		}
		public bool IsBusySOS
		{
			get { return _isBusySOS; }
			set
			{
				_isBusySOS = value;
				OnPropertyChanged("IsBusySOS");
			}
		}
		public bool IsBusyCoteur
		{
			get { return _isBusyCoteur; }
			set
			{
				_isBusyCoteur = value;
				OnPropertyChanged("IsBusyCoteur");
			}
		}
		#endregion

		#region public properties.
		public ICommand NextPictureCommand { get; set; }
		public ICommand PreviousPictureCommand { get; set; }
		public ObservableCollection<PronosticViewModel> RmcPronos { get; private set; }
        public ObservableCollection<PronosticViewModel> KJamesPronos { get; private set; }
		public ObservableCollection<PronosticViewModel> CoteurPronos { get; private set; }
		public ObservableCollection<PronosticViewModel> SosPronos { get; private set; }
		public ObservableCollection<VideoViewModel> BuzzVideos { get; private set; }
		/// <summary>
		/// Unlike the busy flags, this raises PropertyChanged only when the URL actually changes.
		/// </summary>
		public string PictureOfTheDay
		{
			get { return _pictureOfTheDay; }
			set
			{
				if (_pictureOfTheDay != value)
				{
					_pictureOfTheDay = value;
					OnPropertyChanged("PictureOfTheDay");
				}
			}
		}
		public ObservableCollection<GroupViewModel<IMatchViewModel>> CoteurMatchsGroup { get; private set; }
		public ObservableCollection<GroupViewModel<IMatchViewModel>> CotesDirectGroup { get; private set; }
		public ObservableCollection<MatchViewModel> Affiches { get; private set; }
		/// <summary>
		/// LoadResultatsFoot refills the Groups of whatever instance is assigned here when it runs.
		/// </summary>
		public GroupCollectionViewModel<MatchViewModel> ResultatMatchsGroup { get; set; }
		#endregion

		#region Singleton.
		private static MainViewModel _singleton = null;
		/// <summary>
		/// The first access constructs the instance and calls LoadAndroidData. That method is async
		/// void and returns at its first await, so the getter hands back the instance before any
		/// data has arrived.
		/// </summary>
		public static MainViewModel Singleton
		{
			get
			{
				if (_singleton == null)
				{
					_singleton = new MainViewModel();

					// Code à utiliser au moment de l'application !
					_singleton.LoadAndroidData();
				}
				return _singleton;
			}
		}
		/// <summary>
		/// Each static shortcut goes through Singleton, so reading any one of them first triggers
		/// creation and loading.
		/// </summary>
		public static ObservableCollection<PronosticViewModel> RMC { get { return Singleton.RmcPronos; } }
		public static ObservableCollection<PronosticViewModel> Coteur { get { return Singleton.CoteurPronos; } }
		public static ObservableCollection<PronosticViewModel> Sos { get { return Singleton.SosPronos; } }
		public static ObservableCollection<VideoViewModel> Videos { get { return Singleton.BuzzVideos; } }
		public static ObservableCollection<GroupViewModel<IMatchViewModel>> CoteurMatchs { get { return Singleton.CoteurMatchsGroup; } }
		public static ObservableCollection<GroupViewModel<IMatchViewModel>> CotesDirect { get { return Singleton.CotesDirectGroup; } }
		public static ObservableCollection<GroupViewModel<MatchViewModel>> ResultatMatchs { get { return Singleton.ResultatMatchsGroup.Groups; } }
		public static ObservableCollection<MatchViewModel> AfficheCollection { get { return Singleton.Affiches; } }
		#endregion

		#region methodes
		public bool IsDataLoaded { get; private set; }
		/// <summary>
		/// Any exception from the reader is swallowed, and PictureOfTheDay keeps its previous
		/// value.
		/// </summary>
		public void ExecuteNextCommand(object parameter)
		{
			try
			{
				PictureOfTheDay = _pictureReader.GetNextPictureOfTheDayUrl();
			}
			catch (Exception)
			{
			}
		}
		public void ExecutePreviousCommand(object parameter)
		{
			try
			{
				PictureOfTheDay = _pictureReader.GetPreviousPictureOfTheDayUrl();
			}
			catch (Exception)
			{
			}
		}
		/// <summary>
		/// Awaits each load in turn in this order, so one throwing load stops the later ones and
		/// leaves IsDataLoaded false. Live odds are not loaded here. Being async void, callers
		/// cannot await completion.
		/// </summary>
		public async void LoadData()
		{
			if (!IsDataLoaded)
			{
				await LoadPictureOfTheDay();
				await LoadAffiches();
				await LoadRMC();
				await LoadCoteur();
				await LoadSos();
				await LoadCoteurMatchsGroup();
				await LoadResultatsFoot();
				await LoadBuzzVideos();

				IsDataLoaded = true;
			}
		}
		/// <summary>
		/// Every flag is raised before any work starts, so the UI shows all sections as busy
		/// immediately.
		/// </summary>
		public async void LoadAndroidData()
		{
			if (!IsDataLoaded)
			{
				IsBusyAffiches = true;
				IsBusyRMC = true;
				IsBusyCoteur = true;
				IsBusySOS = true;
				IsBusyCotes = true;
				IsBusyResultats = true;
				IsBusyVideos = true;
				IsBusyCotesDirect = true;

				// Posters are fully loaded before any other load is started.
				await LoadAffiches();

				IsBusyAffiches = false;

				// ContinueWith runs whether the load succeeds or faults, so the flag clears either
				// way. FromCurrentSynchronizationContext needs a current synchronization context,
				// and the continuation then runs on it, so the property change is raised there.
				LoadRMC().ContinueWith(t => IsBusyRMC = false, TaskScheduler.FromCurrentSynchronizationContext());
				LoadCoteur().ContinueWith(t => IsBusyCoteur = false, TaskScheduler.FromCurrentSynchronizationContext());
				LoadSos().ContinueWith(t => IsBusySOS = false, TaskScheduler.FromCurrentSynchronizationContext());
				LoadCoteurMatchsGroup().ContinueWith(t => IsBusyCotes = false, TaskScheduler.FromCurrentSynchronizationContext());
				LoadCotesDirectGroup().ContinueWith(t => IsBusyCotesDirect = false, TaskScheduler.FromCurrentSynchronizationContext());
				LoadResultatsFoot().ContinueWith(t => IsBusyResultats = false, TaskScheduler.FromCurrentSynchronizationContext());
				// Only the videos load is awaited here. IsDataLoaded can therefore become true
				// while the RMC, Coteur, SOS, odds, live odds and results loads are still running.
				await LoadBuzzVideos().ContinueWith(t => IsBusyVideos = false, TaskScheduler.FromCurrentSynchronizationContext());

				// Set after the videos continuation completes, whatever happened to the other
				// loads.
				IsDataLoaded = true;
			}
		}
		private async Task LoadPictureOfTheDay()
		{
			PictureOfTheDay = await _pictureReader.GetPictureOfTheDayUrl();
		}
		private async Task LoadAffiches()
		{
			// Unlike the other loads, this clears before fetching, so the posters list is empty
			// while the reader runs. The reader fills the passed collection directly.
			AffichesReader affichesReader = new AffichesReader();
			Affiches.Clear();
			await affichesReader.GetMatchs(Affiches);
		}
		private async Task LoadRMC()
		{
			RMCReader rmcPronosReader = new RMCReader();
			var pronos = await rmcPronosReader.GetPronos();
			// A null result leaves the previous items in place instead of emptying the list.
			if (pronos != null)
			{
				this.RmcPronos.Clear();
				foreach (PronosticViewModel prono in pronos)
				{
					this.RmcPronos.Add(prono);
				}
			}
		}
		private async Task LoadCoteur()
		{
			CoteurPronosReader coteurPronosReader = new CoteurPronosReader();
			var pronos = await coteurPronosReader.GetPronos();
			if (pronos != null)
			{
				this.CoteurPronos.Clear();
				foreach (PronosticViewModel prono in pronos)
				{
					this.CoteurPronos.Add(prono);
				}
			}
		}
		private async Task LoadSos()
		{
			SosPronosReader sosPronosReader = new SosPronosReader();
			var pronos = await sosPronosReader.GetPronos();
			if (pronos != null)
			{
				this.SosPronos.Clear();
				foreach (PronosticViewModel prono in pronos)
				{
					this.SosPronos.Add(prono);
				}
			}
		}
		/// <summary>
		/// Same pattern as the other prediction loads, but reads through GetPronosKJames into
		/// KJamesPronos.
		/// </summary>
		private async Task LoadKJames()
		{
			KJamesPronosReader kJamesPronosReader = new KJamesPronosReader();
			var pronos = await kJamesPronosReader.GetPronosKJames();
			if (pronos != null)
			{
				this.KJamesPronos.Clear();
				foreach (PronosticViewModel prono in pronos)
				{
					this.KJamesPronos.Add(prono);
				}
			}
		}
		private async Task LoadBuzzVideos()
		{
			BuzzReader buzzReader = new BuzzReader();
			// A null result keeps the existing videos; otherwise the list is replaced item by item
			// in the reader's order.
			var buzz = await buzzReader.GetVideos();
			if (buzz != null)
			{
				this.BuzzVideos.Clear();
				foreach (VideoViewModel video in buzz)
				{
					this.BuzzVideos.Add(video);
				}
			}
		}
		private async Task LoadCoteurMatchsGroup()
		{
			// Uses the shared field reader rather than a fresh instance.
			ObservableCollection<GroupViewModel<IMatchViewModel>> groups = await _coteurPronosReader.GetMatchsGroup();
			if (groups != null)
			{
				CoteurMatchsGroup.Clear();
				foreach (GroupViewModel<IMatchViewModel> group in groups)
				{
					CoteurMatchsGroup.Add(group);
				}
			}
		}
		private async Task LoadCotesDirectGroup()
		{
			// Fills CotesDirectGroup with the same clear-then-copy pattern; a null result keeps
			// the old groups.
			ObservableCollection<GroupViewModel<IMatchViewModel>> groups = await _cotesDirectsReader.GetMatchsGroup();
			if (groups != null)
			{
				CotesDirectGroup.Clear();
				foreach (GroupViewModel<IMatchViewModel> group in groups)
				{
					CotesDirectGroup.Add(group);
				}
			}
		}
		private async Task LoadResultatsFoot()
		{
			MatchsDuJourReader resultatsReader = new MatchsDuJourReader();
			GroupCollectionViewModel<MatchViewModel> groups = await resultatsReader.GetMatchsGroup();
			if (groups != null)
			{
				// Only the Groups collection is refilled, and the ResultatMatchsGroup object is
				// kept. As a result, bindings obtained through ResultatMatchs see the new groups.
				ResultatMatchsGroup.Groups.Clear();
				foreach (GroupViewModel<MatchViewModel> group in groups.Groups)
				{
					ResultatMatchsGroup.Groups.Add(group);
				}
			}
		}
		#endregion
	}
}
