/*
 * Stand-in for the native colour-flow library IntersonCFM (cdecl: AllocCfmMemory, CFMData,
 * FreeCfmMemory, as declared in LanvoVex/src/Imaging/NativeMethods.cs). Built as
 * libintersoncfm_stub.so and mapped for Mono by <dllmap dll="IntersonCFM"> in LanvoVex.dll.config.
 *
 * CFMData reads the raw colour-flow part of a frame as the probe stand-in (probe_stub.c) lays it
 * out: 352 rows of 2048 shorts; from row 1 on, for each of the 63 box lines and 4 pulses, I/Q
 * pairs of the box samples (683 per line for the low configuration, else 512). It estimates the
 * flow per sample by lag-one autocorrelation after a wall filter (the ensemble mean removed), and
 * writes 63 x samples bytes, line-major: 0 = no flow, else 0x80 | phase step in 1/128 turn
 * (1..63 toward the probe, 64..127 away). The CFM gain (0..10, HWControls.CFMGAIN_MAX) sets the
 * power threshold (each step halves it), the wall filter selection (0..5) the smallest phase step shown.
 */
#include <math.h>
#include <stdint.h>
#include <stdlib.h>

#define CFM_LINES 63
#define CFM_PACKET 4

static int samples = 512, wall = 1, gain = 7;

void AllocCfmMemory(int highLow, uint16_t ila, uint16_t median, uint16_t wallFilter, uint16_t bpFilter,
                    int bpGain, uint32_t sens, uint8_t gainSet, double rgc, int16_t offset)
{
    samples = highLow == 1 ? 683 : 512;
    wall = wallFilter;
    gain = gainSet;
}

void FreeCfmMemory(void) {}

void CFMData(const int16_t *in, uint8_t *out)
{
    const int16_t *d = in + 2048;
    double threshold = 2e6 / pow(2, gain);
    for (int l = 0; l < CFM_LINES; l++)
        for (int k = 0; k < samples; k++) {
            double re[CFM_PACKET], im[CFM_PACKET], mr = 0, mi = 0, r0 = 0, r1r = 0, r1i = 0;
            for (int p = 0; p < CFM_PACKET; p++) {
                const int16_t *iq = d + ((l * CFM_PACKET + p) * samples + k) * 2;
                re[p] = iq[0];
                im[p] = iq[1];
                mr += re[p] / CFM_PACKET;
                mi += im[p] / CFM_PACKET;
            }
            for (int p = 0; p < CFM_PACKET; p++) {
                re[p] -= mr;
                im[p] -= mi;
                r0 += (re[p] * re[p] + im[p] * im[p]) / CFM_PACKET;
                if (p > 0) {
                    r1r += re[p - 1] * re[p] + im[p - 1] * im[p];
                    r1i += re[p - 1] * im[p] - im[p - 1] * re[p];
                }
            }
            int step = (int)lround(atan2(r1i, r1r) / (2 * M_PI) * 128);
            uint8_t v = 0;
            if (r0 > threshold && abs(step) > wall)
                v = 0x80 | (step & 0x7F);
            out[l * samples + k] = v;
        }
}
