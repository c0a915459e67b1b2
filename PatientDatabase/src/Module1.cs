/*
 * PatientDatabase's own module-level globals (the C++/CLI <Module> class of this assembly): the
 * selected exam patient's index, shared by every PatientData instance, and the native diagnostic
 * helper that the ATL thunk refers to.
 */
using System.Runtime.CompilerServices;
using System.Security;
using ATL;

internal partial class Module1
{
	/// <summary>
	/// Index (in list order) of the patient selected for the exam; -1 while no patient is selected.
	/// </summary>
	internal static int iExamPatientIndex = -1;

	/// <summary>
	/// Native ATL diagnostic helper of the mixed-mode image; only the unused thunk in
	/// ATL/_vcDiagnosticHelpers.cs names it.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void _vcDiagnosticHelpers0(_vcDiagnosticHelpers* p0);
}
