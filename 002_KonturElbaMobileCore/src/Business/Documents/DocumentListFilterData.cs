/*
 * Holds the filter state for a document list (query mode, contractor, period, document type, an
 * attention flag and whether the period was picked by hand) and turns it into captions. Each
 * Change method builds a new instance from the current values with one value replaced, so callers
 * swap in the returned filter rather than editing the old one. Equality and hashing combine the
 * filter values. The helper class reads the same values to produce the texts shown for type,
 * period and contractor.
 */
using System;
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Mobile.Core.Business.KdrLines;
using Kontur.Elba.Mobile.Core.DomainModel.Contractors;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;

namespace Kontur.Elba.Mobile.Core.Business.Documents
{
    public class DocumentListFilterData : ListFilterData<DocumentListFilterData>
    {
        public DocumentsQuerieMode Mode { get; set; }

        public bool NeedAttention { get; set; }
        public FilterDocumentType? Type { get; set; }

        /// <summary>
        /// Keeps only the query mode: no contractor, period or type, the attention flag off, and
        /// IsCustomChoosedPeriod at its default of false.
        /// </summary>
        public static DocumentListFilterData CreateEmpty(DocumentsQuerieMode mode)
        {
            return new DocumentListFilterData(null, null, null, false, mode);
        }

        public DocumentListFilterData(Contractor contractor, MobileNullablePeriod period, FilterDocumentType? type, bool needAttention
            , DocumentsQuerieMode documentsQuerieMode,
            bool isCustomChoosedPeriod = false)
        {
            Contractor = contractor;
            Period = period;
            Type = type;
            NeedAttention = needAttention;
            Mode = documentsQuerieMode;
            IsCustomChoosedPeriod = isCustomChoosedPeriod;
        }

        public DocumentListFilterData()
        {
        }

        /// <summary>
        /// Passes no isCustomChoosedPeriod, so the copy gets false even when the current filter had
        /// a hand-picked period; ChangeType, ChangeAttention and ChangeMode do the same.
        /// </summary>
        public override DocumentListFilterData ChangeContractor(Contractor newContractor)
        {
            return new DocumentListFilterData(newContractor, Period, Type, NeedAttention, Mode);
        }

        public DocumentListFilterData ChangeType(FilterDocumentType? type)
        {
            return new DocumentListFilterData(Contractor, Period, type, NeedAttention, Mode);
        }

        /// <summary>
        /// This is the only Change method that sets IsCustomChoosedPeriod, and it takes the value
        /// from the argument, not from the current filter.
        /// </summary>
        public override DocumentListFilterData ChangePeriod(MobileNullablePeriod period, bool isCustomChoosedPeriod = false)
        {
            return new DocumentListFilterData(Contractor, period, Type, NeedAttention, Mode, isCustomChoosedPeriod);
        }

        public DocumentListFilterData ChangeAttention(bool needAttention)
        {
            return new DocumentListFilterData(Contractor, Period, Type, needAttention, Mode);
        }

        public DocumentListFilterData ChangeMode(DocumentsQuerieMode documentsQuerieMode)
        {
            return new DocumentListFilterData(Contractor, Period, Type, NeedAttention, documentsQuerieMode);
        }

        /// <summary>
        /// Contractors are matched by Id, so two different Contractor objects with the same Id
        /// count as equal, and a null contractor matches only a null one.
        /// </summary>
        protected bool Equals(DocumentListFilterData other)
        {
            return 
                Mode == other.Mode &&
                   NeedAttention == other.NeedAttention && Type == other.Type &&
                   IsCustomChoosedPeriod == other.IsCustomChoosedPeriod &&
                   Equals(Period, other.Period) && Contractor?.Id == other.Contractor?.Id;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Requires the exact same runtime type, so a subclass instance never equals a base
            // instance even with identical values.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((DocumentListFilterData)obj);
        }

        public override int GetHashCode()
        {
            // unchecked lets the multiply-and-xor steps wrap on overflow instead of throwing; each
            // step multiplies the running value by 397 and xors in the next field, with a null
            // contractor or period adding 0.
            unchecked
            {
                var hashCode = (int)Mode;
                hashCode = (hashCode * 397) ^ NeedAttention.GetHashCode();
                hashCode = (hashCode * 397) ^ Type.GetHashCode();
                hashCode = (hashCode * 397) ^ IsCustomChoosedPeriod.GetHashCode();
                hashCode = (hashCode * 397) ^ (Contractor != null ? Contractor.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (Period != null ? Period.GetHashCode() : 0);
                return hashCode;
            }
        }
    }

    public static class DocumentListFilterDataHelper
    {
        public static string GetTypeCaption(this DocumentListFilterData documentListFilterData)
        {
            return documentListFilterData.Type.GetGenetiveMultipleTitle();
        }

        public static string GetTimeCaption(this DocumentListFilterData documentListFilterData)
        {
            // Without a period a fixed all-time caption is returned; otherwise the period is
            // formatted through DateTimeHelpers.
            if (documentListFilterData.Period != null)
            {
                return DateTimeHelpers.GetDDMMYYYY(documentListFilterData.Period);
            }

            return "За всё время";
        }

        public static string GetContractorCaption(this DocumentListFilterData documentListFilterData)
        {
            if (documentListFilterData.Contractor == null)
            {
                return "Все контрагенты";
            }

            return documentListFilterData.Contractor.GetShortName();
        }
    }
}
