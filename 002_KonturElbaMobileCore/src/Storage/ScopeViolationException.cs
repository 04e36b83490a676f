/*
 * Thrown when an entity of another organization is read or deleted through a scope.
 */
using System;

namespace Kontur.Elba.Mobile.Core.Storage
{
    public class ScopeViolationException : Exception
    {
    }
}
