/*
 * Callback signature receiving the rfid string from an NFC read.
 */
namespace AccessControl.Maui.Infrastructure;
public delegate void OnNfcDataReceive(string rfid);
