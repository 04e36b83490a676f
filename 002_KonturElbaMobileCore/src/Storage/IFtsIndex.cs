using Kontur.Elba.Mobile.Core.Business;

namespace Kontur.Elba.Mobile.Core.Storage
{
    /// <summary>
    /// A full-text index built from the synchronized data.
    /// </summary>
    public interface IFtsIndex
    {
        bool HaveIndex();
        void CreateIndex(ChangedDataAdaptedToFTS changedDataAdaptedToFts);
        void UpdateIndex(ChangedDataAdaptedToFTS changedDataAdaptedToFts);
    }
}
