/*
 * Voice recording of the imaging control through the MCI waveaudio device (record, save, play, pause,
 * resume; the recording is one WAV file beside the MPEG working files), the MCI error report, the
 * customer's (MIDEREN) cine file and the horizontal shot-noise filter used with image enhancement.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using CustomizationLibrary;
using UtilsLibrary;

internal partial class Module1
{
    // MCI alias of the voice recording device
    private const string sAudioDeviceAlias = "usvoice";

    private unsafe static uint SendAudioCommand(string command, out string reply)
    {
        char* buffer = stackalloc char[128];
        buffer[0] = '\0';
        uint result;
        fixed (char* cmd = command)
        {
            result = Module1.mciSendStringW(cmd, buffer, 128u, null);
        }
        reply = new string(buffer);
        return result;
    }

    private static uint SendAudioCommand(string command)
    {
        string reply;
        return SendAudioCommand(command, out reply);
    }

    private unsafe static void OpenedAudioDevice()
    {
        fixed (char* alias = sAudioDeviceAlias)
        {
            Module1.wDeviceID = Module1.mciGetDeviceIDW(alias);
        }
        Module1.bAudioOpened = true;
        SendAudioCommand("set " + sAudioDeviceAlias + " time format milliseconds");
    }

    private static void CloseAudioDevice()
    {
        if (Module1.bAudioOpened)
        {
            Module1.mciSendCommandW(Module1.wDeviceID, 2052u, 2u, 0u);
            Module1.bAudioOpened = false;
        }
        Module1.SetAudioDeviceMode(tagAUDIODEVICEMODE.AUDIO_STOP);
    }

    private static uint GetAudioDeviceLength()
    {
        string reply;
        uint length;
        if (SendAudioCommand("status " + sAudioDeviceAlias + " length", out reply) != 0u || !uint.TryParse(reply, out length))
            return 0u;
        return length;
    }

    internal unsafe static void MCIError(uint error)
    {
        char* text = stackalloc char[256];
        text[0] = '\0';
        Module1.mciGetErrorStringW(error, text, 256u);
        Trace.WriteLine("MCI error " + error + ": " + new string(text));
    }

    // the voice recording file (beside the MPEG working files)
    internal static string GetAudioRecordingFileName()
    {
        using (FileUtilities fileUtil = new FileUtilities())
        {
            string folder = Path.Combine(fileUtil.GetApplicationFolder(), "MPEG");
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, "VoiceRecording.wav");
        }
    }

    // start recording the voice for dwMilliSeconds; returns the time that will be recorded (0 on error)
    internal static uint StartAudioRecording(int dwMilliSeconds)
    {
        CloseAudioDevice();
        Module1.dwReturn = SendAudioCommand("open new type waveaudio alias " + sAudioDeviceAlias);
        if (Module1.dwReturn != 0u)
        {
            Module1.MCIError(Module1.dwReturn);
            return 0u;
        }
        OpenedAudioDevice();

        Module1.dwReturn = SendAudioCommand("record " + sAudioDeviceAlias + " from 0 to " + dwMilliSeconds);
        if (Module1.dwReturn != 0u)
        {
            Module1.MCIError(Module1.dwReturn);
            CloseAudioDevice();
            return 0u;
        }
        Module1.SetAudioDeviceMode(tagAUDIODEVICEMODE.AUDIO_RECORD);
        return (uint)dwMilliSeconds;
    }

    // stop the recording and save it to the WAV file; returns the recorded time in milliseconds
    internal static uint StopAudioRecording()
    {
        if (!Module1.bAudioOpened || Module1.GetAudioDeviceMode() != tagAUDIODEVICEMODE.AUDIO_RECORD)
            return 0u;

        SendAudioCommand("stop " + sAudioDeviceAlias);
        uint length = GetAudioDeviceLength();
        Module1.dwReturn = SendAudioCommand("save " + sAudioDeviceAlias + " \"" + GetAudioRecordingFileName() + "\"");
        if (Module1.dwReturn != 0u)
        {
            Module1.MCIError(Module1.dwReturn);
            length = 0u;
        }
        else
        {
            Module1.bSavedAudioBuffer = true;
        }
        CloseAudioDevice();
        return length;
    }

    // open the voice recording file for playing
    internal static void OpenAudioRecordingFileForPlay()
    {
        if (Module1.GetAudioDeviceMode() == tagAUDIODEVICEMODE.AUDIO_RECORD)
        {
            StopAudioRecording();
        }
        CloseAudioDevice();
        Module1.dwReturn = SendAudioCommand("open \"" + GetAudioRecordingFileName() + "\" type waveaudio alias " + sAudioDeviceAlias);
        if (Module1.dwReturn != 0u)
        {
            Module1.MCIError(Module1.dwReturn);
            return;
        }
        OpenedAudioDevice();
    }

    // play the whole voice recording; returns its length in milliseconds
    internal static uint PlayFullAudioRecordingFile()
    {
        if (!Module1.bAudioOpened || Module1.GetAudioDeviceMode() == tagAUDIODEVICEMODE.AUDIO_RECORD)
        {
            OpenAudioRecordingFileForPlay();
            if (!Module1.bAudioOpened)
                return 0u;
        }

        uint length = GetAudioDeviceLength();
        Module1.dwReturn = SendAudioCommand("play " + sAudioDeviceAlias + " from 0");
        if (Module1.dwReturn != 0u)
        {
            Module1.MCIError(Module1.dwReturn);
            return 0u;
        }
        Module1.SetAudioDeviceMode(tagAUDIODEVICEMODE.AUDIO_PLAY);
        return length;
    }

    internal static void PauseAudioWAVFile()
    {
        if (Module1.bAudioOpened && Module1.GetAudioDeviceMode() == tagAUDIODEVICEMODE.AUDIO_PLAY)
        {
            Module1.dwReturn = SendAudioCommand("pause " + sAudioDeviceAlias);
            Module1.SetAudioDeviceMode(tagAUDIODEVICEMODE.AUDIO_PAUSE);
        }
    }

    internal static void ResumeAudioWAVFile()
    {
        if (Module1.bAudioOpened && Module1.GetAudioDeviceMode() == tagAUDIODEVICEMODE.AUDIO_PAUSE)
        {
            Module1.dwReturn = SendAudioCommand("resume " + sAudioDeviceAlias);
            Module1.SetAudioDeviceMode(tagAUDIODEVICEMODE.AUDIO_PLAY);
        }
    }

    // saves the cine loop for the MIDEREN host: in its session folder, named after its current file,
    // and hands the saved file back to the host through the exchange file
    internal static void SaveCineForMIDEREN()
    {
        using (CustomerMIDEREN mideren = new CustomerMIDEREN())
        {
            string folder = mideren.MIDERENSessionFolderPath;
            if (string.IsNullOrEmpty(folder))
                return;

            string name = mideren.MIDERENCurrentFileName;
            name = string.IsNullOrEmpty(name) ? "Cine" + DateTime.Now.ToString("yyyyMMddHHmmss") : Path.GetFileNameWithoutExtension(name.Replace('\\', '/'));
            string filename = folder.TrimEnd('\\', '/') + "\\" + name + ".cine";

            Module1.SaveCineFile(filename);

            mideren.MIDERENCurrentFileName = filename;
            mideren.WriteMIDERENConfigFile();
        }
    }

    // removes single-vector spikes: each sample becomes the median of itself and its two lateral neighbours
    internal unsafe static void HorizontalShotNoiseFilter(int samples, int lines, byte* data)
    {
        for (int s = 0; s < samples; s++)
        {
            byte previous = data[s];
            for (int v = 1; v < lines - 1; v++)
            {
                byte a = previous, b = data[v * samples + s], c = data[(v + 1) * samples + s];
                previous = b;
                data[v * samples + s] = Math.Max(Math.Min(a, b), Math.Min(Math.Max(a, b), c));
            }
        }
    }
}
