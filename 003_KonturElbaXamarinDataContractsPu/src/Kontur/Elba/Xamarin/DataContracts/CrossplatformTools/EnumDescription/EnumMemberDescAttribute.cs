/*
 * Attaches a description text to fields such as enum members. The constructor fixes the base Text,
 * and the grammatical case forms can be set as optional named arguments.
 */
using System;

namespace Kontur.Elba.Xamarin.DataContracts.CrossplatformTools.EnumDescription
{
    [AttributeUsage(AttributeTargets.Field)]
    public class EnumMemberDescAttribute : Attribute
    {
        public EnumMemberDescAttribute(string text)
        {
            Text = text;
        }

        public string Text { get; private set; }
        
        public string TextGenitive { get; set; }
        public string TextGenetiveMultiple { get; set; }
        public string TextAccusative { get; set; }
        public string TextPrepositional { get; set; }
        public string TextInstrumental { get; set; }
    }
}
