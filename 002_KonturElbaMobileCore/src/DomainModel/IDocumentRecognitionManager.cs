/*
 * Contract for running recognition over a batch of document items of one document type, then
 * cancelling or completing it by its recognition-data id, reading its files by name, and listing
 * tasks as document view data found by search text or by a list filter.
 */
namespace Kontur.Elba.Mobile.Core.DomainModel
{
    using Business.Documents;
    using Business.DocumentsRecognition;

    using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;

    using Storage;

    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    public interface IDocumentRecognitionManager
    {
        Task StartRecognition(DocumentRecognitionItem[] documents, MobileDocumentType documentType, CancellationToken cancellationToken);

        void Cancel(Guid recognitionDataId);

        void Complete(Guid recognitionDataId);

        FileAttachResult[] GetFiles(Guid id, IEnumerable<string> fileNames);

        bool HaveTasks();

        IEnumerable<DocumentViewData> GetTasks(string searchText);

        IEnumerable<DocumentViewData> GetTasks(DocumentListFilterData filterData);
    }
}
