/*
 * Keeps the PIN lock settings in the application key-value storage under fixed keys: the code
 * itself, the timeout and touch-unlock flags, and the moment used for the timeout check. Whether
 * the lock is on is judged from the stored code alone, and turning it off overwrites the code with
 * an empty string instead of deleting the key. IsTimouted compares the current time with the
 * stored moment, so SetTimoutTimeIfNeed starts a new five-minute window and SetExpiredTimout makes
 * that window already past.
 */
using System;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Storage.ApplicationStorage;

namespace Kontur.Elba.Mobile.Core.Infrastructure.PinCode
{
    public class PinCodeSettingsStore
    {
        private const string PincodeKey = "pincode";
        private const string PincodeTimoutKey = "pincodeTimout";
        private const string PincodeTimoutTimeKey = "pincodeTimoutTime";
        private const string PincodeTouchIdKey = "pincodeTouchIdKey";
        private const string PincodeTasksKey = "pincodeTasksKey";
        private readonly IApplicationKeyValueStorage applicationKeyValueStorage;


        public PinCodeSettingsStore(IApplicationKeyValueStorage applicationKeyValueStorage)
        {
            this.applicationKeyValueStorage = applicationKeyValueStorage;
        }

        public void TurnOn(string code)
        {
            applicationKeyValueStorage.Save(PincodeKey, code);
        }

        public void TurnOff()
        {
            applicationKeyValueStorage.Save(PincodeKey, "");
        }

        public bool IsValidCode(string code)
        {
            // string.Equals is an ordinal, case-sensitive comparison, and a null code never
            // matches.
            return applicationKeyValueStorage.GetStringOrNull(PincodeKey).EmptyIfNull().Equals(code);
        }

        public void SetTurnedOnTimout(bool value)
        {
            applicationKeyValueStorage.Save(PincodeTimoutKey, value);
        }

        public bool IsTurnedOnTimout()
        {
            return applicationKeyValueStorage.GetBoolOrFalse(PincodeTimoutKey);
        }

        public void SetTimoutTimeIfNeed()
        {
            applicationKeyValueStorage.Save(PincodeTimoutTimeKey, DateTimeHelpers.Now);
        }

        public void SetExpiredTimout()
        {
            // The moment is stored ten minutes in the past, which is 600 seconds and more than the
            // 300-second limit, so IsTimouted returns true right away.
            applicationKeyValueStorage.Save(PincodeTimoutTimeKey, DateTimeHelpers.Now.AddMinutes(-10));
        }

        public bool IsTurnedOn()
        {
            return applicationKeyValueStorage.GetStringOrNull(PincodeKey).IsFilled();
        }

        public void SetTurnedOnTouchId(bool value)
        {
            applicationKeyValueStorage.Save(PincodeTouchIdKey, value);
        }

        public bool IsTurnedOnTouchId()
        {
            return applicationKeyValueStorage.GetBoolOrFalse(PincodeTouchIdKey);
        }

        public bool IsTimouted()
        {
            var timoutTime = applicationKeyValueStorage.GetDateOrNull(PincodeTimoutTimeKey);
            if (timoutTime == null)
            {
                // With no stored moment, the lock is treated as timed out.
                return true;
            }

            // For a moment saved at 12:00:00, a check at 12:04:59 gives 299 seconds and returns
            // false, while a check at 12:05:01 gives 301 seconds and returns true.
            return (DateTimeHelpers.Now - timoutTime.Value).TotalSeconds > 300;
        }

        [Obsolete("Использовался для отображения на экране пинкода кнопки показа экрана задач. Удалили, потому что польза фичи сомнительна + добавляет потенциальную дыру в безопасности")]
        public bool IsShowTasksOn()
        {
            return applicationKeyValueStorage.GetBoolOrFalse(PincodeTasksKey);
        }

        [Obsolete("Использовался для отображения на экране пинкода кнопки показа экрана задач. Удалили, потому что польза фичи сомнительна + добавляет потенциальную дыру в безопасности")]
        public void SetShowTasks(bool value)
        {
            applicationKeyValueStorage.Save(PincodeTasksKey, value);
        }
    }
}
