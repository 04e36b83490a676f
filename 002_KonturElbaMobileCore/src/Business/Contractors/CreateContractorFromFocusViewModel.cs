/*
 * Screen that starts creating a contractor from an INN. Init fills the field from the clipboard
 * when that text passes the same check used for validation. CreateContractor asks focusApi for
 * contractors with that INN; exactly one match opens EditContractorViewModel with it. No match,
 * several matches or a failed request stay on this screen with an alert or the exception handler.
 * CreateManually skips the lookup and opens the editor with only the typed INN, and
 * LoadingDataFromFocus blocks repeated requests while one runs.
 */
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Analytics;
using Kontur.Elba.Mobile.Core.Api.Focus;
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Mobile.Core.DomainModel.Contractors;
using Kontur.Elba.Mobile.Core.DomainModel.Organizations;
using Kontur.Elba.Mobile.Core.Exceptions;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.Validation;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.PlatformDetecting;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Mobile.Core.UI.Dialogs;
using Kontur.Elba.Mobile.Core.UI.Validators;
using System;

namespace Kontur.Elba.Mobile.Core.Business.Contractors
{
    [ViewModelApiRestrictions(RestrictionType.Contractors)]
    public class CreateContractorFromFocusViewModel : ElbaViewModel, IInitableModel, IDefineValidation
    {
        private readonly IFocusApi focusApi;
        private readonly IDialogs dialogs;
        private readonly OrganizationScope organizationScope;
        private readonly IClipboard clipboard;
        private readonly ExceptionsHandler exceptionsHandler;
        private readonly ICurrentPlatformDetector currentPlatformDetector;
        private readonly OrganizationRepository organizationRepository;
        private readonly OfflineAnalytics offlineAnalitics;
        private readonly AnalyticsWrapper analytics;

        public override string Title
        {
            get { return "Новый контрагент"; }
        }

        public bool LoadingDataFromFocus { get; private set; }
        public string Inn { get; set; }

        public bool CanCreate
        {
            get
            {
                // Only checks the length of the trimmed text; checksum and duplicate checks come
                // from the validation rules.
                return StringHelpers.IsFilled(Inn)
                       && (Inn.Trim().Length == 10 || Inn.Trim().Length == 12);
            }
        }

        public CreateContractorFromFocusViewModel(IFocusApi focusApi,
                                        IDialogs dialogs,
                                        OrganizationScope organizationScope,
                                        IClipboard clipboard,
                                        ExceptionsHandler exceptionsHandler,
                                        ICurrentPlatformDetector currentPlatformDetector,
                                        OrganizationRepository organizationRepository,
                                        OfflineAnalytics offlineAnalitics,
                                        AnalyticsWrapper analytics)
        {
            this.focusApi = focusApi;
            this.dialogs = dialogs;
            this.organizationScope = organizationScope;
            this.clipboard = clipboard;
            this.exceptionsHandler = exceptionsHandler;
            this.currentPlatformDetector = currentPlatformDetector;
            this.organizationRepository = organizationRepository;
            this.offlineAnalitics = offlineAnalitics;
            this.analytics = analytics;
        }

        public void Init()
        {
            var clipboardText = StringHelpers.EmptyIfNull(clipboard.GetString()).Trim();
            // Only a value that passes ValidateInn is copied, so other clipboard text never lands
            // in the field.
            if (!ValidateInn(clipboardText).IsError)
                Inn = clipboardText;
        }

        private ValidationResult ValidateInn(string inn)
        {
            // Checks run in order: empty, length, then the format helper picked by length. For
            // example, a 9-character input fails with a message that uses Plural to count 9
            // digits.
            inn = StringHelpers.EmptyIfNull(inn).Trim();
            if (string.IsNullOrEmpty(inn))
                return ValidationResult.Error("ИНН необходимо заполнить");
            if (inn.Length != 10 && inn.Length != 12)
                return ValidationResult.Error(
                    $"В ИНН должно быть 10 или 12 цифр. Вы указали {inn.Length} {StringHelpers.Plural(inn.Length, "цифру", "цифры", "цифр")}.");
            // 12 characters go to IsValidIpInn and 10 to IsValidUlInn; other lengths were already
            // rejected above.
            bool innValid = inn.Length == 12 ? InnFormatValidatorHelper.IsValidIpInn(inn) : InnFormatValidatorHelper.IsValidUlInn(inn);
            if (!innValid)
                return ValidationResult.Error("Неверный ИНН");
            return ValidationResult.Success();
        }

