/*
 * View model for a team: a name and a logo URL, both serialisable and both raising change
 * notifications only when their value changes, plus an upper-case form of the name.
 */
using BetCompareModel;
using BetCompareModel.Model;
using Zenbetia.MvvmFramework;
using System;
using System.Runtime.Serialization;

namespace BetCompare.ViewModel
{
    [DataContract]
    public class EquipeViewModel : ViewModelBase , IEquipeModel
    {
        private string _name;
        private string _urlLogo;

        public EquipeViewModel(string equipeName)
        {
            // Removes the two-character text backslash-n, not real newline characters, then trims;
            // a null name throws here.
            _name = equipeName.Replace("\\n", "").Trim();
        }

        public EquipeViewModel()
        {
        }

        [DataMember]
        public string Name
        {
            get { return _name; }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        public string NameUpper
        {
            // Uses the current culture and throws when Name is null; changing Name raises no
            // notification for NameUpper.
            get { return Name.ToUpper(); }
        }
        
        [DataMember]
        public string UrlLogo
        {
            get { return _urlLogo; }
            set
            {
                if (_urlLogo != value)
                {
                    _urlLogo = value;
                    OnPropertyChanged("UrlLogo");
                }
            }
        }
    }
}
