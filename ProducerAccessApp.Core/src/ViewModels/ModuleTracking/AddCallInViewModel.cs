/*
 * Drives the screen for adding one call-in for a producer's account. The account id arrives
 * through Prepare, or from the saved bundle when the view model is restored. Initialize then loads
 * the producer, the account and the gin's option lists, and applies the account's default choices.
 * The ModuleType setter drives the form: it decides whether the count means whole modules or
 * module pieces, recomputes the whole-module total, refilters the harvest types and clears the
 * harvester. AddCommand validates the form and uploads the call-in, with any position found by
 * LocateCommand; it publishes a CallInUploadedMessage only on a completed upload, and closes on
 * completion or offline queueing.
 */
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Akavache;
using MemberAccess.Core.Models;
using MemberAccess.Core.Models.ModuleTracking;
using MvvmCross.Core.Navigation;
using MvvmCross.Core.ViewModels;
using MvvmCross.Plugins.Messenger;
using MvvmValidation;
using ProducerAccessApp.Core.Collections;
using ProducerAccessApp.Core.Extensions;
using ProducerAccessApp.Core.Models;
using ProducerAccessApp.Core.Services;
using ProducerAccessApp.Core.Services.ModuleTracking;
using System.Collections.Generic;
using ProducerAccessApp.Core.ViewModels.ModuleTracking.Messages;
using ProducerAccessApp.Core.ViewModels.ModuleTracking.Parameters;
using System;
using ProducerAccessApp.Core.Models.ModuleTracking;
using MvvmCross.Platform.Platform;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;


namespace ProducerAccessApp.Core.ViewModels.ModuleTracking
{
    public class AddCallInViewModel : BaseOnlineViewModel<AccountParameter>
    {
        private readonly IProducersService _producerService;
        private readonly ICallInService _callInService;
        private readonly IMvxMessenger _messenger;
        private readonly IMvxJsonConverter _jsonSerializer;
        /// <summary>
        /// Set by Prepare or ReloadFromBundle; Initialize reads its AccountId, so one of them must
        /// run first.
        /// </summary>
        private AccountParameter _accountParameter;
        private Producer _producer;
        private ValidationHelper _validator;
        private CallInAccount _callInAccount;
        private string _notes = "";
        private bool _uploading;
        private string _uploadMessage;
        private int? _addModuleCount;
        private bool _recordModulePiecesCount;
        private int _wholeModulesCount;
        private bool _seedBlock;
        private bool _needsTarping;
        private bool _customHarvested;
        private bool _harvestComplete;
        private HarvestType _harvestType;
        private ModuleType _moduleType;
        private SeedVariety _seedVariety;
        private Harvester _harvester;
        private MvxAsyncCommand _addCommand;
        private MvxAsyncCommand _locateCommand;
        /// <summary>
        /// Last position found by LocateModules; it stays null until a position is obtained, and
        /// the call-in gets a Location only when it is set.
        /// </summary>
        private Position _moduleLocation;
        private bool _isLocating;
        private string _locationError;
        private bool _located;
        private LocationStatus _locationStatus;

        public AddCallInViewModel(ICallInService callInService, IProducersService producerService,
            IMvxMessenger messenger, IMvxJsonConverter jsonSerializer)
        {
            _callInService = callInService;
            _producerService = producerService;
            _messenger = messenger;
            _jsonSerializer = jsonSerializer;
            // These collections are created once here and are only cleared or filled later, so
            // views bound to them keep the same instances.
            Errors=new ObservableDictionary<string, string>();
            HarvestTypes=new MvxObservableCollection<HarvestType>();
            ModuleTypes = new MvxObservableCollection<ModuleType>();
            SeedVarieties = new MvxObservableCollection<SeedVariety>();
            Harvesters = new MvxObservableCollection<Harvester>();
            LocationStatus = LocationStatus.NotRequested;


            // The rules are registered once and read the properties each time validation runs, so
            // they need no re-registration as values change.
            InitializeValidator();

        }

        //handle save and load of the account id when tombstoned.
        public override void Prepare(AccountParameter parameter)
        {
            _accountParameter = parameter;
        }

