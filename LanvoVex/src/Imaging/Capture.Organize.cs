namespace LanvoVex.Imaging
{
    public partial class Capture
    {
        /// <summary>
        /// Copy the B-mode lines of transfer iXfer into frame iSlide. With frame averaging on, every echo sample
        /// becomes (coef·new + (8 − coef)·previous) / 8, where coef is FrameAvgCoef (0-8) and "previous" is the last
        /// averaged frame of the same parity (bit 0 of the frame flag): compound frames alternate steering angles.
        /// The flag byte starting each line, and the OEM SPI line, are copied as received.
        /// </summary>
        private bool OrganizeData(int iSlide, int iXfer)
        {
            byte[] abytSrc = abytDataToRead[iXfer];
            byte[,] abytDest = abytJaggedTest[iSlide];
            System.Buffer.BlockCopy(abytSrc, 0, abytDest, 0, (int)(uiMaxWidth * uiMaxSamples));

            if (bFrameAvg == false)
                return true;

            int iCoef = (bytFrameAvgCoef > bytSumCoef) ? bytSumCoef : bytFrameAvgCoef;
            byte[,] abytAvg = bytFrameAvgData;
            if (bCaptCompound == true && (abytSrc[0] & 0x1) == 1)
                abytAvg = bytFrameAvgDataOdd;

            int iLines = (int)uiMaxWidth;
            if (bOemSpiData == true)
                iLines--;
            for (int line = 0; line < iLines; line++)
            {
                for (int sample = 1; sample < uiMaxSamples; sample++)
                {
                    int iValue = (iCoef * abytDest[line, sample] + (bytSumCoef - iCoef) * abytAvg[line, sample]) / bytSumCoef;
                    abytAvg[line, sample] = (byte)iValue;
                    abytDest[line, sample] = (byte)iValue;
                }
            }
            return true;
        }
    }
}
