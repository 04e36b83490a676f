/*
 * Holds one flag saying whether the task list needs reloading; step 2 sets it after a successful
 * send.
 */
namespace Kontur.Elba.Mobile.Core.Business.Szvm
{
    public class TaskListUpdateMarker
    {
        private bool Value = false;
        public bool UpdateNeeded()
        {
            return Value;
        }
        public void SetNeedUpdate(bool value = true)
        {
            Value = value;
        }
    }
}
