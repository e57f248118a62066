// Stand-in for the amplifier's gateway driver and the amplifier behind it: a level per (mix, input),
// reported back as feedback, and the two analog stereo links.
using System;
using System.Collections.Generic;

namespace Janus.Crestron.Blaze.PowerZone
{
	public class MixInputEventArgs : EventArgs
	{
		public ushort Mix;
		public ushort Input;
		public ushort Value;
	}

	public class IntegerEventArgs : EventArgs
	{
		public int Value;
	}

	public class UserAttributesEventArgs : EventArgs
	{
		public string attributeId;
		public string stringAttributeValue;
		public bool boolAttributeValue;
		public ushort intAttributeValue;
	}

	public class BlazeWrapper
	{
		private readonly Dictionary<(ushort, ushort), ushort> _levels = new Dictionary<(ushort, ushort), ushort>();
		private bool _analogIn12IsStereo;
		private bool _analogIn34IsStereo;

		public event EventHandler<MixInputEventArgs> MixInputVolumeNativeChanged;
		public event EventHandler<IntegerEventArgs> AnalogIn12IsStereoChanged;
		public event EventHandler<IntegerEventArgs> AnalogIn34IsStereoChanged;

		public void SetMixInputVolumeNativeLevel(ushort mix, ushort input, ushort level)
		{
			_levels[(mix, input)] = level;
			MixInputVolumeNativeChanged?.Invoke(this, new MixInputEventArgs { Mix = mix, Input = input, Value = level });
		}

		public ushort GetMixInputVolumeNative(ushort mix, ushort input)
		{
			return _levels.GetValueOrDefault((mix, input));
		}

		public bool AnalogIn12IsStereo
		{
			get { return _analogIn12IsStereo; }
			set { _analogIn12IsStereo = value; AnalogIn12IsStereoChanged?.Invoke(this, new IntegerEventArgs { Value = value ? 1 : 0 }); }
		}

		public bool AnalogIn34IsStereo
		{
			get { return _analogIn34IsStereo; }
			set { _analogIn34IsStereo = value; AnalogIn34IsStereoChanged?.Invoke(this, new IntegerEventArgs { Value = value ? 1 : 0 }); }
		}

		// The second input of a linked stereo pair is hidden
		public bool GetInputVisible(ushort input)
		{
			return !(input == 2 && _analogIn12IsStereo || input == 4 && _analogIn34IsStereo);
		}
	}
}
