/*
 * Tests the extension from both sides: the host side, through SetDriverPropertyValue,
 * ConsoleCommand and the published panel values, and the amplifier side, through a BlazeWrapper
 * whose setters raise feedback. xUnit creates a new instance of this class for each test, so each
 * test gets its own amplifier and its own captured console. Start joins the device the way the
 * host does, and the assertions then read either the amplifier's stored levels, Published or the
 * captured log text.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;

using Crestron.RAD.Common.Attributes.Programming;
using ExtensionSolution;
using Janus.Crestron.Ashly.FX_MixInputs;
using Janus.Crestron.Blaze.PowerZone;
using Xunit;

public class ExtensionTests
{
	/// <summary>
	/// Console output is redirected here so that tests can assert on the log lines that Debug
	/// writes.
	/// </summary>
	private readonly StringWriter _log = new StringWriter();
	private readonly BlazeWrapper _amplifier = new BlazeWrapper();

	public ExtensionTests()
	{
		Console.SetOut(_log);
		// The Debug level is static and shared by every log, so a test that changed it would
		// otherwise leak its level into later tests; this sets it back to info.
		Janus.Debug.Debug.ConsoleCommand(new[] { "debug", "i" });
	}

	private static Extension Create()
	{
		// The id "7" is what Load_DescribesDeviceFromDriverData expects to see in the paired
		// device information.
		return (Extension)typeof(Extention_Ashly_FX_MixInputs_IP).GetConstructor(Extension.CONSTRUCTOR_SIGNATURE)
			.Invoke(new object[] { "7", "Mix Inputs" });
	}

	// Joined as the host joins it
	private Extension Start(ushort mix = 1)
	{
		var device = Create();
		device.CoreDriver = _amplifier;
		device.MixId = mix;
		device.Initialize();
		device.SetConnectionStatus(true);
		return device;
	}

	[Fact]
	public void Load_DescribesDeviceFromDriverData()
	{
		var info = Create().PairedDeviceInformation;
		Assert.Equal(new[] { "7", "Mix Inputs", "Ashly FX Extension" }, new[] { info.Id, info.Name, info.Description });
	}

	[Fact]
	public void Initialize_ShowsAmplifierLevelsOfItsMix()
	{
		// Levels set before Start are read during Initialize; only mix 2's value 55 should appear,
		// not mix 1's 9 on the same input 3.
		_amplifier.SetMixInputVolumeNativeLevel(2, 3, 55);
		_amplifier.SetMixInputVolumeNativeLevel(1, 3, 9);
		_amplifier.AnalogIn34IsStereo = true;
		var shown = Start(2).Published;
		Assert.Equal("Mix 2 Input Adjustment", shown["homePage.Title"]);
		Assert.Equal(55, shown["analog3Input.Value"]);
		// Linking 3 and 4 hides only input 4; the S/PDIF input stays visible.
		Assert.Equal(false, shown["analog4Input.Visible"]);
		Assert.Equal(true, shown["spdifInput.Visible"]);
	}

	[Fact]
	public void Slide_SendsLevelToAmplifierAndShowsIt()
	{
		var device = Start();
		device.SetDriverPropertyValue("analog2Input.Value", 40);
		Assert.Equal(40, _amplifier.GetMixInputVolumeNative(1, 2));
		Assert.Equal(40, device.Published["analog2Input.Value"]);
	}

	[Fact]
	public void Slide_IsHeldToSliderRange()
	{
		var device = Start();
		_amplifier.SetMixInputVolumeNativeLevel(1, 1, 30);
		// The slider range is evidently 0 to 100: -5 is held to 0 and overwrites the earlier 30,
		// and 150 is held to 100 on input 5.
		device.SetDriverPropertyValue("analog1Input.Value", -5);
		device.SetDriverPropertyValue("spdifInput.Value", 150);
		Assert.Equal(0, _amplifier.GetMixInputVolumeNative(1, 1));
		Assert.Equal(100, _amplifier.GetMixInputVolumeNative(1, 5));
	}

	[Fact]
	public void Feedback_RefreshesPanel()
	{
		var device = Start();
		_amplifier.SetMixInputVolumeNativeLevel(1, 3, 70);
		Assert.Equal(70, device.Published["analog3Input.Value"]);
	}

	[Fact]
	public void Feedback_OfAnotherMixIsIgnored()
	{
		var device = Start();
		var shown = device.Published;
		_amplifier.SetMixInputVolumeNativeLevel(2, 3, 10);
		// Published is replaced on each Commit, so the same instance shows that feedback for mix 2
		// caused no commit on a mix 1 device.
		Assert.Same(shown, device.Published);
	}

	[Fact]
	public void Stereo_HidesSecondInputOfLinkedPair()
	{
		var device = Start();
		_amplifier.AnalogIn12IsStereo = true;
		_amplifier.AnalogIn34IsStereo = true;
		// Unlinking 1 and 2 shows input 2 again, while 3 and 4 stay linked and input 4 stays
		// hidden.
		_amplifier.AnalogIn12IsStereo = false;
		Assert.Equal(true, device.Published["analog2Input.Visible"]);
		Assert.Equal(false, device.Published["analog4Input.Visible"]);
	}

	[Fact]
	public void Connection_FollowsStatus()
	{
		var device = Start();
		Assert.True(device.Connected);
		device.SetConnectionStatus(false);
		Assert.False(device.Connected);
	}

	[Fact]
	public void Connection_NeedsUIAndDriver()
	{
		var device = Create();
		// Neither a connection before Initialize nor one without a CoreDriver counts as connected.
		device.SetConnectionStatus(true);
		Assert.False(device.Connected);
		device.Initialize();
		device.SetConnectionStatus(true);
		Assert.False(device.Connected);
	}

	[Fact]
	public void Console_DebugCommandSetsLogLevel()
	{
		var device = Start();
		// The gain feedback is logged below info, so "Gain 5" is absent at the default level;
		// "debug v" then lets "Gain 6" through.
		device.ConsoleCommand("setdebug off");
		device.SetDriverPropertyValue("analog1Input.Value", 5);
		device.ConsoleCommand("debug v");
		device.SetDriverPropertyValue("analog1Input.Value", 6);
		Assert.DoesNotContain("Gain 5", _log.ToString());
		Assert.Contains("ExtensionSolution.Extension: _onMixInputVolumeFeedback - Mix 1, Input 1, Gain 6", _log.ToString());
	}

	[Fact]
	public void Console_RefusesUnknownLevelAndIgnoresOtherCommands()
	{
		var device = Start();
		device.ConsoleCommand("debug off");
		device.ConsoleCommand("debug loud");
		device.ConsoleCommand("debug");
		device.ConsoleCommand("status v");
		device.SetDriverPropertyValue("analog1Input.Value", 5);
		Assert.DoesNotContain("Gain 5", _log.ToString());
		// A count of 3 parts means the levels message printed twice, once for "debug loud" and
		// once for a bare "debug"; "status v" printed nothing, and "debug off" stayed in effect.
		Assert.Equal(3, _log.ToString().Split("debug: levels are v, d, i, off").Length);
	}

	[Fact]
	public void UserAttribute_IsLoggedAsNotHandled()
	{
		var device = Start();
		device.ConsoleCommand("debug v");
		device.DeviceProtocol.SetUserAttribute("Name", "x");
		device.DeviceProtocol.SetUserAttribute("Muted", true);
		device.DeviceProtocol.SetUserAttribute("Volume", (ushort)5);
		// Each of the three SetUserAttribute overloads logs its id as not handled, at a level that
		// "debug v" shows.
		Assert.Contains("attributeId : Name, Not handled", _log.ToString());
		Assert.Contains("attributeId : Muted, Not handled", _log.ToString());
		Assert.Contains("attributeId : Volume, Not handled", _log.ToString());
	}

	[Fact]
	public void ProgrammableOperation_RunsByAttribute()
	{
		var device = Start();
		device.ConsoleCommand("debug d");
		// Single requires exactly one public method with the attribute; it runs with no arguments
		// and logs at debug level.
		device.GetType().GetMethods().Single(m => m.GetCustomAttribute<ProgrammableOperationAttribute>() != null).Invoke(device, null);
		Assert.Contains("ExtensionSolution.Extension: ExampleAction", _log.ToString());
	}

	[Fact]
	public void Dispose_DetachesFromAmplifier()
	{
		var device = Start();
		var shown = device.Published;
		device.Dispose();
		// After Dispose, amplifier feedback no longer commits, and a slide on the panel no longer
		// reaches the amplifier: the level stays 20, not 60.
		_amplifier.SetMixInputVolumeNativeLevel(1, 1, 20);
		device.SetDriverPropertyValue("analog1Input.Value", 60);
		Assert.Same(shown, device.Published);
		Assert.Equal(20, _amplifier.GetMixInputVolumeNative(1, 1));
	}
}
