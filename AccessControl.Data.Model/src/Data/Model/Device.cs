namespace AccessControl.Data.Model;

public class Device
{
    /// <summary>
    /// The server's device id.
    /// </summary>
    public long Id { get; set; }

    public string? Name { get; set; }

    public string? DorvoTiaDeviceNo { get; set; }

    public int UserId { get; set; }
}