        /// <summary>
        /// SaveStateToBundle and ReloadFromBundle must both use this key for the serialized
        /// AccountParameter.
        /// </summary>
        static string _accountParameterKey = "accountParameter";

        protected override void SaveStateToBundle(IMvxBundle bundle)
        {
            base.SaveStateToBundle(bundle);
            // Stored as a JSON string through the injected converter; ReloadFromBundle
            // deserializes it back.
            bundle.Data[_accountParameterKey] =  _jsonSerializer.SerializeObject(_accountParameter);
        }

        protected override void ReloadFromBundle(IMvxBundle state)
        {
            base.ReloadFromBundle(state);
            var value = state.Data[_accountParameterKey];
            _accountParameter = _jsonSerializer.DeserializeObject<AccountParameter>(value);
        }

        public override async Task Initialize()
        {
            // Without this guard a second Initialize would add the option lists again and
            // duplicate the placeholder entries.
            if (!InitializationComplete)
            {
                _producer = await _producerService.GetCurrentProducerAsync();
                // Needs _accountParameter, so Prepare or ReloadFromBundle must already have run.
                CallInAccount = await _callInService.GetCallInAccountAsync(_producer.ProducerId, _accountParameter.AccountId);
                var options = await _callInService.GetGinCallInOptions(CallInAccount.GinCode);
                // AllHarvestTypes keeps the unfiltered list; HarvestTypes, the one shown, is a
                // subset rebuilt from it whenever the module type changes.
                AllHarvestTypes = options.HarvestTypes.ToList();
                ModuleTypes.AddRange(options.ModuleTypes);

                // The placeholder goes in first, at index 0; for Harvesters this is the entry
                // ResetDefaults selects as the starting harvester.
                SeedVarieties.Add(new SeedVariety {Description = "[Choose Seed Variety]"});
                SeedVarieties.AddRange(options.SeedVarieties);
                Harvesters.Add(new Harvester {Description = "[Choose Harvester]"});
                Harvesters.AddRange(options.Harvesters);
                // Must run before SetAvailableHarvestingTypes, which filters by the default
                // ModuleType.
                ResetDefaults();
                SetAvailableHarvestingTypes();
                InitializationComplete = true;
            }
        }

        /// <summary>
        /// Each default is looked up by code, and a code with no match leaves that choice null,
        /// which for HarvestType and ModuleType then fails the required rules on Add. Harvester is
        /// assigned after ModuleType because the ModuleType setter sets Harvester to null, which
        /// would otherwise erase the placeholder choice.
        /// </summary>
        private void ResetDefaults()
        {
            if (AddModuleCount != null)
                AddModuleCount = null;
            // Looked up in the full list, so the default may fall outside the filtered
            // HarvestTypes, and the "Invalid Harvest Type" rule then rejects it.
            HarvestType = AllHarvestTypes.FirstOrDefault(ht => ht.TypeCode == CallInAccount.DefaultHarvestTypeCode);
            ModuleType = ModuleTypes.FirstOrDefault(mt => mt.TypeCode == CallInAccount.DefaultModuleTypeCode);
            SeedVariety = SeedVarieties.FirstOrDefault(sv => sv.VarietyCode == CallInAccount.DefaultSeedVarietyCode);
            Harvester = Harvesters.FirstOrDefault();
            Notes=string.Empty;
            Errors.Clear();
        }
        /// <summary>
        /// Keeps a harvest type when it and the current module type either both start with "Round"
        /// or both do not. For example, a module type "Round Module" keeps only the harvest types
        /// starting with "Round", and any other module type keeps only the rest. The comparison is
        /// case-sensitive.
        /// </summary>
        private void SetAvailableHarvestingTypes()
        {
            HarvestTypes.Clear();
            // With no module type (a default code with no match) no harvest type is listed.
            if (ModuleType == null) return;
            for (int i = 0; i < AllHarvestTypes.Count; i++)
            {
                if (ModuleType.Description.StartsWith("Round")==AllHarvestTypes[i].Description.StartsWith("Round"))
                {
                    HarvestTypes.Add(AllHarvestTypes[i]);
                }
            }
        }
        public ObservableDictionary<string, string> Errors { get; private set; }

