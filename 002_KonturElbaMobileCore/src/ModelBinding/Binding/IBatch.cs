using System;

namespace Kontur.Elba.Mobile.Core.ModelBinding.Binding
{
    /// <summary>
    /// Groups control updates; the updates made until the returned object is disposed form one
    /// batch.
    /// </summary>
    public interface IBatch
    {
        IDisposable Begin();
    }
}
