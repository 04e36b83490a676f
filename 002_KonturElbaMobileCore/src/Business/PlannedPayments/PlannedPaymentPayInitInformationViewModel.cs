/*
 * Carries the planned payments chosen for payment, together with per-bank task information keyed
 * by Guid, into a payment screen's initialization. Both arrive through the constructor and are
 * stored by reference, without copying or checks.
 */
using System;
using System.Collections.Generic;
using Kontur.Elba.Mobile.Core.Business.KdrLines;
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.SelfInsurance;

namespace Kontur.Elba.Mobile.Core.Business.PlannedPayments
{
    public class PlannedPaymentPayInitInformationViewModel : BasePaymentPayViewModelInitInformation
    {
        public PlannedPayment[] Payments { get; }

        public Dictionary<Guid, MobileSelfInsuranceBankTaskInfo> BanksInformation { get; }

        public PlannedPaymentPayInitInformationViewModel(PlannedPayment[] payments, Dictionary<Guid, MobileSelfInsuranceBankTaskInfo> banksInformation)
        {
            Payments = payments;
            BanksInformation = banksInformation;
        }
    }
}
