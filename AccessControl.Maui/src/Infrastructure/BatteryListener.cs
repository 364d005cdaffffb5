/*
 * Exposes the device battery status to view models as observable properties, refreshed from MAUI's
 * Battery.BatteryInfoChanged event. The constructor subscribes to that event and Dispose
 * unsubscribes. The four properties hold default values until the first change event arrives.
 * Health is never cached: each read queries Android's sticky battery-changed broadcast and maps
 * its health code.
 */
using AccessControl.ViewModels.Infrastructure;
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Maui.Devices;

namespace AccessControl.Maui.Infrastructure
{
    public sealed partial class BatteryListener : ObservableObject, IDisposable, AccessControl.ViewModels.Infrastructure.IBattery
    {
        private bool _disposedValue;

        [ObservableProperty]
        private int _chargeLevel;

        [ObservableProperty]
        private AccessControl.ViewModels.Infrastructure.EnergySaverStatus _energySaverStatus;

        [ObservableProperty]
        private AccessControl.ViewModels.Infrastructure.BatteryPowerSource _powerSource;

        [ObservableProperty]
        private AccessControl.ViewModels.Infrastructure.BatteryState _state;

        /// <summary>
        /// RegisterReceiver with a null receiver only returns the last sticky battery-changed
        /// intent. A missing health extra yields -1, which MapHealth turns into Unknown.
        /// </summary>
        public BatteryHealth Health =>
            MapHealth(Android.App.Application.Context.RegisterReceiver(null, new Android.Content.IntentFilter(Android.Content.Intent.ActionBatteryChanged)).GetIntExtra(Android.OS.BatteryManager.ExtraHealth, -1));

        public BatteryListener()
        {
            Battery.BatteryInfoChanged += Battery_BatteryInfoChanged;
        }

        private void Battery_BatteryInfoChanged(object sender, BatteryInfoChangedEventArgs e)
        {
            // Scales the 0.0–1.0 charge to a percentage, truncating and clamping it to 0..100. For
            // example, 0.456 gives 45.
            ChargeLevel = Math.Min(Math.Max((int)(Battery.Default.ChargeLevel * 100), 0), 100);
            // These casts carry over the numeric value of MAUI's enums. Setting the generated
            // properties raises PropertyChanged for each one.
            EnergySaverStatus = (AccessControl.ViewModels.Infrastructure.EnergySaverStatus)Battery.Default.EnergySaverStatus;
            PowerSource = (AccessControl.ViewModels.Infrastructure.BatteryPowerSource)Battery.Default.PowerSource;
            State = (AccessControl.ViewModels.Infrastructure.BatteryState)Battery.Default.State;
        }

        private static AccessControl.ViewModels.Infrastructure.BatteryHealth MapHealth(int health)
        {
            // Any code without its own arm maps to Unknown, including -1 and codes added by later
            // Android versions.
            return ((Android.OS.BatteryHealth)health) switch
            {
                Android.OS.BatteryHealth.Good => BatteryHealth.Good,
                Android.OS.BatteryHealth.Overheat => BatteryHealth.Overheat,
                Android.OS.BatteryHealth.Dead => BatteryHealth.Dead,
                Android.OS.BatteryHealth.OverVoltage => BatteryHealth.OverVoltage,
                Android.OS.BatteryHealth.UnspecifiedFailure => BatteryHealth.UnspecifiedFailure,
                Android.OS.BatteryHealth.Cold => BatteryHealth.Cold,
                _ => BatteryHealth.Unknown
            };

        }

        /// <summary>
        /// Only the first call unsubscribes. After that, _disposedValue makes later calls do
        /// nothing.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!_disposedValue)
            {
                if (disposing)
                {
                    Battery.BatteryInfoChanged -= Battery_BatteryInfoChanged;
                }

                _disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
    }
}
