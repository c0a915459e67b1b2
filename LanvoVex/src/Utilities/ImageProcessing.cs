using System;
using System.Drawing;

namespace LanvoVex.Utilities
{
    /// <summary>
    /// Palettes of the image building: a pixel index 0-255 becomes a 32-bit colour.
    /// </summary>
    public class ImageProcessing
    {
        /// <summary>
        /// Current palette as ARGB values.
        /// </summary>
        internal static int[] aiPalette = new int[256];

        /// <summary>
        /// B-mode palette: 256 grey levels.
        /// </summary>
        internal static void SetPalette()
        {
            int[] aiNew = new int[256];
            for (int i = 0; i < 256; i++)
            {
                aiNew[i] = Color.FromArgb(255, i, i, i).ToArgb();
            }
            aiPalette = aiNew;
        }

        /// <summary>
        /// CFM palette: indexes 0-127 are the B-mode grey levels (echo / 2); indexes 128-255 are colour-flow values,
        /// the valid bit (0x80) plus a velocity phase of 1/128 turn: 1-63 toward the probe in reds, 64-127 away in blues.
        /// </summary>
        internal static void SetPaletteCfm()
        {
            int[] aiNew = new int[256];
            for (int i = 0; i < 128; i++)
            {
                aiNew[i] = Color.FromArgb(255, 2 * i, 2 * i, 2 * i).ToArgb();
            }
            for (int i = 0; i < 128; i++)
            {
                if (i < 64)
                {
                    aiNew[128 + i] = Color.FromArgb(255, Math.Min(255, 64 + 3 * i), i, 0).ToArgb();
                }
                else
                {
                    int q = 128 - i;
                    aiNew[128 + i] = Color.FromArgb(255, 0, q, Math.Min(255, 64 + 3 * q)).ToArgb();
                }
            }
            aiPalette = aiNew;
        }
    }
}
