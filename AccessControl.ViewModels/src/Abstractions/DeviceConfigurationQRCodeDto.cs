/*
 * Carries an optional device configuration identifier, which is null when none is set.
 */
namespace AccessControl.ViewModels.Abstractions;
class DeviceConfigurationQRCodeDto
{
    public Guid? DeviceConfigurationId { get; set; }
}
