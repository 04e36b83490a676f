/*
 * Extends FulltextEntity with a required Created time and an optional Date.
 */
using System;
using Kontur.Elba.Mobile.Core.Storage;

namespace Kontur.Elba.Mobile.Core.DomainModel.Documents
{
    public class KdrLineFTSIndex : FulltextEntity
    {
        public DateTime Created { get; set; }
        public DateTime? Date { get; set; }

        public string FakeFieldForUpdates3 { get; set; } = null;
    }
}
