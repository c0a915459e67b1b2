namespace LanvoVex.Imaging
{
    internal struct structInterpolation
    {
        internal int iSample; // Indexpn. Address in buffer, sample number. 
        internal int iFracHorDist; // DH. Horizontal Fraction of pixel 6 bits - 7 bits. 
        internal int iFracVerDist; // DV. Vertical fraction of pixel 6 bits - 7 bits.

        internal structInterpolation(int i)
        {
            iSample = iFracHorDist = iFracVerDist = 0;
        }
    }
}
