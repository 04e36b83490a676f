/*
 * Result of DocumentMissingRequisites.Get: a fill status and a user-facing message, both set only
 * by the constructors; the one-argument constructor gives an empty message, as used for Filled.
 */
using System;

namespace Kontur.Elba.Mobile.Core.Business.Requisites
{
    public class DocumentMissingRequisitesDescriptor
    {
        public FillMissingRequisitesStatus Status { get; private set; }

        public string Message { get; private set; }

        public DocumentMissingRequisitesDescriptor(FillMissingRequisitesStatus status) : this(status, "")
        { }

        public DocumentMissingRequisitesDescriptor(FillMissingRequisitesStatus status, String message)
        {
            Status = status;
            Message = message;
        }
    }
}
