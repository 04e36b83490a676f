/*
 * Empty class implementing IProfile, with no members of its own, used only as a profile type.
 */
using SimpleContainer.Configuration;

namespace Kontur.Elba.Mobile.Core.Configuration.Infrastructure.Profile
{
    public class DebugProfile : IProfile
    {
    }
}
