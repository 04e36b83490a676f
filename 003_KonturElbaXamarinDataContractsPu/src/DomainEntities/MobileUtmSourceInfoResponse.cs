using System;

namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities
{
    /// <summary>
    /// Immutable result of looking up the UTM source for an install.
    /// </summary>
    public class MobileUtmSourceInfoResponse
    {
        /// <summary>
        /// Shared instance; IsEmpty is true for it because its identifier is Guid.Empty and its
        /// source is null.
        /// </summary>
        public static MobileUtmSourceInfoResponse Empty = new MobileUtmSourceInfoResponse(Guid.Empty, null);

        public MobileUtmSourceInfoResponse(Guid metricId, string utmSource)
        {
            MetricId = metricId;
            UtmSource = utmSource;
        }

        /// <summary>
        /// Только для отладки. На клиенте контроллер делает вид что ничего не знает о сайте и окресленных им счетчиках
        /// </summary>
        public Guid MetricId { get; }

        public string UtmSource { get; }

        /// <summary>
        /// Only a missing metric identifier together with a null or empty source counts as empty.
        /// </summary>
        public bool IsEmpty => MetricId == Guid.Empty && string.IsNullOrEmpty(UtmSource);
    }
}
