// The start: does the Android launcher's part on the stand-in. It launches the app's MainLauncher
// activity (SplashScreen) and hands the device console to the person.
using System;
using System.IO;
using Stubs.Android;

var dataFolder = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "producer-access-phone");
Directory.CreateDirectory(dataFolder);

var phone = new DeviceConsole(typeof(ProducerAccessApp.Droid.Setup).Assembly, dataFolder);
phone.Launch();
Console.WriteLine("Commands: " + DeviceConsole.Help);
phone.Run(Console.In, Console.Out);
