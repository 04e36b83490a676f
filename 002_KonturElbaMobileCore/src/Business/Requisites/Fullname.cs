/*
 * Plain holder of a name, surname and patronymic as public fields.
 */
using System;


namespace Kontur.Elba.Mobile.Core.Business.Requisites
{
    public class Fullname
    {
		public String Name;
		public String Surname;
		public String Patronymic;
    }
}
