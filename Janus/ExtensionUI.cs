using System;
using System.Collections.Generic;
using System.Text.Json;

using Crestron.RAD.Common.Transports;
using Crestron.RAD.DeviceTypes.ExtensionDevice;

namespace Janus.ExtensionUI
{
	/// <summary>
	/// An extension device whose panel is built from the UI definition embedded beside the
	/// concrete class: a map of item names to their kinds.
	/// </summary>
	public abstract class EUIExtensionDevice : AExtensionDevice
	{
		private EUIDefinition _definition;

		protected void BindToUI()
		{
			Dictionary<string, string> items;
			using (var stream = GetType().Assembly.GetManifestResourceStream(GetType().Name + ".ui.json"))
			{
				items = JsonSerializer.Deserialize<Dictionary<string, string>>(stream);
			}

			var ui = new EUIDefinition();
			foreach (var item in items)
			{
				switch (item.Value)
				{
					case "layout": ui[item.Key] = new EUILayout(item.Key, CreateProperty); break;
					case "subHeader": ui[item.Key] = new EUISubHeader(); break;
					case "slider": ui[item.Key] = new EUISegmentedSlider<int>(item.Key, CreateProperty); break;
				}
			}
			_definition = ui;

			OnUICreated(ui);
			OnUIBound(ui);
		}

		protected virtual void OnUICreated(EUIDefinition ui) { }
		protected virtual void OnUIBound(EUIDefinition ui) { }

		// A key is "<item>.<field>"; the item takes the user's change
		public override void SetDriverPropertyValue<T>(string key, T value)
		{
			var item = _definition == null ? null : _definition[key.Split('.')[0]];
			if (item != null)
			{
				item.OnPanelChanged(value);
			}
		}
	}

	public class EUIDefinition
	{
		private readonly Dictionary<string, EUIItem> _items = new Dictionary<string, EUIItem>();

		// Null when the definition holds no item of that name
		public EUIItem this[string name]
		{
			get { return _items.GetValueOrDefault(name); }
			internal set { _items[name] = value; }
		}
	}

	public abstract class EUIItem
	{
		internal virtual void OnPanelChanged(object value) { }
	}

	public class EUILayout : EUIItem
	{
		private readonly PropertyValue _title;

		internal EUILayout(string name, Func<string, PropertyValue> createProperty)
		{
			_title = createProperty(name + ".Title");
		}

		public string Title { get { return (string)_title.Value; } set { _title.Value = value; } }
	}

	public class EUISubHeader : EUIItem { }

	public class EUISegmentedSlider<T> : EUIItem where T : IComparable<T>
	{
		private readonly PropertyValue _visible;
		private readonly EUIValue<T> _value;

		internal EUISegmentedSlider(string name, Func<string, PropertyValue> createProperty)
		{
			_visible = createProperty(name + ".Visible");
			_visible.Value = true;
			_value = new EUIValue<T>(createProperty(name + ".Value"));
		}

		public bool Visible { get { return (bool)_visible.Value; } set { _visible.Value = value; } }

		// Assigning a T from the driver updates this slider's own value object, whose range and
		// subscribers stay, and raises no OnChanged
		public EUIValue<T> Value { get { return _value; } set { _value.Set(value.Current); } }

		internal override void OnPanelChanged(object value)
		{
			_value.SetFromPanel((T)Convert.ChangeType(value, typeof(T)));
		}
	}

	public class EUIValue<T> where T : IComparable<T>
	{
		private readonly PropertyValue _property;
		private T _min;
		private T _max;

		public event EventHandler<EUIValueChangeEventArgs<T>> OnChanged;

		internal EUIValue(PropertyValue property)
		{
			_property = property;
			Set(default(T));
		}

		public T Current { get; private set; }

		public void SetMinMax(T min, T max)
		{
			_min = min;
			_max = max;
		}

		internal void Set(T value)
		{
			Current = value;
			if (_property != null) { _property.Value = value; }
		}

		// A change on the panel is held to the range, then raised
		internal void SetFromPanel(T value)
		{
			if (value.CompareTo(_min) < 0) { value = _min; }
			if (value.CompareTo(_max) > 0) { value = _max; }
			Set(value);
			OnChanged?.Invoke(this, new EUIValueChangeEventArgs<T>(value));
		}

		public static implicit operator EUIValue<T>(T value)
		{
			return new EUIValue<T>(null) { Current = value };
		}
	}

	public class EUIValueChangeEventArgs<T> : EventArgs
	{
		public EUIValueChangeEventArgs(T value) { Value = value; }

		public T Value { get; private set; }
	}

	/// <summary>
	/// The extension's transport carries nothing: it talks to its amplifier through CoreDriver.
	/// </summary>
	public class GenericTransport : ISerialTransport { }
}
