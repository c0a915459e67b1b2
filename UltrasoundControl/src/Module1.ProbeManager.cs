/*
 * Connects native-style handle slots to the managed USBProbeManager and supplies small helpers for
 * native lists, strings, wide buffers and exception and iterator records. A probe handle is a
 * 4-byte slot holding a GCHandle value: CreateProbeHandle, CreateGlobalProbeManager and
 * AssignProbeHandle fill it, GetManagedProbeManager turns it back into the manager, and
 * FreeProbeHandle frees it and zeroes the slot. Every probe operation comes in two forms, one
 * taking an explicit handle and one using the global usbProbeCntrlMgr, and both forward unchanged
 * to the manager. The list helpers read a data pointer from the first int and a count from the
 * second, check each index against that count, and remove an element by releasing its string and
 * shifting the tail down.
 */
using CustomizationLibrary;
using LanvoVex;
using System;
using System.Diagnostics;
using System.Management;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Security;
using System.Windows;
using ATL;

internal partial class Module1
{
	/// <summary>
	/// Removes the 4-byte element at nIndex and returns 1, or returns 0 with nothing changed when
	/// nIndex is outside 0..count-1. The removed element's string is released before the tail moves
	/// over its slot. The destination size covers the removed slot and every slot after it, and the
	/// source is one slot shorter. Example: count 5, nIndex 1 gives a 16-byte destination and
	/// copies 12 bytes from slot 2 onto slot 1, so items 2, 3 and 4 move down one place, and the
	/// count becomes 4.
	/// </summary>
	internal unsafe static int RemoveItemAt(ElementArray* b, int nIndex)
	{
		if (nIndex >= 0 && nIndex < *(int*)((IntPtr)((void*)b) + 4))
		{
			int num = nIndex * 4;
			Module1.ReleaseString((AtlObjectHandle*)(num + *(int*)b));
			int num2 = *(int*)((IntPtr)((void*)b) + 4);
			// Removing the last element needs no shift, so only the count is lowered.
			if (nIndex != num2 - 1)
			{
				uint num3 = (uint)((num2 - nIndex) * 4);
				uint num4 = num3 - 4U;
				int num5 = *(int*)b + num;
				void* ptr = (void*)(num5 + 4);
				uint num6 = num3;
				// The copy result decides the outcome: 0 and 80 pass, 12 raises a memory
				// exception, and every other code raises an invalid-argument exception. Where
				// these calls return, the count is still lowered after the switch.
				switch (Module1.CopyMemorySafe((void*)num5, num6, ptr, num4))
				{
				case 0:
				case 80:
					break;
				case 12:
					Module1.AfxThrowMemoryException();
					break;
				case 22:
				case 34:
					Module1.AfxThrowInvalidArgException();
					break;
				default:
					Module1.AfxThrowInvalidArgException();
					break;
				}
			}
			*(int*)((IntPtr)((void*)b) + 4) = *(int*)((IntPtr)((void*)b) + 4) - 1;
			return 1;
		}
		return 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool StringsEqual(AtlObjectHandle* str1, AtlObjectHandle* str2)
	{
		// True when CompareString returns 0 for the first string against the raw character pointer
		// of the second; StringsEqualDirect below has the same body.
		return Module1.CompareString(str1, Module1.GetStringPointer((NativeWideString*)str2)) == 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool StringsEqualDirect(AtlObjectHandle* str1, AtlObjectHandle* str2)
	{
		return Module1.CompareString(str1, Module1.GetStringPointer((NativeWideString*)str2)) == 0;
	}

	internal static uint AlignUp(uint n, uint nAlign)
	{
		// Rounds n up to the next multiple of nAlign by adding nAlign - 1 and masking off the low
		// bits, which gives a correct result only when nAlign is a power of two. Example: n 13
		// with nAlign 8 gives 20 & ~7 = 16, and n 16 stays 16.
		return nAlign + n - 1U & ~(nAlign - 1U);
	}

	internal unsafe static void ResetString(WideStringBuffer* b)
	{
		Module1.ClearBuffer(b);
	}

	internal unsafe static void FreeIfNotFixed(char* pBuff, char* pszFixedBuffer, int nFixedBufferLength)
	{
		// The fixed buffer belongs to the caller and is never freed here; only a buffer that has
		// moved to the heap is released.
		if (pBuff != pszFixedBuffer)
		{
			Module1.free((void*)pBuff);
		}
	}

	internal static uint CheckedAdd(uint tLeft, uint tRight)
	{
		uint result;
		// Tests for overflow without forming the sum: the room left below uint.MaxValue must cover
		// tRight. Example: tLeft 4294967290 leaves 5, so tRight 10 goes to ThrowIfFailed, and 0 is
		// returned if that call returns.
		if (4294967295U - tLeft >= tRight)
		{
			result = tLeft + tRight;
		}
		else
		{
			Module1.ThrowIfFailed(-2147024362);
			result = 0U;
		}
		return result;
	}

	/// <summary>
	/// Points *ppBuff at storage for nLength wide characters of 2 bytes each. It uses the caller's
	/// fixed buffer whenever nLength fits in nFixedBufferLength and heap memory otherwise, so the
	/// fixed buffer must outlive every use of *ppBuff.
	/// </summary>
	internal unsafe static void ResizeBuffer(char** ppBuff, int nLength, char* pszFixedBuffer, int nFixedBufferLength)
	{
		if (ppBuff == null)
		{
			Module1.ThrowIfFailed(-2147024809);
		}
		if (nLength < 0)
		{
			Module1.ThrowIfFailed(-2147024809);
		}
		if (pszFixedBuffer == null)
		{
			Module1.ThrowIfFailed(-2147024809);
		}
		uint num = (uint)(*(int*)ppBuff);
		// When the current buffer is on the heap, it is grown with _recalloc, which keeps its
		// contents, or it is freed and replaced by the fixed buffer when the new length fits.
		if (num != (uint)pszFixedBuffer)
		{
			if (nLength > nFixedBufferLength)
			{
				char* value = (char*)Module1._recalloc((void*)num, (uint)nLength, 2U);
				if (value == null)
				{
					Module1.ThrowIfFailed(-2147024882);
				}
				*ppBuff = value;
			}
			else
			{
				Module1.free((void*)num);
				*ppBuff = pszFixedBuffer;
			}
		}
		else if (nLength > nFixedBufferLength)
		{
			*ppBuff = (char*)Module1.calloc((uint)nLength, 2U);
		}
		else
		{
			*ppBuff = pszFixedBuffer;
		}
		// This check also covers a failed calloc on the move from the fixed buffer to the heap. In
		// that case the new buffer starts zeroed and the fixed buffer's contents are not copied
		// into it.
		if (*ppBuff == null)
		{
			Module1.ThrowIfFailed(-2147024882);
		}
	}

	internal unsafe static void ClearBuffer(WideStringBuffer* b)
	{
		// Frees the data pointer held in the first int, then zeroes it along with the two ints
		// after it. The result is an empty buffer that a second call leaves unchanged, with no
		// second free.
		void* ptr = (void*)(*(int*)b);
		if (ptr != null)
		{
			Module1.free(ptr);
			*(int*)b = 0;
		}
		*(int*)((IntPtr)((void*)b) + 4) = 0;
		*(int*)((IntPtr)((void*)b) + 8) = 0;
	}

	internal unsafe static void delete(void* A_0, void* A_1, PlacementScopeA.__clr_placement_new_t A_2)
	{
	}

	/// <summary>
	/// The placement form allocates nothing and returns _Where. The matching delete overloads are
	/// empty, so the memory stays owned by whoever supplied it; the later placement pairs behave
	/// the same way.
	/// </summary>
	internal unsafe static void* PlacementNew(uint __unnamed000, void* _Where, PlacementScopeA.__clr_placement_new_t __unnamed002)
	{
		return _Where;
	}

	internal unsafe static int CreateDirectory(char* lpPathName, _SECURITY_ATTRIBUTES* lpSecurityAttributes)
	{
		// Forwards to the wide-character Win32 CreateDirectoryW and returns its result unchanged,
		// which is nonzero on success.
		return Module1.CreateDirectoryW(lpPathName, lpSecurityAttributes);
	}

	internal unsafe static void RegisterShutdownHook1()
	{
		// Registers ShutdownCallback1 with _atexit_m so that it runs at module shutdown. Each
		// numbered RunShutdownHook method in this class simply calls RunTerminators.
		Module1._atexit_m(&Module1.ShutdownCallback1);
	}

	internal static void RunShutdownHook1()
	{
		Module1.RunTerminators();
	}

	internal unsafe static void RegisterShutdownHook2()
	{
		Module1._atexit_m(&Module1.ShutdownCallback2);
	}

	internal static void RunShutdownHook2()
	{
		Module1.RunTerminators();
	}

	internal unsafe static void delete(void* A_0, void* A_1, PlacementScopeB.__clr_placement_new_t A_2)
	{
	}

	internal unsafe static void* PlacementNew(uint __unnamed000, void* _Where, PlacementScopeB.__clr_placement_new_t __unnamed002)
	{
		return _Where;
	}

	internal unsafe static void RegisterShutdownHook3()
	{
		Module1._atexit_m(&Module1.ShutdownCallback3);
	}

	internal static void RunShutdownHook3()
	{
		Module1.RunTerminators();
	}

	internal unsafe static void delete(void* A_0, void* A_1, PlacementScopeC.__clr_placement_new_t A_2)
	{
	}

	internal unsafe static void* PlacementNew(uint __unnamed000, void* _Where, PlacementScopeC.__clr_placement_new_t __unnamed002)
	{
		return _Where;
	}

	internal unsafe static void RegisterShutdownHook4()
	{
		Module1._atexit_m(&Module1.ShutdownCallback4);
	}

	internal static void RunShutdownHook4()
	{
		Module1.RunTerminators();
	}

	internal unsafe static USBProbeControlManager* CreateProbeHandle(USBProbeControlManager* b)
	{
		// Wraps a new USBProbeManager in a GCHandle and stores the handle value in the first int
		// of b. The manager stays reachable through that handle until FreeProbeHandle frees it.
		IntPtr intPtr = (IntPtr)GCHandle.Alloc(new USBProbeManager());
		*(int*)b = (int)intPtr.ToPointer();
		return b;
	}

	internal unsafe static int GetProbeIndexFromHandle(USBProbeControlManager* b)
	{
		// Each FromHandle method resolves b through GetManagedProbeManager and forwards its
		// arguments and result unchanged. b must hold a handle set by CreateProbeHandle or
		// AssignProbeHandle that FreeProbeHandle has not yet freed.
		return Module1.GetManagedProbeManager((ProbeHandle*)b).iProbeIndex;
	}

	internal unsafe static void InitializeProbeVariablesFromHandle(USBProbeControlManager* b)
	{
		Module1.GetManagedProbeManager((ProbeHandle*)b).InitializeProbeVariables();
	}

	internal unsafe static int InitializeProbesFromHandle(USBProbeControlManager* b)
	{
		return Module1.GetManagedProbeManager((ProbeHandle*)b).InitializeProbes();
	}

	internal unsafe static void InitializeHardwareFromHandle(USBProbeControlManager* b)
	{
		Module1.GetManagedProbeManager((ProbeHandle*)b).InitializeHardware();
	}

	internal unsafe static int InitialCheckForProbeAttachedFromHandle(USBProbeControlManager* b)
	{
		return Module1.GetManagedProbeManager((ProbeHandle*)b).InitialCheckForProbeAttached();
	}

	internal unsafe static int CheckProbeAttachedFromHandle(USBProbeControlManager* b)
	{
		return Module1.GetManagedProbeManager((ProbeHandle*)b).CheckProbeAttached();
	}

	internal unsafe static int GetProbesNumberFromHandle(USBProbeControlManager* b)
	{
		return Module1.GetManagedProbeManager((ProbeHandle*)b).GetProbesNumber();
	}

	internal unsafe static void SetDigitalGainFromHandle(USBProbeControlManager* b, sbyte gain)
	{
		Module1.GetManagedProbeManager((ProbeHandle*)b).SetDigitalGain(gain);
	}

	internal unsafe static void SetGainsFromHandle(USBProbeControlManager* b, tagTGCGAINS gains)
	{
		Module1.GetManagedProbeManager((ProbeHandle*)b).SetGains(gains);
	}

	internal unsafe static void SelectProbeFromHandle(USBProbeControlManager* b, int index)
	{
		Module1.GetManagedProbeManager((ProbeHandle*)b).SelectProbe(index);
	}

	internal unsafe static int GetDepthResolutionFromHandle(USBProbeControlManager* b, int index)
	{
		return Module1.GetManagedProbeManager((ProbeHandle*)b).GetDepthResolution(index);
	}

	internal unsafe static void SetProbeSectorFromHandle(USBProbeControlManager* b, int sector)
	{
		Module1.GetManagedProbeManager((ProbeHandle*)b).SetProbeSector(sector);
	}

	internal unsafe static int GetProbeSectorFromHandle(USBProbeControlManager* b)
	{
		return Module1.GetManagedProbeManager((ProbeHandle*)b).GetProbeSector();
	}

	internal unsafe static float GetProbeImageAspectRatioFromHandle(USBProbeControlManager* b)
	{
		return Module1.GetManagedProbeManager((ProbeHandle*)b).GetProbeImageAspectRatio();
	}

	internal unsafe static void SetProbeDepthFromHandle(USBProbeControlManager* b, int depth)
	{
		Module1.GetManagedProbeManager((ProbeHandle*)b).SetProbeDepth(depth);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool SetProbeFrequencyFromHandle(USBProbeControlManager* b, float freq)
	{
		return Module1.GetManagedProbeManager((ProbeHandle*)b).SetProbeFrequency(freq);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool SetProbeFrequencyByIndexFromHandle(USBProbeControlManager* b, int index)
	{
		return Module1.GetManagedProbeManager((ProbeHandle*)b).SetProbeFrequencyByIndex(index);
	}

	internal unsafe static int GetProbeFrequencyIndexFromHandle(USBProbeControlManager* b)
	{
		return Module1.GetManagedProbeManager((ProbeHandle*)b).GetProbeFrequencyIndex();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool SetProbeDepthAndFrequencyFromHandle(USBProbeControlManager* b, int depth, float freq)
	{
		return Module1.GetManagedProbeManager((ProbeHandle*)b).SetProbeDepthAndFrequency(depth, freq);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool SetProbeDepthAndFrequencyByIndexFromHandle(USBProbeControlManager* b, int depth, int index)
	{
		return Module1.GetManagedProbeManager((ProbeHandle*)b).SetProbeDepthAndFrequencyByIndex(depth, index);
	}

	internal unsafe static float GetProbeFrequencyFromHandle(USBProbeControlManager* b, int index)
	{
		return Module1.GetManagedProbeManager((ProbeHandle*)b).GetProbeFrequency(index);
	}

	internal unsafe static void SetImageCompoundAngleFromHandle(USBProbeControlManager* b, int angle)
	{
		Module1.GetManagedProbeManager((ProbeHandle*)b).SetImageCompoundAngle(angle);
	}

	internal unsafe static int GetImageCompoundAngleFromHandle(USBProbeControlManager* b)
	{
		return Module1.GetManagedProbeManager((ProbeHandle*)b).GetImageCompoundAngle();
	}

	internal unsafe static void SetSteeringAngleFromHandle(USBProbeControlManager* b, int steering)
	{
		Module1.GetManagedProbeManager((ProbeHandle*)b).SetSteeringAngle(steering);
	}

	internal unsafe static int GetSteeringAngleFromHandle(USBProbeControlManager* b)
	{
		return Module1.GetManagedProbeManager((ProbeHandle*)b).GetSteeringAngle();
	}

	internal unsafe static void SelectPRFFromHandle(USBProbeControlManager* b, int index)
	{
		Module1.GetManagedProbeManager((ProbeHandle*)b).SelectPRF(index);
	}

	internal unsafe static void CreateGlobalProbeManager()
	{
		// Allocates one 4-byte handle slot with @new and fills it the way CreateProbeHandle does.
		// The flag is set only after the slot is filled, so if GCHandle.Alloc or the manager's
		// constructor throws, the finally block deletes the slot and usbProbeCntrlMgr keeps its
		// previous value. If @new returns null, the global becomes null.
		USBProbeControlManager* ptr = (USBProbeControlManager*)Module1.@new(4u);
		bool flag = false;
		USBProbeControlManager* ptr2;
		try
		{
			if (ptr != null)
			{
				IntPtr intPtr = (IntPtr)GCHandle.Alloc(new USBProbeManager());
				*(int*)ptr = (int)intPtr.ToPointer();
				ptr2 = ptr;
				flag = true;
			}
			else
			{
				ptr2 = null;
				flag = true;
			}
		}
		finally
		{
			if (!flag)
			{
				Module1.delete(ptr, 4u);
			}
		}
		Module1.usbProbeCntrlMgr = ptr2;
	}

	internal unsafe static int GetProbeIndex()
	{
		// The methods without a handle parameter match their FromHandle forms but always use
		// usbProbeCntrlMgr, so CreateGlobalProbeManager must have run and succeeded before any of
		// them is called.
		return Module1.GetManagedProbeManager((ProbeHandle*)Module1.usbProbeCntrlMgr).iProbeIndex;
	}

	internal unsafe static void InitializeProbeVariables()
	{
		Module1.GetManagedProbeManager((ProbeHandle*)Module1.usbProbeCntrlMgr).InitializeProbeVariables();
	}

	internal unsafe static int InitializeProbes()
	{
		return Module1.GetManagedProbeManager((ProbeHandle*)Module1.usbProbeCntrlMgr).InitializeProbes();
	}

	internal unsafe static void InitializeHardware()
	{
		Module1.GetManagedProbeManager((ProbeHandle*)Module1.usbProbeCntrlMgr).InitializeHardware();
	}

	internal unsafe static int InitialCheckForProbeAttached()
	{
		return Module1.GetManagedProbeManager((ProbeHandle*)Module1.usbProbeCntrlMgr).InitialCheckForProbeAttached();
	}

	internal unsafe static int CheckProbeAttached()
	{
		return Module1.GetManagedProbeManager((ProbeHandle*)Module1.usbProbeCntrlMgr).CheckProbeAttached();
	}

	internal unsafe static int GetProbesNumber()
	{
		return Module1.GetManagedProbeManager((ProbeHandle*)Module1.usbProbeCntrlMgr).GetProbesNumber();
	}

	internal unsafe static void SetDigitalGain(sbyte gain)
	{
		Module1.GetManagedProbeManager((ProbeHandle*)Module1.usbProbeCntrlMgr).SetDigitalGain(gain);
	}

	internal unsafe static void SetGains(tagTGCGAINS gains)
	{
		tagTGCGAINS gains2 = gains;
		Module1.GetManagedProbeManager((ProbeHandle*)Module1.usbProbeCntrlMgr).SetGains(gains2);
	}

	internal static void DownloadProbeSettings(int index, tagDOWNLOADSETTINGS dwnSetting)
	{
	}

	[SecuritySafeCritical]
	internal unsafe static USBProbeManager GetManagedProbeManager(ProbeHandle* b)
	{
		// Reads the handle value from the first int of b and returns its Target cast to
		// USBProbeManager. This is valid only while that handle is allocated; FreeProbeHandle
		// zeroes the slot.
		return (USBProbeManager)((GCHandle)(IntPtr)(*(int*)b)).Target;
	}

	internal unsafe static void SelectProbe(int index)
	{
		Module1.GetManagedProbeManager((ProbeHandle*)Module1.usbProbeCntrlMgr).SelectProbe(index);
	}

	internal unsafe static int GetDepthResolution(int index)
	{
		return Module1.GetManagedProbeManager((ProbeHandle*)Module1.usbProbeCntrlMgr).GetDepthResolution(index);
	}

	internal unsafe static void SetProbeSector(int sector)
	{
		Module1.GetManagedProbeManager((ProbeHandle*)Module1.usbProbeCntrlMgr).SetProbeSector(sector);
	}

	internal unsafe static int GetProbeSector()
	{
		return Module1.GetManagedProbeManager((ProbeHandle*)Module1.usbProbeCntrlMgr).GetProbeSector();
	}

	internal unsafe static float GetProbeImageAspectRatio()
	{
		return Module1.GetManagedProbeManager((ProbeHandle*)Module1.usbProbeCntrlMgr).GetProbeImageAspectRatio();
	}

	internal unsafe static void SetProbeDepth(int depth)
	{
		Module1.GetManagedProbeManager((ProbeHandle*)Module1.usbProbeCntrlMgr).SetProbeDepth(depth);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool SetProbeFrequency(float freq)
	{
		return Module1.GetManagedProbeManager((ProbeHandle*)Module1.usbProbeCntrlMgr).SetProbeFrequency(freq);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool SetProbeFrequencyByIndex(int index)
	{
		return Module1.GetManagedProbeManager((ProbeHandle*)Module1.usbProbeCntrlMgr).SetProbeFrequencyByIndex(index);
	}

	internal unsafe static int GetProbeFrequencyIndex()
	{
		return Module1.GetManagedProbeManager((ProbeHandle*)Module1.usbProbeCntrlMgr).GetProbeFrequencyIndex();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool SetProbeDepthAndFrequency(int depth, float freq)
	{
		return Module1.GetManagedProbeManager((ProbeHandle*)Module1.usbProbeCntrlMgr).SetProbeDepthAndFrequency(depth, freq);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool SetProbeDepthAndFrequencyByIndex(int depth, int index)
	{
		return Module1.GetManagedProbeManager((ProbeHandle*)Module1.usbProbeCntrlMgr).SetProbeDepthAndFrequencyByIndex(depth, index);
	}

	internal unsafe static float GetProbeFrequency(int index)
	{
		return Module1.GetManagedProbeManager((ProbeHandle*)Module1.usbProbeCntrlMgr).GetProbeFrequency(index);
	}

	internal unsafe static void SetImageCompoundAngle(int angle)
	{
		Module1.GetManagedProbeManager((ProbeHandle*)Module1.usbProbeCntrlMgr).SetImageCompoundAngle(angle);
	}

	internal unsafe static int GetImageCompoundAngle()
	{
		return Module1.GetManagedProbeManager((ProbeHandle*)Module1.usbProbeCntrlMgr).GetImageCompoundAngle();
	}

	internal unsafe static void SetSteeringAngle(int steering)
	{
		Module1.GetManagedProbeManager((ProbeHandle*)Module1.usbProbeCntrlMgr).SetSteeringAngle(steering);
	}

	internal unsafe static int GetSteeringAngle()
	{
		return Module1.GetManagedProbeManager((ProbeHandle*)Module1.usbProbeCntrlMgr).GetSteeringAngle();
	}

	internal unsafe static void SelectPRF(int index)
	{
		Module1.GetManagedProbeManager((ProbeHandle*)Module1.usbProbeCntrlMgr).SelectPRF(index);
	}

	/// <summary>
	/// Frees the GCHandle stored in the slot, after which the manager can be collected if nothing
	/// else refers to it, and zeroes the slot.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static void FreeProbeHandle(ProbeHandle* b)
	{
		((GCHandle)(IntPtr)(*(int*)b)).Free();
		*(int*)b = 0;
	}

	internal unsafe static ProbeHandle* AssignProbeHandle(ProbeHandle* b, USBProbeManager t)
	{
		// Works like CreateProbeHandle for a manager the caller has already built. Any handle
		// already in the slot is overwritten, so the caller must free it beforehand.
		IntPtr intPtr = (IntPtr)GCHandle.Alloc(t);
		*(int*)b = (int)intPtr.ToPointer();
		return b;
	}

	internal unsafe static void delete(void* A_0, void* A_1, PlacementScopeD.__clr_placement_new_t A_2)
	{
	}

	internal unsafe static void* PlacementNew(uint __unnamed000, void* _Where, PlacementScopeD.__clr_placement_new_t __unnamed002)
	{
		return _Where;
	}

	internal static double abs(double _Xx)
	{
		return Math.Abs(_Xx);
	}

	internal unsafe static void DestroyExceptionPtr(std.exception_ptr* b)
	{
		Module1.__ExceptionPtrDestroy(b);
	}

	[SpecialName]
	internal unsafe static std.exception_ptr* AssignExceptionPtr(std.exception_ptr* b, std.exception_ptr* _Rhs)
	{
		*(int*)b = 0;
		*(int*)((IntPtr)((void*)b) + 4) = 0;
		// Both words of b are zeroed before __ExceptionPtrCopy, so the copy starts from an empty
		// target and not from whatever b held before.
		Module1.__ExceptionPtrCopy(b, _Rhs);
		return b;
	}

	/// <summary>
	/// Clears the second word of b and copies only the first word from _Right. CopyIterator below
	/// copies the first word and leaves the second word unchanged.
	/// </summary>
	[SpecialName]
	internal unsafe static std._Iterator_base12* ResetAndCopyIterator(std._Iterator_base12* b, std._Iterator_base12* _Right)
	{
		*(int*)((IntPtr)((void*)b) + 4) = 0;
		*(int*)b = *(int*)_Right;
		return b;
	}

	internal unsafe static std._Iterator_base12* CopyIterator(std._Iterator_base12* b, std._Iterator_base12* _Right)
	{
		*(int*)b = *(int*)_Right;
		return b;
	}

	internal unsafe static void RegisterShutdownHook5()
	{
		Module1._atexit_m(&Module1.ShutdownCallback5);
	}

	internal static void RunShutdownHook5()
	{
		Module1.RunTerminators();
	}

	internal unsafe static void RegisterShutdownHook6()
	{
		Module1._atexit_m(&Module1.ShutdownCallback6);
	}

	internal unsafe static tagDISPLAYDATA* CopyDisplayData(tagDISPLAYDATA* b, tagDISPLAYDATA* A_0)
	{
		*(int*)b = *(int*)A_0;
		*(float*)((IntPtr)((void*)b) + 4) = *(float*)((IntPtr)((void*)A_0) + 4);
		// Copies field by field: the int at offset 0 and the float at 4 by value, the string at 8
		// through AssignString, and the patient record at 12 through CopyPatientData.
		Module1.AssignString((AtlObjectHandle*)((IntPtr)((void*)b) + 8), (AtlObjectHandle*)((IntPtr)((void*)A_0) + 8));
		Module1.CopyPatientData((tagPATIENTDATA*)((IntPtr)((void*)b) + 12), (tagPATIENTDATA*)((IntPtr)((void*)A_0) + 12));
		return b;
	}

	internal unsafe static tagPATIENTDATA* CopyPatientData(tagPATIENTDATA* b, tagPATIENTDATA* A_0)
	{
		// Assigns eleven strings, one for each 4-byte slot at offsets 0 through 40, each through
		// AssignString.
		Module1.AssignString((AtlObjectHandle*)b, (AtlObjectHandle*)A_0);
		Module1.AssignString((AtlObjectHandle*)((IntPtr)((void*)b) + 4), (AtlObjectHandle*)((IntPtr)((void*)A_0) + 4));
		Module1.AssignString((AtlObjectHandle*)((IntPtr)((void*)b) + 8), (AtlObjectHandle*)((IntPtr)((void*)A_0) + 8));
		Module1.AssignString((AtlObjectHandle*)((IntPtr)((void*)b) + 12), (AtlObjectHandle*)((IntPtr)((void*)A_0) + 12));
		Module1.AssignString((AtlObjectHandle*)((IntPtr)((void*)b) + 16), (AtlObjectHandle*)((IntPtr)((void*)A_0) + 16));
		Module1.AssignString((AtlObjectHandle*)((IntPtr)((void*)b) + 20), (AtlObjectHandle*)((IntPtr)((void*)A_0) + 20));
		Module1.AssignString((AtlObjectHandle*)((IntPtr)((void*)b) + 24), (AtlObjectHandle*)((IntPtr)((void*)A_0) + 24));
		Module1.AssignString((AtlObjectHandle*)((IntPtr)((void*)b) + 28), (AtlObjectHandle*)((IntPtr)((void*)A_0) + 28));
		Module1.AssignString((AtlObjectHandle*)((IntPtr)((void*)b) + 32), (AtlObjectHandle*)((IntPtr)((void*)A_0) + 32));
		Module1.AssignString((AtlObjectHandle*)((IntPtr)((void*)b) + 36), (AtlObjectHandle*)((IntPtr)((void*)A_0) + 36));
		Module1.AssignString((AtlObjectHandle*)((IntPtr)((void*)b) + 40), (AtlObjectHandle*)((IntPtr)((void*)A_0) + 40));
		return b;
	}

	internal unsafe static tagPOINT* GetPointRef(PointList* b, int nIndex)
	{
		// Returns the address of the 8-byte point at nIndex in the list's data block. An index
		// outside 0..count-1 goes to ThrowIfFailed, and null is returned if that call returns.
		if (nIndex >= 0 && nIndex < *(int*)((IntPtr)((void*)b) + 4))
		{
			return (tagPOINT*)(nIndex * 8 + *(int*)b);
		}
		Module1.ThrowIfFailed(-2147483637);
		return null;
	}

	internal unsafe static void delete(void* A_0, void* A_1, PlacementScopeE.__clr_placement_new_t A_2)
	{
	}

	internal unsafe static void* PlacementNew(uint __unnamed000, void* _Where, PlacementScopeE.__clr_placement_new_t __unnamed002)
	{
		return _Where;
	}

	internal unsafe static int SafeMemoryCopy(void* _Destination, uint _DestinationSize, void* _Source, uint _SourceSize)
	{
		// A size of 0 succeeds before the pointer checks, so null pointers are accepted when
		// nothing is copied. Otherwise the result is 22 for a null destination or source, 34 when
		// the destination is smaller than the source, each after errno is set and the
		// invalid-parameter handler is called, and 0 after the copy.
		if (_SourceSize == 0U)
		{
			return 0;
		}
		if (_Destination == null)
		{
			*Module1._errno() = 22;
			Module1._invalid_parameter_noinfo();
			return 22;
		}
		if (_Source == null)
		{
			*Module1._errno() = 22;
			Module1._invalid_parameter_noinfo();
			return 22;
		}
		if (_DestinationSize < _SourceSize)
		{
			*Module1._errno() = 34;
			Module1._invalid_parameter_noinfo();
			return 34;
		}
		// memmove handles overlapping ranges. List removals depend on this, because they copy a
		// list's tail onto itself one slot lower.
		Module1.memmove(_Destination, _Source, _SourceSize);
		return 0;
	}

	internal unsafe static char* wcstok(char* _String, char* _Delimiter)
	{
		// Forwards to the three-argument wcstok with a null context.
		return Module1.wcstok(_String, _Delimiter, null);
	}

	internal unsafe static void RegisterShutdownHook7()
	{
		Module1._atexit_m(&Module1.ShutdownCallback7);
	}

	internal static void RunShutdownHook7()
	{
		Module1.RunTerminators();
	}

	internal unsafe static void RegisterShutdownHook8()
	{
		Module1._atexit_m(&Module1.ShutdownCallback8);
	}

	internal unsafe static void RegisterShutdownHook9()
	{
		Module1._atexit_m(&Module1.ShutdownCallback9);
	}

	internal unsafe static void RegisterShutdownHook10()
	{
		Module1._atexit_m(&Module1.ShutdownCallback10);
	}

	internal unsafe static void RegisterShutdownHook11()
	{
		Module1._atexit_m(&Module1.ShutdownCallback11);
	}

	internal unsafe static void RegisterShutdownHook12()
	{
		Module1._atexit_m(&Module1.ShutdownCallback12);
	}

	internal unsafe static tagENTITYDATA* ReleaseEntityData2(tagENTITYDATA* b)
	{
		// Destroys the string at offset 4 of the entity and returns the same pointer.
		Module1.DestroyString((AtlObjectHandle*)((IntPtr)((void*)b) + 4));
		return b;
	}

	internal unsafe static tagAERIALDATA* GetAerialDataAt(AerialDataList* b, int nIndex)
	{
		// Uses the same bounds rule as GetPointRef, with 8-byte elements.
		if (nIndex >= 0 && nIndex < *(int*)((IntPtr)((void*)b) + 4))
		{
			return (tagAERIALDATA*)(nIndex * 8 + *(int*)b);
		}
		Module1.ThrowIfFailed(-2147483637);
		return null;
	}

	internal unsafe static void ClearAerialData(AerialDataList* b)
	{
		// Follows the same steps as ClearBuffer: frees the data pointer, then zeroes it and the
		// two ints after it.
		void* ptr = (void*)(*(int*)b);
		if (ptr != null)
		{
			Module1.free(ptr);
			*(int*)b = 0;
		}
		*(int*)((IntPtr)((void*)b) + 4) = 0;
		*(int*)((IntPtr)((void*)b) + 8) = 0;
	}

	internal unsafe static int GetAerialDataCount(AerialDataList* b)
	{
		// The count is stored in the second int of the list.
		return *(int*)((IntPtr)((void*)b) + 4);
	}

	/// <summary>
	/// Zeroes all three ints, so the accessors see an empty list and ClearAerialData has no pointer
	/// to free.
	/// </summary>
	internal unsafe static AerialDataList* InitAerialData(AerialDataList* b)
	{
		*(int*)b = 0;
		*(int*)((IntPtr)((void*)b) + 4) = 0;
		*(int*)((IntPtr)((void*)b) + 8) = 0;
		return b;
	}

	internal unsafe static tagENTITYDATA* GetEntityDataAt(TransferRecord* b, int nIndex)
	{
		// Uses the same bounds rule with 32-byte entity records.
		if (nIndex >= 0 && nIndex < *(int*)((IntPtr)((void*)b) + 4))
		{
			return (tagENTITYDATA*)(nIndex * 32 + *(int*)b);
		}
		Module1.ThrowIfFailed(-2147483637);
		return null;
	}

	internal unsafe static int RemoveEntityAt(TransferRecord* b, int nIndex)
	{
		// Works like RemoveItemAt for 32-byte entity records. The string at offset 4 of the
		// removed record is released, the records after it move down one place through
		// SafeMemoryCopy, and the count drops by one. Example: count 3, nIndex 0 gives a 96-byte
		// destination and copies 64 bytes from record 1 onto record 0. SafeMemoryCopy returns only
		// 0, 22 or 34, so here 0 passes and 22 or 34 raises an invalid-argument exception.
		if (nIndex >= 0 && nIndex < *(int*)((IntPtr)((void*)b) + 4))
		{
			int num = nIndex * 32;
			tagENTITYDATA* entity = (tagENTITYDATA*)(num + *(int*)b);
			Module1.ReleaseString((AtlObjectHandle*)((IntPtr)((void*)entity) + 4));
			int num2 = *(int*)((IntPtr)((void*)b) + 4);
			if (nIndex != num2 - 1)
			{
				uint num3 = (uint)((num2 - nIndex) * 32);
				uint num4 = num3 - 32U;
				int num5 = *(int*)b + num;
				void* ptr = (void*)(num5 + 32);
				uint num6 = num3;
				switch (Module1.SafeMemoryCopy((void*)num5, num6, ptr, num4))
				{
				case 0:
				case 80:
					break;
				case 12:
					Module1.AfxThrowMemoryException();
					break;
				case 22:
				case 34:
					Module1.AfxThrowInvalidArgException();
					break;
				default:
					Module1.AfxThrowInvalidArgException();
					break;
				}
			}
			*(int*)((IntPtr)((void*)b) + 4) = *(int*)((IntPtr)((void*)b) + 4) - 1;
			return 1;
		}
		return 0;
	}

	/// <summary>
	/// Zeroes the data pointer, the count and the third int to start an empty entity list.
	/// </summary>
	internal unsafe static TransferRecord* InitEntityList(TransferRecord* b)
	{
		*(int*)b = 0;
		*(int*)((IntPtr)((void*)b) + 4) = 0;
		*(int*)((IntPtr)((void*)b) + 8) = 0;
		return b;
	}
}
