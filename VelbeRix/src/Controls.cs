/*
 * Wraps the LanvoVex HWControls type in a thin forwarding layer inside the VelbeRix namespace.
 * HWControlsImpl creates one HWControls object when it is constructed. Some of its methods forward
 * to that stored object, and the rest call static HWControls members directly, which use none of
 * its state. Apart from a few type conversions, HWControlsImpl adds no checks or changes, so
 * results and any exceptions come straight from HWControls. HWPressedHandler stores a
 * button-pressed delegate and exposes it as a parameterless method.
 */
using System;
using IAControls = LanvoVex.Controls;

namespace VelbeRix
{
    namespace Controls
    {
        #region Hardware Controls

        /// <summary>
        /// Each HWControlsImpl owns a separate HWControls object, but its static-forwarding methods
        /// behave the same whichever instance calls them.
        /// </summary>
        public class HWControlsImpl
        {
            /// <summary>
            /// Set only in the constructor and never reassigned, so every instance-level call from
            /// one wrapper reaches the same underlying object.
            /// </summary>
            private IAControls.HWControls self;

            public HWControlsImpl()
            {
                this.self = new IAControls.HWControls();
            }

            public int CompoundAngle
            {
                get
                {
                    IAControls.HWControls hwControls = this.self;
                    return hwControls.CompoundAngle;
                }
            }

            public bool EnableCompound()
            {
                return IAControls.HWControls.EnableCompound();
            }

            public bool DisableCompound()
            {
                return IAControls.HWControls.DisableCompound();
            }

            public bool EnableDoubler()
            {
                return IAControls.HWControls.EnableDoubler();
            }

            public bool DisableDoubler()
            {
                return IAControls.HWControls.DisableDoubler();
            }

            public short GetProbeID()
            {
                return IAControls.HWControls.GetProbeID();
            }

            public void FindMyProbe(int probeIndex)
            {
                IAControls.HWControls ret = this.self;
                ret.FindMyProbe(probeIndex);
            }

            public float GetArrayAngle()
            {
                IAControls.HWControls hwControls = this.self;
                return hwControls.GetArrayAngle();
            }

            public float GetArrayRadius()
            {
                IAControls.HWControls hwControls = this.self;
                return hwControls.GetArrayRadius();
            }

            public float GetArrayWidth()
            {
                IAControls.HWControls hwControls = this.self;
                return hwControls.GetArrayWidth();
            }

            /// <summary>
            /// Passes the requested depth through unchanged and returns whatever
            /// HWControls.ValidDepth gives back, with no clamping or checking done here.
            /// </summary>
            public int ValidDepth(int depth)
            {
                IAControls.HWControls ret = this.self;
                return ret.ValidDepth(depth);
            }

            public bool SetFrequencyAndFocus(byte frequency, byte focus, int steering)
            {
                return IAControls.HWControls.SetFrequencyAndFocus(frequency, focus, steering);
            }

            public uint GetLinesPerArray()
            {
                IAControls.HWControls ret = this.self;
                return ret.GetLinesPerArray();
            }

            public uint GetMaxCfmSamples()
            {
                IAControls.HWControls ret = this.self;
                // The underlying result is converted to uint before it is returned.
                return (uint)ret.GetMaxCfmSamples();
            }

            public byte GetDefaultCfmGain()
            {
                IAControls.HWControls ret = this.self;
                return ret.GetDefaultCfmGain();
            }

            /// <summary>
            /// These are value parameters, so passing them by ref lets HWControls read them, but
            /// any value it writes back only changes these local copies and never reaches the
            /// caller.
            /// </summary>
            public void SetCfmParameters(
                ushort inILASet,
                ushort inoneSideMedianLengthSet,
                ushort inWall_FilterSelectionSet,
                ushort inBP_FilterSelectionSet,
                int inBPGainSet,
                uint inSensSet,
                byte inGainSet,
                double inrangeGainCompensationSet,
                short invertOffsetSet)
            {
                IAControls.HWControls ret = this.self;
                ret.SetCfmParameters(ref inILASet, ref inoneSideMedianLengthSet, ref inWall_FilterSelectionSet,
                    ref inBP_FilterSelectionSet, ref inBPGainSet, ref inSensSet, ref inGainSet, ref inrangeGainCompensationSet,
                    ref invertOffsetSet);
            }

