/*
 * Declares a fixed four-byte native struct whose static method hands a pointer to itself on to
 * Module1._vcDiagnosticHelpers0.
 */
using System.Runtime.CompilerServices;
using System.Security;
using System.Runtime.InteropServices;
using System.Runtime.ConstrainedExecution;
namespace ATL
{
    [StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass]
    public unsafe struct _vcDiagnosticHelpers
    {
        [SpecialName]
        public static unsafe void _vcDiagnosticHelpers0(_vcDiagnosticHelpers* ptr)
        {
            // The pointer is forwarded unchanged, with no null check here.
            Module1._vcDiagnosticHelpers0(ptr);
        }
    }
}
