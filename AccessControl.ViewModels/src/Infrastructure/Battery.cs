/*
 * Platform-neutral battery and energy saver values read through IBattery. BatteryHealth numbering
 * starts at 1, while the other enums start at 0 with Unknown. A default BatteryHealth value of 0
 * therefore matches no named member.
 */
namespace AccessControl.ViewModels.Infrastructure;

public enum BatteryHealth : int
{
    Unknown = 1,
    Good = 2,
    Overheat = 3,
    Dead = 4,
    OverVoltage = 5,
    UnspecifiedFailure = 6,
    Cold = 7
}

public enum BatteryPowerSource : int
{
    Unknown = 0,
    Battery = 1,
    AC = 2,
    Usb = 3,
    Wireless = 4
}

public enum BatteryState : int
{
    Unknown = 0,
    Charging = 1,
    Discharging = 2,
    Full = 3,
    NotCharging = 4,
    NotPresent = 5,
}

public enum EnergySaverStatus : int
{
    Unknown = 0,
    On = 1,
    Off = 2
}

public interface IBattery
{
    int ChargeLevel { get; }
    EnergySaverStatus EnergySaverStatus { get; }
    BatteryPowerSource PowerSource { get; }
    BatteryState State { get; }
    BatteryHealth Health { get; }
}
