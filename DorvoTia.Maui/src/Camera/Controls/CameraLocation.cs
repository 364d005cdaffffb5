/*
 * Selects which physical camera a camera view uses: rear or front.
 */
namespace DorvoTia.Maui.Camera.Controls;

public enum CameraLocation
{
    Rear = 0x00,
    Front = 0x01
}
