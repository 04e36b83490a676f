/*
 * Keeps a contractor of an organization as a stored record. Its comments and contacts are held as
 * JSON strings in CommentsValue and ContactsValue and are exposed as typed arrays through
 * properties marked Ignore. Reading either array first writes an empty JSON list into its backing
 * string when that string is null or empty, so a plain read can change the entity. EmailList and
 * Emails are computed on every read from the contacts. Define declares one index, on
 * OrganizationId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Serialization;
using Kontur.Elba.Mobile.Core.Storage;
using static Kontur.Elba.Mobile.Core.Storage.IndexFactory;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Contractors;

namespace Kontur.Elba.Mobile.Core.DomainModel.Contractors
{
    [Table("Contractor")]
    public class Contractor : OrganizationEntity, IDefineIndexes<Contractor>
    {
        public string Name { get; set; }
        public string Inn { get; set; }
        public string Kpp { get; set; }
        public string Address { get; set; }
        public string PostAddress { get; set; }
        public string Site { get; set; }

        [Ignore]
        public MobileContractorComment[] Comments
        {
            get
            {
                // Each read deserializes a new array and sorts it by Date, newest first. Edits to
                // the returned items are therefore kept only once the array is assigned back
                // through the setter.
                if (string.IsNullOrEmpty(CommentsValue))
                    CommentsValue = JsonSerializer.SerializeToString(new List<MobileContractorComment>());
                return JsonSerializer.Deserialize<MobileContractorComment[]>(CommentsValue).OrderByDescending(x => x.Date).ToArray();
            }
            set => CommentsValue = JsonSerializer.SerializeToString(value);
        }
        
        [Ignore]
        public MobileContractorContact[] Contacts
        {
            get
            {
                if (string.IsNullOrEmpty(ContactsValue))
                    ContactsValue = JsonSerializer.SerializeToString(new List<MobileContractorContact>());
                
                // Unlike Comments, the contacts are returned in stored order, without sorting.
                return JsonSerializer.Deserialize<MobileContractorContact[]>(ContactsValue).ToArray();
            }
            set => ContactsValue = JsonSerializer.SerializeToString(value);
        }
        
        public string CommentsValue { get; set; }
        public string ContactsValue { get; set; }
        public string Okpo { get; set; }
        public string Ogrn { get; set; }
        public string RepresentativeNameGenitive { get; set; }
        public string ShortName { get; set; }
        public string FioForSignature { get; set; }
        public string PassportData { get; set; }
        public bool EqualAddresses { get; set; }
        public string EmailRecipient { get; set; }
        public bool WithoutClosingDocuments { get; set; }
        public string SearchIndex { get; set; }

        public string FakeFieldForUpdates5 { get; set; } = null;

        public string[] EmailList
        {
            get
            {
                // This is rebuilt from ContactsValue on each access: the Email of every contact is
                // passed to the GetEmails helper.
                var result = (Contacts?.Select(p => p.Email)).GetEmails().ToArray();
                return result;
            }
        }

        /// <summary>
        /// Joins EmailList into one string, with ';' as the separator.
        /// </summary>
        public string Emails => EmailHelpers.GetEmailsString(';', EmailList);

        public void Define(IndexBuilder<Contractor> builder)
        {
            builder.Index(x => x.OrganizationId);
        }
    }
}
