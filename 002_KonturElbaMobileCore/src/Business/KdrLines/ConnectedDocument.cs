/*
 * Holds a document together with two amounts, ConnectedSum and RealSum, as plain settable
 * properties with no logic.
 */
using Kontur.Elba.Mobile.Core.DomainModel.Documents;

namespace Kontur.Elba.Mobile.Core.Business.KdrLines
{
    public class ConnectedDocument
    {
        public Document Document { get; set; }
        public decimal ConnectedSum { get; set; }
        public decimal RealSum { get; set; }
    }
}
