/*
 * Shows an adjustment tile for one mix, with five sliders keyed 1 to 5, and links it to a
 * BlazeWrapper. Slider changes are sent to the wrapper as native mix-input volume levels, and
 * wrapper feedback rereads every slider's value and visibility. Initialize builds a generic
 * transport and an ExtensionProtocol, and subscribes to wrapper events only if CoreDriver is
 * already set. It then refreshes a UI that already exists or calls BindToUI. OnUICreated must fill
 * _inputs before OnUIBound attaches the slider handlers, and Dispose removes the wrapper
 * subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Crestron.RAD.Common.BasicDriver;
using Crestron.RAD.Common.Transports;
using Crestron.RAD.Common.Attributes.Programming;
using Crestron.RAD.Common.Enums;
using Crestron.RAD.Common.Interfaces;
using Crestron.RAD.DeviceTypes.Gateway;

using Janus.ExtensionUI;
using Janus.Crestron.Blaze.PowerZone;

namespace ExtensionSolution
{
	public class Extension : EUIExtensionDevice, ICloudConnected, ISerial
	{
		protected static readonly Janus.Debug.Debug DBG = new Janus.Debug.Debug(typeof(Extension).FullName);

		/// <summary>
		/// Lists the parameter types of the (string id, string name) constructor below, in order.
		/// </summary>
		public static readonly Type[] CONSTRUCTOR_SIGNATURE = new Type[] { typeof(String), typeof(String) };

		// Paired device information reported to the Core
		public GatewayPairedDeviceInformation PairedDeviceInformation;

		// UserInterface definition, layouts and items
		private EUIDefinition           _ui;
		private EUILayout               _homePage;
		private EUISubHeader            _analogHeader;
		private EUISubHeader            _spdifHeader;

		// Connectivty Flags
		private bool _connected;
		/// <summary>
		/// Gates every UI write, since the _homePage and _inputs entries only exist after
		/// OnUICreated or OnUIExists.
		/// </summary>
		private bool _uiCreated;
		private bool _uiBound;

		private bool _added = false;
		public bool Added { get { return _added; } set { _added = value; } }

		// Extension Communication
		private BlazeWrapper _coreDriver = null;
		public BlazeWrapper CoreDriver { get { return _coreDriver; } set { _coreDriver = value; } }

		// MIX ID
		private ushort _mixId  = 0; 
		public ushort MixId { get { return _mixId; } set { _mixId = value; } }

		//*******************************
		// Console commands from Core
		// 
		public void ConsoleCommand(string cmd)
		{
			// An empty command still yields one empty token, so tokens[0] is always present; a
			// null command throws here.
			var tokens = cmd.Split(' ');

			// Any first token containing "debug" in any case, for example "SetDebug", hands the
			// whole token array to the shared debug console handler.
			if (tokens[0].ToLower().Contains("debug"))
			{
				Janus.Debug.Debug.ConsoleCommand(tokens);
			}
		}

		// A dictionary of translations
		private Dictionary<string, string> _defaultTranslations = new Dictionary<string, string>();

		// A dictionary that maps the translation keys to the site's current translation
		private Dictionary<string, string> _translations = new Dictionary<string, string>();

		/// <summary>
		/// Maps input id 1 to 5 to its slider; the key is the same inputId passed to the wrapper's
		/// get and set calls.
		/// </summary>
		private Dictionary<int, EUISegmentedSlider<int>> _inputs = new Dictionary<int, EUISegmentedSlider<int>>();
		private Dictionary<int, int> _inputGain = new Dictionary<int, int>();

		//**********************************
		// Constructor
		//
		public Extension(string id, string name)
		{
			DBG.d("Extension - new");

			// Joins the base-class Manufacturer and BaseModel with " Extension" for the version
			// text reported to the Core.
			string versionString = string.Format("{0} {1} Extension", Manufacturer, BaseModel);

			PairedDeviceInformation = new GatewayPairedDeviceInformation(
				id,
				name,
				versionString,
				Manufacturer,
				BaseModel,
				"Extension",
				"Extension"
			);
		}

		// Called by EUIExtensionDevice base class
		public void Initialize()
		{
			DBG.i("Extension - Initialize");

			ConnectionTransport = new GenericTransport();

			// The protocol is given the transport created just above, so the transport must exist
			// first.
			var extensionProtocol = new ExtensionProtocol(ConnectionTransport, Id);
			DeviceProtocol = extensionProtocol;
			DeviceProtocol.Initialize(DriverData);
			extensionProtocol.UserAttributeChanged += onUserAttributeChanged;

			// Wrapper events are wired only here, so CoreDriver must be assigned before
			// Initialize; assigning it later leaves feedback unsubscribed.
			if (_coreDriver != null)
			{
				_coreDriver.MixInputVolumeNativeChanged += _onMixInputVolumeFeedback;
				_coreDriver.AnalogIn12IsStereoChanged += _onAnalogIsStereoFeedback;
				_coreDriver.AnalogIn34IsStereoChanged += _onAnalogIsStereoFeedback;
			}

			// When the UI was already created, OnUIExists refreshes it without attaching slider
			// handlers again.
			if (_uiCreated)
			{
				OnUIExists();
			}
			else
			{
				BindToUI();
			}
		
			// The Core expects us to send this on initialize
			Commit();
		}

		public void SetConnectionStatus(bool status)
		{
			_connected = status;

			// Connected is reported true only when the UI exists and a wrapper is set. The raw
			// status is kept in _connected so that OnUICreated can apply it again later.
			if (!_uiCreated || _coreDriver == null)
			{
				Connected = false;
				return;
			}

			Connected = _connected;
		}
			
		private void setTileProperties()
		{
			if (!_uiCreated) { return; }
			// For example, MixId 2 gives the title "Mix 2 Input Adjustment".
			_homePage.Title = string.Format ("Mix {0} Input Adjustment", _mixId);
		}

		private void setDeviceProperties()
		{
			if (!_uiCreated || _coreDriver == null) { return; } 

			foreach (var item in _inputs)
			{
				ushort inputId = (ushort)item.Key;
				var input = item.Value;

				// Reads the current native volume for this mix and input, and whether the wrapper
				// shows that input at all.
				input.Value = _coreDriver.GetMixInputVolumeNative(MixId, inputId);
				input.Visible = _coreDriver.GetInputVisible(inputId);
			}
			Commit ();
		}

		protected override void OnUICreated (Janus.ExtensionUI.EUIDefinition ui)
		{
			DBG.d ("OnUICreated");
			_ui = ui;
			_homePage = ui["homePage"] as EUILayout;
			_analogHeader = ui["analogHeader"] as EUISubHeader;
			_spdifHeader = ui["spdifHeader"] as EUISubHeader;

			// The UI definition must hold these five items as int segmented sliders. The as-casts
			// otherwise yield null, and the SetMinMax calls below throw.
			_inputs[1] = ui["analog1Input"] as EUISegmentedSlider<int>;
			_inputs[2] = ui["analog2Input"] as EUISegmentedSlider<int>;
			_inputs[3] = ui["analog3Input"] as EUISegmentedSlider<int>;
			_inputs[4] = ui["analog4Input"] as EUISegmentedSlider<int>;
			_inputs[5] = ui["spdifInput"] as EUISegmentedSlider<int>;

			// Fixes every slider to 0 to 100, which keeps the later (ushort) casts in the change
			// handlers non-negative.
			_inputs[1].Value.SetMinMax(0, 100);
			_inputs[2].Value.SetMinMax(0, 100);
			_inputs[3].Value.SetMinMax(0, 100);
			_inputs[4].Value.SetMinMax(0, 100);
			_inputs[5].Value.SetMinMax(0, 100);

			_uiCreated = true;
			// Applies the stored status again now that _uiCreated is true, so Connected can become
			// true.
			SetConnectionStatus(_connected);
		}

		public void SetMixInputVolumeLevel(ushort inputId, ushort gain)
		{
			DBG.i ("SetMixInputVolumeLevel");
			// Without a wrapper the slider change is dropped silently.
			if (_coreDriver == null) { return; }

			DBG.i (string.Format ("SetMixInputVolumeLevel - Mix {0}, Input {1}, Gain {2}", MixId, inputId, gain));
			_coreDriver.SetMixInputVolumeNativeLevel (MixId, inputId, gain);
		}

		protected override void OnUIBound (EUIDefinition ui)
		{
			DBG.d ("OnUIBound");

			// Relies on OnUICreated having filled keys 1 to 5; a missing key throws
			// KeyNotFoundException.
			_inputs[1].Value.OnChanged += onValue1Changed;
			_inputs[2].Value.OnChanged += onValue2Changed;
			_inputs[3].Value.OnChanged += onValue3Changed;
			_inputs[4].Value.OnChanged += onValue4Changed;
			_inputs[5].Value.OnChanged += onValue5Changed;

			setTileProperties ();
			setDeviceProperties ();

			_uiBound = true;
			Commit ();
		}

		/// <summary>
		/// Each handler fixes its own input id. For example, slider 3 moved to 40 sends
		/// SetMixInputVolumeLevel(3, 40).
		/// </summary>
		private void onValue1Changed(object sender, EUIValueChangeEventArgs<int> e) { SetMixInputVolumeLevel(1, (ushort)e.Value); }
		private void onValue2Changed (object sender, EUIValueChangeEventArgs<int> e) { SetMixInputVolumeLevel(2, (ushort)e.Value); }
		private void onValue3Changed (object sender, EUIValueChangeEventArgs<int> e) { SetMixInputVolumeLevel(3, (ushort)e.Value); }
		private void onValue4Changed (object sender, EUIValueChangeEventArgs<int> e) { SetMixInputVolumeLevel(4, (ushort)e.Value); }
		private void onValue5Changed (object sender, EUIValueChangeEventArgs<int> e) { SetMixInputVolumeLevel(5, (ushort)e.Value); }

		private void OnUIExists()
		{
			_uiCreated = true; 
            _uiBound = true;
			setTileProperties ();
			setDeviceProperties ();
		}

		private void _onMixInputVolumeFeedback(object sender, MixInputEventArgs args)
		{
			// Feedback for other mixes is ignored. A match refreshes all five sliders, not only
			// args.Input.
			if (args.Mix != MixId) { return; }

			DBG.d(string.Format ("_onMixInputVolumeFeedback - Mix {0}, Input {1}, Gain {2}", args.Mix, args.Input, args.Value));

			setDeviceProperties();
		}

		private void _onAnalogIsStereoFeedback(object sender, IntegerEventArgs args)
		{
			DBG.d(string.Format ("_onAnalogIsStereoFeedback - {0}", args.Value));
			// A stereo change on either analog pair rereads every slider, including its
			// visibility.
			setDeviceProperties();
		}

		private void onUserAttributeChanged(object sender, UserAttributesEventArgs e)
		{
			DBG.v(string.Format ("onUserAttributeChanged - attributeId : {0}", e.attributeId));
			// No attribute ids are handled yet, so every id falls to the default branch and is
			// only logged.
			switch (e.attributeId)
			{
				default :
					DBG.v(string.Format ("onUserAttributeChanged - attributeId : {0}, Not handled", e.attributeId));
					break;
			}
		}

		[ProgrammableEvent("Example Event")]
		public event EventHandler ExampleEvent;

		[ProgrammableOperation]
		public void ExampleAction()
		{
			DBG.d("ExampleAction");
		}

		public override void Dispose()
		{
			DBG.d("Dispose()");
			// Removes the same three handlers added in Initialize. It then clears the wrapper so
			// that later slider changes return early.
			if (_coreDriver != null)
			{
				_coreDriver.MixInputVolumeNativeChanged -= _onMixInputVolumeFeedback;
				_coreDriver.AnalogIn12IsStereoChanged -= _onAnalogIsStereoFeedback;
				_coreDriver.AnalogIn34IsStereoChanged -= _onAnalogIsStereoFeedback;
				_coreDriver = null;
			}

			base.Dispose();
		}
	}
}
