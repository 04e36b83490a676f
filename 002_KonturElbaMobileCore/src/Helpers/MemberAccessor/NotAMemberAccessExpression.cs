/*
 * Exception whose message is built by string.Format from a template and its arguments.
 */
using System;
 
namespace Kontur.Elba.Mobile.Core.Helpers.MemberAccessor
{
    public class NotAMemberAccessExpression : Exception
    {
        public NotAMemberAccessExpression(string message, params object[] args)
            : base(string.Format(message, args))
        {
        }
    }
}
