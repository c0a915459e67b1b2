/*
 * Finds, opens and talks to USB probes through WinUSB, and reports the running assembly's version.
 * DeviceManagement lists device interface paths for a class GUID through SetupAPI. UsbAccessApi
 * keeps that list, filters it by substrings, and opens each match to read a probe name, returning
 * names whose indexes match its own private path list. FindMyProbe then opens the chosen path and
 * records its pipe IDs and packet sizes in shared static state. All later control, bulk and
 * interrupt transfers go through that state, so FindAllProbes must run first, then FindMyProbe,
 * before any transfer can succeed.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Specialized;
using System.Reflection;
using System.Diagnostics;

#region Public block Fenvario Classes

namespace LanvoVex
{
    /// <summary>
    /// Reads version data of the executing assembly each time a property is called; nothing is
    /// cached.
    /// </summary>
    public static class FenvarioClass
    {
        /// <summary>
        /// Full display name of the assembly, including name, version, culture and public key
        /// token.
        /// </summary>
        internal static string CompleteVersion
        {
            get
            {
                Assembly asm = Assembly.GetExecutingAssembly();
                return asm.FullName;
            }
        }
        /// <summary>
        /// Module file name plus the file version resource, joined as "name : version".
        /// </summary>
        public static string Version
        {
            get
            {
                Assembly asm = Assembly.GetExecutingAssembly();
                FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(asm.Location);
                return (asm.ManifestModule.Name) + string.Format(" : {0}", versionInfo.FileVersion);
            }
        }
        /// <summary>
        /// File version string alone, without the module name.
        /// </summary>
        private static string ShortVersion
        {
            get
            {
                Assembly asm = Assembly.GetExecutingAssembly();
                FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(asm.Location);
                return string.Format("{0}", versionInfo.FileVersion);
            }
        }
        /// <summary>
        /// Packs major, minor and build into one float: major + minor/100 + build/10000. For file
        /// version 2.3.45 the result is 2 + 0.03 + 0.0045 = 2.0345. Results stay distinct only
        /// while minor and build are below 100; a minor of 100 adds a full 1.0.
        /// </summary>
        public static float VersionFloat
        {
            get
            {

                Assembly asm = Assembly.GetExecutingAssembly();
                FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(asm.Location);
                int iVersion = versionInfo.FileMajorPart;
                int iSubVersion = versionInfo.FileMinorPart;
                int iBuild = versionInfo.FileBuildPart;
                return (float)(iVersion + (float)(iSubVersion / 100.0f) + (float)(iBuild / 10000.0f));
            }
        }
    }
}

#endregion
#region Internal block USB Access

namespace LanvoVex.UsbAccess
{
    /// <summary>
    /// Wraps SetupAPI enumeration of present device interfaces for one interface class GUID.
    /// </summary>
    sealed class DeviceManagement
    {
        private const string ModuleName = "Device Management";

        /// <summary>
        /// Appends the path of every present interface of the given class to the caller's
        /// collection without clearing it first, and returns true if at least one was added. Each
        /// interface takes two detail calls: the first, with no buffer, only reports the needed
        /// size; the second fills a buffer of that size.
        /// </summary>
        internal bool FindDeviceFromGuid(Guid myGuid, ref StringCollection strcolDevicePathName)
        {
            int bufferSize = 0;
            IntPtr detailDataBuffer = IntPtr.Zero;
            IntPtr deviceInfoSet = (System.IntPtr)0;
            NativeMethods.SP_DEVICE_INTERFACE_DATA deviceInterfaceData = new NativeMethods.SP_DEVICE_INTERFACE_DATA();
            bool lastDevice = false;
            string devicePathName = "";
            bool deviceFound = false;
            int memberIndex = 0;
            try
            {
                // DIGCF_PRESENT limits the set to devices now attached; DIGCF_DEVICEINTERFACE
                // makes the GUID an interface class rather than a setup class.
                deviceInfoSet = NativeMethods.SetupDiGetClassDevs(ref myGuid, IntPtr.Zero, (System.IntPtr)0, NativeMethods.DIGCF_PRESENT | NativeMethods.DIGCF_DEVICEINTERFACE);

                deviceFound = false;
                memberIndex = 0;

                // SetupAPI checks cbSize against the structure size, so it must be set before the
                // first enumeration call.
                deviceInterfaceData.cbSize = Marshal.SizeOf(typeof(NativeMethods.SP_DEVICE_INTERFACE_DATA));
                do
                {
                    // Enumeration fails once memberIndex passes the last interface, which ends the
                    // loop; any other failure ends it the same way.
                    if (false == NativeMethods.SetupDiEnumDeviceInterfaces(deviceInfoSet, IntPtr.Zero, ref myGuid, memberIndex, ref deviceInterfaceData))
                    {
                        lastDevice = true;
                    }
                    else
                    {
                        // This call is expected to fail and only writes the required size into
                        // bufferSize.
                        NativeMethods.SetupDiGetDeviceInterfaceDetail(deviceInfoSet, ref deviceInterfaceData, IntPtr.Zero, 0, ref bufferSize, IntPtr.Zero);
                        if (detailDataBuffer != IntPtr.Zero)
                        {
                            Marshal.FreeHGlobal(detailDataBuffer);
                        }
                        // The buffer from the previous interface is freed above, so at most one
                        // buffer is alive at a time.
                        detailDataBuffer = Marshal.AllocHGlobal(bufferSize);
                        // SetupAPI requires cbSize to be the fixed size of
                        // SP_DEVICE_INTERFACE_DETAIL_DATA, not the buffer size: on 32-bit that is
                        // a 4-byte DWORD plus one character (6 with Unicode), and on 64-bit
                        // padding makes it 8.
                        Marshal.WriteInt32(detailDataBuffer, (System.IntPtr.Size == 4) ? (4 + Marshal.SystemDefaultCharSize) : 8);
                        NativeMethods.SetupDiGetDeviceInterfaceDetail(deviceInfoSet, ref deviceInterfaceData, detailDataBuffer, bufferSize, ref bufferSize, IntPtr.Zero);
                        // The device path string starts right after the 4-byte cbSize field, so it
                        // is read from offset 4.
                        devicePathName = Marshal.PtrToStringAuto((System.IntPtr)(detailDataBuffer.ToInt64() + 4));
                        deviceFound = true;
                        strcolDevicePathName.Add(devicePathName);
                    }

                    memberIndex = memberIndex + 1;

                } while (lastDevice == false);



                // The finally block still runs after this return, freeing the last buffer and the
                // device info set.
                return deviceFound;
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (detailDataBuffer != IntPtr.Zero)
                {
                    // Free the memory allocated previously by AllocHGlobal.
                    Marshal.FreeHGlobal(detailDataBuffer);
                }

                if (deviceInfoSet != IntPtr.Zero)
                {
                    NativeMethods.SetupDiDestroyDeviceInfoList(deviceInfoSet);
                }
            }
        }

        /// <summary>
        /// P/Invoke declarations and structures for setupapi.dll.
        /// </summary>
        internal static class NativeMethods
        {
            // from setupapi.h
            internal const int DIGCF_PRESENT = 0x00000002;
            /// <summary>
            /// Flag values are OR-ed together and passed as the Flags argument of
            /// SetupDiGetClassDevs.
            /// </summary>
            internal const int DIGCF_DEVICEINTERFACE = 0x00000010;

            [DllImport(@"setupapi.dll", SetLastError = true)]
            internal static extern int SetupDiDestroyDeviceInfoList(IntPtr DeviceInfoSet);

            [DllImport(@"setupapi.dll", SetLastError = true)]
            // modified for 64 bit operation
            internal static extern Boolean SetupDiEnumDeviceInterfaces(IntPtr DeviceInfoSet, IntPtr DeviceInfoData, ref System.Guid InterfaceClassGuid, Int32 MemberIndex, ref NativeMethods.SP_DEVICE_INTERFACE_DATA DeviceInterfaceData);


            /// <summary>
            /// CharSet.Auto selects the wide-character entry point on current Windows, which fixes
            /// the character size used when the detail cbSize is computed.
            /// </summary>
            [DllImport(@"setupapi.dll", CharSet = CharSet.Auto, SetLastError = true)]
            // modified for 64 bit operation
            internal static extern IntPtr SetupDiGetClassDevs(ref System.Guid ClassGuid, IntPtr Enumerator, IntPtr hwndParent, Int32 Flags);

            [DllImport(@"setupapi.dll", CharSet = CharSet.Auto, SetLastError = true)]
            // modified for 64 bit operation
            internal static extern Boolean SetupDiGetDeviceInterfaceDetail(IntPtr DeviceInfoSet, ref NativeMethods.SP_DEVICE_INTERFACE_DATA DeviceInterfaceData, IntPtr DeviceInterfaceDetailData, System.Int32 DeviceInterfaceDetailDataSize, ref System.Int32 RequiredSize, IntPtr DeviceInfoData);



            //structures
            [StructLayout(LayoutKind.Sequential)]
            internal struct SP_DEVICE_INTERFACE_DATA
            {
                internal Int32 cbSize;
                internal System.Guid InterfaceClassGuid;
                internal Int32 Flags;
                internal IntPtr Reserved;
            };

            /// <summary>
            /// No StructLayout or marshalling is given here; the enumeration code writes cbSize and
            /// reads the path straight from unmanaged memory instead of using this struct.
            /// </summary>
            internal struct SP_DEVICE_INTERFACE_DETAIL_DATA
            {
                internal Int32 cbSize;
                internal string DevicePath;     // This is trouble - kernel side declares it as string[1]
            };

            [StructLayout(LayoutKind.Sequential)]
            internal struct SP_DEVINFO_DATA
            {
                internal Int32 cbSize;
                internal System.Guid ClassGuid;
                internal Int32 DevInst;
                internal Int32 Reserved;
            };
        }
    }

    /// <summary>
    /// Holds kernel32 file constants and the CreateFile declaration used to open device paths.
    /// </summary>
    internal sealed class FileIO
    {
        public FileIO() { }

        internal static class NativeMethods
        {
            // from fileapi.h
            internal const int FILE_ATTRIBUTE_NORMAL = 0X00000080;
            internal const int FILE_FLAG_OVERLAPPED = 0X40000000;
            internal const int FILE_FLAG_SEQUENTIAL_SCAN = 0X08000000;
            internal const int FILE_FLAG_DELETE_ON_CLOSE = 0X04000000;
            internal const int FILE_SHARE_DELETE = 0X00000004;
            internal const int FILE_SHARE_READ = 0X00000001;
            internal const int FILE_SHARE_WRITE = 0X00000002;
            internal const UInt32 GENERIC_READ = 0X80000000;
            internal const UInt32 GENERIC_WRITE = 0X40000000;
            internal const int INVALID_HANDLE_VALUE = -1;
            internal const int OPEN_EXISTING = 3;
            internal const int OPEN_ALWAYS = 4;


            /// <summary>
            /// Returns a SafeFileHandle, so the handle is closed when the SafeHandle is released or
            /// finalized.
            /// </summary>
            [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
            internal static extern Microsoft.Win32.SafeHandles.SafeFileHandle CreateFile(
                string lpFileName,
                UInt32 dwDesiredAccess,
                Int32 dwShareMode,
                IntPtr lpSecurityAttributes,
                Int32 dwCreationDisposition,
                Int32 dwFlagsAndAttributes,
                Int32 hTemplateFile);
        }


    }

    /// <summary>
    /// Static facade over one open probe: enumeration, selection, control transfers, bulk and
    /// interrupt pipes, and pipe flush, abort and reset. All members share the static fields below,
    /// so only one probe is open at a time.
    /// </summary>
    class UsbAccessApi
    {
        /// <summary>
        /// The same GUID as IIM_WINUSB_CYPRESS_GUID_STRING; it drives the SetupAPI enumeration, and
        /// the string form is then matched against the returned paths.
        /// </summary>
        static Guid winUsbIIMGuid = new Guid(0xC3E9D6C8, 0x5FAA, 0x454E, 0x89, 0xDF, 0x99, 0x7D, 0x67, 0x33, 0x4B, 0x0A);
        // vid_1921	&	pid_0a0 - Fenvario USB2 Probe with Full-Speed and High-Speed USB Support - WINUSB_CYPRESS driver installed

        const string IIM_WINUSB_CYPRESS_GUID_STRING = @"{C3E9D6C8-5FAA-454E-89DF-997D67334B0A}";
        const string IIM_LIBUSB_CYPRESS_GUID_STRING = @"{EB781AAF-9C70-4523-A5DF-642A87ECA567}";
        /// <summary>
        /// Passed to QueryInterfaces; only the first descriptor returned is used.
        /// </summary>
        const int IIM_INTERFACECOUNT = 1;
        const string IIM_VID = "VID_1921";
        const string IIM_PID2 = "PID_00A0";

        /// <summary>
        /// Shared instances; myWinUsbDevice is replaced with a new object for each path that
        /// FindAllProbes examines.
        /// </summary>
        static DeviceManagement myDeviceManagement = new DeviceManagement();
        static WinUsbDevice myWinUsbDevice = new WinUsbDevice();


        /// <summary>
        /// Maximum packet sizes of the selected probe's pipes, set by EnumeratePipe; they stay 0
        /// until a probe is selected.
        /// </summary>
        internal static uint BulkInSize = 0;
        internal static uint BulkOutSize = 0;
        internal static uint IntInSize = 0;
        internal static uint IntOutSize = 0;

        static List<string> ProbeDevices = new List<string>();
        /// <summary>
        /// Set by FindAllProbes; FindMyProbe does nothing while it is false.
        /// </summary>
        static bool bDeviceEnumerated = false;
        /// <summary>
        /// Every interface path found for the GUID, before any filtering.
        /// </summary>
        static StringCollection mycolDevicePathName;
        /// <summary>
        /// Paths that passed the VID, PID and GUID filters, in the same order as the names given to
        /// the caller, so a name's index selects its path in FindMyProbe.
        /// </summary>
        static StringCollection mycolProbesPathName;
        /// <summary>
        /// Path of the probe that is open now; null after a failed reopen.
        /// </summary>
        static string myCurrentDevicePathName;

        /// <summary>
        /// Handles and pipe IDs of the open probe, read by every transfer method.
        /// </summary>
        static DeviceInfo myDevInfo = new DeviceInfo();

        // USB Device Request Values 
        internal const byte DIR_HOST_TO_DEVICE = 0x00;
        /// <summary>
        /// Bit fields of the USB setup packet's bmRequestType: bit 7 is direction, bits 5–6 are
        /// type, and bits 0–4 are recipient. Callers OR one of each.
        /// </summary>
        internal const byte DIR_DEVICE_TO_HOST = 0x80;
        internal const byte TYPE_STANDARD = 0x00;
        internal const byte TYPE_CLASS = 0x20;
        internal const byte TYPE_VENDOR = 0x40;
        // 0x60 is reserved
        internal const byte RECIPIENT_DEVICE = 0x00;
        internal const byte RECIPIENT_INTERFACE = 0x01;
        internal const byte RECIPIENT_ENDPOINT = 0x02;
        internal const byte RECIPIENT_OTHER = 0x03;

        const string VendorID = "1921";
        const string ProductID = "00A0";

        /// <summary>
        /// State of one opened device: the file handle, the WinUSB handle on top of it, the
        /// descriptor of interface 0, and the pipe ID of each transfer kind.
        /// </summary>
        private class DeviceInfo
        {
            internal Microsoft.Win32.SafeHandles.SafeFileHandle deviceHandle;
            internal WinUsbDevice.SafeWinUsbHandle winUsbHandle;
            internal byte BulkInPipe;
            internal byte BulkOutPipe;
            internal byte InterruptInPipe;
            internal byte InterruptOutPipe;
            internal WinUsbDevice.NativeMethods.USB_INTERFACE_DESCRIPTOR myUsbInterfaceDescriptors;
            internal List<WinUsbDevice.NativeMethods.WINUSB_PIPE_INFORMATION> myUsbPipeInformation;

            internal DeviceInfo()
            {
                this.myUsbInterfaceDescriptors = new WinUsbDevice.NativeMethods.USB_INTERFACE_DESCRIPTOR();
                this.myUsbPipeInformation = new List<WinUsbDevice.NativeMethods.WINUSB_PIPE_INFORMATION>();
            }
        }

        /// <summary>
        /// Creates the WinUsbDevice if the field is null; the vendor control transfers use this
        /// property, while the other methods read the field directly.
        /// </summary>
        internal static WinUsbDevice MyWinUsbDevice
        {
            get
            {
                if (myWinUsbDevice == null)
                {
                    myWinUsbDevice = new WinUsbDevice();
                }
                return myWinUsbDevice;
            }
        }


        internal UsbAccessApi() { }

        /// <summary>
        /// Adds to mycolProbesName the name of every attached matching probe. A probe that is
        /// already open is closed first, since each candidate is opened through the same shared
        /// myDevInfo, and it is reopened in finally by its stored path. Both path lists are rebuilt
        /// from scratch on each call.
        /// </summary>
        internal static void FindAllProbes(ref StringCollection mycolProbesName)
        {
            WinUsbDevice mytempWinUsbDevice = new WinUsbDevice();
            DeviceInfo mytempDevInfo = new DeviceInfo();
            bool bRestoreOldDefs = false;

            //Save old device defs
            if (myDevInfo.deviceHandle != null)
            {
                // These assignments copy references, so mytempDevInfo and myDevInfo are the same
                // object.
                mytempWinUsbDevice = myWinUsbDevice;
                mytempDevInfo = myDevInfo;
                myWinUsbDevice.CloseDeviceHandle(ref myDevInfo.deviceHandle, ref myDevInfo.winUsbHandle);
                bRestoreOldDefs = true;
            }

            // Fresh collections drop the results of any earlier search; indexes from a previous
            // call no longer apply.
            mycolDevicePathName = new StringCollection();
            mycolProbesPathName = new StringCollection();


            try
            {
                // Records whether any interface of the class exists, before the VID, PID and GUID
                // filters are applied.
                bDeviceEnumerated = myDeviceManagement.FindDeviceFromGuid(winUsbIIMGuid, ref mycolDevicePathName);

                // The loop variable indexes the unfiltered path list; names are added only for
                // paths that pass all three substring checks.
                for (int LCV = 0; LCV < mycolDevicePathName.Count; LCV++)
                {
                    // A new WinUsbDevice for each path, so the one left in the field after the
                    // loop belongs to the last path unless the old one is restored.
                    myWinUsbDevice = new WinUsbDevice();
                    string szProbeName = "Fenvario USB2";
                    string myPath = mycolDevicePathName[LCV];
                    // All three checks are case-insensitive substring matches against the device
                    // path.
                    if (myPath.IndexOf(IIM_VID, StringComparison.OrdinalIgnoreCase) != -1)
                    {
                        if (myPath.IndexOf(IIM_PID2, StringComparison.OrdinalIgnoreCase) != -1)
                        {
                            if (myPath.IndexOf(IIM_WINUSB_CYPRESS_GUID_STRING, StringComparison.OrdinalIgnoreCase) != -1)
                            {
                                // The probe stays open in the shared myDevInfo while GetProbeID
                                // runs; the return value of this call is not checked.
                                myWinUsbDevice.GetDeviceHandle(myPath, ref myDevInfo.deviceHandle, ref myDevInfo.winUsbHandle);
                                // The ID is narrowed to int before it is looked up; the name that
                                // ProbesClass returns replaces the default name.
                                long leProbeSN = LanvoVex.Controls.HWControls.GetProbeID();
                                LanvoVex.Controls.ProbesClass currProbe = new LanvoVex.Controls.ProbesClass((int)leProbeSN, false);
                                szProbeName = currProbe.strName;

                                // Name and path are added together so both lists keep equal length
                                // and order.
                                mycolProbesName.Add(szProbeName);
                                mycolProbesPathName.Add(myPath);
                            }

                        }
                    }
                    // Closes the candidate before the next path is tried, so at most one device
                    // handle is open during the scan.
                    if (myDevInfo.deviceHandle != null)
                    {
                        myWinUsbDevice.CloseDeviceHandle(ref myDevInfo.deviceHandle, ref myDevInfo.winUsbHandle);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                // Runs only if a probe was open on entry; if none was, nothing is reopened and
                // myCurrentDevicePathName is left unchanged.
                if (bRestoreOldDefs)
                {
                    myWinUsbDevice = mytempWinUsbDevice;
                    myDevInfo = mytempDevInfo;
                    // If the previous probe can't be reopened, its handles and path are cleared,
                    // so FindMyProbe will not skip that index as already open.
                    if (!(myWinUsbDevice.GetDeviceHandle(myCurrentDevicePathName, ref myDevInfo.deviceHandle, ref myDevInfo.winUsbHandle)))
                    {
                        myDevInfo.deviceHandle = null;
                        myDevInfo.winUsbHandle.ReleaseWinUsbHandle();
                        myCurrentDevicePathName = null;
                    }
                }
            }
        }

        /// <summary>
        /// Same search as the other overload, and it also reports through bCurrentConnected whether
        /// the previously open probe could be reopened. If no probe was open on entry,
        /// bCurrentConnected keeps the caller's value.
        /// </summary>
        internal static void FindAllProbes(ref StringCollection mycolProbesName, ref bool bCurrentConnected)
        {
            WinUsbDevice mytempWinUsbDevice = new WinUsbDevice();
            DeviceInfo mytempDevInfo = new DeviceInfo();
            bool bRestoreOldDefs = false;

            //Save old device defs
            if (myDevInfo.deviceHandle != null)
            {
                mytempWinUsbDevice = myWinUsbDevice;
                mytempDevInfo = myDevInfo;
                myWinUsbDevice.CloseDeviceHandle(ref myDevInfo.deviceHandle, ref myDevInfo.winUsbHandle);
                bRestoreOldDefs = true;
            }

            mycolDevicePathName = new StringCollection();
            mycolProbesPathName = new StringCollection();
            try
            {
                bDeviceEnumerated = myDeviceManagement.FindDeviceFromGuid(winUsbIIMGuid, ref mycolDevicePathName);

                for (int LCV = 0; LCV < mycolDevicePathName.Count; LCV++)
                {
                    myWinUsbDevice = new WinUsbDevice();
                    string szProbeName = "Fenvario USB2";

                    string myPath = mycolDevicePathName[LCV];
                    if (myPath.IndexOf(IIM_VID, StringComparison.OrdinalIgnoreCase) != -1)
                    {
                        if (myPath.IndexOf(IIM_PID2, StringComparison.OrdinalIgnoreCase) != -1)
                        {
                            if (myPath.IndexOf(IIM_WINUSB_CYPRESS_GUID_STRING, StringComparison.OrdinalIgnoreCase) != -1)
                            {
                                myWinUsbDevice.GetDeviceHandle(myPath, ref myDevInfo.deviceHandle, ref myDevInfo.winUsbHandle);
                                long leProbeSN = LanvoVex.Controls.HWControls.GetProbeID();
                                LanvoVex.Controls.ProbesClass currProbe = new LanvoVex.Controls.ProbesClass((int)leProbeSN, false);
                                szProbeName = currProbe.strName;

                                mycolProbesName.Add(szProbeName);
                                mycolProbesPathName.Add(myPath);
                            }

                        }
                    }
                    if (myDevInfo.deviceHandle != null)
                    {
                        myWinUsbDevice.CloseDeviceHandle(ref myDevInfo.deviceHandle, ref myDevInfo.winUsbHandle);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (bRestoreOldDefs)
                {
                    myWinUsbDevice = mytempWinUsbDevice;
                    myDevInfo = mytempDevInfo;
                    if (!(myWinUsbDevice.GetDeviceHandle(myCurrentDevicePathName, ref myDevInfo.deviceHandle, ref myDevInfo.winUsbHandle)))
                    {
                        myDevInfo.deviceHandle = null;
                        myDevInfo.winUsbHandle.ReleaseWinUsbHandle();
                        myCurrentDevicePathName = null;
                        // The caller learns here that the previously selected probe is gone.
                        bCurrentConnected = false;
                    }
                    else
                    {
                        bCurrentConnected = true ;
                    }
                }
            }
        }

        /// <summary>
        /// Opens the probe at ProbeIndex in the list from the last FindAllProbes call and loads its
        /// pipe layout into myDevInfo. It returns without change for an index out of range, before
        /// any search, or when that path is already open. Failures are not reported to the caller;
        /// transfers later fail or find null handles instead.
        /// </summary>
        internal static void FindMyProbe(int ProbeIndex)
        {
            // A null list or an index out of range gives a null path, which makes the method
            // return below.
            string myPath = (mycolProbesPathName != null && ProbeIndex >= 0 && ProbeIndex < mycolProbesPathName.Count) ? mycolProbesPathName[ProbeIndex] : null;
            bool success = false;
            int myInterfaceCount = 0;

            // If no device was found, you are done.
            if (!bDeviceEnumerated) { return; }
            if (mycolDevicePathName == null) { return; }
            if (mycolProbesPathName == null) { return; }
            if (myPath == null) { return; }
            // Reselecting the open probe keeps its handles and pipes and does not reopen it.
            if (myCurrentDevicePathName == myPath) { return; }



            // If currently connected, close current device handle
            
            if (myDevInfo.deviceHandle != null) 
            {
                // Only one probe is open at a time, so the current one is closed before another is
                // opened.
                myWinUsbDevice.CloseDeviceHandle(ref myDevInfo.deviceHandle, ref myDevInfo.winUsbHandle);
            }
            

            // Get handle for device, exit if can't get a device handle.
            success = myWinUsbDevice.GetDeviceHandle(myPath, ref myDevInfo.deviceHandle, ref myDevInfo.winUsbHandle);

            // The path is recorded only after the handles open, which keeps later calls with this
            // index from reopening it.
            if (success)
            {
                myCurrentDevicePathName = myPath;
            }
            else
            {
                myWinUsbDevice.CloseDeviceHandle(ref myDevInfo.deviceHandle, ref myDevInfo.winUsbHandle);
                return;
            }



            // Get the Interface(s) for the device
            if (success)
            {

                // Determine the number of supported interfaces on the device.
                if (success)
                {
                    // Filled by QueryInterfaces; the code reads index 0 and expects at least one
                    // descriptor.
                    List<WinUsbDevice.NativeMethods.USB_INTERFACE_DESCRIPTOR> myUsbInterfaceDescriptors = new List<WinUsbDevice.NativeMethods.USB_INTERFACE_DESCRIPTOR>();
                    // IIM device uses a single interface.
                    myWinUsbDevice.QueryInterfaces(IIM_INTERFACECOUNT, myDevInfo.deviceHandle, myDevInfo.winUsbHandle, ref myInterfaceCount, ref myUsbInterfaceDescriptors);

                    int mIndex = 0;
                    // The first interface descriptor is the one used for pipe discovery.
                    WinUsbDevice.NativeMethods.USB_INTERFACE_DESCRIPTOR myDescriptor = myUsbInterfaceDescriptors[mIndex];

                    myDevInfo.myUsbInterfaceDescriptors = myUsbInterfaceDescriptors[mIndex];




                    // Determine the end points (pipes) of the selected interface.
                    success = EnumeratePipe(myDescriptor);
                    // When pipe discovery fails, the device stays open, and pipe IDs found before
                    // the failure stay in myDevInfo.
                    if (!success)
                    {
                        return;

                    }

                }
            }

            return;
        }

        /// <summary>
        /// Walks the endpoints of the given interface and sorts each one, by type and direction,
        /// into the bulk-in, bulk-out, interrupt-in or interrupt-out slot of myDevInfo, setting the
        /// matching static packet size. It returns false if no device is open or if an endpoint is
        /// neither bulk nor interrupt.
        /// </summary>
        private static bool EnumeratePipe(WinUsbDevice.NativeMethods.USB_INTERFACE_DESCRIPTOR ifaceDescriptor)
        {
            // Pipe queries need the open handles, so this runs only after FindMyProbe has opened a
            // device.
            if (myDevInfo.deviceHandle == null )
            {
                return false;
            }
            byte PipeID = 0x00;
            WinUsbDevice.NativeMethods.USBD_PIPE_TYPE PipeType = new WinUsbDevice.NativeMethods.USBD_PIPE_TYPE();
            ushort MaximumPacketSize = 0;
            try
            {
                // The endpoint index runs from 0 to bNumEndpoints − 1; PipeID, PipeType and
                // MaximumPacketSize are overwritten on each pass.
                for (byte index = 0x00; index <= (ifaceDescriptor.bNumEndpoints) - 1; index++)
                {
                    // Get pipe information according to the index.
                    myWinUsbDevice.GetPipeInfo(myDevInfo.deviceHandle, myDevInfo.winUsbHandle, ref PipeID, ref PipeType, ref MaximumPacketSize, index);

                    // The non-short-circuit & evaluates both the type test and the direction test;
                    // direction is taken from the pipe ID. If two endpoints share a type and
                    // direction, the later one overwrites the earlier.
                    if (PipeType == WinUsbDevice.NativeMethods.USBD_PIPE_TYPE.UsbdPipeTypeBulk & myWinUsbDevice.UsbEndpointDirectionIn(PipeID))
                    {
                        myDevInfo.BulkInPipe = PipeID;
                        BulkInSize = MaximumPacketSize;

                    }
                    else if (PipeType == WinUsbDevice.NativeMethods.USBD_PIPE_TYPE.UsbdPipeTypeBulk & myWinUsbDevice.UsbEndpointDirectionOut(PipeID))
                    {
                        myDevInfo.BulkOutPipe = PipeID;
                        BulkOutSize = MaximumPacketSize;
                    }
                    else if (PipeType == WinUsbDevice.NativeMethods.USBD_PIPE_TYPE.UsbdPipeTypeInterrupt & myWinUsbDevice.UsbEndpointDirectionIn(PipeID))
                    {
                        myDevInfo.InterruptInPipe = PipeID;
                        IntInSize = MaximumPacketSize;
                    }
                    else if (PipeType == WinUsbDevice.NativeMethods.USBD_PIPE_TYPE.UsbdPipeTypeInterrupt & myWinUsbDevice.UsbEndpointDirectionOut(PipeID))
                    {
                        myDevInfo.InterruptOutPipe = PipeID;
                        IntOutSize = MaximumPacketSize;
                    }
                    else
                    {
                        // Any other pipe type, such as control or isochronous, stops the scan at
                        // once; slots already filled are kept.
                        return false;
                    }
                    // Our firmware makes sure a pipe is one only and only one of the above types.
                    // No need to check if a pipe is more than one type.

                }
            }
            catch (Exception)
            {
                throw;
            }

            return true;
        }
        /// <summary>
        /// Standard device-to-host request with Value 0 and Index 0. RequestType is 0x80 | 0x00 |
        /// 0x02 = 0x82, so the recipient is an endpoint. It returns false without a transfer if no
        /// WinUSB handle is open.
        /// </summary>
        internal static bool DoControlReadTransferStd(byte bRequest, ref byte[] dataStage, UInt16 Length)
        {
            uint numBytesTransferred = 0;
            WinUsbDevice.NativeMethods.WINUSB_SETUP_PACKET mySetupPacket;
            bool blnSuccess = false;

            try
            {

                // Direction, type and recipient bits are OR-ed into bmRequestType as laid out by
                // the constants above.
                mySetupPacket.RequestType = DIR_DEVICE_TO_HOST | TYPE_STANDARD | RECIPIENT_ENDPOINT;
                mySetupPacket.Request = bRequest;
                // All firmware commands should be directed to endpoint 0
                mySetupPacket.Index = 0x00;

                mySetupPacket.Length = Convert.ToUInt16(Length);
                mySetupPacket.Value = 0;

                // Send the Setup Packet
                if (myDevInfo.winUsbHandle != null)
                {
                    // Length sets both wLength in the setup packet and the buffer length passed to
                    // the transfer; the count of bytes moved is discarded.
                    blnSuccess = myWinUsbDevice.DoControlTransfer(myDevInfo.winUsbHandle, ref mySetupPacket, ref dataStage, System.Convert.ToUInt16(Length), ref numBytesTransferred, IntPtr.Zero);
                }
                return blnSuccess;
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Standard host-to-device request to the device recipient (RequestType 0x00), with Value
        /// and Index 0; dataStage is passed by reference only because the transfer call needs it.
        /// </summary>
        internal static bool DoControlWriteTransferStd(byte bRequest, byte[] dataStage, UInt16 Length)
        {
            uint numBytesTransferred = 0;
            UInt16 Index = Convert.ToUInt16(0);
            WinUsbDevice.NativeMethods.WINUSB_SETUP_PACKET mySetupPacket;
            bool blnSuccess = false;
            UInt16 Value = Convert.ToUInt16(0);
            try
            {

                mySetupPacket.RequestType = DIR_HOST_TO_DEVICE | TYPE_STANDARD | RECIPIENT_DEVICE;
                mySetupPacket.Request = bRequest;
                // All firmware commands should be directed to endpoint 0
                mySetupPacket.Index = Index;

                mySetupPacket.Length = Convert.ToUInt16(Length);
                mySetupPacket.Value = Value;

                // Send the Setup Packet
                if (myDevInfo.winUsbHandle != null)
                {
                    blnSuccess = myWinUsbDevice.DoControlTransfer(myDevInfo.winUsbHandle, ref mySetupPacket, ref dataStage, System.Convert.ToUInt16(Length), ref numBytesTransferred, IntPtr.Zero);
                }
                return blnSuccess;
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Vendor-specific device-to-host request with caller-supplied Value and Index. RequestType
        /// is 0x80 | 0x40 | 0x00 = 0xC0. It returns false if no probe is open.
        /// </summary>
        internal static bool DoControlReadTransfer(byte bRequest, ref byte[] dataStage, UInt16 Value, UInt16 Index, UInt16 Length)
        {
            uint numBytesTransferred = 0;
            WinUsbDevice.NativeMethods.WINUSB_SETUP_PACKET mySetupPacket;
            bool blnSuccess = false;

            try
            {

                mySetupPacket.RequestType = DIR_DEVICE_TO_HOST | TYPE_VENDOR | RECIPIENT_DEVICE;
                mySetupPacket.Request = bRequest;
                mySetupPacket.Index = Index;

                mySetupPacket.Length = Convert.ToUInt16(Length);
                mySetupPacket.Value = Value;

                // Send the Setup Packet
                if (myDevInfo.winUsbHandle != null)
                {
                    // Uses the property rather than the field, so a null WinUsbDevice is created
                    // here instead of throwing.
                    blnSuccess = MyWinUsbDevice.DoControlTransfer(myDevInfo.winUsbHandle, ref mySetupPacket, ref dataStage, System.Convert.ToUInt16(Length), ref numBytesTransferred, IntPtr.Zero);
                }
                return blnSuccess;
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Vendor-specific host-to-device request with caller-supplied Value and Index; like the
        /// read form, it returns false if no probe is open.
        /// </summary>
        internal static bool DoControlWriteTransfer(byte bRequest, byte[] dataStage, UInt16 Value, UInt16 Index, UInt16 Length)
        {
            uint numBytesTransferred = 0;
            WinUsbDevice.NativeMethods.WINUSB_SETUP_PACKET mySetupPacket;
            bool blnSuccess = false;

            try
            {


                // 0x40 equals DIR_HOST_TO_DEVICE | TYPE_VENDOR | RECIPIENT_DEVICE.
                mySetupPacket.RequestType = 0x40;
                mySetupPacket.Request = bRequest;
                mySetupPacket.Index = Index;
                mySetupPacket.Length = Convert.ToUInt16(Length);
                mySetupPacket.Value = Value;

                // Send the Setup Packet
                if (myDevInfo.winUsbHandle != null)
                {
                    blnSuccess = MyWinUsbDevice.DoControlTransfer(myDevInfo.winUsbHandle, ref mySetupPacket, ref dataStage, System.Convert.ToUInt16(Length), ref numBytesTransferred, IntPtr.Zero);
                }
                return blnSuccess;

            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Writes to the bulk-out pipe found by EnumeratePipe. With no open probe, success keeps
        /// the caller's value, so callers should set it to false first.
        /// </summary>
        internal static void SendBulk(ref byte[] dataToSend, uint bytesToSend, ref bool success)
        {

            // The transferred count goes to a discarded variable, so a short write is not detected
            // here; success reflects only WriteToDevice.
            uint dummy = 0;

            try
            {

                if (myDevInfo.winUsbHandle != null)
                {
                    myWinUsbDevice.WriteToDevice(myDevInfo.winUsbHandle, myDevInfo.BulkOutPipe, bytesToSend, ref dataToSend, ref dummy, ref success);
                }

            }
            catch (Exception)
            {
                throw;
            }

        }

        /// <summary>
        /// Reads from the bulk-in pipe and counts a short read as failure.
        /// </summary>
        internal static void ReceiveBulk(ref byte[] dataToRead, uint bytesToRead, ref bool success)
        {

            uint numBytesTransferred = 0;


            try
            {

                if (myDevInfo.winUsbHandle != null)
                {
                    myWinUsbDevice.ReadFromDevice(myDevInfo.winUsbHandle, myDevInfo.BulkInPipe, bytesToRead, ref dataToRead, ref numBytesTransferred, ref success);
                }

                // A partial read fails as well: asking for 512 bytes and getting 256 sets success
                // to false. With no open probe the count stays 0, so success turns false for any
                // nonzero request.
                if (!success || (numBytesTransferred != bytesToRead))
                {
                    success = false;

                }

            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Writes to the interrupt-out pipe; like SendBulk, it ignores the transferred count and
        /// leaves success unchanged when no probe is open.
        /// </summary>
        internal static void SendInterrupt(ref byte[] dataToSend, uint bytesToSend, ref bool success)
        {

            uint dummy = 0;

            try
            {

                if (myDevInfo.winUsbHandle != null)
                {
                    myWinUsbDevice.WriteToDevice(myDevInfo.winUsbHandle, myDevInfo.InterruptOutPipe, bytesToSend, ref dataToSend, ref dummy, ref success);
                }

            }
            catch (Exception)
            {
                throw;
            }

        }

        /// <summary>
        /// Reads from the interrupt-in pipe; unlike ReceiveBulk, it does not compare the
        /// transferred count with bytesToRead.
        /// </summary>
        internal static void ReceiveInterrupt(ref byte[] dataToRead, uint bytesToRead, ref bool success)
        {

            uint numBytesTransferred = 0;


            try
            {

                if (myDevInfo.winUsbHandle != null)
                {
                    // The number of bytes read is not returned to the caller, who gets only the
                    // data buffer and success.
                    myWinUsbDevice.ReadFromDevice(myDevInfo.winUsbHandle, myDevInfo.InterruptInPipe, bytesToRead, ref dataToRead, ref numBytesTransferred, ref success);
                }

            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Flushes both input pipes, interrupt first and then bulk; it returns false if no probe is
        /// open.
        /// </summary>
        internal static bool FlushUsbData()
        {

            bool success = false;

            try
            {

                if (myDevInfo.winUsbHandle != null)
                {
                    success = myWinUsbDevice.FlushPipe(myDevInfo.winUsbHandle, myDevInfo.InterruptInPipe);
                    // &= does not short-circuit, so the bulk pipe is flushed even if the interrupt
                    // flush failed, and the result is true only if both succeed.
                    success &= myWinUsbDevice.FlushPipe(myDevInfo.winUsbHandle, myDevInfo.BulkInPipe);
                }
                return success;

            }
            catch (Exception)
            {
                throw;
            }

        }

        /// <summary>
        /// Aborts pending transfers on both input pipes; the second call always runs, and the
        /// result is true only if both succeed.
        /// </summary>
        internal static bool AbortUsbData()
        {

            bool success = false;

            try
            {

                if (myDevInfo.winUsbHandle != null)
                {
                    success = myWinUsbDevice.AbortPipe(myDevInfo.winUsbHandle, myDevInfo.InterruptInPipe);
                    success &= myWinUsbDevice.AbortPipe(myDevInfo.winUsbHandle, myDevInfo.BulkInPipe);
                }
                return success;

            }
            catch (Exception)
            {
                throw;
            }

        }
        /// <summary>
        /// Resets both input pipes in the same order and with the same rule: both calls run, and
        /// true is returned only when both succeed.
        /// </summary>
        internal static bool ResetUsbData()
        {

            bool success = false;

            try
            {

                if (myDevInfo.winUsbHandle != null)
                {
                    success = myWinUsbDevice.ResetPipe(myDevInfo.winUsbHandle, myDevInfo.InterruptInPipe);
                    success &= myWinUsbDevice.ResetPipe(myDevInfo.winUsbHandle, myDevInfo.BulkInPipe);
                }
                return success;

            }
            catch (Exception)
            {
                throw;
            }

        }


        /// <summary>
        /// Checks through WMI whether a device with the matching USB VID and PID is plugged in.
        /// This does not depend on SetupAPI, the WinUSB driver or the state of an open probe.
        /// </summary>
        internal static bool FindFenvarioDevice()
        {
            try
            {
                bool fDevFound = false;

                // Both using blocks dispose the searcher and the result collection even if the
                // scan throws.
                using (System.Management.ManagementObjectSearcher mgt = new System.Management.ManagementObjectSearcher(@"root\CIMV2", "SELECT * FROM Win32_PnPEntity"))
                using (System.Management.ManagementObjectCollection results = mgt.Get())
                {
                    foreach (System.Management.ManagementBaseObject devID in results)
                    {
                        // Case-sensitive substring test on the Plug and Play device ID; the loop
                        // keeps going after a match, and the result is the same either way.
                        if (((System.Management.ManagementObject)(object)devID)["PNPDeviceID"].ToString().Contains(@"USB\VID_1921&PID_00A0"))
                        {
                            fDevFound = true;

                        }

                    }
                }

                // True if any entity matched, false when none did or the query returned no rows.
                return fDevFound;

            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}


#endregion
