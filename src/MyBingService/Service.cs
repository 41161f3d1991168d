namespace CustomLockScreen.MyBingService {
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced), System.ServiceModel.MessageContractAttribute(WrapperName="SearchRequest", WrapperNamespace="http://schemas.microsoft.com/LiveSearch/2008/03/Search", IsWrapped=true)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public partial class SearchRequest1 {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/LiveSearch/2008/03/Search", Order=0)]
        public CustomLockScreen.MyBingService.SearchRequest parameters;

        public SearchRequest1() {
        }

        public SearchRequest1(CustomLockScreen.MyBingService.SearchRequest parameters) {
            this.parameters = parameters;
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced), System.ServiceModel.MessageContractAttribute(WrapperName="SearchResponse", WrapperNamespace="http://schemas.microsoft.com/LiveSearch/2008/03/Search", IsWrapped=true)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public partial class SearchResponse1 {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://schemas.microsoft.com/LiveSearch/2008/03/Search", Order=0)]
        public CustomLockScreen.MyBingService.SearchResponse parameters;

        public SearchResponse1() {
        }

        public SearchResponse1(CustomLockScreen.MyBingService.SearchResponse parameters) {
            this.parameters = parameters;
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.233")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/LiveSearch/2008/03/Search")]
    public partial class SearchRequest : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string versionField;
        
        private string marketField;
        
        private string uILanguageField;
        
        private string queryField;
        
        private string appIdField;
        
        private CustomLockScreen.MyBingService.AdultOption adultField;
        
        private bool adultFieldSpecified;
        
        private double latitudeField;
        
        private bool latitudeFieldSpecified;
        
        private double longitudeField;
        
        private bool longitudeFieldSpecified;
        
        private double radiusField;
        
        private bool radiusFieldSpecified;
        
        private CustomLockScreen.MyBingService.SearchOption[] optionsField;
        
        private CustomLockScreen.MyBingService.SourceType[] sourcesField;
        
        private CustomLockScreen.MyBingService.WebRequest webField;
        
        private CustomLockScreen.MyBingService.ImageRequest imageField;
        
        private CustomLockScreen.MyBingService.PhonebookRequest phonebookField;
        
        private CustomLockScreen.MyBingService.VideoRequest videoField;
        
        private CustomLockScreen.MyBingService.NewsRequest newsField;
        
        private CustomLockScreen.MyBingService.MobileWebRequest mobileWebField;
        
        private CustomLockScreen.MyBingService.TranslationRequest translationField;
        
        public SearchRequest() {
            this.versionField = "2.2";
        }
        
        [System.ComponentModel.DefaultValueAttribute("2.2")]
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string Version {
            get {
                return this.versionField;
            }
            set {
                this.versionField = value;
                this.RaisePropertyChanged("Version");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string Market {
            get {
                return this.marketField;
            }
            set {
                this.marketField = value;
                this.RaisePropertyChanged("Market");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string UILanguage {
            get {
                return this.uILanguageField;
            }
            set {
                this.uILanguageField = value;
                this.RaisePropertyChanged("UILanguage");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string Query {
            get {
                return this.queryField;
            }
            set {
                this.queryField = value;
                this.RaisePropertyChanged("Query");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public string AppId {
            get {
                return this.appIdField;
            }
            set {
                this.appIdField = value;
                this.RaisePropertyChanged("AppId");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public CustomLockScreen.MyBingService.AdultOption Adult {
            get {
                return this.adultField;
            }
            set {
                this.adultField = value;
                this.RaisePropertyChanged("Adult");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AdultSpecified {
            get {
                return this.adultFieldSpecified;
            }
            set {
                this.adultFieldSpecified = value;
                this.RaisePropertyChanged("AdultSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public double Latitude {
            get {
                return this.latitudeField;
            }
            set {
                this.latitudeField = value;
                this.RaisePropertyChanged("Latitude");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool LatitudeSpecified {
            get {
                return this.latitudeFieldSpecified;
            }
            set {
                this.latitudeFieldSpecified = value;
                this.RaisePropertyChanged("LatitudeSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=7)]
        public double Longitude {
            get {
                return this.longitudeField;
            }
            set {
                this.longitudeField = value;
                this.RaisePropertyChanged("Longitude");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool LongitudeSpecified {
            get {
                return this.longitudeFieldSpecified;
            }
            set {
                this.longitudeFieldSpecified = value;
                this.RaisePropertyChanged("LongitudeSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=8)]
        public double Radius {
            get {
                return this.radiusField;
            }
            set {
                this.radiusField = value;
                this.RaisePropertyChanged("Radius");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RadiusSpecified {
            get {
                return this.radiusFieldSpecified;
            }
            set {
                this.radiusFieldSpecified = value;
                this.RaisePropertyChanged("RadiusSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlArrayAttribute(Order=9)]
        public CustomLockScreen.MyBingService.SearchOption[] Options {
            get {
                return this.optionsField;
            }
            set {
                this.optionsField = value;
                this.RaisePropertyChanged("Options");
            }
        }
        
        [System.Xml.Serialization.XmlArrayAttribute(Order=10)]
        public CustomLockScreen.MyBingService.SourceType[] Sources {
            get {
                return this.sourcesField;
            }
            set {
                this.sourcesField = value;
                this.RaisePropertyChanged("Sources");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=11)]
        public CustomLockScreen.MyBingService.WebRequest Web {
            get {
                return this.webField;
            }
            set {
                this.webField = value;
                this.RaisePropertyChanged("Web");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=12)]
        public CustomLockScreen.MyBingService.ImageRequest Image {
            get {
                return this.imageField;
            }
            set {
                this.imageField = value;
                this.RaisePropertyChanged("Image");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=13)]
        public CustomLockScreen.MyBingService.PhonebookRequest Phonebook {
            get {
                return this.phonebookField;
            }
            set {
                this.phonebookField = value;
                this.RaisePropertyChanged("Phonebook");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=14)]
        public CustomLockScreen.MyBingService.VideoRequest Video {
            get {
                return this.videoField;
            }
            set {
                this.videoField = value;
                this.RaisePropertyChanged("Video");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=15)]
        public CustomLockScreen.MyBingService.NewsRequest News {
            get {
                return this.newsField;
            }
            set {
                this.newsField = value;
                this.RaisePropertyChanged("News");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=16)]
        public CustomLockScreen.MyBingService.MobileWebRequest MobileWeb {
            get {
                return this.mobileWebField;
            }
            set {
                this.mobileWebField = value;
                this.RaisePropertyChanged("MobileWeb");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=17)]
        public CustomLockScreen.MyBingService.TranslationRequest Translation {
            get {
                return this.translationField;
            }
            set {
                this.translationField = value;
                this.RaisePropertyChanged("Translation");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
