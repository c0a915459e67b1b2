/*
 * USImage members for the cine loop as a video file (frames drawn by the image engine and encoded by
 * the external MPEG encoder that GetMPEGProcess starts, with the voice recording as its sound track)
 * and for playing the voice recording along with the cine loop (MCI waveaudio device).
 */
using System;
using System.Diagnostics;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;

internal unsafe partial class USImage
{
    private int iCineToMPEGConversionTime;

    /// 
    ///  Cine to MPEG member functions
    /// 
    public void SaveCineLoopToMPEG(string filename)
    {
        // the frames of the cine loop, as the cine player shows them
        int frames = m_iLastFrameIdx + 1;
        if (frames <= 0 || bSavingMPEG)
            return;

        bSavingMPEG = true;
        Stopwatch conversionWatch = Stopwatch.StartNew();
        iCurrentMPEGConversionTime = 0;
        int oldFrame = m_iFrameCounter;
        int oldFrameIdx = m_iCurrentFrameIdx;

        procMPEG = GetMPEGProcess();
        string folder = procMPEG.StartInfo.WorkingDirectory;
        Directory.CreateDirectory(folder);

        try
        {
            // draw every frame of the cine loop and keep it as a picture for the encoder
            for (int i = 0; i < frames; i++)
            {
                DrawCineFrame(i);
                using (FileStream stream = File.Create(Path.Combine(folder, string.Format("cine{0:00000}.bmp", i))))
                    GetUpdatedImageBitmap().Save(stream, ImageFormat.Bmp);
                iCurrentMPEGConversionTime = (int)conversionWatch.ElapsedMilliseconds;
            }

            int fps = Module1.GetCineFromFile() ? Module1.GetCineFrameRate() : m_iFPS;
            if (fps <= 0)
                fps = 25;
            string ext = Path.GetExtension(filename).ToLowerInvariant();
            // MPEG-1/2 streams allow only the standard frame rates
            string rate = (ext == ".mpg" || ext == ".mpeg") && fps != 24 && fps != 25 && fps != 30 && fps != 50 && fps != 60 ? " -r 25" : "";

            procMPEG.StartInfo.Arguments = string.Format("-y -loglevel error -framerate {0} -i cine%05d.bmp -vf \"pad=ceil(iw/2)*2:ceil(ih/2)*2\" -pix_fmt yuv420p{1} \"{2}\"",
                fps, rate, Path.GetFullPath(filename));
            procMPEG.Start();
            while (!procMPEG.WaitForExit(100))
            {
                iCurrentMPEGConversionTime = (int)conversionWatch.ElapsedMilliseconds;
            }

            // the sound track: in audio mode, a voice recording saved since this cine was scanned
            if (procMPEG.ExitCode == 0 && bAudioRecorded && Module1.GetAudioMode() && Module1.bSavedAudioBuffer)
            {
                SaveAudioWithMPEG(filename);
            }
        }
        finally
        {
            for (int i = 0; i < frames; i++)
            {
                File.Delete(Path.Combine(folder, string.Format("cine{0:00000}.bmp", i)));
            }
            procMPEG.Dispose();
            procMPEG = null;

            m_iFrameCounter = oldFrame;
            m_iCurrentFrameIdx = oldFrameIdx;
            iCineToMPEGConversionTime = (int)conversionWatch.ElapsedMilliseconds;
            iCurrentMPEGConversionTime = iCineToMPEGConversionTime;
            bSavingMPEG = false;
        }
        GC.KeepAlive(this);
    }

    public int GetCineToMPEGConversionTime()
    {
        return iCineToMPEGConversionTime;
    }

    /// 
    ///  Adds the voice recording to the MPEG file as its sound track
    /// 
    public bool SaveAudioWithMPEG(string filename)
    {
        string audio = Module1.GetAudioRecordingFileName();
        string video = Path.GetFullPath(filename);
        if (!File.Exists(audio) || !File.Exists(video))
            return false;

        string withAudio = Path.Combine(Path.GetDirectoryName(video), "audio_" + Path.GetFileName(video));
        bool saved = false;
        using (Process proc = GetMPEGProcess())
        {
            proc.StartInfo.Arguments = string.Format("-y -loglevel error -i \"{0}\" -i \"{1}\" -map 0:v -map 1:a -c:v copy \"{2}\"", video, audio, withAudio);
            proc.Start();
            proc.WaitForExit();
            saved = proc.ExitCode == 0;
        }
        if (saved)
        {
            File.Delete(video);
            File.Move(withAudio, video);
        }
        GC.KeepAlive(this);
        return saved;
    }

    /// 
    ///  Audio player thread: plays the voice recording each time the cine loop starts over
    /// 
    void PlayingAudioLoop()
    {
        while (true)
        {
            evnAudioEvent.WaitOne();
            if (bPlayingAudio && bAudioRecorded)
            {
                usiPlayAudioRecordingBufferFile();
            }
        }
    }

    uint usiOpenAudioRecordingFile()
    {
        if (!Module1.bAudioOpened)
        {
            Module1.OpenAudioRecordingFileForPlay();
        }
        GC.KeepAlive(this);
        return Module1.dwReturn;
    }

    uint usiPlayAudioRecordingFile()
    {
        Module1.PlayFullAudioRecordingFile();
        GC.KeepAlive(this);
        return Module1.dwReturn;
    }
}