        public MvxObservableCollection<HarvestType> HarvestTypes { get; private set; }
        /// <summary>
        /// Null until Initialize fills it, so SetAvailableHarvestingTypes, and with it the
        /// ModuleType setter, must not run before then.
        /// </summary>
        public List<HarvestType> AllHarvestTypes { get; private set; }

        public MvxObservableCollection<ModuleType> ModuleTypes { get; private set; }

        public MvxObservableCollection<SeedVariety> SeedVarieties { get; private set; }
        public MvxObservableCollection<Harvester> Harvesters { get; private set; }

        public CallInAccount CallInAccount
        {
            get { return _callInAccount; }
            private set { SetProperty(ref _callInAccount, value); }
        }

        /// <summary>
        /// One limit shared by the whole-module count rule and the rule for whole modules made from
        /// pieces.
        /// </summary>
        public int MaxCallInModules
        {
            get
            {
                return 250;
            }
        }

        /// <summary>
        /// Enforced by the Notes rule, and shown in its message through the {0:N0} format.
        /// </summary>
        public int MaxNotesLength
        {
            get { return 500; }
        }

        public bool Uploading
        {
            get { return _uploading; }
            private set { SetProperty(ref _uploading, value); }
        }

        public string UploadMessage
        {
            get { return _uploadMessage; }
            private set { SetProperty(ref _uploadMessage, value); }
        }

        /// <summary>
        /// Each set recomputes WholeModulesCount, so the pieces-based limit rule always sees the
        /// current total.
        /// </summary>
        public int? AddModuleCount
        {
            get { return _addModuleCount; }
            set
            {
                SetProperty(ref _addModuleCount, value);
                CalculateWholeModulesCount();
            }
        }

        /// <summary>
        /// True when the selected module type records pieces; it selects which of the paired
        /// AddModuleCount rules apply.
        /// </summary>
        public bool RecordModulePiecesCount
        {
            get { return _recordModulePiecesCount; }
            private set { SetProperty(ref _recordModulePiecesCount, value); }
        }

        public int WholeModulesCount
        {
            get { return _wholeModulesCount; }
            private set { SetProperty(ref _wholeModulesCount, value); }
        }

        /// <summary>
        /// Rounds the pieces up to whole modules. For example, 7 pieces at 4 per whole module gives
        /// 7 / 4 = 1.75, which rounds up to 2. Doubles keep integer division from truncating the
        /// result before rounding up. A missing count, no module type, or 0 pieces per module all
        /// give 0, and the zero check keeps the division from running on 0.
        /// </summary>
        private void CalculateWholeModulesCount()
        {
            if (AddModuleCount!=null && ModuleType!=null && ModuleType.PiecesForWholeModule!=0)
            {
                double modulePieceCount = AddModuleCount.Value;
                double piecesForWholeModule = ModuleType.PiecesForWholeModule;
                WholeModulesCount = (int)Math.Ceiling(modulePieceCount/ piecesForWholeModule);
            }
            else
            {
                WholeModulesCount = 0;
            }
        }


        public bool SeedBlock
        {
            get { return _seedBlock; }
            set { SetProperty(ref _seedBlock, value); }
        }

        public bool NeedsTarping
        {
            get { return _needsTarping; }
            set { SetProperty(ref _needsTarping, value); }
        }

        public bool CustomHarvested
        {
            get { return _customHarvested; }
            set { SetProperty(ref _customHarvested, value); }
        }

        public bool HarvestComplete
        {
            get { return _harvestComplete; }
            set { SetProperty(ref _harvestComplete, value); }
        }

        public string Notes
        {
            get { return _notes; }
            set { SetProperty(ref _notes, value); }
        }

        public HarvestType HarvestType
        {
            get { return _harvestType; }
            set { SetProperty(ref _harvestType, value); }
        }

        public ModuleType ModuleType
        {
            get { return _moduleType; }
            // Every step below runs on each set, even when the value is unchanged.
            set { SetProperty(ref _moduleType, value);
                // False when no module type is selected.
                RecordModulePiecesCount = _moduleType?.RecordNumberOfPieces==true;
                CalculateWholeModulesCount();
                SetAvailableHarvestingTypes();
                // Each module type change drops the harvester choice; Add then sends a null
                // HarvesterCode unless the user picks one again.
                Harvester = null;
            }
        }

