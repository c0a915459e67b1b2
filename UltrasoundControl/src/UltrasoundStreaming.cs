namespace UltrasoundStreamingInterface
{
    /// 
    ///  Ultrasound streaming interface object held by USImage (the streamed image itself goes to the
    ///  shared memory block that USImage maps)
    /// 
    internal class UltrasoundStreaming
    {
    }
}
