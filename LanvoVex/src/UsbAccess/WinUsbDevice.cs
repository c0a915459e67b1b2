/*
 * Wraps WinUSB calls for one device. GetDeviceHandle opens the device path as a file and
 * initializes a WinUSB interface handle from it. Every other method takes that SafeWinUsbHandle,
 * and most use the file handle only as a null check. QueryUsbPipeInformation consumes the
 * descriptor list that QueryInterfaces fills, and the pipe IDs it returns are what the read,
 * write, flush, abort, reset and policy methods expect. Results come back as bool values or ref
 * parameters, and the class keeps no state between calls. CloseDeviceHandle frees the WinUSB
 * handle before closing the file handle it was created from.
 */
using System.Collections.Generic;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;
using System;
using System.Security.Permissions;

namespace LanvoVex.UsbAccess
{
    internal sealed class WinUsbDevice
    {
        private const int ERROR_SUCCESS = 0;
        private const int ERROR_NO_MORE_ITEMS = 259;
        private const int MAXINTERFACE = 10;

        /// <summary>
        /// SafeHandle subclass that owns the WinUSB interface handle. IsInvalid treats both 0 and
        /// -1 as no handle, and the runtime calls ReleaseHandle only while IsInvalid is false.
        /// </summary>
        [SecurityPermission(SecurityAction.InheritanceDemand, UnmanagedCode = true)]
        [SecurityPermission(SecurityAction.Demand, UnmanagedCode = true)]
        internal class SafeWinUsbHandle : SafeHandleZeroOrMinusOneIsInvalid
        {
            /// <summary>
            /// ownsHandle is true, so disposal or finalization frees the native handle. The handle
            /// field is zero after construction, so the object reads as invalid until
            /// WinUsb_Initialize fills it through the ref.
            /// </summary>
            internal SafeWinUsbHandle() : base(true)
            {
                SetHandle(handle);
                handle = System.IntPtr.Zero;
            }

            [ReliabilityContract(Consistency.WillNotCorruptState, Cer.MayFail)]
            protected override bool ReleaseHandle()
            {
                // Frees through the raw pointer, which is why the WinUsb_Free import takes nint
                // rather than the wrapper.
                bool released = NativeMethods.WinUsb_Free(handle);
                // Zeroing after the free makes IsInvalid true, so a later Dispose or finalizer
                // skips ReleaseHandle and WinUsb_Free is not called twice on the same value.
                if (!IsInvalid)
                {
                    handle = System.IntPtr.Zero;
                }
                return released;
            }

            /// <summary>
            /// Lets CloseDeviceHandle free the native handle early without disposing the wrapper.
            /// Afterwards the object reports IsInvalid and GetHandle throws.
            /// </summary>
            public bool ReleaseWinUsbHandle()
            {
                return ReleaseHandle();
            }

            public override bool IsInvalid
            {
                get
                {
                    if (handle == System.IntPtr.Zero)
                        return true;
                    else if (handle == new IntPtr(-1))
                        return true;
                    return false;
                }
            }

            /// <summary>
            /// Hands out the raw pointer only while it is valid, so callers never receive 0 or -1.
            /// </summary>
            public IntPtr GetHandle()
            {
                if (IsInvalid)
                    throw new Exception("The handle is invalid.");
                return handle;
            }
        }

        /// <summary>
        /// winUsbHandle must be non-null, since IsInvalid is read on it first. The WinUSB handle is
        /// freed before the file handle is closed because it was initialized from that file.
        /// deviceHandle is set to null so a later GetDeviceHandle opens the path again rather than
        /// returning true for a closed handle. winUsbHandle stays behind as an invalid wrapper.
        /// </summary>
        internal void CloseDeviceHandle(ref SafeFileHandle deviceHandle, ref SafeWinUsbHandle winUsbHandle)
        {
            try
            {
                if (!winUsbHandle.IsInvalid)
                {
                    winUsbHandle.ReleaseWinUsbHandle();
                }
                if (deviceHandle != null)
                {
                    if (!deviceHandle.IsInvalid)
                    {
                        deviceHandle.Close();
                        deviceHandle = null;

                    }
                }
            }
            catch (Exception)
            {
                // Rethrows unchanged, keeping the original stack trace; the same pattern recurs in
                // the methods below.
                throw;
            }
        }

