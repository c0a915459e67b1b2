/*
 * Saves and loads raw single-frame files and cine files in a binary layout. WriteImageFileHeader
 * writes probe, gain, orientation and buffer-size settings in a fixed order, and
 * ReadImageFileHeader must mirror that order field for field. Frame bytes follow, copied through
 * managed arrays. Loading refuses a file whose stored buffer sizes differ from the current
 * MAX_VECTORS, MAX_SAMPLES and CFM_IMAGE_BUFFER_SIZE; for cines it also checks the stream length
 * before touching the cine buffers. After a successful load, the Module1 source flags are switched
 * and PrepareFileImageDisplay rebuilds the layout and LUT from the file's settings.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

/// 
///  Raw image (.bs) and cine files: a header with the probe and image settings,
///  then the raw frames (vectors x samples, as in the cine buffer) and their CFM frames
/// 
internal unsafe partial class USImage
{
    /// <summary>
    /// BinaryWriter takes each field's width from the argument's static type, and the reader uses
    /// matching reads. Changing a getter's return type therefore shifts every later field, unless
    /// ReadImageFileHeader changes with it.
    /// </summary>
    void WriteImageFileHeader(BinaryWriter writer)
    {
        writer.Write(Module1.prbGetProbeID(Module1.GetProbeIndex()));
        writer.Write(Module1.GetCurrentProbeName());
        writer.Write(Module1.prbGetDepth());
        writer.Write(Module1.prbGetProbeCurrentFrequency());
        writer.Write(Module1.GetProbeIntensity());
        writer.Write(Module1.GetProbeContrast());
        writer.Write(Module1.iNearFieldGain);
        writer.Write(Module1.iMidFieldGain);
        writer.Write(Module1.iFarFieldGain);
        // Written as a float so that it matches the ReadSingle in ReadImageFileHeader.
        writer.Write((float)Module1.prbGetHighVoltage());
        writer.Write(m_bImgHorizontalLeftReference);
        writer.Write(m_bImgVerticalUpReference);
        writer.Write(GetCFM());
        // These three sizes let ReadImageFileHeader refuse frames laid out for different buffers.
        writer.Write(MAX_VECTORS);
        writer.Write(MAX_SAMPLES);
        writer.Write(CFM_IMAGE_BUFFER_SIZE);
    }

    // reads the header into the "file" values of Module1; false when the frames do not fit this probe's buffers
    bool ReadImageFileHeader(BinaryReader reader, out bool cfm)
    {
        SetImageProbeID(reader.ReadInt16());
        Module1.sFileProbeName = reader.ReadString();
        Module1.SetFileDepth(reader.ReadInt32());
        Module1.fFileFrequency = reader.ReadSingle();
        Module1.SetImageIntensity(reader.ReadInt32());
        Module1.SetImageContrast(reader.ReadInt32());
        Module1.iFileNearFieldGain = reader.ReadInt32();
        Module1.iFileMidFieldGain = reader.ReadInt32();
        Module1.iFileFarFieldGain = reader.ReadInt32();
        Module1.SetImageVoltage(reader.ReadSingle());
        m_bFileImgHorizontalLeftReference = reader.ReadBoolean();
        m_bFileImgVerticalUpReference = reader.ReadBoolean();
        cfm = reader.ReadBoolean();
        int vectors = reader.ReadInt32();
        int samples = reader.ReadInt32();
        int cfmsize = reader.ReadInt32();
        // This runs before the size check, so it takes effect even when false is returned.
        SetFileAcquisitionLines((uint)vectors);

        return vectors == MAX_VECTORS && samples == MAX_SAMPLES && cfmsize == CFM_IMAGE_BUFFER_SIZE;
    }

    void WriteFrame(BinaryWriter writer, byte* frame, int size)
    {
        // BinaryWriter writes managed arrays, so the native frame is first copied into one of
        // exactly size bytes.
        byte[] data = new byte[size];
        fixed (byte* dst = data)
        {
            CopyBufferToBuffer(frame, dst, size);
        }
        writer.Write(data);
    }

    void ReadFrame(BinaryReader reader, byte* frame, int size)
    {
        // At end of stream ReadBytes can return fewer bytes; only those are copied, and the rest
        // of the frame keeps its earlier contents.
        byte[] data = reader.ReadBytes(size);
        fixed (byte* src = data)
        {
            CopyBufferToBuffer(src, frame, data.Length);
        }
    }

    // the file's depth lays the image out and makes the scan converter, its brightness/contrast the LUT, for its image
    void PrepareFileImageDisplay()
    {
        LayoutForShownDepth();
        Module1.CreateProbeImageLUT(Module1.GetImageIntensity(), Module1.GetImageContrast());
    }

    /// 
    ///  Raw image: the current frame
    /// 
    public void SaveRawImageFile(string filename)
    {
        using (BinaryWriter writer = new BinaryWriter(File.Create(filename)))
        {
            WriteImageFileHeader(writer);
            // The raw image is packed into byImageBuffer first, and WriteFrame then copies that
            // buffer.
            PutImageToBuffer(ucRawImage, byImageBuffer);
            WriteFrame(writer, byImageBuffer, IMAGE_BUFFER_SIZE);
            // The CFM frame is written only when CFM is on; the header's CFM flag tells the reader
            // whether to expect it.
            if (GetCFM())
            {
                PutCFMImageToBuffer(ucDisplayCFMImage, byCFMImageBuffer);
                WriteFrame(writer, byCFMImageBuffer, CFM_IMAGE_BUFFER_SIZE);
            }
        }
    }

    public bool OpenRawImageFile(string filename)
    {
        using (BinaryReader reader = new BinaryReader(File.OpenRead(filename)))
        {
            bool cfm;
            // A refused header returns here, before the image buffers or source flags change.
            if (!ReadImageFileHeader(reader, out cfm))
                return false;

            ReadFrame(reader, byImageBuffer, IMAGE_BUFFER_SIZE);
            GetImageFromBuffer(byImageBuffer, ucRawImage);
            // CFM is switched on or off before its frame is read, following the file's flag.
            SetCFM(cfm);
            if (cfm)
            {
                ReadFrame(reader, byCFMImageBuffer, CFM_IMAGE_BUFFER_SIZE);
                ucDisplayCFMImage = GetCFMImageFromBuffer(byCFMImageBuffer);
            }
        }

        // Marks the source as a single image from file, clearing the reference-picture and
        // cine-from-file states.
        Module1.SetReferenceJPGImageOpened(false);
        Module1.SetCineFromFile(false);
        Module1.SetImageFromFile(true);
        PrepareFileImageDisplay();
        return true;
    }

    // a JPEG picture (e.g. a saved image's graphics file) is shown as the reference image
    public bool OpenReferenceImageFile(string filename)
    {
        using (Image image = Image.FromFile(filename))
        {
            // Clears to black, then scales the picture into ImageRect; Render copies the buffered
            // result to the image graphics.
            gDisplayGraphics.Clear(Color.Black);
            gDisplayGraphics.DrawImage(image, ImageRect);
        }
        bgDisplayBuffer.Render(gImageGraphics);
        Module1.SetReferenceJPGImageOpened(true);
        return true;
    }

    /// 
    ///  Cine: the recorded frames, oldest first; with a compression ratio r only every r-th frame is kept
    /// 
    public void SaveCineFile(string filename)
    {
        int frames = m_iLastFrameIdx + 1;
        short ratio = Module1.GetCineCompressionRatio();
        // A ratio below 1 would make the frame loop below step by zero or backwards and never
        // finish.
        if (ratio < 1)
            ratio = 1;
        int frameRate = Module1.GetRealtTimeFPS();
        // Falls back to the probe's frame rate when no real-time rate is available.
        if (frameRate <= 0)
            frameRate = Module1.prbGetProbeFrameRate();

        using (BinaryWriter writer = new BinaryWriter(File.Create(filename)))
        {
            WriteImageFileHeader(writer);
            writer.Write(frames);
            writer.Write(frameRate);
            writer.Write(ratio);
            // 1024 cycle times; OpenCineFile reads them as Int16 values and counts 2048 bytes for
            // them in its length check.
            for (int i = 0; i < 1024; i++)
                writer.Write(ScanCycleTimes[i]);
            // Only every ratio-th frame is kept. Example: 10 frames with ratio 3 store frames 0,
            // 3, 6 and 9, which is 4 frames.
            for (int frame = 0; frame < frames; frame += ratio)
            {
                WriteFrame(writer, GetCineFramePtr(frame), IMAGE_BUFFER_SIZE);
                if (GetCFM())
                    WriteFrame(writer, GetCineCFMFramePtr(frame), CFM_IMAGE_BUFFER_SIZE);
            }
        }
    }

    public bool OpenCineFile(string filename)
    {
        using (BinaryReader reader = new BinaryReader(File.OpenRead(filename)))
        {
            bool cfm;
            if (!ReadImageFileHeader(reader, out cfm))
                return false;

            int frames = reader.ReadInt32();
            Module1.SetCineFrameRate(reader.ReadInt32());
            short ratio = reader.ReadInt16();
            // a cine holds its cycle times and every ratio-th frame: another file (e.g. a raw image) is refused
            if (frames < 1 || ratio < 1 || reader.BaseStream.Length != reader.BaseStream.Position + 2048 + (frames + ratio - 1) / ratio * (long)(IMAGE_BUFFER_SIZE + (cfm ? CFM_IMAGE_BUFFER_SIZE : 0)))
                return false;
            // The ratio is stored only after the length check has passed.
            Module1.SetCineCompressionRatio(ratio);

            SetCFM(cfm);
            SetCineBuffer(frames);
            for (int i = 0; i < 1024; i++)
                ScanCycleTimes[i] = reader.ReadInt16();
            // Mirrors the writer's loop: stored frames are packed one after another at index
            // stored, not at stored × ratio.
            for (int stored = 0; stored * ratio < frames; stored++)
            {
                ReadFrame(reader, ulCineBuffer + IMAGE_BUFFER_SIZE * stored, IMAGE_BUFFER_SIZE);
                if (cfm)
                    ReadFrame(reader, ulCFMCineBuffer + CFM_IMAGE_BUFFER_SIZE * stored, CFM_IMAGE_BUFFER_SIZE);
            }
            m_iLastFrameIdx = frames - 1;
        }

        Module1.SetImageFromFile(false);
        Module1.SetCineFromFile(true);
        PrepareFileImageDisplay();
        // Shows the first frame once the display has been prepared for the file's settings.
        DrawCineFrame(0);
        return true;
    }

    /// 
    ///  The displayed image (image and overlays) as a graphics file
    /// 
    public void SaveImageAsGraphicsFile(string filename, ImageFormat format)
    {
        using (Image image = ScreenshotImage())
        {
            // JPEG gets a single quality parameter set to 100; every other format gets an empty
            // parameter set.
            EncoderParameters parameters = new EncoderParameters(format.Guid == ImageFormat.Jpeg.Guid ? 1 : 0);
            if (format.Guid == ImageFormat.Jpeg.Guid)
                parameters.Param[0] = new EncoderParameter(Encoder.Quality, 100L);
            using (FileStream stream = File.Create(filename))
                image.Save(stream, GetEncoderInfo(format), parameters);
        }
    }
}
