// Does the host's part, as Crestron Home and the amplifier's gateway driver do, then reads one
// command a line and prints what the panel shows after each.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using Crestron.RAD.Common.Attributes.Programming;
using ExtensionSolution;
using Janus.Crestron.Ashly.FX_MixInputs;
using Janus.Crestron.Blaze.PowerZone;

// "slide N" uses entry N-1, so N runs from 1 to 5; any other N throws IndexOutOfRangeException and
// prints the usage.
string[] sliders = { "analog1Input", "analog2Input", "analog3Input", "analog4Input", "spdifInput" };
// Usage text by command word, printed when that command's arguments are missing or fail to parse.
var forms = new Dictionary<string, string>
{
	{ "slide", "slide N L" }, { "amp", "amp M N L" }, { "stereo", "stereo 12|34 on|off" },
	{ "attr", "attr ID VALUE" }, { "run", "run NAME" },
};

var amplifier = new BlazeWrapper();
var device = (Extension)typeof(Extention_Ashly_FX_MixInputs_IP)
	.GetConstructor(Extension.CONSTRUCTOR_SIGNATURE).Invoke(new object[] { "1", "Mix Inputs" });
var info = device.PairedDeviceInformation;
Console.WriteLine("Paired device {0} \"{1}\": {2} ({3} {4}, {5}/{6})", info.Id, info.Name, info.Description,
	info.Manufacturer, info.Model, info.DeviceType, info.DeviceSubType);

// The amplifier and mix are set before Initialize and before the connection; the tests show that
// without a core driver, SetConnectionStatus(true) leaves the device not connected.
device.CoreDriver = amplifier;
// The mix comes from the first argument, defaulting to 1; a bad argument throws here, outside the
// loop's catch.
device.MixId = args.Length > 0 ? ushort.Parse(args[0]) : (ushort)1;
device.Initialize();
device.SetConnectionStatus(true);
Show();

string line;
while ((line = Console.ReadLine()) != null)
{
	var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
	try
	{
		switch (words.FirstOrDefault())
		{
			case "slide":
				// Acts as the panel would: "slide 3 70" sends 70 under the key
				// "analog3Input.Value".
				device.SetDriverPropertyValue(sliders[int.Parse(words[1]) - 1] + ".Value", int.Parse(words[2]));
				break;
			case "amp":
				// Changes the level at the amplifier itself, so the device only learns of it
				// through its feedback event.
				amplifier.SetMixInputVolumeNativeLevel(ushort.Parse(words[1]), ushort.Parse(words[2]), ushort.Parse(words[3]));
				break;
			case "stereo":
				// Any word other than on or off throws FormatException, which prints the usage.
				bool linked = words[2] == "on" ? true : words[2] == "off" ? false : throw new FormatException();
				if (words[1] == "12") { amplifier.AnalogIn12IsStereo = linked; }
				else if (words[1] == "34") { amplifier.AnalogIn34IsStereo = linked; }
				else { throw new FormatException(); }
				break;
			case "attr":
				ushort number;
				bool flag;
				// The value's type comes from the first parse that succeeds: "5" goes as a ushort,
				// "true" as a bool, and "-1" or "x" as a string.
				if (ushort.TryParse(words[2], out number)) { device.DeviceProtocol.SetUserAttribute(words[1], number); }
				else if (bool.TryParse(words[2], out flag)) { device.DeviceProtocol.SetUserAttribute(words[1], flag); }
				else { device.DeviceProtocol.SetUserAttribute(words[1], words[2]); }
				break;
			case "run":
				// Looks up a public method by name that carries ProgrammableOperationAttribute and
				// invokes it with no arguments.
				var operation = device.GetType().GetMethods()
					.FirstOrDefault(m => m.Name == words[1] && m.GetCustomAttribute<ProgrammableOperationAttribute>() != null);
				if (operation == null) { Console.WriteLine("no programmable operation {0}", words[1]); }
				else { operation.Invoke(device, null); }
				break;
			default:
				// Any other line, including "debug v", is passed whole to the device's console
				// handling.
				device.ConsoleCommand(line);
				break;
		}
	}
	catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is OverflowException)
	{
		Console.WriteLine("usage: {0}", forms[words[0]]);
	}
	// The panel is printed after every line, including one whose usage was printed.
	Show();
}

device.Dispose();

void Show()
{
	var shown = device.Published;
	Console.Write("[{0}, {1}]", shown["homePage.Title"], device.Connected ? "connected" : "not connected");
	for (int n = 0; n < sliders.Length; n++)
	{
		// Each slider prints as number:value, with " hidden" when its Visible property is false;
		// for example, "3:70" or "4:0 hidden".
		Console.Write(" {0}:{1}{2}", n + 1, shown[sliders[n] + ".Value"], (bool)shown[sliders[n] + ".Visible"] ? "" : " hidden");
	}
	Console.WriteLine();
}
