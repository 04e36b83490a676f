/*
 * Wraps a profile type. Is compares types exactly, so a type derived from TProfile does not match.
 */
using System;

namespace Kontur.Elba.Mobile.Core.Configuration.Infrastructure.Profile
{
    public class CurrentProfile
    {
        public Type Type { get; set; }

        public CurrentProfile(Type type)
        {
            Type = type;
        }

        public bool Is<TProfile>()
        {
            return Type == typeof(TProfile);
        }
    }
}