            public void UpdateCfmGain(byte gain)
            {
                IAControls.HWControls ret = this.self;
                ret.UpdateCfmGain(gain);
            }

            public void UpdateCfmPrf(int depth, int pfr, uint numLines)
            {
                IAControls.HWControls.UpdateCfmPrf(depth, pfr, numLines);
            }

            public bool SendHighVoltage(byte voltage, byte voltageCfm)
            {
                return IAControls.HWControls.SendHighVoltage(voltage, voltageCfm);
            }

            public bool EnableHighVoltage()
            {
                return IAControls.HWControls.EnableHighVoltage();
            }

            public bool DisableHighVoltage()
            {
                return IAControls.HWControls.DisableHighVoltage();
            }

            public bool SendDynamic(byte dynamic)
            {
                return IAControls.HWControls.SendDynamic(dynamic);
            }

            /// <summary>
            /// The byte is cast to sbyte before sending, so in the default unchecked context any
            /// value above 127 wraps to a negative one, for example 200 becomes -56.
            /// </summary>
            public bool SendRxTgcGain(byte gain)
            {
                return IAControls.HWControls.SendRxTgcGain((sbyte)gain);
            }

            /// <summary>
            /// Enabling and disabling the hard button go through the stored instance, while
            /// ReadHardButton below is a static call, and this class keeps no button state of its
            /// own.
            /// </summary>
            public void EnableHardButton()
            {
                IAControls.HWControls ret = this.self;
                ret.EnableHardButton();
            }

            public void DisableHardButton()
            {
                IAControls.HWControls ret = this.self;
                ret.DisableHardButton();
            }

            public byte ReadHardButton()
            {
                return IAControls.HWControls.ReadHardButton();
            }

            /// <summary>
            /// The start and stop methods return the static HWControls result directly, and this
            /// class keeps no record of which acquisition mode was started.
            /// </summary>
            public bool StartBmode()
            {
                return IAControls.HWControls.StartBmode();
            }

            public bool StartRFmode()
            {
                return IAControls.HWControls.StartRFmode();
            }

            public bool StartCFMmode()
            {
                return IAControls.HWControls.StartCFMmode();
            }

            public bool StopAcquisition()
            {
                return IAControls.HWControls.StopAcquisition();
            }

            public short GetProbeFrameRate()
            {
                IAControls.HWControls ret = this.self;
                return ret.GetProbeFrameRate();
            }
        }

        /// <summary>
        /// Adapts a HWButtonHandlerPressed delegate to a parameterless void method, the same shape
        /// as NewHardButtonHandler, so PressedHandlerFunction can be used where that delegate type
        /// is expected.
        /// </summary>
        public class HWPressedHandler
        {
            private IAControls.HWControls.HWButtonHandlerPressed _self;

            public HWPressedHandler(IAControls.HWControls.HWButtonHandlerPressed func)
            {
                // A null delegate is rejected up front with an ArgumentException, so
                // PressedHandlerFunction can invoke the stored delegate without checking it first.
                if (func == null)
                    throw new ArgumentException("Expected object of type HWControls::HWButtonHandlerPressed^, "
                    + "got a null pointer instead.", "func");
                this._self = func;
            }

            public void PressedHandlerFunction()
            {
                IAControls.HWControls.HWButtonHandlerPressed funcHolder = this._self;

                // Invokes the stored delegate with a null sender and EventArgs.Empty, so the
                // handler receives neither a source object nor event data.
                funcHolder(null, EventArgs.Empty);
            }
        }

        #endregion
    }
}
