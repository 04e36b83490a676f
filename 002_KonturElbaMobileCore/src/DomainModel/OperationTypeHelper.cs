/*
 * Sorts mobile operation types into display groups and supplies a fixed list of operation keys.
 * GetOperationTypesWithGrouping picks a group for each element of the array it receives, based on
 * the element's Key. It writes that group onto the element, then returns a new array sorted by the
 * group's integer value. The group is set on the passed objects themselves, so callers see the
 * changed GroupOfOperationType on their own instances as well as in the returned array.
 * NotRealMoneyOperationTypes does not depend on the grouping and returns one preformatted string
 * of quoted keys.
 */
using System.Linq;
using Kontur.Elba.Xamarin.DataContracts.CrossplatformEnums;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api;

namespace Kontur.Elba.Mobile.Core.DomainModel
{
    public static class OperationTypeHelper
    {
        /// <summary>
        /// Any element whose Key matches no case, including a null Key, gets
        /// MobileOperationsGroup.None. A null array makes the foreach throw. Elements with the same
        /// key are each classified the same way, and nothing is removed.
        /// </summary>
        public static MobileOperationType[] GetOperationTypesWithGrouping(MobileOperationType[] operationTypes)
        {
            foreach (var operation in operationTypes)
            {
                // String matching is ordinal and case-sensitive, so the б_ and к_ prefixes and the
                // exact capitalisation matter. "б_ОплатаТоваров" lands in Payment, but the same
                // word with another case or prefix needs its own case label. A case label can
                // appear only once in a switch, so adding a new key here fixes its single group.
                switch (operation.Key)
                {
                    #region оплата

                    case "б_ОплатаКлиентамиТоваров":
                    case "б_ОплатаНаселением":
                    case "б_АвансОтКлиента":
                    case "б_ОплатаТоваров":
                    case "б_возвратКлиенту":
                    case "б_авансПоставщику":
                    case "б_выплатыПоАгентскомуДоговору":
                    case "к_оплатаТоваров":
                    case "к_авансПоставщику":
                    case "к_возвратКлиенту":
                    case "к_возвратОтПоставщика":
                    case "б_поступлениеВыручкиПоЭквайрингу":
                    case "б_реализацияПоАгентДгв":
                    case "к_оприходВыручки":
                    case "к_оплатаКлиентами":
                    case "к_авансОтКлиента":
                    case "к_реализацияПоАгентДгв":
                    case "б_ВозвратОтКлиента":
                        operation.GroupOfOperationType = MobileOperationsGroup.Payment;
                        break;

                    #endregion

                    #region налоги и взносы

                    case "б_уплатаНалогов":
                    case "б_уплатаСтрахВзносЗаСотрудников":
                    case "к_уплатаНалогов":
                    case "к_уплатаСтрахВзносЗаСотрудников":
                    case "б_пениШтрафыПоНалогамИВзносам":
                    case "б_уплатаСтрахВзносЗаИП":
                    case "к_уплатаСтрахВзносЗаИП":
                    case "б_возвратПереплатыНалогов":
                    case "б_возвратПереплатыСтрахВзносЗаИП":
                    case "б_возвратПереплатыСтрахВзносЗаСотрудников":
                        operation.GroupOfOperationType = MobileOperationsGroup.Taxes;
                        break;

                    #endregion

                    #region выплата денег

                    case "б_выдачаЗп":
                    case "б_выплатыНаКартуЗарплатногоПроекта":
                    case "б_выдачаДенегПодотчет":
                    case "к_выдачаЗп":
                    case "к_выдачаПодотчет":
                    case "к_выдачаЗпНесколькимСотрудникам":
                    case "б_возвратПодотчетнойСуммы":
                    case "б_возвратПереплатыПоЗп":
                    case "к_возвратПодотчетных":
                    case "к_возвратПереплатыЗп":
                        operation.GroupOfOperationType = MobileOperationsGroup.SalaryAndReports;
                        break;

                    #endregion

                    #region деньги на счетах

                    case "б_снятиеНаличных":
                    case "б_СписаниеСоСвоегоСчета":
                    case "б_оплатаКомиссииБанка":
                    case "б_покупкаВалютыСЗачислениемНаВалютныйСчёт":
                    case "б_выводНаЛичныйСчет":
                    case "б_ПоступлениеСоСвоегоСчета":
                    case "б_пополнениеСчетаНалом":
                    case "б_зачислениеДенегОтПродажиВалюты":
                    case "б_зачислениеОстаткаДенегПоЗаявкеНаПокупкуВалюты":
                    case "б_продажаВалютыСЗачислениемНаРублёвыйСчёт":
                    case "б_списаниеКомиссииБанкаВВалюте":
                    case "б_выводВалютыНаТекущийВалютныйСчёт":
                    case "б_выводВалютыНаЛичнуюКарту":
                    case "б_покупкаВалютыЗаРубли":
                    case "б_зачислениеВалютыСТранзитногоСчёта":
                    case "б_пополнениеВалютногоСчетаЛичнойКартой":

                        // The two bank commission keys, б_оплатаКомиссииБанка and
                        // б_списаниеКомиссииБанкаВВалюте, are grouped here. Unlike the other
                        // fourteen keys of this group, they are absent from
                        // NotRealMoneyOperationTypes.
                        operation.GroupOfOperationType = MobileOperationsGroup.MoneyOnAccounts;
                        break;

                    #endregion

                    #region прочие операции

                    case "б_возвратКредита":
                    case "б_процентыПоКредиту":
                    case "б_выплатаДивидендов":
                    case "б_внесениеНаДепозит":
                    case "б_обеспечительныйПлатеж":
                    case "к_возвратЗайма":
                    case "к_внесениеНаРС":
                    case "к_личныеНужды":
                    case "б_процентыПоДепозиту":
                    case "б_возвратДепозита":
                    case "б_получениеКредита":
                    case "б_целФинансированиеИСубс":
                    case "б_возвратОбеспечительногоПлатежа":
                    case "б_взносВУставнойКапитал":
                    case "к_взносВУстКапитал":
                    case "б_матПомощь":
                    case "к_матПомощь":
                    case "к_получениеНаличныхИзБ":
                    case "к_получениеЗайма":
                    case "к_внесениеЛичных":
                    case "к_оприходВыручкиОнлайнКассы":
                    case "б_другоеПоступление":
                    case "к_выдачаДивидендов":
                    case "б_прочиеДоходы":
                    case "к_прочиеДоходы":
                    case "б_другоеСписание":
                    case "к_другоеПоступление":
                    case "к_другоеСписание":
                        operation.GroupOfOperationType = MobileOperationsGroup.OtherExpenses;
                        break;

                    // This also overwrites any group the object already had, so after the call a
                    // key unknown to this switch always ends up as None.
                    default:
                        operation.GroupOfOperationType = MobileOperationsGroup.None;
                        break;
                    #endregion
                }

            }

            // OrderBy is a stable sort, so operations within one group keep their input order. The
            // order between groups follows the numeric values of MobileOperationsGroup, not the
            // order of the cases above. ToArray builds a new array and leaves the input array's
            // order unchanged.
            return operationTypes.OrderBy(x => (int)x.GroupOfOperationType).ToArray();
        }
        /// <summary>
        /// Returns the keys as single-quoted literals joined by ", ", with no trailing separator
        /// and no enclosing parentheses, so the caller must add any surrounding syntax. The set
        /// mixes MoneyOnAccounts keys with several OtherExpenses keys such as к_внесениеЛичных and
        /// б_получениеКредита, so it does not match any one group of GetOperationTypesWithGrouping.
        /// </summary>
        public static string NotRealMoneyOperationTypes()
        {
            // Each key must be spelled exactly as in the switch above. A misspelt key here simply
            // matches nothing, with no compile error.
            var str = "'б_СписаниеСоСвоегоСчета', " +
                      "'б_пополнениеСчетаНалом', " +
                      "'б_ПоступлениеСоСвоегоСчета', " +
                      "'б_продажаВалютыСЗачислениемНаРублёвыйСчёт', " +
                      "'б_снятиеНаличных', " +
                      "'б_выводВалютыНаЛичнуюКарту', " +
                      "'б_выводВалютыНаТекущийВалютныйСчёт', " +
                      "'б_выводНаЛичныйСчет', " +
                      "'б_зачислениеВалютыСТранзитногоСчёта', " +
                      "'б_зачислениеДенегОтПродажиВалюты', " +
                      "'б_зачислениеОстаткаДенегПоЗаявкеНаПокупкуВалюты', " +
                      "'б_покупкаВалютыЗаРубли', " +
                      "'б_покупкаВалютыСЗачислениемНаВалютныйСчёт', " +
                      "'б_пополнениеВалютногоСчетаЛичнойКартой', " +
                      "'к_внесениеЛичных', " +
                      "'к_внесениеНаРС', " +
                      "'к_личныеНужды', " +
                      "'к_получениеНаличныхИзБ', " +
                      "'б_внесениеНаДепозит', " +
                      "'б_возвратДепозита', " +
                      "'б_возвратКредита', " +
                      "'б_получениеКредита', " +
                      "'к_возвратЗайма', " +
                      "'к_получениеЗайма'";
            return str;

        }
    }
}
