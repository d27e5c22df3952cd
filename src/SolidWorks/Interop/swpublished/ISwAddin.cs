/*
 * Declares a COM interface, matched by its GUID and marked as an embedded type identifier, with
 * one call to connect and one to disconnect.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace SolidWorks.Interop.swpublished
{
	[ComImport]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[Guid("DA306A0D-EAC5-4406-8610-B1DA805D9270")]
	[TypeIdentifier]
	public interface ISwAddin
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		bool ConnectToSW([In][MarshalAs(UnmanagedType.IDispatch)] object ThisSW, [In] int Cookie);

		[MethodImpl(MethodImplOptions.InternalCall)]
		bool DisconnectFromSW();
	}
}
