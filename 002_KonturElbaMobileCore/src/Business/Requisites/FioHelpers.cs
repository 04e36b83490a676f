/*
 * Extension helpers over Fullname: an emptiness check and a completeness check across all three
 * parts, and a display string in surname, name, patronymic order.
 */
using System.Diagnostics.CodeAnalysis;

using Kontur.Elba.Mobile.Core.Helpers;


namespace Kontur.Elba.Mobile.Core.Business.Requisites
{
	[SuppressMessage("ReSharper", "BadControlBracesIndent")]
	public static class FioHelpers
	{
	    public static bool IsEmpty(this Fullname fullname)
	    {
	        return fullname.Name.IsNotFilled() && fullname.Patronymic.IsNotFilled() && fullname.Surname.IsNotFilled();
	    }

        public static bool IsFullyFilled(this Fullname fullname)
        {
            return fullname.Name.IsFilled() && fullname.Patronymic.IsFilled() && fullname.Surname.IsFilled();
        }

        /// <summary>
        /// An empty name or patronymic is skipped together with its space, and trimming drops the
        /// leading space when the surname is empty; surname null, name "N", patronymic "P" gives "N
        /// P".
        /// </summary>
        public static string Format(this Fullname fullname)
        {
            return string.Format(
                    "{0}{1}{2}",
                fullname.Surname,
                string.IsNullOrEmpty(fullname.Name) ? "" : " " + fullname.Name,
                string.IsNullOrEmpty(fullname.Patronymic) ? "" : " " + fullname.Patronymic).TrimSafe();
        }
	}
}
