/*
 * Shares one static Random; Next returns a value from min (inclusive) up to max (exclusive).
 */
namespace Kontur.Elba.Mobile.Core.Helpers
{
    using System;

    public static class RandomProvider
    {
        private static readonly Random rnd = new Random();

        public static int Next(int min, int max)
        {
            return rnd.Next(min, max);
        }
    }
}
