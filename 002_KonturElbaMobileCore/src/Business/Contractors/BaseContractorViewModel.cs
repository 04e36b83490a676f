/*
 * Presents one contractor's details for display and offers actions that open its addresses or
 * website. Derived classes must assign Contractor before any member is read, because every
 * property reads it on each access and nothing is cached. The address flags and PostAddress work
 * as a set: when EqualAddresses is true, the postal row shows fixed text and GoToPostAddress does
 * nothing. Each navigation action returns a GoToUrlActionResult, or a NoActionResult when there is
 * no valid target.
 */
using System;
using System.Linq;
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Mobile.Core.Business.KdrLines;
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Mobile.Core.DomainModel.Contractors;
using Kontur.Elba.Mobile.Core.DomainModel.Documents;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Contractors;

namespace Kontur.Elba.Mobile.Core.Business.Contractors
{
    public class BaseContractorViewModel : ElbaViewModel
    {
        public override string Title
        {
            get { return Contractor.GetShortName(); }
        }

        /// <summary>
        /// Returns null when Contractor.Contacts is null; otherwise it returns only the contacts
        /// that are filled.
        /// </summary>
        public MobileContractorContact[] Contacts =>
            Contractor.Contacts?.Where(p => p.IsFilled()).ToArray();

        public Contractor Contractor { get; protected set; }

        public bool SiteIsValid => Site.IsValidUrl();

        /// <summary>
        /// The trimmed value is used both for validation and for navigation, so surrounding spaces
        /// never make a site invalid.
        /// </summary>
        private string Site => Contractor.Site.TrimSafe();

        public bool MultipleAddresses => !Contractor.EqualAddresses;

        public string PostAddress =>
            Contractor.EqualAddresses
                ? "Совпадает с юридическим"
                : Contractor.PostAddress;

        /// <summary>
        /// The row is visible when both addresses are filled, when a postal address is filled and
        /// differs, or when the legal address is filled and marked equal. For example, with
        /// EqualAddresses true, Address filled and PostAddress empty, the row is visible and shows
        /// the fixed "same as legal" text.
        /// </summary>
        public bool PostAddressVisible =>
            Contractor.PostAddress.IsFilled() && Contractor.Address.IsFilled() ||
            Contractor.PostAddress.IsFilled() && !Contractor.EqualAddresses ||
            Contractor.Address.IsFilled() && Contractor.EqualAddresses;

        public bool ShowInformationBlock =>
            ShowFullNameLabel ||
            Contractor.Address.IsFilled() ||
            Contractor.PostAddress.IsFilled() ||
            Contractor.Site.IsFilled() ||
            Contractor.FioForSignature.IsFilled() ||
            Contractor.Inn.IsFilled() ||
            Contractor.Kpp.IsFilled() ||
            Contractor.Okpo.IsFilled();

        /// <summary>
        /// Because of the double negation, this is true when OGRN or OKPO is filled, or when
        /// neither INN nor KPP is filled.
        /// </summary>
        public bool ShowAndroidAdditionalPadding =>
            !Contractor.Ogrn.IsNotFilled() ||
            !Contractor.Okpo.IsNotFilled() ||
            (!Contractor.Inn.IsFilled() && !Contractor.Kpp.IsFilled());

        /// <summary>
        /// The full name is shown only when it adds something beyond the short name that Title
        /// already shows.
        /// </summary>
        public bool ShowFullNameLabel =>
            Contractor.Name.IsFilled() && Contractor.Name != Contractor.GetShortName();

        public string FullNameLabel =>
            Contractor.IsIp()
                ? "ФИО"
                : "Полное название";

        public string OrgnLabel =>
            Contractor.IsIp()
                ? "ОГРНИП"
                : "ОГРН";

        public IActionResult GoToAddress()
        {
            // EscapeDataString percent-encodes the whole address, including spaces, commas and
            // slashes, so that it stays a single query value.
            return new GoToUrlActionResult("https://maps.yandex.ru/?text=" +
                                           Uri.EscapeDataString(Contractor.Address),
                true);
        }

        public IActionResult GoToSite()
        {
            if (!SiteIsValid)
                return new NoActionResult();

            // EscapeUriString keeps the URL's own structure characters, and then a scheme is added
            // if the site lacks one.
            return new GoToUrlActionResult(Uri.EscapeUriString(Site)
                .AddUrlSchemeIfNeed(), true);
        }

        public IActionResult GoToPostAddress()
        {
            // When the addresses are equal, the postal row shows fixed text instead of an address,
            // so there is nothing to open.
            if (!MultipleAddresses)
                return new NoActionResult();

            return new GoToUrlActionResult("https://maps.yandex.ru/?text=" +
                                           Uri.EscapeDataString(Contractor.PostAddress),
                true);
        }
    }
}
