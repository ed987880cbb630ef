/*
 * Declares a licensing engine class whose only member is an empty constructor, and an internal
 * Module class of static extern methods implemented in unmanaged code. Every extern takes raw
 * pointers (sbyte* strings, void* handles), so callers need unsafe code and must keep buffers
 * fixed during each call. PreserveSig returns native results unchanged instead of converting them
 * to exceptions.
 */
using System.Runtime.CompilerServices;
using System.Security;

namespace galroBex.Licensing {
	public partial class eSellerateEngine {

		#region Ctor

		// Constructor
		public eSellerateEngine() {

		} // Ctor
		#endregion

	} // class eSellerateEngine


} // Licensing Namespace

/// <summary>
/// Module sits in the global namespace, not galroBex.Licensing.
/// </summary>
internal class Module {

	#region Native API Items

	[MethodImplAttribute(MethodImplOptions.Unmanaged |MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity()]
	public static unsafe extern void eSellerate_DeleteResultData (
		void* p0
	);

	/// <summary>
	/// The three sbyte** parameters let native code write string pointers back to the caller.
	/// </summary>
	[MethodImplAttribute(MethodImplOptions.Unmanaged |MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity()]
	public static unsafe extern ushort eSellerate_IndexSerialNumberData (
		void* p0, sbyte** p1, sbyte** p2, sbyte** p3, ushort p4
	);

	/// <summary>
	/// Through void** p12, native code can write a pointer back to the caller.
	/// </summary>
	[MethodImplAttribute(MethodImplOptions.Unmanaged |MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity()]
	public static unsafe extern uint eSellerate_Purchase (
		sbyte* p0, sbyte* p1, sbyte* p2, sbyte* p3, sbyte* p4, sbyte* p5, 
		ushort p6, sbyte* p7, sbyte* p8, sbyte* p9, sbyte* p10, sbyte* p11, 
		void** p12
	);

	[MethodImplAttribute(MethodImplOptions.Unmanaged |MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity()]
	public static unsafe extern uint eSellerate_ActivateSerialNumber (
		sbyte* p0, sbyte* p1, sbyte* p2, ushort p3
	);

	/// <summary>
	/// Returns short, unlike the uint and ushort results of its siblings.
	/// </summary>
	[MethodImplAttribute(MethodImplOptions.Unmanaged |MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity()]
	public static unsafe extern short eSellerate_ValidateSerialNumber (
		sbyte* p0, sbyte* p1, sbyte* p2, sbyte* p3
	);

	[MethodImplAttribute(MethodImplOptions.Unmanaged |MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity()]
	public static unsafe extern int NativeHelper (
		void* p0, uint p1, void* p2
	);
	#endregion
}
