using Kontur.Elba.Mobile.Core.Synchronization;

namespace Kontur.Elba.Mobile.Core.Business.KdrLines
{
    /// <summary>
    /// Income and outcome totals for one currency over the named period.
    /// </summary>
    public class CurrencyTurnover : IAggregation
    {
        public string CurrencyCharCode { get; set; }
        public decimal Income { get; set; }
        public decimal Outcome { get; set; }

        //Не по назначению, но:
        //данный флаг проставлялся в процессе мерджа атрибутов, когда кдрЛайн был неизвестен на телефоне.
        //Доехал до лайна — убираем этот флаг. 
        //А сервер, в таком случае, видит флаг выставленным и всегда шлет данную аггрегацию
        public bool OnlyFormUpdateNeededField6 { get; set; }

        public string PeriodName { get; set; }
    }
}