        public SeedVariety SeedVariety
        {
            get { return _seedVariety; }
            set { SetProperty(ref _seedVariety, value); }
        }

        public Harvester Harvester
        {
            get { return _harvester; }
            set { SetProperty(ref _harvester, value); }
        }

        public ICommand AddCommand
        {
            get
            {
                // Created on first access and reused, so every binding gets the same command
                // instance.
                _addCommand = _addCommand ?? new MvxAsyncCommand(AddCallIn);
                return _addCommand;
            }
        }


        private async Task AddCallIn()
        {
            // When validation fails, only Errors changes and nothing is uploaded.
            if (Validate())
            {
                Uploading = true;
                UploadMessage = "";
				// The count, HarvestType and ModuleType are read without null checks because the
				// rules just passed require them; the paired count rules reject a null count in
				// either mode. SeedVariety and Harvester may be null and then send null codes.
				var callIn = new CallIn
				{
                    GinCode = CallInAccount.GinCode,
                    AccountNo = CallInAccount.AccountNo,
                    LotNo = CallInAccount.LotNo,
                    BlockNo = CallInAccount.BlockNo,
                    ModuleCount = AddModuleCount.Value,
                    HarvestTypeCode = HarvestType.TypeCode,
                    ModuleTypeCode = ModuleType.TypeCode,
                    SeedBlock = SeedBlock,
                    NeedsTarping = NeedsTarping,
                    SeedVarietyCode = SeedVariety?.VarietyCode,
                    CustomHarvested = CustomHarvested,
                    HarvesterCode = Harvester?.HarvesterCode,
                    HarvestComplete = HarvestComplete,
                    Notes = Notes
                };

                // Sent only after a LocateModules call has stored a position; the double
                // coordinates and accuracy are converted to decimal.
                if (_moduleLocation!=null)
                {
                    callIn.Location = new Location
                    {
                        Latitude = Convert.ToDecimal(_moduleLocation.Latitude),
                        Longitude = Convert.ToDecimal(_moduleLocation.Longitude),
                        Accuracy = Convert.ToDecimal(_moduleLocation.Accuracy)
                    };
                }

                var result = await _callInService.AddCallIn(_producer.ProducerId, callIn);
                // Only a completed upload publishes CallInUploadedMessage, which makes
                // CallInAccountsViewModel reload its list. An offline-queued call-in closes the
                // screen without publishing, and any other result keeps the screen open so the
                // user can try again.
                switch (result)
                {
                    case UploadResult.Completed:
                        UploadMessage = "Call In Added";
                        _messenger.Publish(new CallInUploadedMessage(this, CallInAccount.AccountId));
                        Close(this);
                        break;
                    case UploadResult.AddedToOfflineQueue:
                        UploadMessage = "Offline: Call in saved for upload when service is available";
                        Close(this);
                        break;
                    default:
                        UploadMessage = "Add Call In Failed";
                        break;
                }

                // Reached after every result, so the busy flag is cleared before another attempt.
                Uploading = false;
            }
       }

        public ICommand LocateCommand
        {
            get {
                _locateCommand = _locateCommand ?? new MvxAsyncCommand(LocateModules);
                return _locateCommand;
            }
        }

        /// <summary>
        /// Asks for one position with a desired accuracy of 50 m and a 45-second timeout. A
        /// position sets LocationStatus to Located; a null result or any exception sets it to
        /// LocationError with a message.
        /// </summary>
        private async Task LocateModules()
        {
            IsLocating = true;
            LocationError = "";
            try
            {

                var locator = CrossGeolocator.Current;
                locator.DesiredAccuracy = 50; //set accuracy to 50 meters

                var position = await locator.GetPositionAsync(TimeSpan.FromMilliseconds(45000));
                // Assigned before the null check, so a null result also drops any earlier
                // position; after an exception the earlier position is kept and is still sent on
                // Add.
                _moduleLocation = position;
                if (_moduleLocation==null)
                {
                    LocationError = "Unable to retrieve location";
                    // Cleared here too because the early return skips the reset at the end.
                    IsLocating = false;
                    LocationStatus = LocationStatus.LocationError;
                    return;
                }
                LocationStatus = LocationStatus.Located;
            }
            catch (Exception)
            {
                LocationError =  "Unable to retrieve location";
                LocationStatus = LocationStatus.LocationError;
            }

            IsLocating = false;
        }

