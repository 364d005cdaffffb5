// Stand-in for the Android host: the start. It powers a device on, runs the app and reads lines
// as a device would deliver input:
//   tap TEXT [in ROW | #N] | type TEXT | set N [VALUE] | scan CODE | camera CODE | nfc HEX | back
//   | wait [SECONDS] | offline | online | quit
// After each line it prints the page shown: route and title, flyout and tabs, texts, buttons,
// entries, settings, charts, alerts and the addresses the app opened.
// Options: --brand ZEBRA|SUNMI|OTHER  --data DIR  --version 1.0
using AndroidHost;

var options = new DeviceOptions();
for (var i = 0; i + 1 < args.Length; i += 2)
{
    switch (args[i])
    {
        case "--brand": options.Brand = args[i + 1]; break;
        case "--data": options.DataDirectory = args[i + 1]; break;
        case "--version": options.AppVersion = Version.Parse(args[i + 1]); break;
    }
}

var device = HostDevice.Start(options);
Console.Write(Screen.Render(device));

while (Console.ReadLine() is { } line)
{
    var space = line.IndexOf(' ');
    var (command, argument) = space < 0 ? (line.Trim(), "") : (line[..space], line[(space + 1)..]);
    switch (command)
    {
        case "tap": if (!device.Tap(argument)) Console.WriteLine($"  (nothing shows \"{argument}\")"); break;
        case "type": if (!device.Type(argument)) Console.WriteLine("  (no entry on this page)"); break;
        case "set":
            var setting = argument.Split(' ', 2);
            if (!int.TryParse(setting[0], out var number) || !device.Set(number, setting.ElementAtOrDefault(1) ?? "")) Console.WriteLine($"  (nothing to set as \"{argument}\")");
            break;
        case "scan": device.Scan(argument); break;
        case "camera": if (!device.Camera(argument)) Console.WriteLine("  (no camera is on)"); break;
        case "nfc": device.Nfc(argument); break;
        case "back": device.Back(); break;
        case "wait": Thread.Sleep(TimeSpan.FromSeconds(int.TryParse(argument, out var seconds) ? seconds : 2)); device.Realize(); break;
        case "offline": device.Do(() => device.Essentials.Connectivity.Online = false); break;
        case "online": device.Do(() => device.Essentials.Connectivity.Online = true); break;
        case "quit": return;
        case "": continue;
        default: Console.WriteLine($"  (unknown input \"{command}\")"); continue;
    }

    foreach (var crash in device.Crashes.ToList())
    {
        Console.WriteLine($"  CRASH {crash.GetType().Name}: {crash.Message}");
    }

    device.Crashes.Clear();
    Console.Write(Screen.Render(device));
}
