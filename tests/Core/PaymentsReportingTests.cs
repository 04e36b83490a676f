using System;
using System.Linq;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Api.Reports;
using Kontur.Elba.Mobile.Core.Business.PlannedPayments;
using Kontur.Elba.Mobile.Core.Business.SelfInsurance;
using Kontur.Elba.Mobile.Core.Business.Szvm;
using Kontur.Elba.Mobile.Core.DomainModel.Organizations;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.Validation;
using Kontur.Elba.Mobile.Core.PlatformDetecting;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Szvm;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Reporting;
using Xunit;

namespace Tests.Core
{
    /// <summary>
    /// The rules payment orders and reporting rest on: the tariff gate of payment orders, the patent's period and tax
    /// base, and the SZV-M's SMS code.
    /// </summary>
    public class PaymentsReportingTests
    {
        /// <summary>
        /// A payment order is made only by a paid organization at the «Бизнес» tariff (Profi) or above; a paid lower
        /// tariff and an unpaid one get the same refusal.
        /// </summary>
        [Theory]
        [InlineData(true, MobileTariffLevel.Profi, true)]
        [InlineData(true, MobileTariffLevel.Business, false)]
        [InlineData(false, MobileTariffLevel.Profi, false)]
        public void PaymentOrdersNeedAPaidBusinessTariff(bool paid, MobileTariffLevel tariffLevel, bool allowed)
        {
            var account = new TestAccount(paid, tariffLevel);
            var helper = new PlannedPaymentHelper(account.OrganizationRepository, null, account.InstallationHistory, null, null, null, null);

            var result = helper.CreatePlannedPaymentIfCan();

            if (allowed)
                Assert.IsType<GoToFullscreenActionResult>(result);
            else
                Assert.Equal("Для создания платёжных поручений перейдите на тариф «Бизнес»", Assert.IsType<AlertActionResult>(result).Message);
        }

        /// <summary>
        /// A patent lasts within one year, starts on or after the entrepreneur's registration and before its end, and
        /// its tax base is at most 60 000 000; the first rule broken is the one told.
        /// </summary>
        [Theory]
        [InlineData("2024-11-01", "2025-02-28", 600000, "Патент действует в течение одного года")]
        [InlineData("2019-01-01", "2019-06-30", 600000, "Нельзя добавить патент до даты регистрации ИП")]
        [InlineData("2024-06-30", "2024-03-01", 600000, "Начало действия патента не может быть позже его окончания")]
        [InlineData("2024-01-01", "2024-12-31", 70000000, "Налоговая база не может превышать\n60\u00A0000\u00A0000")]
        [InlineData("2024-01-01", "2024-12-31", 600000, null)]
        public void PatentPeriodAndTaxBaseAreChecked(string start, string end, decimal taxBase, string error)
        {
            var database = new InMemoryDatabase();
            var organizationId = Guid.NewGuid();
            database.Save(new Organization { Id = organizationId, RegistrationDate = new DateTime(2019, 3, 1) });
            var model = new SelfInsurancePatentsEditingViewModel(new FixedOrganizationContext(organizationId), database, new FixedPlatformDetector(MobilePlatform.Android), null);
            model.Init(new SelfInsurancePatentsEditingViewModel.InitData(null, 1, 2024, false, null));
            model.validation = new ValidationRules();
            model.Define(model.validation);

            model.StartDate = DateTime.Parse(start);
            model.EndDate = DateTime.Parse(end);
            model.TaxBase = taxBase;
            var result = model.validation.ValidateAll();

            Assert.Equal(error, result.IsError ? result.Descriptions.Single() : null);
        }

        /// <summary>
        /// The SZV-M goes with a code of six characters: a shorter one is not sent, a wrong one is told and is not sent
        /// again unchanged, the right one sends the report and leads to its sent link.
        /// </summary>
        [Fact]
        public async Task SzvmIsSentOnlyWithTheSixCharacterCodeTheServerAccepts()
        {
            var api = new SmsCodeSzvmApi("123456");
            var model = new SzvmProcessingViewStep2Model(api, null, null, new TaskListUpdateMarker());
            model.Init(new SzvmProcessingViewStep2ModelInputData(new MobileSzvmTaskInfo { Phone = "+79000000000" }, new MobileTaskIdentity { Name = "Szvm", Year = 2024, Month = 5 }));
            await model.LoadDataAsync(null);

            model.SmsCode = "12345";
            await model.OnSmsCodeChanged();
            Assert.Equal(0, api.EndSendCalls);

            model.SmsCode = "000000";
            await model.OnSmsCodeChanged();
            await model.OnSmsCodeChanged();
            Assert.True(model.IsCodeError);
            Assert.Equal(1, api.EndSendCalls);

            model.SmsCode = "123456";
            var result = await model.OnSmsCodeChanged();
            Assert.False(model.IsCodeError);
            Assert.Equal("https://sent.example/report", Assert.IsType<GoToActionResult>(result).Data);
        }

        /// <summary>The SZV-M calls as the server answers them: one sending, and a code it checks.</summary>
        private class SmsCodeSzvmApi : ISzvmApi
        {
            private readonly string code;

            public SmsCodeSzvmApi(string code)
            {
                this.code = code;
            }

            public int EndSendCalls { get; private set; }

            public Task<MobileSzvmTaskInfo> GetTaskInfo(MobileTaskIdentity taskIdentity) => throw new NotSupportedException();

            public Task<MobileSzvmTaskInfoDss> GetTaskInfoDSS(MobileTaskIdentity taskIdentity) => throw new NotSupportedException();

            public Task<MobileBeginSendReportResult> BeginSend(MobileTaskIdentity taskIdentity)
                => Task.FromResult(new MobileBeginSendReportResult { Status = MobileBeginSendReportResult.BeginSendStatus.Success, Saga = "saga" });

            public Task<MobileEndSendReportResult> EndSend(string saga, MobileTaskIdentity taskIdentity, string sentCode)
            {
                EndSendCalls++;
                return Task.FromResult(saga == "saga" && sentCode == code
                    ? new MobileEndSendReportResult { Result = MobileEndSendReportResult.ResultType.Success, SentReportUrl = "https://sent.example/report" }
                    : new MobileEndSendReportResult { Result = MobileEndSendReportResult.ResultType.WrongCode });
            }

            public Task<MobileBeginSendReportResult> ResendCode(string saga) => throw new NotSupportedException();
        }
    }
}