        private readonly object contractorCreatingInProcessLock = new object();

        public async Task<IActionResult> CreateContractor()
        {
            // Ignores the call while a lookup is running or when the INN length is wrong.
            if (LoadingDataFromFocus || !CanCreate)
                return new NoActionResult();

            // Inn is trimmed before AssertValidation, so the rules in Define see the same value
            // that is sent to focusApi.
            Inn = StringHelpers.EmptyIfNull(Inn).Trim();
            AssertValidation();

            Contractor[] contractors;
            // The flag changes only under this lock, and each failure branch below clears it
            // before returning.
            lock (contractorCreatingInProcessLock)
                LoadingDataFromFocus = true;

            try
            {
                contractors = await focusApi.GetContractors(Inn);
            }
            catch (Exception ex)
            {
                exceptionsHandler.Handle(ex);
                lock (contractorCreatingInProcessLock)
                    LoadingDataFromFocus = false;
                return new NoActionResult();
            }

            if (contractors.IsEmpty())
            {
                lock (contractorCreatingInProcessLock)
                    LoadingDataFromFocus = false;
                dialogs.NewAlert()
                    .SetData("Мы не нашли контрагента", "Скорее всего он зарегистрировался совсем недавно, и у нас ещё нет информации о нём.")
                    .Show();
                return new NoActionResult();
            }

            // Several matches for one INN are not resolved here; the alert tells the user to add
            // the contractor manually.
            if (contractors.Length > 1)
            {
                lock (contractorCreatingInProcessLock)
                    LoadingDataFromFocus = false;
                dialogs.NewAlert()
                    .SetData("Что-то пошло не так", "Добавьте этого контрагента вручную.")
                    .Show();
                return new NoActionResult();
            }

            // On success the flag stays set, so later calls on this instance return
            // NoActionResult.
            return GoToContractor(contractors.First());
        }

        /// <summary>
        /// Opens EditContractorViewModel in default mode with the contractor, using
        /// ScreenHistory.SkipMyself instead of the Push used elsewhere.
        /// </summary>
        static GoToFullscreenActionResult GoToContractor(Contractor contractor)
        {
            return new GoToFullscreenActionResult(
                typeof(EditContractorViewModel),
                ScreenHistory.SkipMyself,
                new EditContractorViewModel.InputData(null, EditContractorViewModel.ScreenMode.Default, contractor));
        }

        public void Define(ValidationRules validationRules)
        {
            // The rule applies only when CanCreate holds, so incomplete input shows no error. The
            // duplicate lookup matches only 12-character INNs, so a 10-character INN that already
            // exists goes on to ValidateInn.
            validationRules.Add(() => Inn, inn =>
            {
                if (CanCreate)
                {
                    var innExists = organizationScope
                        .Select<Contractor>()
                        .Where(x => inn.Length == 12 && x.Inn == inn)
                        .Any();
                    if (innExists)
                        return ValidationResult.Error("Контрагент с таким ИНН уже есть в Эльбе");

                    return ValidateInn(inn);
                }
                return ValidationResult.Success();
            });
        }

        public IActionResult CreateManually()
        {
	        offlineAnalitics.SendEvent("CreateContractorManually");
			// Unlike CreateContractor, this sends the event to both offline and general analytics,
			// tagged with the formatted organization name.
			analytics.SendEvent("CreateContractorManually", "CreateContractorManually", organizationRepository.Get().FormatName());
			// No validation happens here. The editor gets a new contractor whose INN is the
			// trimmed input, which may be empty.
			return GoToContractor(new Contractor
            {
                Inn = StringHelpers.EmptyIfNull(Inn).Trim(),
            });
        }
    }
}