        public bool IsLocating
        {
            get { return _isLocating; }
            private set
            {
                SetProperty(ref _isLocating, value);
            }
        }


        public string LocationError
        {
            get { return _locationError; }
            private set { SetProperty(ref _locationError, value); }
        }

        /// <summary>
        /// Its value comes only from the LocationStatus setter; its own setter is not called.
        /// </summary>
        [Obsolete("Located is deprecated, use LocationStatus instead")]

        public bool Located
        {
            get { return _located; }
            private set {
                SetProperty(ref _located, value);
            }
        }

        public LocationStatus LocationStatus
        {
            get { return _locationStatus; }
            private set
            {
                SetProperty(ref _locationStatus, value);
                // Passing the name "Located" raises a change notification for the obsolete
                // property as well, keeping both bindings in step.
                SetProperty(ref _located, _locationStatus == LocationStatus.Located, "Located");
            }
        }

        /// <summary>
        /// The six AddModuleCount rules come in pairs chosen by RecordModulePiecesCount. In
        /// whole-module mode the count must be present, above 0 and at most MaxCallInModules. In
        /// pieces mode it must be present and above 0, and the rounded-up WholeModulesCount must be
        /// at most MaxCallInModules. A null count makes "&gt; 0" false, so the required and
        /// greater-than-0 messages can both appear. For example, at 4 pieces per module, 1000
        /// pieces make 250 modules and pass, but 1001 make 251 and fail.
        /// </summary>
        private void InitializeValidator()
        {
            _validator = new ValidationHelper();
            _validator.AddRule("AddModuleCount",
                () => RuleResult.Assert(AddModuleCount != null || RecordModulePiecesCount, "Modules to Add is required"));
            _validator.AddRule("AddModuleCount",
                () => RuleResult.Assert(AddModuleCount != null || !RecordModulePiecesCount, "Module Pieces to Add is required"));
            _validator.AddRule("AddModuleCount",
                () => RuleResult.Assert(AddModuleCount > 0 || RecordModulePiecesCount, "Modules to Add must be greater than 0"));
            _validator.AddRule("AddModuleCount",
                () => RuleResult.Assert(AddModuleCount > 0 || !RecordModulePiecesCount, "Module Pieces to Add is required"));
            _validator.AddRule("AddModuleCount",
                () => RuleResult.Assert(AddModuleCount<=MaxCallInModules || RecordModulePiecesCount, string.Format("Modules to Add must be no more than {0:N0}", MaxCallInModules)));
            _validator.AddRule("AddModuleCount",
         () => RuleResult.Assert(WholeModulesCount <= MaxCallInModules || !RecordModulePiecesCount, string.Format("Whole modules created by Module pieces must be nore more than {0:N0}", MaxCallInModules)));
            _validator.AddRule("Notes",
                () => RuleResult.Assert(Notes.Length <= MaxNotesLength, string.Format("Notes must be less than {0:N0} characters", MaxNotesLength)));
            _validator.AddRequiredRule(() => HarvestType, "Harvest Type is required");
            _validator.AddRule("HarvestType",
                () => RuleResult.Assert(HarvestTypes.Contains(HarvestType), "Invalid Harvest Type"));
            _validator.AddRequiredRule(() => ModuleType, "Module Type is required");
            _validator.AddRule("ModuleType",
                () => RuleResult.Assert(ModuleTypes.Contains(ModuleType), "Invalid Module Type"));
            // Errors is rebuilt each time the validator's result changes, keyed by property name.
            _validator.ResultChanged += OnValidationResultChanged;
        }

        private void OnValidationResultChanged(object sender, ValidationResultChangedEventArgs e)
        {
            // Cleared and refilled from the whole current result, so errors from rules that now
            // pass are removed.
            Errors.Clear();
            Errors.AddRange(_validator.GetResult().AsDictionary());
        }

        private bool Validate()
        {
            // ValidateAll runs every rule; Errors is updated through ResultChanged, not from this
            // return value.
            var result = _validator.ValidateAll();
            return result.IsValid;
        }
    }
}