        internal bool DoControlTransfer(SafeWinUsbHandle Handle, ref NativeMethods.WINUSB_SETUP_PACKET setupPacket, ref byte[] dataStage, uint Length, ref uint bytesReturned, System.IntPtr POverlapped)
        {
            try
            {
                // Transfer on control pipe.     

                bool success;
                // Length goes through Convert.ToUInt16, so a value above 65535 throws
                // OverflowException before any transfer: 70000 fails, 512 passes. dataStage must
                // hold at least Length bytes, and bytesReturned receives the count actually moved.
                success = NativeMethods.WinUsb_ControlTransfer(Handle, setupPacket, dataStage, Convert.ToUInt16(Length), ref bytesReturned, System.IntPtr.Zero);

                return success;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Opens only when DeviceHandle is null. A non-null handle returns true at once and leaves
        /// winUsbHandle untouched, even if an earlier initialization failed. When WinUsb_Initialize
        /// fails, the opened file handle stays in DeviceHandle for the caller to close through
        /// CloseDeviceHandle.
        /// </summary>
        internal bool GetDeviceHandle(string devicePathName, ref SafeFileHandle DeviceHandle, ref SafeWinUsbHandle winUsbHandle)
        {
            try
            {
                if (DeviceHandle == null)
                {
                    // Requests read and write access, shared read and write, opening of an
                    // existing device, and overlapped I/O with normal attributes; WinUSB requires
                    // a file opened for overlapped I/O.
                    DeviceHandle = FileIO.NativeMethods.CreateFile(devicePathName, 0xC0000000, 3, System.IntPtr.Zero, 3, 0x40000000 | 0x80, 0);

                    if (DeviceHandle.IsInvalid != true)
                    {
                        // The fresh wrapper holds no handle yet; WinUsb_Initialize writes the
                        // native interface handle into it.
                        winUsbHandle = new SafeWinUsbHandle();

                        if (NativeMethods.WinUsb_Initialize(DeviceHandle, ref winUsbHandle))
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }

                    else
                    {
                        DeviceHandle = null;
                        return false;
                    }

                }

                return true;
            }

            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Tries alternate-setting numbers 0 through Limit-1 on the interface behind winUsbHandle
        /// and stops at the first one WinUSB rejects. Count is therefore the number of consecutive
        /// settings found, capped at Limit. Example: Limit 10 with settings 0 and 1 present gives
        /// two entries and Count 2. Returns true even when nothing is found. Only a null
        /// DeviceHandle gives false, and then Count and the list keep their previous values.
        /// </summary>
        internal bool QueryInterfaces(int Limit, SafeFileHandle DeviceHandle, SafeWinUsbHandle winUsbHandle, ref int Count, ref List<NativeMethods.USB_INTERFACE_DESCRIPTOR> listInterfaceDescriptors)
        {
            // One struct is reused for every query; Add stores a copy, so each list entry keeps
            // its own values.
            NativeMethods.USB_INTERFACE_DESCRIPTOR UsbAltInterfaceDescriptor = new NativeMethods.USB_INTERFACE_DESCRIPTOR();

            if (DeviceHandle == null)
            {
                return false;
            }
            Count = 0;

            listInterfaceDescriptors = new List<NativeMethods.USB_INTERFACE_DESCRIPTOR>();
            listInterfaceDescriptors.Clear();

            for (Byte IdxInterface = 0; IdxInterface < (int)Limit; IdxInterface++)
            {
                if (!NativeMethods.WinUsb_QueryInterfaceSettings(winUsbHandle, IdxInterface, ref UsbAltInterfaceDescriptor))
                    break;
                listInterfaceDescriptors.Add(UsbAltInterfaceDescriptor);
            }
            Count = listInterfaceDescriptors.Count;

            return true;
        }

        /// <summary>
        /// Reads a single alternate setting, so the list ends with zero or one entry. The method
        /// returns true even when the query fails, so success shows only in the list count. The
        /// cast truncates InterfaceNumber to a byte.
        /// </summary>
        internal bool QueryInterfaceSettings(int InterfaceNumber, SafeFileHandle DeviceHandle, SafeWinUsbHandle winUsbHandle, ref List<NativeMethods.USB_INTERFACE_DESCRIPTOR> listInterfaceDescriptors)
        {
            NativeMethods.USB_INTERFACE_DESCRIPTOR UsbAltInterfaceDescriptor = new NativeMethods.USB_INTERFACE_DESCRIPTOR();

            if (DeviceHandle == null)
            {
                return false;
            }

            listInterfaceDescriptors = new List<NativeMethods.USB_INTERFACE_DESCRIPTOR>();
            listInterfaceDescriptors.Clear();

            if (NativeMethods.WinUsb_QueryInterfaceSettings(winUsbHandle, (byte)InterfaceNumber, ref UsbAltInterfaceDescriptor))
            {
                listInterfaceDescriptors.Add(UsbAltInterfaceDescriptor);
            }

            return true;
        }

        /// <summary>
        /// Requests the standard device descriptor at index 0 with language 0x0409, sized by
        /// Marshal.SizeOf at 18 bytes. The native result is not inspected, so after a failed
        /// request the zero-initialized struct comes back and the getters below return 0.
        /// </summary>
        private NativeMethods.USB_DEVICE_DESCRIPTOR GetDeviceDescriptor(SafeWinUsbHandle winUsbHandle)
        {
            NativeMethods.USB_DEVICE_DESCRIPTOR UsbDeviceDescriptor = new NativeMethods.USB_DEVICE_DESCRIPTOR();

            uint PBytesReturned = 0;
            uint maValueLength;

            maValueLength = (uint)Marshal.SizeOf(typeof(NativeMethods.USB_DEVICE_DESCRIPTOR));

            NativeMethods.WinUsb_GetDescriptor(winUsbHandle, (Byte)NativeMethods.DEVICE_DESCRIPTOR_TYPE.USB_DEVICE_DESCRIPTOR_TYPE, 0, 0x0409, ref UsbDeviceDescriptor, maValueLength, ref PBytesReturned);

            return UsbDeviceDescriptor;
        }

        /// <summary>
        /// Each getter sends its own descriptor request, so reading vendor, product and revision
        /// costs three round trips to the device.
        /// </summary>
        internal UInt16 GetVid(SafeWinUsbHandle winUsbHandle)
        {
            NativeMethods.USB_DEVICE_DESCRIPTOR descriptor = GetDeviceDescriptor(winUsbHandle);
            return descriptor.idVendor;
        }
        internal UInt16 GetPid(SafeWinUsbHandle winUsbHandle)
        {
            NativeMethods.USB_DEVICE_DESCRIPTOR descriptor = GetDeviceDescriptor(winUsbHandle);
            return descriptor.idProduct;
        }
        internal UInt16 GetbcdDevice(SafeWinUsbHandle winUsbHandle)
        {
            NativeMethods.USB_DEVICE_DESCRIPTOR descriptor = GetDeviceDescriptor(winUsbHandle);
            return descriptor.bcdDevice;
        }

        /// <summary>
        /// Queries pipe bIndexEndpoints on alternate setting 0 only, copies its ID, type and
        /// maximum packet size out, then sets two policies on that pipe. The query result is
        /// ignored. If the query fails, the preset values remain: the caller gets a control pipe
        /// with ID 0 and size 0, and the policies go to pipe 0. Returns false only for a null
        /// DeviceHandle, and policy failures are not reported.
        /// </summary>
        internal bool GetPipeInfo(SafeFileHandle DeviceHandle, SafeWinUsbHandle winUsbHandle, ref Byte mypipe, ref NativeMethods.USBD_PIPE_TYPE mypipetype, ref UInt16 mypipesize, Byte bIndexEndpoints)
        {
            if (DeviceHandle == null)
            {
                return false;
            }

            NativeMethods.WINUSB_PIPE_INFORMATION PipeInformation = new NativeMethods.WINUSB_PIPE_INFORMATION();
            uint UDeviceSpeed = 1000;
            _ = new byte[1];

            try
            {
                PipeInformation.PipeType = NativeMethods.USBD_PIPE_TYPE.UsbdPipeTypeControl;
                PipeInformation.PipeId = 0;
                PipeInformation.MaximumPacketSize = 0;
                PipeInformation.Interval = 0;
                NativeMethods.WinUsb_QueryPipe(winUsbHandle, 0, Convert.ToByte(bIndexEndpoints), ref PipeInformation);

                mypipe = PipeInformation.PipeId;
                mypipesize = PipeInformation.MaximumPacketSize;
                mypipetype = PipeInformation.PipeType;

                // Convert.ToByte(false) is 0, so IGNORE_SHORT_PACKETS is switched off through the
                // one-byte overload.
                SetPipePolicy(winUsbHandle, mypipe, Convert.ToUInt32(NativeMethods.POLICY_TYPE.IGNORE_SHORT_PACKETS), Convert.ToByte(false));

                // UDeviceSpeed holds 1000 and is passed through the four-byte overload as
                // PIPE_TRANSFER_TIMEOUT. WinUSB reads that value in milliseconds, so a transfer on
                // this pipe gives up after one second.
                SetPipePolicy(winUsbHandle, mypipe, Convert.ToUInt32(NativeMethods.POLICY_TYPE.PIPE_TRANSFER_TIMEOUT), UDeviceSpeed);

            }
            catch (Exception)
            {
                throw;
            }
            return true;
        }

        /// <summary>
        /// Interface serves both as the index into listInterfaceDescriptors and as the alternate
        /// setting passed to WinUsb_QueryPipe. The list must therefore be ordered by setting
        /// number, as QueryInterfaces builds it. mylistpipeinfo must already be non-null, because
        /// it is cleared, not replaced. A negative Interface passes the bound check and then throws
        /// from the list indexer.
        /// </summary>
        internal bool QueryUsbPipeInformation(SafeFileHandle DeviceHandle, SafeWinUsbHandle winUsbHandle, int Interface, List<NativeMethods.USB_INTERFACE_DESCRIPTOR> listInterfaceDescriptors, ref List<NativeMethods.WINUSB_PIPE_INFORMATION> mylistpipeinfo, ref int Count)
        {
            NativeMethods.WINUSB_PIPE_INFORMATION PipeInformation = new NativeMethods.WINUSB_PIPE_INFORMATION();

            if (DeviceHandle == null)
            {
                return false;
            }
            if (Interface >= listInterfaceDescriptors.Count)
            {
                return false;
            }
            Count = 0;
            mylistpipeinfo.Clear();

            // Pipe indexes run from 0 to bNumEndpoints-1 of the chosen setting. The first failed
            // query ends the loop, so Count can be smaller than bNumEndpoints.
            for (Byte IdxHostPipe = 0; IdxHostPipe < listInterfaceDescriptors[Interface].bNumEndpoints; IdxHostPipe++)
            {
                if (!NativeMethods.WinUsb_QueryPipe(winUsbHandle, (Byte)Interface, IdxHostPipe, ref PipeInformation))
                    break;
                mylistpipeinfo.Add(PipeInformation);
            }
            Count = mylistpipeinfo.Count;

            return true;
        }

        /// <summary>
        /// Asks for the DEVICE_SPEED information type into a one-byte buffer. On success the byte
        /// is widened into DeviceSpeed, with values as in USB_DEVICE_SPEED. On failure DeviceSpeed
        /// keeps its previous value.
        /// </summary>
        internal bool QueryDeviceSpeed(SafeFileHandle DeviceHandle, SafeWinUsbHandle winUsbHandle, ref uint DeviceSpeed)
        {

            uint BufferLength = 1;
            Byte[] Buffer = new Byte[1];
            bool Success;

            // Buffer[0] is passed by ref so the native call writes straight into the array
            // element; BufferLength 1 tells it only one byte is available.
            Success = NativeMethods.WinUsb_QueryDeviceInformation(winUsbHandle, NativeMethods.DEVICE_SPEED, ref BufferLength, ref Buffer[0]);
            if (Success)
                DeviceSpeed = Convert.ToUInt32(Buffer[0]);

            return Success;
        }

        /// <summary>
        /// Blocking read with no OVERLAPPED: it returns when the transfer completes, fails, or
        /// reaches any pipe timeout, such as the one GetPipeInfo sets. bytesToRead must not exceed
        /// buffer.Length, since the native call writes up to that many bytes into the pinned array.
        /// bytesRead gets the count actually received, which can be below bytesToRead.
        /// </summary>
        internal void ReadFromDevice(SafeWinUsbHandle winUsbHandle, Byte pipeID, uint bytesToRead, ref Byte[] buffer, ref uint bytesRead, ref Boolean success)
        {
            try
            {
                success = NativeMethods.WinUsb_ReadPipe(winUsbHandle, pipeID, buffer, bytesToRead, ref bytesRead, IntPtr.Zero);

            }
            catch (Exception)
            {
                throw;
            }

        }

        /// <summary>
        /// Blocking write of the first bytesToWrite bytes of buffer to pipeID. bytesWritten
        /// receives the count sent and success the native result; the Win32 error is available
        /// through Marshal.GetLastWin32Error.
        /// </summary>
        internal void WriteToDevice(SafeWinUsbHandle winUsbHandle, Byte pipeID, uint bytesToWrite, ref Byte[] buffer, ref uint bytesWritten, ref Boolean success)
        {
            try
            {
                success = NativeMethods.WinUsb_WritePipe(winUsbHandle, pipeID, buffer, bytesToWrite, ref bytesWritten, IntPtr.Zero);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Discards data WinUSB has already buffered from the device on this pipe.
        /// </summary>
        internal bool FlushPipe(SafeWinUsbHandle winUsbHandle, Byte pipeId)
        {
            try
            {
                return NativeMethods.WinUsb_FlushPipe(winUsbHandle, pipeId);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Cancels transfers still pending on the pipe; a blocked read or write on another thread
        /// then completes with failure.
        /// </summary>
        internal bool AbortPipe(SafeWinUsbHandle winUsbHandle, Byte pipeId)
        {
            try
            {
                return NativeMethods.WinUsb_AbortPipe(winUsbHandle, pipeId);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Clears a stall on the pipe and resets its data toggle, after which transfers can resume.
        /// </summary>
        internal bool ResetPipe(SafeWinUsbHandle winUsbHandle, Byte pipeId)
        {
            try
            {
                return NativeMethods.WinUsb_ResetPipe(winUsbHandle, pipeId);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// The value length must match what the policy expects. This overload sends one byte, for
        /// on/off policies such as IGNORE_SHORT_PACKETS or AUTO_CLEAR_STALL.
        /// </summary>
        internal bool SetPipePolicy(SafeWinUsbHandle winUsbHandle, Byte pipeId, uint policyType, Byte value)
        {
            try
            {
                return NativeMethods.WinUsb_SetPipePolicy(winUsbHandle, pipeId, policyType, 1, ref value);
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Sends four bytes, as PIPE_TRANSFER_TIMEOUT expects, and reaches the same native function
        /// through the WinUsb_SetPipePolicy1 alias.
        /// </summary>
        internal bool SetPipePolicy(SafeWinUsbHandle winUsbHandle, Byte pipeId, uint policyType, uint value)
        {
            try
            {
                return NativeMethods.WinUsb_SetPipePolicy1(winUsbHandle, pipeId, policyType, 4, ref value);
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Bit 7 of an endpoint address marks IN. For 0x81, 0x81 &amp; 0x80 is 0x80, so the result
        /// is true; 0x02 gives 0 and false.
        /// </summary>
        internal bool UsbEndpointDirectionIn(int addr)
        {
            try
            {
                if ((addr & NativeMethods.USB_ENDPOINT_DIRECTION_MASK) == NativeMethods.USB_ENDPOINT_DIRECTION_MASK)
                {
                    return true;
                }
                else
                {
                    return false;
                }

            }
            catch (Exception)
            {
                throw;
            }

        }
        /// <summary>
        /// Mirrors UsbEndpointDirectionIn: for any address exactly one of the two returns true.
        /// </summary>
        internal bool UsbEndpointDirectionOut(int addr)
        {
            try
            {
                if ((addr & NativeMethods.USB_ENDPOINT_DIRECTION_MASK) == 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                throw;
            }

        }

        /// <summary>
        /// P/Invoke declarations for winusb.dll. SetLastError = true keeps each failed call's Win32
        /// error for Marshal.GetLastWin32Error.
        /// </summary>
        internal static class NativeMethods
        {
            /// <summary>
            /// Information type for WinUsb_QueryDeviceInformation that selects the device speed.
            /// </summary>
            internal const UInt32 DEVICE_SPEED = 1;

            internal const Byte USB_ENDPOINT_DIRECTION_MASK = 0x80;

            /// <summary>
            /// Standard USB descriptor type codes; only the device type is requested here.
            /// </summary>
            internal enum DEVICE_DESCRIPTOR_TYPE
            {
                USB_DEVICE_DESCRIPTOR_TYPE = 0x01,
                USB_CONFIGURATION_DESCRIPTOR_TYPE = 0x02,
                USB_STRING_DESCRIPTOR_TYPE = 0x03,
                USB_INTERFACE_DESCRIPTOR_TYPE = 0x04,
                USB_ENDPOINT_DESCRIPTOR_TYPE = 0x05,
            }

            /// <summary>
            /// Policy IDs for WinUsb_SetPipePolicy. The on/off policies take a one-byte value and
            /// PIPE_TRANSFER_TIMEOUT a four-byte one.
            /// </summary>
            internal enum POLICY_TYPE
            {
                SHORT_PACKET_TERMINATE = 0x01,
                AUTO_CLEAR_STALL = 0x02,
                PIPE_TRANSFER_TIMEOUT = 0x03,
                IGNORE_SHORT_PACKETS = 0x04,
                ALLOW_PARTIAL_READS = 0x05,
                AUTO_FLUSH = 0x06,
                RAW_IO = 0x07
            }

            
            internal struct USBD_ISO_PACKET_DESCRIPTOR
            {
                public UInt32 Offset;
                public UInt32 Length;
                public UInt32 Status;
            }

            /// <summary>
            /// Declaration order gives Control 0 through Interrupt 3, matching the native
            /// enumeration that WinUsb_QueryPipe writes.
            /// </summary>
            internal enum USBD_PIPE_TYPE
            {
                UsbdPipeTypeControl,
                UsbdPipeTypeIsochronous,
                UsbdPipeTypeBulk,
                UsbdPipeTypeInterrupt
            }

            internal struct USB_CONFIGURATION_DESCRIPTOR
            {
                public Byte bLength;
                public Byte bDescriptorType;
                public UInt16 wTotalLength;
                public Byte bNumInterfaces;
                public Byte bConfigurationValue;
                public Byte iConfiguration;
                public Byte bmAttributes;
                public Byte MaxPower;
            }

            /// <summary>
            /// Fields follow the standard device descriptor in wire order. The packed size is 18
            /// bytes, which GetDeviceDescriptor passes as the request length.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, Pack = 1)]
            internal struct USB_DEVICE_DESCRIPTOR
            {
                public Byte bLength;
                public Byte bDescriptorType;
                public UInt16 bcdUSB;
                public Byte bDeviceClass;
                public Byte bDeviceSubClass;
                public Byte bDeviceProtocol;
                public Byte bMaxPacketSize0;
                public UInt16 idVendor;
                public UInt16 idProduct;
                public UInt16 bcdDevice;
                public Byte iManufacturer;
                public Byte iProduct;
                public Byte iSerialNumber;
                public Byte bNumConfigurations;
            }

            /// <summary>
            /// Values as QueryDeviceSpeed receives them: 1 low, 2 full, 3 high.
            /// </summary>
            internal enum USB_DEVICE_SPEED
            {
                UsbLowSpeed = 1,
                UsbFullSpeed,
                UsbHighSpeed
            }

            /// <summary>
            /// All fields are bytes, so the marshaled size is the 9-byte standard interface
            /// descriptor with no padding.
            /// </summary>
            internal struct USB_INTERFACE_DESCRIPTOR
            {
                public Byte bLength;
                public Byte bDescriptorType;
                public Byte bInterfaceNumber;
                public Byte bAlternateSetting;
                public Byte bNumEndpoints;
                public Byte bInterfaceClass;
                public Byte bInterfaceSubClass;
                public Byte bInterfaceProtocol;
                public Byte iInterface;
            }

            /// <summary>
            /// Default sequential layout stores the enum in four bytes, then PipeId at offset 4,
            /// MaximumPacketSize at 6 and Interval at 8.
            /// </summary>
            internal struct WINUSB_PIPE_INFORMATION
            {
                public USBD_PIPE_TYPE PipeType;
                public Byte PipeId;
                public UInt16 MaximumPacketSize;
                public Byte Interval;
            }

            /// <summary>
            /// Pack = 1 yields the 8-byte USB setup packet: request type and request bytes, then
            /// value, index and data-stage length.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, Pack = 1)]
            internal struct WINUSB_SETUP_PACKET
            {
                public Byte RequestType;
                public Byte Request;
                public UInt16 Value;
                public UInt16 Index;
                public UInt16 Length;
            }

            /// <summary>
            /// The setup packet is passed by value, so each call copies its 8 bytes.
            /// </summary>
            [DllImport("winusb.dll", CharSet = CharSet.Auto, SetLastError = true)]
            internal static extern bool WinUsb_ControlTransfer(SafeWinUsbHandle InterfaceHandle, WINUSB_SETUP_PACKET SetupPacket, byte[] Buffer, uint BufferLength, ref uint LengthTransferred, nint Overlapped);

            /// <summary>
            /// Takes the raw pointer because ReleaseHandle calls it on the wrapper's own handle
            /// field.
            /// </summary>
            [DllImport("winusb.dll", CharSet = CharSet.Auto, SetLastError = true)]
            internal static extern bool WinUsb_Free(nint InterfaceHandle);

            /// <summary>
            /// The SafeWinUsbHandle is passed by ref and receives the interface handle the native
            /// call creates.
            /// </summary>
            [DllImport("winusb.dll", CharSet = CharSet.Auto, SetLastError = true)]
            internal static extern bool WinUsb_Initialize(SafeFileHandle DeviceHandle, ref SafeWinUsbHandle InterfaceHandle);

            [DllImport("winusb.dll", CharSet = CharSet.Auto, SetLastError = true)]
            internal static extern bool WinUsb_QueryDeviceInformation(SafeWinUsbHandle InterfaceHandle, uint InformationType, ref uint BufferLength, ref byte Buffer);

            [DllImport("winusb.dll", CharSet = CharSet.Auto, SetLastError = true)]
            internal static extern bool WinUsb_QueryInterfaceSettings(SafeWinUsbHandle InterfaceHandle, byte AlternateInterfaceNumber, ref USB_INTERFACE_DESCRIPTOR UsbAltInterfaceDescriptor);

            [DllImport("winusb.dll", CharSet = CharSet.Auto, SetLastError = true)]
            internal static extern bool WinUsb_QueryPipe(SafeWinUsbHandle InterfaceHandle, byte AlternateInterfaceNumber, byte PipeIndex, ref WINUSB_PIPE_INFORMATION PipeInformation);

            /// <summary>
            /// The isochronous imports operate on the buffer handle that WinUsb_RegisterIsochBuffer
            /// returns, and WinUsb_UnregisterIsochBuffer releases that handle.
            /// </summary>
            [DllImport("winusb.dll", CharSet = CharSet.Auto, SetLastError = true)]
            internal static extern bool WinUsb_ReadIsochPipeAsap(nint BufferHandle, uint Offset, uint Length, bool ContinueStream, uint NumberOfPackets, ref USBD_ISO_PACKET_DESCRIPTOR IsoPacketDescriptors, nint Overlapped);

            [DllImport("winusb.dll", CharSet = CharSet.Auto, SetLastError = true)]
            internal static extern bool WinUsb_ReadPipe(SafeWinUsbHandle InterfaceHandle, byte PipeID, byte[] Buffer, uint BufferLength, ref uint LengthTransferred, nint Overlapped);

            [DllImport("winusb.dll", CharSet = CharSet.Auto, SetLastError = true)]
            internal static extern bool WinUsb_RegisterIsochBuffer(SafeWinUsbHandle InterfaceHandle, byte PipeID, byte[] Buffer, uint BufferLength, out nint BufferHandle);

            [DllImport("winusb.dll", CharSet = CharSet.Auto, SetLastError = true)]
            internal static extern bool WinUsb_SetCurrentAlternateSetting(SafeWinUsbHandle InterfaceHandle, byte AlternateSetting);

            /// <summary>
            /// This import and the one after it share the entry point WinUsb_SetPipePolicy and
            /// differ only in the by-ref value type, one byte or four. Each SetPipePolicy overload
            /// passes the matching ValueLength.
            /// </summary>
            [DllImport("winusb.dll", CharSet = CharSet.Auto, SetLastError = true)]
            internal static extern bool WinUsb_SetPipePolicy(SafeWinUsbHandle InterfaceHandle, byte PipeID, uint PolicyType, uint ValueLength, ref byte Value);
            [DllImport("winusb.dll", EntryPoint = "WinUsb_SetPipePolicy", CharSet = CharSet.Auto, SetLastError = true)]
            internal static extern bool WinUsb_SetPipePolicy1(SafeWinUsbHandle InterfaceHandle, byte PipeID, uint PolicyType, uint ValueLength, ref uint Value);

            [DllImport("winusb.dll", CharSet = CharSet.Auto, SetLastError = true)]
            internal static extern bool WinUsb_UnregisterIsochBuffer(nint BufferHandle);

            [DllImport("winusb.dll", CharSet = CharSet.Auto, SetLastError = true)]
            internal static extern bool WinUsb_WriteIsochPipeAsap(nint BufferHandle, uint Offset, uint Length, bool ContinueStream, nint Overlapped);

            [DllImport("winusb.dll", CharSet = CharSet.Auto, SetLastError = true)]
            internal static extern bool WinUsb_WritePipe(SafeWinUsbHandle InterfaceHandle, byte PipeID, byte[] Buffer, uint BufferLength, ref uint LengthTransferred, nint Overlapped);

            [DllImport("winusb.dll", CharSet = CharSet.Auto, SetLastError = true)]
            internal static extern bool WinUsb_FlushPipe(SafeWinUsbHandle InterfaceHandle, byte PipeID);

            [DllImport("winusb.dll", CharSet = CharSet.Auto, SetLastError = true)]
            internal static extern bool WinUsb_AbortPipe(SafeWinUsbHandle InterfaceHandle, byte PipeID);

            [DllImport("winusb.dll", CharSet = CharSet.Auto, SetLastError = true)]
            internal static extern bool WinUsb_ResetPipe(SafeWinUsbHandle InterfaceHandle, byte PipeID);

            /// <summary>
            /// Typed for a device descriptor only. ValueLength limits how much the native call
            /// writes into the struct, and Value receives the byte count returned.
            /// </summary>
            [DllImport("winusb.dll", CharSet = CharSet.Auto, SetLastError = true)]
            internal static extern bool WinUsb_GetDescriptor(SafeWinUsbHandle InterfaceHandle, byte DescriptorType, byte Index, ushort LanguageID, ref USB_DEVICE_DESCRIPTOR UsbDeviceDescriptor, uint ValueLength, ref uint Value);
        }
    }
}
