/*
 * Adapts the transport-side driver protocol for the extension. Connection changes and received
 * data are ignored, and the only job is to turn each SetUserAttribute overload into a
 * UserAttributeChanged event. Extension subscribes to that event in Initialize and logs the
 * attribute id.
 */
using System;
using Crestron.RAD.Common.BasicDriver;
using Crestron.RAD.Common.Transports;
using Crestron.RAD.Common.Attributes.Programming;
using Crestron.RAD.Common.Enums;
using Crestron.RAD.Common.Interfaces;

using Janus.Crestron.Blaze.PowerZone;

namespace ExtensionSolution
{
	//****************************************
	// ExtensionProtocol
	//
	// Class that handles the interaction through the transport
	//
	public class ExtensionProtocol : ABaseDriverProtocol
	{

		public event EventHandler<UserAttributesEventArgs> UserAttributeChanged;

		//**********************************
		// ExtensionProtocol Constructor
		//
		public ExtensionProtocol(ISerialTransport transport, byte id) : base(transport, id)
		{
		}

		protected override void ConnectionChangedEvent(bool connection)
		{
		}

		protected override void ChooseDeconstructMethod(ValidatedRxData validatedData)
		{
		}

		public override void SetUserAttribute(string attributeId, string attributeValue)
		{
		   UserAttributesEventArgs uae = new UserAttributesEventArgs(); 
           uae.attributeId = attributeId;
           uae.stringAttributeValue = attributeValue; 
           // Raised without a null check, so a call before Extension attaches its handler throws
           // NullReferenceException.
           this.UserAttributeChanged(this, uae);
		}
		
		public override void SetUserAttribute(string attributeId, bool attributeValue)
		{
		   UserAttributesEventArgs uae = new UserAttributesEventArgs(); 
           uae.attributeId = attributeId;
           // Only the field for this overload's type is set, so handlers must read the field that
           // matches the value type.
           uae.boolAttributeValue = attributeValue; 
           this.UserAttributeChanged(this, uae);
		}

		public override void SetUserAttribute(string attributeId, ushort attributeValue)
		{
		   UserAttributesEventArgs uae = new UserAttributesEventArgs(); 
           uae.attributeId = attributeId;
           // The ushort value is widened into the integer field of the event arguments.
           uae.intAttributeValue = attributeValue; 
           this.UserAttributeChanged(this, uae);
		}
	}
}
