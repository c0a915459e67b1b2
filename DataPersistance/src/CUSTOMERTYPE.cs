namespace DataPersistance
{
    // <remarks>
    // The customer whose interface the program shows.
    // </remarks>
    public enum CUSTOMERTYPE
    {
        NONE,
        FENRARA,
        MIDEREN,
        TLFLX,
        VIEWBLADDER,
        SLP4Plus
    }
}
