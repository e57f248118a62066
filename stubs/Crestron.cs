// Stand-in for the Crestron RAD SDK and the Crestron Home host: only the members that the extension calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

using Crestron.RAD.Common.Transports;
using Crestron.RAD.Common.BasicDriver;

namespace Crestron.RAD.Common.Interfaces
{
	public interface ICloudConnected { void Initialize(); }
	public interface ISerial { }
}

namespace Crestron.RAD.Common.Transports
{
	public interface ISerialTransport { }
}

namespace Crestron.RAD.Common.Attributes.Programming
{
	[AttributeUsage(AttributeTargets.Event)]
	public class ProgrammableEventAttribute : Attribute { public ProgrammableEventAttribute(string name) { } }

	[AttributeUsage(AttributeTargets.Method)]
	public class ProgrammableOperationAttribute : Attribute { }
}

namespace Crestron.RAD.Common.Enums
{
	// The extension's using lines name this namespace, and only a type makes it exist
	public enum Unused { }
}

namespace Crestron.RAD.Common.BasicDriver
{
	public class ValidatedRxData { }

	public abstract class ABaseDriverProtocol
	{
		protected ABaseDriverProtocol(ISerialTransport transport, byte id) { }
		public virtual void Initialize(object driverData) { }
		protected abstract void ConnectionChangedEvent(bool connection);
		protected abstract void ChooseDeconstructMethod(ValidatedRxData validatedData);
		public virtual void SetUserAttribute(string attributeId, string attributeValue) { }
		public virtual void SetUserAttribute(string attributeId, bool attributeValue) { }
		public virtual void SetUserAttribute(string attributeId, ushort attributeValue) { }
	}

	public abstract class ABaseDriver
	{
		// Reads the driver data file embedded beside the concrete class, named after it
		protected ABaseDriver()
		{
			using (var stream = GetType().Assembly.GetManifestResourceStream(GetType().Name + ".json"))
			{
				DriverData = JsonSerializer.Deserialize<Dictionary<string, string>>(stream);
			}
		}

		public byte Id { get; protected set; }
		public Dictionary<string, string> DriverData { get; private set; }
		public string Manufacturer { get { return DriverData["Manufacturer"]; } }
		public string BaseModel { get { return DriverData["BaseModel"]; } }
		public ISerialTransport ConnectionTransport { get; protected set; }
		public ABaseDriverProtocol DeviceProtocol { get; protected set; }
		public bool Connected { get; protected set; }

		public virtual void Dispose() { }
	}
}

namespace Crestron.RAD.DeviceTypes.ExtensionDevice
{
	public class PropertyValue { public object Value { get; set; } }

	public abstract class AExtensionDevice : ABaseDriver
	{
		private readonly Dictionary<string, PropertyValue> _properties = new Dictionary<string, PropertyValue>();

		// What the panel shows, by property key, as of the last Commit
		public Dictionary<string, object> Published { get; private set; } = new Dictionary<string, object>();

		protected PropertyValue CreateProperty(string key)
		{
			return _properties[key] = new PropertyValue();
		}

		public void Commit()
		{
			Published = _properties.ToDictionary(p => p.Key, p => p.Value.Value);
		}

		// The host reports that the user changed the property under this key on the panel
		public virtual void SetDriverPropertyValue<T>(string key, T value) { }
	}
}

namespace Crestron.RAD.DeviceTypes.Gateway
{
	public class GatewayPairedDeviceInformation
	{
		public GatewayPairedDeviceInformation(string id, string name, string description, string manufacturer, string model, string deviceType, string deviceSubType)
		{
			Id = id;
			Name = name;
			Description = description;
			Manufacturer = manufacturer;
			Model = model;
			DeviceType = deviceType;
			DeviceSubType = deviceSubType;
		}

		public string Id { get; private set; }
		public string Name { get; private set; }
		public string Description { get; private set; }
		public string Manufacturer { get; private set; }
		public string Model { get; private set; }
		public string DeviceType { get; private set; }
		public string DeviceSubType { get; private set; }
	}
}
