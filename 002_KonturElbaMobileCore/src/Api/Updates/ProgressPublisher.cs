namespace Kontur.Elba.Mobile.Core.Api.Updates
{
    /// <summary>
    /// Reports progress as a share of the work done, from 0 to 1.
    /// </summary>
    public delegate void ProgressPublisher(double progress);
}
